namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;

    /// <summary>
    /// 客户同步接口返回参数。
    /// </summary>
    public class SyncCustomerResponse : ResponseBase
    {
        /// <summary>
        /// 客户分页数据。
        /// </summary>
        public CustomerList data { get; set; }

        /// <summary>
        /// 客户分页数据。
        /// </summary>
        public class CustomerList
        {
            public List<Customer> list { get; set; }
            public int total { get; set; }
        }
    }
}
