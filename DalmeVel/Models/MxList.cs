namespace DalmeVel.Models
{
    /// <summary>
    /// 发票明细。
    /// </summary>
    public class MxList
    {
        public string name { get; set; }
        public string fpHm { get; set; }
        public string fpDate { get; set; }
        public string ssQj { get; set; }
        public string zjZjxxId { get; set; }
        public string zfZt { get; set; }
        public string jsLx { get; set; }
        public string dj { get; set; }
        public string num { get; set; }
        public string je { get; set; }
        public string se { get; set; }
        public string sl { get; set; }
        public string jshj { get; set; }
    }
}
