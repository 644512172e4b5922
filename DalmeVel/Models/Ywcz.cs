namespace DalmeVel.Models
{
    /// <summary>
    /// 业务操作。
    /// </summary>
    public class Ywcz
    {
        public string url { get; set; }
    }
}
