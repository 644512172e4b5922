using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Common.Model;

namespace MelreMex.NetworkService
{
    /// <summary>
    /// 发起一次表单请求，按TagId回调HttpClientDelegate：成功调ReceiveResponse，失败调HandleFailureResponse，每次请求只回调一次。
    /// The callback runs before the call returns, so the steps after a call (and the service's stop) see its outcome.
    /// </summary>
    internal class HttpClientManager
    {
        /// <summary>
        /// 会话请求头中的渠道
        /// </summary>
        private const string CHANNEL = "CHANNEL_SAP_WINDOWS_ENTERPRISE";

        public IHttpClientDelegate HttpClientDelegate { get; set; }

        public string TagId { get; set; }

        /// <summary>
        /// 发起请求
        /// </summary>
        /// <param name="uri">地址</param>
        /// <param name="operation">请求方式(调用方都用UploadValueAsync)</param>
        /// <param name="postData">表单的字符串形式</param>
        /// <param name="values">提交的表单</param>
        /// <param name="paramId">未用</param>
        /// <param name="pjsbInfo">原样带回回调的票据识别记录</param>
        /// <param name="auth">是否带上会话请求头(channel、userName、token)</param>
        public void CreateHttpClientForResponse(Uri uri, HttpClientOperation operation, string postData, NameValueCollection values,
            List<string> paramId, PjsbInfo pjsbInfo, bool auth)
        {
            string data = null;
            WebException error = null;
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                if (auth)
                {
                    client.Headers["channel"] = CHANNEL;
                    client.Headers["userName"] = AppData.UserName;
                    client.Headers["token"] = AppData.Token;
                }
                try
                {
                    data = Encoding.UTF8.GetString(client.UploadValues(uri, values ?? new NameValueCollection()));
                }
                catch (WebException ex)
                {
                    error = ex;
                }
            }
            if (error != null)
            {
                HttpClientDelegate.HandleFailureResponse(error, TagId, pjsbInfo);
            }
            else
            {
                HttpClientDelegate.ReceiveResponse(data, TagId, pjsbInfo);
            }
        }
    }
}
