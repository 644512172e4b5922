using System.Collections.Generic;

namespace DalmeVel.Models
{
    /// <summary>
    /// 销项发票。
    /// </summary>
    public class Xxfp
    {
        public string userId { get; set; }
        public string fpHm { get; set; }
        public string fpDate { get; set; }
        public string createDate { get; set; }
        public string ssQj { get; set; }
        public string jeHj { get; set; }
        public string seHj { get; set; }
        public string sl { get; set; }
        public string jzjtLx { get; set; }
        public string zfZt { get; set; }
        public string jsLx { get; set; }
        public int number { get; set; }
        public List<MxList> mxList { get; set; }
    }
}
