namespace MelreMex.Model
{
    /// <summary>
    /// Class LastExtractionRequest.
    /// </summary>
    public class LastExtractionRequest
    {
        /// <summary>
        /// Gets or sets the nsrsbh.
        /// </summary>
        /// <value>The nsrsbh.</value>
        public string nsrsbh { get; set; }

        /// <summary>
        /// 开票软件类型1增值开#16其他
        /// </summary>
        /// <value>The kprj lx.</value>
        public string kprjLx { get; set; }

        /// <summary>
        /// 上次发票采集日期YYYY-MM-DD
        /// </summary>
        /// <value>The ycfp date.</value>
        public string ycfpDate { get; set; }

        /// <summary>
        /// Gets or sets the sp bh.
        /// </summary>
        /// <value>The sp bh.</value>
        public string spBh { get; set; }

        /// <summary>
        /// Gets or sets the cszs version.
        /// </summary>
        /// <value>The cszs version.</value>
        public string cszsVersion { get; set; }

        /// <summary>
        /// Gets or sets the kprj version.
        /// </summary>
        /// <value>The kprj version.</value>
        public string kprjVersion { get; set; }

        /// <summary>
        /// Gets or sets the os.
        /// </summary>
        /// <value>The os.</value>
        public string os { get; set; }


        /// <summary>
        /// 上票识别状态   0未开启   1已开启   2锁定
        /// </summary>
        /// <value>The spljStatus.</value>
        public string spljStatus { get; set; }

        /// <summary>
        /// 增票张数
        /// </summary>
        /// <value>The zpNum.</value>
        public string zpNum { get; set; }

        /// <summary>
        /// 普票张数
        /// </summary>
        /// <value>The ppNum.</value>
        public string ppNum { get; set; }

        /// <summary>
        /// 电子票张数
        /// </summary>
        /// <value>The dzfpNum.</value>
        public string dzfpNum { get; set; }

        /// <summary>
        /// 机动车张数
        /// </summary>
        /// <value>The jdcfpNum.</value>
        public string jdcfpNum { get; set; }

        /// <summary>
        /// 纳税人机构代码
        /// </summary>
        /// <value>The swjgdm.</value>
        public string swjgdm { get; set; }

        /// <summary>
        /// 纳税人机构名称
        /// </summary>
        /// <value>The swjgmc.</value>
        public string swjgmc { get; set; }
        /// <summary>
        /// 企业登记注册类型
        /// </summary>
        /// <value>The nsrd lx.</value>
        public string nsrdLx { get; set; }

    }
}
