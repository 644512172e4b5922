using DalmeVel.Models;
using System.Collections.Generic;

namespace Repositories
{
    /// <summary>
    /// 用户存储库接口
    /// </summary>
    public interface IUserStorage
    {
        /// <summary>
        /// 获取全部用户信息的集合
        /// </summary>
        /// <returns>全部用户信息的集合</returns>
        List<User> GetAllUsers();

        /// <summary>
        /// 获取指定登陆帐号的用户信息
        /// </summary>
        /// <param name="loginName">登陆名</param>
        /// <returns>指定登陆帐号的用户信息</returns>
        User GetUserByLoginName(string loginName);
              
        /// <summary>
        /// 创建用户
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns>bool</returns>
        bool Create(User user);

        /// <summary>
        /// 修改用户
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns>bool</returns>
        bool Update(User user);

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="loginName">登录名</param>
        /// <returns>bool</returns>
        bool Delete(string loginName);
    }
}
