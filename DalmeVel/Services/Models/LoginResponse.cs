namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 登录接口返回参数。
    /// </summary>
    public class LoginResponse : ResponseBase
    {
        /// <summary>
        /// 登录数据。
        /// </summary>
        public LoginData data { get; set; }

        /// <summary>
        /// 登录数据。
        /// </summary>
        public class LoginData
        {
            public string token { get; set; }
            public string mtNo { get; set; }
            public string curuserId { get; set; }
        }
    }
}
