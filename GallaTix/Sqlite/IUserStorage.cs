using GallaTix.Model;

namespace GallaTix.Sqlite
{
    public interface IUserStorage
    {
        /// <summary>
        /// 获取上一次用户信息
        /// </summary>
        /// <returns></returns>
        UserInfo GetLastUser();

        /// <summary>
        ///  更新首次抽取标志
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        bool UpdateFirstExtractionFlag(string userName);

        /// <summary>
        /// 更新安装标志
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        bool UpdateInstallationFlag(string userName);
    }
}
