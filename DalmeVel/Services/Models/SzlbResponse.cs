namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 申报初始余额项目接口返回参数。
    /// </summary>
    public class SzlbResponse : ResponseBase
    {
        /// <summary>
        /// 申报初始余额项目列表。
        /// </summary>
        public List<Szlb> data { get; set; }
    }
}
