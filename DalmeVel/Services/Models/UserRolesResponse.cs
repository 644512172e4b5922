namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// 获取用户角色接口返回参数。
    /// </summary>
    public class UserRolesResponse : ResponseBase
    {
        /// <summary>
        /// 用户角色列表。
        /// </summary>
        public List<UserRolesData> data { get; set; }

        /// <summary>
        /// 用户角色。
        /// </summary>
        public class UserRolesData
        {
            public string name { get; set; }
            public string code { get; set; }
        }
    }
}
