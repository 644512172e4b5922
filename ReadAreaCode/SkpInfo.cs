namespace ReadAreaCode
{
    public class SkpInfo
    {
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string nsrsbh { get; set; }
        /// <summary>
        /// 税控盘编号
        /// </summary>
        public string skpbh { get; set; }
        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string nsrmc { get; set; }
        /// <summary>
        /// 主管国税机关代码
        /// </summary>
        public string swjgdm { get; set; }
        /// <summary>
        /// 主管国税机关名称
        /// </summary>
        public string swjgmc { get; set; }
        /// <summary>
        /// 纳税人类型
        /// </summary>
        public string nsrlx { get; set; }
        /// <summary>
        /// 返回码
        /// </summary>
        public string returncode { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string returnmsg { get; set; }
    }
}
