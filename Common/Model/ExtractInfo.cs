namespace Common.Model
{
    /// <summary>
    /// Members carry no explicit values, so they number 0 to 5 in declared order; inserting or
    /// reordering members changes those numbers. LOCKMORETHAN3 is a separate case from a single
    /// LOCKFAIL.
    /// </summary>
    public enum ExtractionErrorType
    {
        /// <summary>
        /// 开票软件离线
        /// </summary>
        SOFTWAREOFFLINE,


        /// <summary>
        /// 税盘离线
        /// </summary>
        DISKOFFLINE,


        /// <summary>
        /// 授权失败
        /// </summary>
        AUTHORIZEDFAILE,


        /// <summary>
        /// 企业纳税人识别号不一致
        /// </summary>
        NRSSBHDIFF,


        /// <summary>
        /// 软件应用锁定失败
        /// </summary>
        LOCKFAIL,


        /// <summary>
        /// 软件应用锁定次数超过3次
        /// </summary>
        LOCKMORETHAN3
    }

    /// <summary>
    /// 提取信息
    /// </summary>
    public class ExtractInfo
    {
        /// <summary>
        /// 发票类型
        /// </summary>
        public string fplx { get; set; }
        /// <summary>
        /// 发票份数
        /// </summary>
        public int number { get; set; }

        /// <summary>
        /// 发票总金额（不含税）
        /// </summary>
        public decimal totalkpje { get; set; }

        /// <summary>
        /// 发票总税额
        /// </summary>
        public decimal totalkpse { get; set; }

        /// <summary>
        /// 发票名称
        /// </summary>
        public string name { get; set; }

    }
}
