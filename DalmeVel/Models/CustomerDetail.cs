namespace DalmeVel.Models
{
    /// <summary>
    /// 本地客户详细信息（由插件提供）。
    /// </summary>
    public class CustomerDetail
    {
        public string id { get; set; }
        public string name { get; set; }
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
        public string DJZCLXMC { get; set; }
        public string registerDate { get; set; }
        public string startAccountDate { get; set; }
        public string yyzzNo { get; set; }
        public string zzjgDm { get; set; }
        public string zgswjg { get; set; }
        public string zgswjgmc { get; set; }
        public string zdsyzdm { get; set; }
        public string xydj { get; set; }
        public string zzs { get; set; }
        public string sds { get; set; }
        public string xfs { get; set; }
        public string sbzqCode { get; set; }
        public int nsrsflbCode { get; set; }
        public string zsfsCode { get; set; }
        public string yjfsCode { get; set; }
        public string sfhzjnqyCode { get; set; }
        public string hzjnqylxCode { get; set; }
        public string bszzsyxfpCode { get; set; }
        public string fscpyhxcqkCode { get; set; }
        public string fsncphdCode { get; set; }
        public string qyjdclbbCode { get; set; }
        public string qyyytrqzzsCode { get; set; }
        public string sydlqyCode { get; set; }
        public string sysqldseCode { get; set; }
        public string ygzsdksTime { get; set; }
        public string wz_gxkg { get; set; }
        public string wz_taxmanage { get; set; }
        public string sdl_hdfs_yj { get; set; }
        public string other_4 { get; set; }
        public string other_5 { get; set; }
    }
}
