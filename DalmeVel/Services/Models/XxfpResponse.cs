namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 销项发票接口返回参数。
    /// </summary>
    public class XxfpResponse : ResponseBase
    {
        /// <summary>
        /// 销项发票列表。
        /// </summary>
        public List<Xxfp> data { get; set; }
    }
}
