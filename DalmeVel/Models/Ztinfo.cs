namespace DalmeVel.Models
{
    /// <summary>
    /// 账套信息。
    /// </summary>
    public class Ztinfo
    {
        public string kjzdCode { get; set; }
        public string isSync { get; set; }
        public int tbZt { get; set; }
        public string startYear { get; set; }
        public string startMonth { get; set; }
        public string currYear { get; set; }
        public string currMonth { get; set; }
        public bool IsIncrement { get; set; }
        public bool IsCheckout { get; set; }
    }
}
