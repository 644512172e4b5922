/*
 * Sends declaration requests to the server and turns each reply into an event. The requests upload
 * a declaration result, download one form's data, and fetch a paged list of declarable forms. Each
 * call method builds its own HttpClientManager, registers this object as the delegate and sets a
 * tag. It then posts form values for the period in AppData.TaxDate to AppData.BaseUrl plus a fixed
 * path. The reply comes back through ReceiveResponse, which picks a branch by that tag, parses the
 * JSON and raises either the matching completed event or WebErrorOccurred through FailureResponse.
 * Transport exceptions arrive in HandleFailureResponse instead.
 */
namespace DalmeVel.Services
{
    using System;
    using System.Collections.Generic;
    using DalmeVel.Communication;
    using DalmeVel.Models;
    using DalmeVel.Services.Models;
    using DalmeVel.Utilities;

    /// <summary>
    /// 申报管理服务。
    /// </summary>
    public class SbManageService : IHttpClientDelegate
    {
        #region Constant

        /// <summary>
        /// Log Format Tag
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,SbManageService,";

        /// <summary>
        /// Log DownloadSbDataAsync Tag
        /// </summary>
        private const string LOG_GET_SBDATA_ASYNC_TAG = " DownloadSbDataAsync + stp/sbxx/sbgl/getsbbdatabw ";

        /// <summary>
        /// Log DownloadSbListAsync Tag
        /// </summary>
        private const string LOG_GET_SBLIST_ASYNC_TAG = " DownloadSbDataAsync + stp/sbxx/sbgl/querysbb ";

        /// <summary>
        /// Log UploadSbjgAsync Tag
        /// </summary>
        private const string LOG_IMPORT_SBJG_ASYNC_TAG = " UploadSbjgAsync + stp/sbxx/sbgl/importsbbjg ";

        /// <summary>
        /// The tag of GetSbDataAsync.
        /// </summary>
        private const string GET_SBDATA_ASYNC_TAG = "DownloadSbDataAsync";

        /// <summary>
        /// The tag of GetSbListAsync.
        /// </summary>
        private const string GET_SBLIST_ASYNC_TAG = "DownloadSbListAsync";

        /// <summary>
        /// The tag of ImportSbjgAsync.
        /// </summary>
        private const string IMPORT_SBJG_ASYNC_TAG = "UploadSbjgAsync";

        /// <summary>
        /// The error info handler tag.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";

        /// <summary>
        /// The service url address uri(DownloadSbData) tag.
        /// </summary>
        private const string API_GET_SBDATA_ASYNC_TAG = "stp/sbxx/sbgl/getsbbdatabw";

        /// <summary>
        /// The service url address uri(DownloadSbList) tag.
        /// </summary>
        private const string API_GET_SBLIST_ASYNC_TAG = "stp/sbxx/sbgl/querysbb";

        /// <summary>
        /// The service url address uri(UploadSbjg) tag.
        /// </summary>
        private const string API_IMPORT_SBJG_ASYNC_TAG = "stp/sbxx/sbgl/importsbbjg";

        #endregion

        #region Events

        /// <summary>
        /// The event of web error occurs at the operation of asynchronous call of WEB API.
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        /// <summary>
        /// The event of DownloadSbDataAsync Completed.
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> DownloadSbDataCompleted;

        /// <summary>
        /// The event of DownloadSbListAsync Completed.
        /// </summary>
        public event EventHandler<ServiceEventArgs<BbCodeResponse>> DownloadSbListCompleted;

        /// <summary>
        /// The event of ImportsbjgAsync Completed.
        /// </summary>
        public event EventHandler<ServiceEventArgs<ResponseBase>> UploadSbjgCompleted;

        #endregion

        #region Implement IHttpClientDelegate members

        /// <summary>
        /// Dispatches on the tag set by the method that started the request. A tag that matches no
        /// branch is ignored and raises no event. In every branch the raw reply is logged before it
        /// is parsed.
        /// </summary>
        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            if (tagId == GET_SBDATA_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_GET_SBDATA_ASYNC_TAG + receivedData);
                ResponseBase resSbData = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                // The completed event fires only when it has a handler and the reply parsed with
                // success set. Every other case goes to FailureResponse, including a successful
                // reply with no handler attached.
                if (DownloadSbDataCompleted != null && resSbData != null && resSbData.success)
                {
                    // Unlike the other two branches, this one hands subscribers the raw JSON text
                    // rather than the parsed object, so they must parse the form data themselves.
                    DownloadSbDataCompleted(this, new ServiceEventArgs<string>(receivedData));
                }
                else
                {
                    this.FailureResponse(resSbData, tagId);
                }
            }
            else if (tagId == GET_SBLIST_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_GET_SBLIST_ASYNC_TAG + receivedData);
                // Parsed into BbCodeResponse, which FailureResponse also accepts as a
                // ResponseBase, so the failure path reads its error code the same way as the other
                // branches.
                BbCodeResponse resSbList = JsonSerializer.Deserialize<BbCodeResponse>(receivedData);
                if (DownloadSbListCompleted != null && resSbList != null && resSbList.success)
                {
                    DownloadSbListCompleted(this, new ServiceEventArgs<BbCodeResponse>(resSbList));
                }
                else
                {
                    this.FailureResponse(resSbList, tagId);
                }
            }
            else if (tagId == IMPORT_SBJG_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_IMPORT_SBJG_ASYNC_TAG + receivedData);
                ResponseBase resImportsbjg = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                if (UploadSbjgCompleted != null && resImportsbjg != null && resImportsbjg.success)
                {
                    UploadSbjgCompleted(this, new ServiceEventArgs<ResponseBase>(resImportsbjg));
                }
                else
                {
                    this.FailureResponse(resImportsbjg, tagId);
                }
            }
        }

        /// <summary>
        /// Turns a failed or unparsed reply into a user message and raises WebErrorOccurred. When
        /// no handler is attached it does nothing, not even logging.
        /// </summary>
        private void FailureResponse(ResponseBase res, string tagId)
        {
            if (WebErrorOccurred != null)
            {
                string errInfo = WEB_ERROR_INFO_TAG;
                // A known error code selects its message from AppData.ErrorCodes. For example, if
                // errCode "E01" is a key in the table, its mapped text is shown. A null reply, an
                // empty code or a code missing from the table keeps the generic busy message.
                if (res != null && !string.IsNullOrEmpty(res.errCode) && AppData.ErrorCodes.ContainsKey(res.errCode))
                {
                    errInfo = AppData.ErrorCodes[res.errCode];
                }

                // 记录日志
                Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + tagId + errInfo);
                WebErrorOccurred(this, new ServiceEventArgs<string>(errInfo));
            }
        }

        /// <summary>
        /// Called for transport failures rather than server replies. It logs the exception message,
        /// and the error event always carries the generic busy text, never a mapped code.
        /// </summary>
        public void HandleFailureResponse(Exception error, string tagId)
        {
            // 记录日志
            Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + tagId + error.Message);

            // 启用失败事件
            if (WebErrorOccurred != null)
            {
                WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }
        }

        #endregion

        #region  Implement SbManageService members

        /// <summary>
        /// 上传申报结果异步方法
        /// </summary>
        /// <param name="customerID">企业ID(必填字段)</param>
        /// <param name="bbCode">申报表编码(必填字段)</param>
        /// <param name="sbjg">申报结果实体</param>
        public void UploadSbjgAsync(string customerID, string bbCode, Sbjg sbjg)
        {
            // Uses a fresh client per call. The tag it carries is what ReceiveResponse uses to
            // route this upload's reply.
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = IMPORT_SBJG_ASYNC_TAG;
            // The same pairs are built twice: once as a query-style string, which is also what
            // gets logged, and once as a NameValueCollection. Both go to the client, so a field
            // added to one should be added to the other to keep the log matching.
            string strParameter = "khId=" + customerID + "&bbCode=" + bbCode + "&ssQj=" + AppData.TaxDate
                + "&sbzt=" + sbjg.sbbz + "&hkbz=" + sbjg.hkbz;
            System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
            nvc.Add("khId", customerID);
            nvc.Add("bbCode", bbCode);
            // The period is read from AppData.TaxDate at call time, not taken as a parameter. The
            // sbzt and hkbz values come from the Sbjg fields sbbz and hkbz.
            nvc.Add("ssQj", AppData.TaxDate);
            nvc.Add("sbzt", sbjg.sbbz);
            nvc.Add("hkbz", sbjg.hkbz);
            Uri uri = new Uri(AppData.BaseUrl + API_IMPORT_SBJG_ASYNC_TAG);
            // Posted with UploadValueAsync. The method returns nothing; the result reaches callers
            // only through ReceiveResponse and the events, so handlers should be attached before
            // the reply arrives.
            httpClient.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, strParameter, nvc, null, true);
            // Logs the outgoing parameter string; the reply itself is logged in ReceiveResponse.
            Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_IMPORT_SBJG_ASYNC_TAG + strParameter);
        }

        /// <summary>
        /// 下载申报数据异步方法
        /// </summary>
        /// <param name="customerID">企业ID(必填字段)</param>
        /// <param name="bbCode">申报表编码(必填字段)</param>
        public void DownloadSbDataAsync(string customerID, string bbCode, int isxxwlqy)
        {
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = GET_SBDATA_ASYNC_TAG;
            // Same request shape as the upload, carrying only khId, ssQj and bbCode. The reply is
            // routed by GET_SBDATA_ASYNC_TAG to the branch that passes raw JSON on.
            string strParameter = "khId=" + customerID + "&ssQj=" + AppData.TaxDate + "&bbCode=" + bbCode;
            System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
            nvc.Add("khId", customerID);
            nvc.Add("ssQj", AppData.TaxDate);
            nvc.Add("bbCode", bbCode);
            Uri uri = new Uri(AppData.BaseUrl + API_GET_SBDATA_ASYNC_TAG);
            httpClient.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, strParameter, nvc, null, true);
            Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_GET_SBDATA_ASYNC_TAG + strParameter);
        }

        /// <summary>
        /// 加载申报表可申报列表
        /// </summary>
        /// <param name="pageIndex">页码(必填字段)</param>
        /// <param name="pageSize">每页记录数(必填字段)</param>
        public void DownloadSbListAsync(int pageIndex, int pageSize)
        {
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = GET_SBLIST_ASYNC_TAG;
            // The ints are sent as decimal text. For example, page 2 of size 20 sends
            // pageIndex=2&pageSize=20 followed by the ssQj pair.
            string strParameter = "pageIndex=" + pageIndex + "&pageSize=" + pageSize + "&ssQj=" + AppData.TaxDate;
            System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
            nvc.Add("pageIndex", pageIndex.ToString());
            nvc.Add("pageSize", pageSize.ToString());
            nvc.Add("ssQj", AppData.TaxDate);
            Uri uri = new Uri(AppData.BaseUrl + API_GET_SBLIST_ASYNC_TAG);
            httpClient.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, strParameter, nvc, null, true);
            Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_GET_SBLIST_ASYNC_TAG + strParameter);
        }

        #endregion
    }
}
