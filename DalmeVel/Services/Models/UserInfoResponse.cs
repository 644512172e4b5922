namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 获取用户信息接口返回参数。
    /// </summary>
    public class UserInfoResponse : ResponseBase
    {
        /// <summary>
        /// 用户信息。
        /// </summary>
        public UserInfo data { get; set; }

        /// <summary>
        /// 用户信息。
        /// </summary>
        public class UserInfo
        {
            public string userName { get; set; }
            public string mobilePhone { get; set; }
            public string loginCount { get; set; }
        }
    }
}
