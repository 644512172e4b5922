namespace Common.Model
{
    /// <summary>
    /// 发票库存
    /// </summary>
    public class FpkcInfo
    {
        /// <summary>
        /// 增票余张
        /// </summary>
        public string zpNum { get; set; }

        /// <summary>
        /// 普票余张
        /// </summary>
        public string ppNum { get; set; }
        /// <summary>
        /// 电子发票余张
        /// </summary>
        public string dzfpNum { get; set; }


        /// <summary>
        /// 机动车发票余张
        /// </summary>
        public string jdcfpNum { get; set; }
    }
}
