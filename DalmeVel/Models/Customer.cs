namespace DalmeVel.Models
{
    /// <summary>
    /// 客户。
    /// </summary>
    public class Customer
    {
        public string id { get; set; }
        public string name { get; set; }
        public string gsswdjNo { get; set; }
        public string code { get; set; }
        public bool ExistInLocal { get; set; }
        public string IsApplyByNetwork { get; set; }
        public string QcyeState { get; set; }
        public string JxfpState { get; set; }
        public string XxfpState { get; set; }
        public string SbState { get; set; }
        public string KhxxState { get; set; }
        public string TaxDate { get; set; }
    }
}
