namespace DalmeVel.Models
{
    /// <summary>
    /// 会计科目。
    /// </summary>
    public class SAPKmxx
    {
        public string id { get; set; }
        public string kmMc { get; set; }
        public string yeFx { get; set; }
        public string wldwKind { get; set; }
    }
}
