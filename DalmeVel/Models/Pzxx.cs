namespace DalmeVel.Models
{
    /// <summary>
    /// 凭证信息。
    /// </summary>
    public class Pzxx
    {
        public string kjQj { get; set; }
    }
}
