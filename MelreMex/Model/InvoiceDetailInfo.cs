namespace MelreMex.Model
{
    /// <summary>
    /// Class InvoiceDetailInfo.
    /// </summary>
    public class InvoiceDetailInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        /// <value>The id.</value>
        public string id { get; set; }

        /// <summary>
        /// 发票主键
        /// </summary>
        /// <value>The invoice id.</value>
        public string invoiceId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        /// <value>The spbm.</value>
        public string spbm { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        /// <value>The spmc.</value>
        public string spmc { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        /// <value>The spgg.</value>
        public string spgg { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        /// <value>The spdw.</value>
        public string spdw { get; set; }

        /// <summary>
        /// Gets or sets the spsm.
        /// </summary>
        /// <value>The spsm.</value>
        public string spsm { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        /// <value>The spsl.</value>
        public string spsl { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        /// <value>The spslv.</value>
        public string spslv { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        /// <value>The spje.</value>
        public string spje { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        /// <value>The spse.</value>
        public string spse { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        /// <value>The spdj.</value>
        public string spdj { get; set; }

        /// <summary>
        /// Gets or sets the hsjbj.
        /// </summary>
        /// <value>The hsjbj.</value>
        public string hsjbj { get; set; }

        /// <summary>
        /// Gets or sets the zkhbj.
        /// </summary>
        /// <value>The zkhbj.</value>
        public string zkhbj { get; set; }

        /// <summary>
        /// 分类编码
        /// </summary>
        /// <value>The flbm.</value>
        public string flbm { get; set; }

        /// <summary>
        /// 明细序号
        /// </summary>
        /// <value>The fpmxxh.</value>
        public string fpmxxh { get; set; }
    }
}
