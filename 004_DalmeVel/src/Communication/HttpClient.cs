using System;
using System.Collections.Generic;

namespace DalmeVel.Communication
{
    public delegate void TimeoutCaller(object userdata);//定义的委托

    /// <summary>
    /// Names which async web-client operation a request used.
    /// </summary>
    internal enum HttpClientOperation
    {
        UploadStringAsync,
        DownloadStringAsync,
        UploadValueAsync
    }

    /// <summary>
    /// Exactly one of the two callbacks is expected per request, matched back by tagId.
    /// </summary>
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
}
