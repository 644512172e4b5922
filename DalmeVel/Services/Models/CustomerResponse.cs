namespace DalmeVel.Services.Models
{
    using DalmeVel.Models;

    /// <summary>
    /// 客户信息接口返回参数。
    /// </summary>
    public class CustomerResponse : ResponseBase
    {
        /// <summary>
        /// 客户。
        /// </summary>
        public Customer data { get; set; }
    }
}
