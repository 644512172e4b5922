namespace DalmeVel.Services.Models
{
    using DalmeVel.Models;

    /// <summary>
    /// 账套信息接口返回参数。
    /// </summary>
    public class ZtInfoResponse : ResponseBase
    {
        /// <summary>
        /// 账套信息。
        /// </summary>
        public Ztinfo data { get; set; }
    }
}
