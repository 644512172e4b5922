using System;
using System.Collections.Generic;
using System.Net.Sockets;
using GallaTix.Model;

namespace GallaTix.Service
{
    /// <summary>
    /// http请求响应方式
    /// </summary>
    enum HttpClientOperation
    {
        /// <summary>
        /// POST异步请求
        /// </summary>
        UploadStringAsync,

        /// <summary>
        /// GET异步请求
        /// </summary>
        DownloadStringAsync,

        /// <summary>
        /// POST异步请求(默认传参为键值对Dictionary)
        /// </summary>
        UploadValueAsync,
    }
    /// <summary>
    /// 代理接口实现 Http Client
    /// </summary>
    interface IHttpClientDelegate
    {
        /// <summary>
        /// 执行接口http请求
        /// </summary>
        /// <param name="receivedData">接收的数据 String格式</param>
        /// <param name="tagId">接口标记</param>
        /// <param name="paramId">传输参数</param>
        void ReceiveResponse(string receivedData, string tagId, List<string> paramId);

        /// <summary>
        /// 处理http请求失败回调
        /// </summary>
        /// <param name="error">错误信息</param>
        /// <param name="tagId">接口标记</param>
        void HandleFailureResponse(Exception error, string tagId);
    }
}
