namespace DalmeVel.Models
{
    /// <summary>
    /// 上传客户基础信息的请求参数。
    /// </summary>
    public class CustomerBaseInfoRequest
    {
        public string id { get; set; }
        public string nameShort { get; set; }
        public string address { get; set; }
        public string contact { get; set; }
        public string faxNo { get; set; }
        public string phoneNo { get; set; }
        public string mobilePhone { get; set; }
        public string qq { get; set; }
        public string weixinNo { get; set; }
        public string fwzysx { get; set; }
        public string industry { get; set; }
        public string legalPerson { get; set; }
        public string qylxCode { get; set; }
        public string registerDate { get; set; }
        public string startAccountDate { get; set; }
        public string yyzzNo { get; set; }
        public string zzjgDm { get; set; }
        public string gszgSwfj { get; set; }
        public string gszgswj { get; set; }
        public string gsSgy { get; set; }
    }
}
