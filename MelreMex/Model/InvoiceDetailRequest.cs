namespace MelreMex.Model
{
    /// <summary>
    /// Class InvoiceDetailRequest.
    /// </summary>
    public class InvoiceDetailRequest
    {
        /// <summary>
        /// Gets or sets the zt chxx id.
        /// </summary>
        /// <value>The zt chxx id.</value>
        public string ztChxxId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        /// <value>The name.</value>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets the ch mc.
        /// </summary>
        /// <value>The ch mc.</value>
        public string chMc { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        /// <value>The jldw.</value>
        public string jldw { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        /// <value>The dj.</value>
        public string dj { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        /// <value>The num.</value>
        public string num { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        /// <value>The je.</value>
        public string je { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        /// <value>The sl.</value>
        public string sl { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        /// <value>The se.</value>
        public string se { get; set; }

        /// <summary>
        /// Gets or sets the hwlx code.
        /// </summary>
        /// <value>The hwlx code.</value>
        public string hwlxCode { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        /// <value>The sort no.</value>
        public string sortNo { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        /// <value>The ggxh.</value>
        public string ggxh { get; set; }

        /// <summary>
        /// 分类编码
        /// </summary>
        /// <value>The ssfl code.</value>
        public string ssflCode { get; set; }

        /// <summary>
        /// Gets or sets the ssfl version.
        /// </summary>
        /// <value>The ssfl version.</value>
        public string ssflVersion { get; set; }
    }
}
