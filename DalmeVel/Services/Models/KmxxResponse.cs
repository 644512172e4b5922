namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 会计科目接口返回参数。
    /// </summary>
    public class KmxxResponse : ResponseBase
    {
        /// <summary>
        /// 会计科目列表。
        /// </summary>
        public List<SAPKmxx> data { get; set; }
    }
}
