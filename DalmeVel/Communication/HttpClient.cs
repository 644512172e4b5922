/*
 * Provides a WebClient preset to UTF-8 whose SAP mode adds a form-urlencoded Content-Type header.
 * Alongside it are a timeout callback delegate, an enum of async operation kinds, and a callback
 * interface for received data and failures.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace DalmeVel.Communication
{
    public delegate void TimeoutCaller(object userdata);//定义的委托

    internal enum HttpClientOperation
    {
        UploadStringAsync,
        DownloadStringAsync,
        UploadValueAsync
    }

    interface IHttpClientDelegate
    {
        /// <summary>
        /// 收到消息后的回调函数
        /// </summary>
        /// <param name="receivedData">返回的xml文件</param>
        /// <param name="tagId">标识</param>
        /// <param name="paramId">请求返回右键的对应id</param>
        void ReceiveResponse(string receivedData, string tagId, List<String> paramId);
        /// <summary>
        /// 连接错误的处理
        /// </summary>
        /// <param name="error"></param>
        /// <param name="tagId"></param>
        void HandleFailureResponse(Exception error, string tagId);
    }

    /// <summary>
    /// 访问服务端的WebClient：SAP模式以表单方式提交，收发都用UTF-8。
    /// </summary>
    public class HttpClient : WebClient
    {
        /// <summary>
        /// 请求方式。
        /// </summary>
        public enum HttpClientMode
        {
            SAP
        }

        public HttpClient(HttpClientMode mode)
        {
            // Encoding controls how WebClient turns strings into request bytes and turns response
            // bytes back into strings.
            this.Encoding = Encoding.UTF8;
            if (mode == HttpClientMode.SAP)
            {
                // The header is set once, in the constructor. SAP is the only mode, so every
                // instance built from a named mode gets this header.
                this.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            }
        }
    }
}
