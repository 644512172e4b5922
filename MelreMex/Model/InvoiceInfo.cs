using System.Collections.Generic;

namespace MelreMex.Model
{
    /// <summary>
    /// Class InvoiceInfo.
    /// </summary>
    public class InvoiceInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        /// <value>The id.</value>
        public string Id { get; set; }

        /// <summary>
        /// 发票代码
        /// </summary>
        /// <value>The fpdm.</value>
        public string fpdm { get; set; }

        /// <summary>
        /// 发票号码
        /// </summary>
        /// <value>The fphm.</value>
        public string fphm { get; set; }

        /// <summary>
        /// 发票类型
        /// </summary>
        /// <value>The fplx.</value>
        public string fplx { get; set; }

        /// <summary>
        /// 购方名称
        /// </summary>
        /// <value>The gfmc.</value>
        public string gfmc { get; set; }

        /// <summary>
        /// 购方税号
        /// </summary>
        /// <value>The gfsh.</value>
        public string gfsh { get; set; }

        /// <summary>
        /// 购方地址
        /// </summary>
        /// <value>The gfdz.</value>
        public string gfdz { get; set; }

        /// <summary>
        /// 购方银行
        /// </summary>
        /// <value>The gfyh.</value>
        public string gfyh { get; set; }

        /// <summary>
        /// 开票金额
        /// </summary>
        /// <value>The kpje.</value>
        public string kpje { get; set; }

        /// <summary>
        /// 开票税率
        /// </summary>
        /// <value>The kpsl.</value>
        public string kpsl { get; set; }

        /// <summary>
        /// 开票税额
        /// </summary>
        /// <value>The kpse.</value>
        public string kpse { get; set; }

        /// <summary>
        /// 开票日期
        /// </summary>
        /// <value>The kprq.</value>
        public string kprq { get; set; }

        /// <summary>
        /// 收款人
        /// </summary>
        /// <value>The skr.</value>
        public string skr { get; set; }

        /// <summary>
        /// 复核人
        /// </summary>
        /// <value>The fhr.</value>
        public string fhr { get; set; }

        /// <summary>
        /// 开票人
        /// </summary>
        /// <value>The kpr.</value>
        public string kpr { get; set; }

        /// <summary>
        /// 密文
        /// </summary>
        /// <value>The mw.</value>
        public string mw { get; set; }

        /// <summary>
        /// 销方名称
        /// </summary>
        /// <value>The xfmc.</value>
        public string xfmc { get; set; }

        /// <summary>
        /// 销方税号
        /// </summary>
        /// <value>The xfsh.</value>
        public string xfsh { get; set; }

        /// <summary>
        /// 销方地址
        /// </summary>
        /// <value>The xfdz.</value>
        public string xfdz { get; set; }

        /// <summary>
        /// 销方银行
        /// </summary>
        /// <value>The xfyh.</value>
        public string xfyh { get; set; }

        /// <summary>
        /// 开票机号
        /// </summary>
        /// <value>The kpjh.</value>
        public string kpjh { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        /// <value>The bz.</value>
        public string bz { get; set; }

        /// <summary>
        /// 作废标志
        /// </summary>
        /// <value>The zfbz.</value>
        public string zfbz { get; set; }

        /// <summary>
        /// 清单标志
        /// </summary>
        /// <value>The qdbz.</value>
        public string qdbz { get; set; }

        /// <summary>
        /// 账户标示
        /// </summary>
        /// <value>The bill code.</value>
        public string billCode { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        /// <value>The created date.</value>
        public string createdDate { get; set; }


        /// <summary>
        /// 发票状态:
        /// 1绿色区域中的未上传--包括上传失败
        /// 2上传中 
        /// 3已上传-灰色区域中的已找回
        /// </summary>
        /// <value>The status.</value>
        public string status { get; set; }


        /// <summary>
        /// 发票提取日期
        /// </summary>
        /// <value>The extracted date.</value>
        public string extractedDate { get; set; }


        /// <summary>
        /// 发票明细
        /// </summary>
        /// <value>The invoice list.</value>
        public List<InvoiceDetailInfo> invoiceList { get; set; }
    }



}
