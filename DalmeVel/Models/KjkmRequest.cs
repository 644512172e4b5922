namespace DalmeVel.Models
{
    /// <summary>
    /// 新增会计科目的请求参数。
    /// </summary>
    public class KjkmRequest
    {
        public string parentId { get; set; }
        public string kmMc { get; set; }
        public string yeFx { get; set; }
        public string wldwLx { get; set; }
        public string ztZtxxId { get; set; }
    }
}
