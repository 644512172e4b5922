using System.Collections.Generic;

namespace DalmeVel.Models
{
    /// <summary>
    /// 上传客户税种核定信息的请求参数。
    /// </summary>
    public class SzxxRequest
    {
        public string ywfw_code { get; set; }
        public string zzsnsrrdlx_code { get; set; }
        public string nblb_code { get; set; }
        public string jwsdyjnskdkff_code { get; set; }
        public string cwbblx_code { get; set; }
        public string zfjglx_code { get; set; }
        public string yylx_code { get; set; }
        public string fscpyhxcqk_code { get; set; }
        public string sydlqy_code { get; set; }
        public string bszzsyxfp_code { get; set; }
        public string qyyytrqzzs_code { get; set; }
        public string qyjdclbb_code { get; set; }
        public string fsncphd_code { get; set; }
        public string sysqldse_code { get; set; }
        public string syysfwce_code { get; set; }
        public string ygzsdks_time { get; set; }
        public string nsrsflb_code { get; set; }
        public string zsfs_code { get; set; }
        public string yjfs_code { get; set; }
        public string sfhzjnqy_code { get; set; }
        public string hdzsff_code { get; set; }
        public string ynssdejsfs_code { get; set; }
        public string hzjnqylx_code { get; set; }
        public List<ZsxmList> zsxmList { get; set; }
    }
}
