/*
 * Declares the callback contract for HTTP results. An implementer receives either the response
 * text or the exception, with tagId to tell requests apart and an optional PjsbInfo.
 */
using Common.Model;
using System;

namespace MelreMex.NetworkService {
    /// <summary>
    /// 枚举 HttpClient 的方法
    /// </summary>
    enum HttpClientOperation {
        UploadStringAsync,
        DownloadStringAsync,
        UploadValueAsync,
        UploadDataAsync
    }

    /// <summary>
    /// Http请求结果 委托 统一处理
    /// </summary>
    interface IHttpClientDelegate {
        void ReceiveResponse(string receivedData, string tagId, PjsbInfo pjsbInfo = null);

        void HandleFailureResponse(Exception error, string tagId, PjsbInfo pjsbInfo = null);
    }
}
