/*
 * Reply shape for a file upload: the ResponseBase members plus a data value carrying fileName,
 * thumbnailId and fileInfoId.
 */
using MelreMex.NetworkService;

namespace Common.Service
{
    /// <summary>
    /// 文件上传响应实体
    /// </summary>
    public class FileUploadResponse : ResponseBase
    {
        public data data { get; set; }
    }

    public struct data
    {
        public string fileName { get; set; }
        public string thumbnailId { get; set; }
        public string fileInfoId { get; set; }
    }
}
