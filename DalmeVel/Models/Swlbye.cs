namespace DalmeVel.Models
{
    /// <summary>
    /// 申报初始余额税务类别余额。
    /// </summary>
    public class Swlbye
    {
        public string je { get; set; }
        public string hc { get; set; }
    }
}
