namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 进项发票接口返回参数。
    /// </summary>
    public class JxfpResponse : ResponseBase
    {
        /// <summary>
        /// 进项发票列表。
        /// </summary>
        public List<Jxfp> data { get; set; }
    }
}
