namespace DalmeVel.Models
{
    /// <summary>
    /// 征收项目。
    /// </summary>
    public class ZsxmList
    {
        public string bsfs { get; set; }
        public string zsxm { get; set; }
        public string zspm { get; set; }
    }
}
