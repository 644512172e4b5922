using System.Collections.Generic;

namespace DalmeVel.Models
{
    /// <summary>
    /// 进项发票。
    /// </summary>
    public class Jxfp
    {
        public string ztZtxxId { get; set; }
        public string rzZt { get; set; }
        public string rzQj { get; set; }
        public string dkQj { get; set; }
        public string ssQj { get; set; }
        public string fpDate { get; set; }
        public string jeHj { get; set; }
        public string seHj { get; set; }
        public string sl { get; set; }
        public List<MxList> mxList { get; set; }
    }
}
