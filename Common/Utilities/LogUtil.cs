/*
 * Writes local log lines through Logger and, when asked, also sends a log record through
 * LogRecordService. LoginLog sends the client, JSP and SKP versions, the host name and the MAC
 * address as JSON under LoginCode. The success handler reads the reported result and does nothing
 * further with it.
 */
using Common.Model;
using DalmeVel.Services;
using DalmeVel.Utilities;
using MelreMex;
using System;
using System.Diagnostics;
using System.Net;

namespace Common.Utilities
{
    public class LogUtil
    {
        /// <summary>
        /// 写运行日志
        /// </summary> 
        public static void WriteLog(LogLevel logLevel, string message, bool isNeedUpload = false, LogRecordTypeCode logRecordTypeCode = null, ExtractionInvoiceErrorInfo errorInfo = null)
        {
            // The local write always happens first, whatever isNeedUpload says.
            Logger.WriteLog(logLevel, message);
            if (isNeedUpload)
            {
                LogRecordService service = new LogRecordService();
                string remark = string.Empty;
                // The remark is filled only for the extraction-error code when errorInfo is given;
                // any other code is sent with an empty remark. errorInfo.message is overwritten
                // with this message, which changes the caller's object.
                if (logRecordTypeCode == LogRecordTypeCode.InvoiveExtractionErrorCode && errorInfo != null)
                {
                    errorInfo.message = message;
                    remark = JsonSerializer.Serialize(errorInfo);
                }
                service.IsInsertLogRecordSuccess += Service_IsInsertLogRecordSuccess;
                service.InsertLogRecordRequest(logRecordTypeCode, remark);
            }


        }

        /// <summary>
        /// 登录日志
        /// </summary>
        public static void LoginLog()
        {
            LogRecordService service = new LogRecordService();
            string messageJson = string.Empty;
            string skpVersion = string.Empty;
            try
            {
                // skpversion stays empty when no SKP path is found. A found path without kp.exe
                // makes GetVersionInfo throw, which is logged, and no record is sent.
                var skpPath = Util.GetSkpPath();
                if (!string.IsNullOrEmpty(skpPath))
                {
                    skpVersion = FileVersionInfo.GetVersionInfo(skpPath + "\\kp.exe").ProductVersion;
                }
                LoginLogInfo loginLogInfo = new LoginLogInfo
                {
                    appversion = FileVersionInfo.GetVersionInfo(AppDomain.CurrentDomain.BaseDirectory + "\\ObnelixWindowsClient.exe").ProductVersion,
                    jspversion = Util.GetJspVersion(),
                    skpversion = skpVersion,
                    pcname = Dns.GetHostName(),
                    mac = ComputerInformationHelper.GetMacAddress(),
                };
                messageJson = JsonSerializer.Serialize(loginLogInfo);
                service.IsInsertLogRecordSuccess += Service_IsInsertLogRecordSuccess;
                service.InsertLogRecordRequest(LogRecordTypeCode.LoginCode, messageJson);
            }
            catch (System.Exception ex)
            {
                Util.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// 取得Serverip
        /// </summary>
        /// <returns></returns>
        private static string GetServerIpv4()
        {
            string result = "?";
            // Keeps the last IPv4 address of the local host, or "?" when the host has none.
            IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress iPAddress in addressList)
            {
                if (iPAddress.AddressFamily.ToString() == "InterNetwork")
                {
                    result = iPAddress.ToString();
                }
            }
            return result;
        }

        private static void Service_IsInsertLogRecordSuccess(object sender, ServiceEventArgs<bool> e)
        {
            bool result = e.Result;
        }
    }
}
