namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 服务端接口返回参数的公共部分。
    /// </summary>
    public class ResponseBase
    {
        /// <summary>
        /// 是否成功。
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// 提示信息。
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 错误代码。
        /// </summary>
        public string errCode { get; set; }
    }
}
