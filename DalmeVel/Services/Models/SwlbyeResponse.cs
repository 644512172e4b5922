namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 申报初始余额税务类别余额接口返回参数。
    /// </summary>
    public class SwlbyeResponse : ResponseBase
    {
        /// <summary>
        /// 申报初始余额税务类别余额列表。
        /// </summary>
        public List<Swlbye> data { get; set; }
    }
}
