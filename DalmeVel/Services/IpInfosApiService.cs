/*
 * Looks up the machine's public IP details from two fixed web endpoints and reports the results
 * through events. Each lookup method creates a WebClient, attaches a completion handler and starts
 * an asynchronous download, so results arrive later through the completion callback rather than as
 * return values. The handler turns each null token in the reply into an empty string literal, then
 * parses the reply. It raises the matching event only when parsing yields a result. Failures are
 * sent to LogRecordService through UploadErrorLog, and transport errors are also written to the
 * local log. Subscribers are checked only when the reply arrives; with none, the reply is dropped
 * without any logging.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using DalmeVel.Models;

namespace DalmeVel.Services
{
    public class IpInfosApiService
    {
        /// <summary>
        /// Prefix placed on every local log entry and every uploaded error from this class.
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,IpInfosApiService,";
        /// <summary>
        /// IP获取API，用来获取本机公网IP地址
        /// </summary>
        private const string getIpAddressUrl = "https://freegeoip.net/xml/";

        /// <summary>
        /// 返回类型
        /// </summary>
        public enum ReturnType
        {
            /// <summary>
            /// JSON
            /// </summary>
            JSON,
            /// <summary>
            /// 实体类
            /// </summary>
            MODEL
        }
        /// <summary>
        /// 淘宝IP获取API，用来获取本机公网IP地址
        /// </summary>
        private const string getIpAddressUrlFromTb = "http://ip.taobao.com/service/getIpInfo.php?ip=";

        /// <summary>
        /// 获取本机IP信息完成事件。
        /// </summary>
        public event EventHandler<ServiceEventArgs<IpInfo>> AsyncGetIpInfosCompleted;

        /// <summary>
        /// 异步获取本机IP信息
        /// </summary>
        public void AsyncGetIpInfos()
        {
            // Each call creates its own client, so overlapping calls each get a separate handler
            // and request.
            using (var webClient = new WebClient())
            {
                webClient.DownloadStringCompleted += (sender, e) =>
                {
                    // e.Error is set for network or HTTP failures and for cancellation, and
                    // reading e.Result in that case throws, so the two paths are kept apart.
                    if (e.Error == null)
                    {
                        // With no subscriber the body is never parsed and no failure is reported.
                        if (AsyncGetIpInfosCompleted != null)
                        {
                            // Replacing the text null turns, for example, <City>null</City> into
                            // <City>""</City> before the reply is parsed.
                            var result = e.Result.Replace("null", @"""""");
                            var ipInfo = XmlSerializer.Deserialize<IpInfo>(result);
                            // A null result from Deserialize counts as a failed parse, and the
                            // reply body goes into the uploaded message so it can be inspected.
                            if (ipInfo == null)
                            {
                                UploadErrorLog(LOG_FORMAT_TAG + "https://freegeoip.net/xml/获取IP地址失败：返回信息（" + result + ")");
                                return;
                            }
                            AsyncGetIpInfosCompleted(sender, new ServiceEventArgs<IpInfo>(ipInfo));
                        }
                    }
                    else
                    {
                        // Transport errors are logged locally at Information level and then
                        // uploaded; the event is not raised, so subscribers hear nothing when a
                        // lookup fails.
                        Logger.WriteLog(LogLevel.Information,LOG_FORMAT_TAG + getIpAddressUrl + "," + e.Error.Message);
                        UploadErrorLog(LOG_FORMAT_TAG + getIpAddressUrl + "获取IP地址失败：" + e.Error.Message);
                    }
                };
                webClient.DownloadStringAsync(new Uri(getIpAddressUrl));
            }
        }

        /// <summary>
        /// Only one of these two events can fire per call; the type argument of AsyncGetTbIpInfos
        /// chooses which.
        /// </summary>
        public event EventHandler<ServiceEventArgs<TbIpInfo>> AsyncGetTbIpInfosByModelCompleted;
        public event EventHandler<ServiceEventArgs<string>> AsyncGetTbIpInfosByJsonCompleted;
        /// <summary>
        /// ip defaults to the literal text myip, which is appended to the query as given; type
        /// decides whether the reply is passed on as text or parsed into a TbIpInfo.
        /// </summary>
        public void AsyncGetTbIpInfos(string ip = "myip", ReturnType type = ReturnType.JSON)
        {
            using (var webClient = new WebClient())
            {
                // The encoding is set before the download starts, so the reply is decoded as
                // UTF-8.
                webClient.Encoding = Encoding.UTF8;
                webClient.DownloadStringCompleted += (sender, e) =>
                {
                    if (e.Error == null)
                    {
                        // This checks that either event has a subscriber, but only the one
                        // matching type is invoked, and only when it has a subscriber itself.
                        if (AsyncGetTbIpInfosByModelCompleted != null || AsyncGetTbIpInfosByJsonCompleted != null)
                        {
                            var result = Regex.Unescape(e.Result.Replace("null", @"""""")); 
                            switch (type)
                            {
                                case ReturnType.JSON:
                                    {
                                        // Empty text after cleanup counts as a failure; any
                                        // non-empty reply is passed on unparsed.
                                        if (string.IsNullOrEmpty(result))
                                        {
                                            UploadErrorLog(LOG_FORMAT_TAG + getIpAddressUrlFromTb + ip + "；获取IP地址失败：返回信息（" + result + ")");
                                            return;
                                        }
                                        AsyncGetTbIpInfosByJsonCompleted?.Invoke(sender, new ServiceEventArgs<string>(result));
                                    }
                                    break;
                                case ReturnType.MODEL:
                                    {
                                        // Parsing works on the unescaped text; a null result
                                        // counts as a failure and is uploaded together with the
                                        // body.
                                        var tbIpInfo = JsonSerializer.Deserialize<TbIpInfo>(result);
                                        if (tbIpInfo == null)
                                        {
                                            UploadErrorLog(LOG_FORMAT_TAG + getIpAddressUrlFromTb + ip + "；获取IP地址失败：返回信息（" + result + ")");
                                            return;
                                        }
                                        AsyncGetTbIpInfosByModelCompleted?.Invoke(sender, new ServiceEventArgs<TbIpInfo>(tbIpInfo));
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.Information,LOG_FORMAT_TAG + getIpAddressUrlFromTb + ip + "," + e.Error.Message);
                        UploadErrorLog(LOG_FORMAT_TAG + getIpAddressUrlFromTb + ip + "，获取IP地址失败：" + e.Error.Message);
                    }
                };
                // new Uri throws at once when the combined text is not a valid URI, so that error
                // reaches the caller instead of the completion handler.
                webClient.DownloadStringAsync(new Uri(getIpAddressUrlFromTb + ip));
            }
        }


        #region 日志上传服务

        /// <summary>
        /// 日志上传服务
        /// </summary>
        /// <param name="error">异常消息</param>
        private void UploadErrorLog(string error)
        {
            // Wraps the message in a failed ResponseBase, serialises it, and passes it to a new
            // LogRecordService with the service-exception type code.
            var message = JsonSerializer.Serialize<ResponseBase>(InitErrorMessage(error));
            var service = new LogRecordService();

            service.InsertLogRecordRequest(LogRecordTypeCode.ServiceExceptionCode, message);
        }

        /// <summary>
        /// 初始化错误信息。
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        private ResponseBase InitErrorMessage(string error)
        {
            // Every upload from this class carries the same fixed error code, and success is false
            // so the record reads as a failed response.
            var responseBase = new ResponseBase();
            responseBase.errCode = "03030000";
            responseBase.message = error;
            responseBase.success = false;

            return responseBase;
        }

        #endregion
    }
}
