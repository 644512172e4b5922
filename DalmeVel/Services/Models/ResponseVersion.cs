namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 升级服务器的版本信息(XML)。
    /// </summary>
    public class ResponseVersion
    {
        /// <summary>
        /// 服务端版本。
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 更新内容。
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 最低可用版本。
        /// </summary>
        public string apiversion { get; set; }

        /// <summary>
        /// 是否强制升级。
        /// </summary>
        public string Forcibly { get; set; }

        /// <summary>
        /// 是否需要升级。
        /// </summary>
        public bool NeedUpgrade { get; set; }
    }
}
