using System.Runtime.Serialization.Json;

namespace Common.Model
{
    /// <summary>
    /// 登录 和 退出
    /// </summary>
    public class LoginLogInfo
    {

        /// <summary>
        ///客户端版本 
        /// </summary>
        public string appversion { get; set; }
        /// <summary>
        ///开票软件版本
        /// </summary>
        public string skpversion { get; set; }
        /// <summary>
        /// 发票提取服务版本
        /// </summary>
        public string jspversion { get; set; }
        /// <summary>
        /// 物理地址
        /// </summary>
        public string mac { get; set; }
        /// <summary>
        /// 电脑名
        /// </summary>
        public string pcname { get; set; }
    }
}
