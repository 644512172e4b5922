namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// 实名绑定接口返回参数。
    /// </summary>
    public class QyzInfoResponse : ResponseBase
    {
        /// <summary>
        /// 数据。
        /// </summary>
        public List<QyzInfo> data { get; set; }
    }

    /// <summary>
    /// 实名绑定接口（提取未完成账套）返回参数。
    /// </summary>
    public class QyzInfoHaveZtResponse : ResponseBase
    {
        /// <summary>
        /// 数据。
        /// </summary>
        public Data data { get; set; }
    }

    /// <summary>
    /// 实名绑定接口（提取未完成账套）返回参数 data。
    /// </summary>
    public class Data
    {
        /// <summary>
        /// 列表。
        /// </summary>
        public List<QyzInfo> list { get; set; }
    }

    /// <summary>
    /// 实名绑定接口（提取未完成账套）列表。
    /// </summary>
    public class QyzInfo
    {
        /// <summary>
        /// 客户ID。
        /// </summary>
        public string khxxId { get; set; }

        /// <summary>
        /// 客户名称。
        /// </summary>
        public string khMc { get; set; }

        /// <summary>
        /// 客户编号。
        /// </summary>
        public string khBh { get; set; }

        /// <summary>
        /// 未报户数。
        /// </summary>
        public string wbhs { get; set; }

        /// <summary>
        /// 账套ID。
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 当前所属年。
        /// </summary>
        public string currYear { get; set; }

        /// <summary>
        /// 当前所属月。
        /// </summary>
        public string currMonth { get; set; }

        /// <summary>
        /// 开始年。
        /// </summary>
        public string startYear { get; set; }

        /// <summary>
        /// 开始月。
        /// </summary>
        public string startMonth { get; set; }

        /// <summary>
        /// 纳税人识别号。
        /// </summary>
        public string KhxxNsrsbh { get; set; }

        /// <summary>
        /// 纳税人税号。
        /// </summary>
        public string KhxxTyshdm { get; set; }
    }
}
