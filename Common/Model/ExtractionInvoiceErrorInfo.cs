using System.Runtime.Serialization.Json;

namespace Common.Model
{
    /// <summary>
    /// 提取错误表
    /// </summary>
    public class ExtractionInvoiceErrorInfo
    {
        /// <summary>
        /// 错误类型
        /// </summary>
        public string errortype { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string appversion { get; set; }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string systemversion { get; set; }

        /// <summary>
        /// 纳税人识别编号
        /// </summary>
        public string sapnsrsbh { get; set; }

        /// <summary>
        /// 厂商代码
        /// </summary>
        public string saptyshdm { get; set; }

        /// <summary>
        /// 软件企业纳税人识别号
        /// </summary>
        public string softwarensrsbh { get; set; }

        /// <summary>
        /// 发票提取软件当前软件版本号
        /// </summary>
        public string softwareVersion { get; set; }

        /// <summary>
        /// 提示消息
        /// </summary>
        public string message { get; set; }

    }
}
