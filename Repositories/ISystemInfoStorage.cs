using DalmeVel.Models;

namespace Repositories
{
    /// <summary>
    /// 系统信息存储库接口
    /// </summary>
    public interface ISystemInfoStorage
    {        
        /// <summary>
        /// 获取系统信息
        /// </summary>
        /// <returns>SystemInfo</returns>
        SystemInfo GetSystemInfo();

        /// <summary>
        /// 创建系统信息
        /// </summary>
        /// <param name="systemInfo">systemInfo</param>
        /// <returns>bool</returns>
        bool Create(SystemInfo systemInfo);

        /// <summary>
        /// 修改系统信息
        /// </summary>
        /// <returns>bool</returns>
        bool Update();

        /// <summary>
        /// 删除系统信息
        /// </summary>
        /// <returns>bool</returns>
        bool Delete();
    }
}
