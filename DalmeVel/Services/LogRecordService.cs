/*
 * Sends client log records to a backend endpoint and looks up the device's area from its public
 * IP, reporting outcomes through events. Each request goes out through a new HttpClientManager
 * that carries a string tag and this instance as its delegate. The manager calls back into
 * ReceiveResponse or HandleFailureResponse, where the tag decides how the reply is parsed and
 * which event fires. A transport failure on the first IP lookup chains into the second lookup. The
 * Insert methods build a one-entry log request and return at once, leaving the upload to a
 * background task.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading.Tasks;
using DalmeVel.Communication;
using DalmeVel.Models;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;

namespace DalmeVel.Services
{
    public class LogRecordService : IHttpClientDelegate
    {
        /// <summary>
        /// Prefix for every log line written here; tag and payload are appended directly with no
        /// separator.
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,LogRecordService,";

        #region WebErrorOccurred event

        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        #endregion

        #region IsInsertLogRecordSuccess event

        public event EventHandler<ServiceEventArgs<bool>> IsInsertLogRecordSuccess;

        #endregion

        #region AreaSearchResponseSuccess event

        public event EventHandler<ServiceEventArgs<string>> AreaSearchResponseSuccess;

        #endregion

        /// <summary>
        /// Generic user-facing message, used whenever no mapped error code is available.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";

        //插入日志
        private const string API_LOG_RECORD_TAG = "sdp/stxx/jcxx/insertlog";
        /// <summary>
        /// Tags must match exactly between the method that sets TagId and the branch in
        /// ReceiveResponse that handles the reply; the LOG_ variant only adds the endpoint path to
        /// the log text.
        /// </summary>
        private const string INSERT_LOG_RECORD_TO_SERVER = "UploadLogRecordToServer";
        private const string LOG_INSERT_LOG_RECORD_TO_SERVER = "UploadLogRecordToServer sdp/stxx/jcxx/insertlog";

        //查询地址
        private const string API_SEARCH_AREA_IP = "http://int.dpool.sina.com.cn/iplookup/iplookup.php?format=js";
        private const string SEARCH_AREA_IP = "SearchAreaOfIpBySina";
        private const string LOG_SEARCH_AREA_IP = "SearchAreaOfIpBySina http://int.dpool.sina.com.cn/iplookup/iplookup.php?format=js";
        /// <summary>
        /// Text that precedes the JSON object in the first lookup's reply; ReceiveResponse strips
        /// it to leave parseable JSON.
        /// </summary>
        private const string SEARCH_AREA_IP_HEADER = "var remote_ip_info = ";

        //第二种查询方式
        private const string API_SOHU_CITYDATA_IP = "http://pv.sohu.com/cityjson?ie=utf-8";
        private const string SOHU_CITYDATA_IP = "SearchAreaOfIpBySohu";
        private const string LOG_SOHU_CITYDATA_IP = "SearchAreaOfIpBySohu http://pv.sohu.com/cityjson?ie=utf-8";
        /// <summary>
        /// Same role as SEARCH_AREA_IP_HEADER, for the second lookup's reply format.
        /// </summary>
        private const string SOHU_CITYDATA_IP_HEADER = "var returnCitySN = ";

        #region IHttpClientDelegate 成员
        /// <summary>
        /// One instance serves all of its requests, so the tag is the only way to route a reply; a
        /// tag matching no branch is ignored without logging.
        /// </summary>
        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            if (tagId == INSERT_LOG_RECORD_TO_SERVER)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + INSERT_LOG_RECORD_TO_SERVER + receivedData);

                var res = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                // A null result reaches FailureResponse as null, so only the generic message can
                // be raised, never a mapped error code.
                if (res == null)
                {
                    FailureResponse(res, tagId);
                    return;
                }
                // The server's success flag is forwarded as is; a false flag is reported through
                // this event, not through WebErrorOccurred.
                if (this.IsInsertLogRecordSuccess != null) this.IsInsertLogRecordSuccess.Invoke(this, new ServiceEventArgs<bool>(res.success));
                
            }
            //新浪IP库查询
            else if (tagId == SEARCH_AREA_IP)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + SEARCH_AREA_IP + receivedData);

                AreaSearchResponse res = null;
                // Without the header, res stays null and subscribers get an empty string instead
                // of an error event.
                if (!String.IsNullOrEmpty(receivedData) && receivedData.Contains(SEARCH_AREA_IP_HEADER))
                {
                    var data = receivedData.Replace(SEARCH_AREA_IP_HEADER, String.Empty);
                    // Drops the last character left after the header is removed. For example, "var
                    // remote_ip_info = {...};" becomes "{...};" and then "{...}".
                    if (data.Length >= 1) data = data.Substring(0, data.Length - 1);
                    res = JsonSerializer.Deserialize<AreaSearchResponse>(data);
                }
               
                if (this.AreaSearchResponseSuccess != null)
                {
                    if (res != null)
                    {
                        // Subscribers receive the string form defined by AreaSearchResponse, not
                        // the object itself.
                        this.AreaSearchResponseSuccess.Invoke(this, new ServiceEventArgs<string>(res.ToString()));
                    }
                    else
                    {
                        this.AreaSearchResponseSuccess.Invoke(this, new ServiceEventArgs<string>(String.Empty));
                    }
                    
                }
            }
            //搜狐IP库查询
            else if (tagId == SOHU_CITYDATA_IP)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + SOHU_CITYDATA_IP + receivedData);
                //搜狐IP库查询
                SohuCityDataResponse res = null;
                if (!String.IsNullOrEmpty(receivedData) && receivedData.Contains(SOHU_CITYDATA_IP_HEADER))
                {
                    // Same header and trailing-character stripping as the first lookup, applied to
                    // this service's reply.
                    var data = receivedData.Replace(SOHU_CITYDATA_IP_HEADER, String.Empty);
                    if (data.Length >= 1) data = data.Substring(0, data.Length - 1);
                    res = JsonSerializer.Deserialize<SohuCityDataResponse>(data);
                }

                if (this.AreaSearchResponseSuccess != null)
                {
                    if (res != null)
                    {
                        // Only the cname field is passed on, so both lookups hand subscribers a
                        // plain string.
                        this.AreaSearchResponseSuccess.Invoke(this, new ServiceEventArgs<string>(res.cname));
                    }
                    else
                    {
                        this.AreaSearchResponseSuccess.Invoke(this, new ServiceEventArgs<string>(String.Empty));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the server's errCode to a message through AppData.ErrorCodes and falls back to the
        /// generic text when the code is missing or unknown; with no subscriber, nothing is logged
        /// either.
        /// </summary>
        private void FailureResponse(ResponseBase res, string tagId)
        {
            if (this.WebErrorOccurred != null)
            {
                //错误类型由后台维护， App采用Code匹配提示消息
                string errorMsg = WEB_ERROR_INFO_TAG;
                if (res != null &&
                   !String.IsNullOrEmpty(res.errCode) &&
                   AppData.ErrorCodes.ContainsKey(res.errCode))
                {
                    errorMsg = AppData.ErrorCodes[res.errCode];
                }
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + tagId + errorMsg);
                this.WebErrorOccurred(this, new ServiceEventArgs<string>(errorMsg));
            }
        }

        /// <summary>
        /// Called on transport failure: it always logs the exception message and, if anyone
        /// listens, raises the generic error. This happens for the log upload and for both lookups.
        /// </summary>
        public void HandleFailureResponse(Exception error, string tagId)
        {

            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + tagId + error.Message);

            if (this.WebErrorOccurred != null)
            {
                this.WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }

            // Only a failure of the first lookup triggers the second one, so a failure of the
            // second does not loop back.
            if (tagId == SEARCH_AREA_IP)
            {
                SearchAreaOfIpBySohu();
            }
        }
        #endregion

        /// <summary>
        /// Serializes the whole request to JSON, posts it as a single form field named "log", and
        /// expects the reply in ReceiveResponse under the insert tag.
        /// </summary>
        public void UploadLogRecordToServer(LogRecordInfoRequest record)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = INSERT_LOG_RECORD_TO_SERVER;

            var vars = new NameValueCollection();
            var log = JsonSerializer.Serialize<LogRecordInfoRequest>(record);
            vars.Add("log", log);
            var uri = new Uri(AppData.BaseUrl + API_LOG_RECORD_TAG);
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, null, vars);
            // Logged after the request is handed to the manager, so this line does not show that
            // the upload finished.
            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_INSERT_LOG_RECORD_TO_SERVER + log);
        }

        /// <summary>
        /// Alternative upload that bypasses the delegate callbacks. It sets the token header
        /// itself, and its outcome only reaches the log, never the events.
        /// </summary>
        public void UploadLogRecordToServerUseHttpCilent(LogRecordInfoRequest record)
        {
            try
            {
                using (var httpClient = new HttpClient(HttpClient.HttpClientMode.SAP))
                {
                    var vars = new NameValueCollection();
                    var log = JsonSerializer.Serialize(record);
                    vars.Add("log", log);
                    var uri = new Uri(AppData.BaseUrl + API_LOG_RECORD_TAG);
                    httpClient.Headers["token"] = AppData.Token;
                    httpClient.UploadValuesCompleted += new UploadValuesCompletedEventHandler((sender, e) =>
                                                                                                  {
                        // Only asynchronous errors are logged here, at Info level; exceptions
                        // thrown while setting up the request are caught below and logged at Error
                        // level.
                        if (e.Error != null)
                        {
                            Logger.WriteLog(LogLevel.Info, e.Error.Message + e.Error.Source);
                        }
                    });
                    httpClient.UploadValuesAsync(uri, vars);
                }
            }
            catch (Exception error)
            {
                Logger.WriteLog(LogLevel.Error, error.Message + error.Source);
            }
        }
        #region 新浪IP
        /// <summary>
        /// Posts an empty form to the first lookup endpoint. The reply is parsed in
        /// ReceiveResponse, and a transport failure falls through to SearchAreaOfIpBySohu.
        /// </summary>
        internal void SearchAreaOfIpBySina()
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = SEARCH_AREA_IP;

            var uri = new Uri(API_SEARCH_AREA_IP);
            var vars = new NameValueCollection();
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, null, vars);
          
            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_SEARCH_AREA_IP);
        }
        #endregion

        #region 搜狐IP库
        /// <summary>
        /// Second lookup, reached only from HandleFailureResponse; its reply is handled by the
        /// SOHU_CITYDATA_IP branch.
        /// </summary>
        internal void SearchAreaOfIpBySohu()
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = SOHU_CITYDATA_IP;

            var uri = new Uri(API_SOHU_CITYDATA_IP);
            var vars = new NameValueCollection();
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, null, vars);

            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_SOHU_CITYDATA_IP);
        }
        #endregion

        #region Network Information
        /// <summary>
        /// 构造日志请求
        /// </summary>
        private LogRecordInfoRequest GetLogRecordRequest(LogRecordTypeCode logType, String content)
        {
            // Always wraps exactly one entry together with the shared Device.Instance. The time is
            // stored as DateTime.Now rendered in the current culture, and the type is stored as
            // the enum member's name.
            return new LogRecordInfoRequest
            {
                device = Device.Instance,
                logs = new List<LogRecord> 
                {
                    new LogRecord()
                    { 
                        seq = AppData.GUID,
                        logTime = DateTime.Now.ToString(),
                        logType = logType.ToString(),
                        content = content
                    }
                }
            };
        }

        public void InsertLogRecordRequest(LogRecordTypeCode logType, String content)
        {
            // Building and sending run on a task-pool thread, so the caller returns before the
            // record is even built. Any result arrives later through the events.
            Task.Factory.StartNew(() =>
            {
                var record = GetLogRecordRequest(logType, content);
                this.UploadLogRecordToServer(record);
            });
        }

        public void InsertLogRecordRequestUseHttpClient(LogRecordTypeCode logType, String content)
        {
            // Same background pattern as InsertLogRecordRequest, but it uses the direct HttpClient
            // upload, so no events follow.
            Task.Factory.StartNew(() =>
            {
                var record = GetLogRecordRequest(logType, content);
                this.UploadLogRecordToServerUseHttpCilent(record);
            });
        }

        internal void InsertNetworkRecordRequest()
        {
            Task.Factory.StartNew(() =>
            {
                var apiIpInfos = new IpInfosApiService();
                // The handler is attached before the query starts, so a result that arrives right
                // away is not missed.
                apiIpInfos.AsyncGetTbIpInfosByJsonCompleted += new EventHandler<ServiceEventArgs<string>>((sender, e) =>
                {
                    // A null result is dropped without logging; any non-null string is uploaded as
                    // a NetworkCode log entry through the delegate-based upload.
                    if (e.Result != null)
                    {
                        var record = GetLogRecordRequest(LogRecordTypeCode.NetworkCode, e.Result);
                        this.UploadLogRecordToServer(record);
                    }
                });
                apiIpInfos.AsyncGetTbIpInfos("myip", IpInfosApiService.ReturnType.JSON);
            });
        }
        #endregion
    }
}
