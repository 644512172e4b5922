using System.Collections.Generic;

namespace MelreMex.Model
{
    /// <summary>
    /// Class InvoiceRequest.
    /// </summary>
    public class InvoiceRequest
    {
        /// <summary>
        /// 纳税人信息id（必填）
        /// </summary>
        /// <value>The zt zt XX id.</value>
        public string ztZtxxId { get; set; }

        /// <summary>
        /// 发票代码（必填）
        /// </summary>
        /// <value>The fp dm.</value>
        public string fpDm { get; set; }

        /// <summary>
        /// 发票号码（必填）
        /// </summary>
        /// <value>The fp hm.</value>
        public string fpHm { get; set; }

        /// <summary>
        /// 发票类型编码（必填）
        /// </summary>
        /// <value>The fplx code.</value>
        public string fplxCode { get; set; }

        /// <summary>
        /// 发票日期
        /// </summary>
        /// <value>The fp date.</value>
        public string fpDate { get; set; }

        /// <summary>
        /// 价额合计（必填）
        /// </summary>
        /// <value>The je hj.</value>
        public string jeHj { get; set; }
        /// <summary>
        /// 税额合计（必填）
        /// </summary>
        /// <value>The se hj.</value>
        public string seHj { get; set; }

        /// <summary>
        /// 价增结统类型（必填）
        /// </summary>
        /// <value>The jzjt lx.</value>
        public string jzjtLx { get; set; }

        /// <summary>
        /// 录入类型（必填）
        /// </summary>
        /// <value>The lr lx.</value>
        public string lrLx { get; set; }

        /// <summary>
        /// 所属期（必填）
        /// </summary>
        /// <value>The ss qj.</value>
        public string ssQj { get; set; }

        /// <summary>
        /// 发票份数
        /// </summary>
        /// <value>The fp count.</value>
        public int fpCnt { get; set; }

        /// <summary>
        /// 购方名称
        /// </summary>
        /// <value>The gf mc.</value>
        public string gfMc { get; set; }

        /// <summary>
        /// 购方识别号
        /// </summary>
        /// <value>The gf sbh.</value>
        public string gfSbh { get; set; }

        /// <summary>
        /// 页码（必填）
        /// </summary>
        /// <value>The index of the page.</value>
        public int pageIndex { get; set; }

        /// <summary>
        /// 页面大小（必填）
        /// </summary>
        /// <value>The size of the page.</value>
        public int pageSize { get; set; }

        /// <summary>
        /// 登记信息ID
        /// </summary>
        /// <value>The dj djxx.</value>
        public string djDjxxId { get; set; }

        /// <summary>
        /// 主题单号（必填）
        /// </summary>
        /// <value>The ztdh.</value>
        public string ztdh { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        /// <value>The pz no.</value>
        public string pzNo { get; set; }

        /// <summary>
        /// 发票种类（必填）
        /// </summary>
        /// <value>The fplx list.</value>
        public List<string> fplxList { get; set; }

        /// <summary>
        /// 销方识别号
        /// </summary>
        /// <value>The xf sbh.</value>
        public string xfSbh { get; set; }

        /// <summary>
        /// 销方名称
        /// </summary>
        /// <value>The xf mc.</value>
        public string xfMc { get; set; }

        /// <summary>
        /// 作废状态
        /// </summary>
        /// <value>The zf zt.</value>
        public string zfZt { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        /// <value>The mx list.</value>
        public List<InvoiceDetailRequest> mxList { get; set; }
    }
}
