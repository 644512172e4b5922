namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 获取系统时间接口返回参数。
    /// </summary>
    public class ServerDateResponse : ResponseBase
    {
        /// <summary>
        /// 系统时间。
        /// </summary>
        public ServerDate data { get; set; }

        /// <summary>
        /// 系统时间，yyyyMMdd开头。
        /// </summary>
        public class ServerDate
        {
            public string date { get; set; }
        }
    }
}
