namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// 证件信息接口返回参数。
    /// </summary>
    public class ZjInfoResponse : ResponseBase
    {
        /// <summary>
        /// 数据。
        /// </summary>
        public ZjInfoData data { get; set; }
    }

    /// <summary>
    /// 证件信息接口返回参数data。
    /// </summary>
    public class ZjInfoData
    {
        /// <summary>
        /// 列表。
        /// </summary>
        public List<ZjInfo> list { get; set; }
    }

    /// <summary>
    /// 证件信息接口返回参数data列表。
    /// </summary>
    public class ZjInfo
    {
        /// <summary>
        /// ID主键。
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 证件编码。
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 证件名称。
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 增值税纳税人类型。
        /// </summary>
        public string zzsnslx { get; set; }
    }
}
