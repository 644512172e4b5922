using DalmeVel.Models;
using System.Collections.Generic;

namespace Repositories
{
    /// <summary>
    /// 客户存储库接口
    /// </summary>
    public interface ICustomerStorage
    {
        #region 成员

        /// <summary>
        /// 获取全部客户信息的集合
        /// </summary>
        /// <returns>全部客户信息的集合</returns>
        List<Customer> GetAllCustomers();

        /// <summary>
        /// 获取指定id的客户信息
        /// </summary>
        /// <param name="id">客户id</param>
        /// <returns>客户信息</returns>
        Customer GetCustomerByID(string id);
              
        /// <summary>
        /// 创建客户
        /// </summary>
        /// <param name="customer">客户</param>
        /// <returns>bool</returns>
        bool Create(Customer customer);

        /// <summary>
        /// 修改客户
        /// </summary>
        /// <param name="customer">客户</param>
        /// <returns>bool</returns>
        bool Update(Customer customer);

        /// <summary>
        /// 删除客户
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>bool</returns>
        bool Delete(string id);

        #endregion
    }
}
