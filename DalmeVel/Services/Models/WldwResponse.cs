namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 往来单位接口返回参数。
    /// </summary>
    public class WldwResponse : ResponseBase
    {
        /// <summary>
        /// 往来单位列表。
        /// </summary>
        public List<SAPWldw> data { get; set; }
    }
}
