using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using DalmeVel.Services;
using DalmeVel.Utilities;

namespace DalmeVel.Communication
{
    /// <summary>
    /// 发起一次异步请求，完成后按TagId回调HttpClientDelegate：成功调ReceiveResponse，失败调HandleFailureResponse，
    /// 每次请求只回调一次。回调在发起请求时的同步上下文中执行。
    /// </summary>
    internal class HttpClientManager
    {
        private const string LOG_FORMAT_TAG = "DalmeVel.Communication,HttpClientManager,";

        /// <summary>
        /// 会话请求头中的渠道。
        /// </summary>
        private const string CHANNEL = "CHANNEL_SAP_WINDOWS_INIT";

        public IHttpClientDelegate HttpClientDelegate { get; set; }

        public string TagId { get; set; }

        /// <summary>
        /// 发起请求。
        /// </summary>
        /// <param name="uri">地址</param>
        /// <param name="operation">请求方式</param>
        /// <param name="postData">UploadStringAsync提交的字符串</param>
        /// <param name="values">UploadValueAsync提交的表单</param>
        /// <param name="paramId">原样带回ReceiveResponse的id</param>
        /// <param name="auth">是否带上会话请求头(token、userName、channel)</param>
        public void CreateHttpClientForResponse(Uri uri, HttpClientOperation operation, string postData = null,
            NameValueCollection values = null, List<string> paramId = null, bool auth = true)
        {
            string tagId = TagId;
            IHttpClientDelegate httpClientDelegate = HttpClientDelegate;
            List<string> ids = paramId ?? new List<string>();
            HttpClient client = new HttpClient(HttpClient.HttpClientMode.SAP);
            if (auth)
            {
                client.Headers["token"] = AppData.Token;
                client.Headers["userName"] = AppData.UserName;
                client.Headers["channel"] = CHANNEL;
            }

            Action<Exception, bool, Func<string>> complete = (error, cancelled, result) =>
            {
                client.Dispose();
                if (httpClientDelegate == null)
                {
                    return;
                }
                string data = null;
                if (error == null && !cancelled)
                {
                    try
                    {
                        data = result();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (data == null)
                {
                    Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + tagId + "," + uri + "," + (error == null ? "cancelled" : error.Message));
                    httpClientDelegate.HandleFailureResponse(error ?? new OperationCanceledException(), tagId);
                }
                else
                {
                    try
                    {
                        httpClientDelegate.ReceiveResponse(data, tagId, ids);
                    }
                    catch (Exception ex)
                    {
                        // 回调在WebClient的线程上执行，未捕获的异常会结束进程。
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + tagId + ",ReceiveResponse," + ex.Message + ex.StackTrace);
                    }
                }
            };

            switch (operation)
            {
                case HttpClientOperation.DownloadStringAsync:
                    client.Headers.Remove("Content-Type");
                    client.DownloadStringCompleted += (s, e) => complete(e.Error, e.Cancelled, () => e.Result);
                    client.DownloadStringAsync(uri);
                    break;
                case HttpClientOperation.UploadStringAsync:
                    client.UploadStringCompleted += (s, e) => complete(e.Error, e.Cancelled, () => e.Result);
                    client.UploadStringAsync(uri, postData ?? string.Empty);
                    break;
                default:
                    client.UploadValuesCompleted += (s, e) => complete(e.Error, e.Cancelled, () => Encoding.UTF8.GetString(e.Result));
                    client.UploadValuesAsync(uri, values ?? new NameValueCollection());
                    break;
            }
        }
    }
}
