namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 获取中介机构信息接口返回参数。
    /// </summary>
    public class ZjjgInfoResponse : ResponseBase
    {
        /// <summary>
        /// 中介机构信息。
        /// </summary>
        public ZjjgInfo data { get; set; }

        /// <summary>
        /// 中介机构信息。
        /// </summary>
        public class ZjjgInfo
        {
            /// <summary>
            /// 合作性质。
            /// </summary>
            public string hzxz { get; set; }
        }
    }
}
