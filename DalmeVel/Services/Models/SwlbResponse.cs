namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 申报初始余额税务类别接口返回参数。
    /// </summary>
    public class SwlbResponse : ResponseBase
    {
        /// <summary>
        /// 申报初始余额税务类别列表。
        /// </summary>
        public List<Swlb> data { get; set; }
    }
}
