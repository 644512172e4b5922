namespace DalmeVel.Models
{
    /// <summary>
    /// 申报结果。
    /// </summary>
    public class Sbjg
    {
        public string sbbz { get; set; }
        public string hkbz { get; set; }
    }
}
