/*
 * Loads a plugin assembly from the current working directory and stores, in the static Manager
 * field, an instance of a type in it that implements Repositories.IRepositoriesManager.
 * InitialSQLiteDB reads that field for extra table scripts and column checks.
 */
using System;
using System.IO;
using System.Reflection;
using DalmeVel.Utilities;

namespace Repositories
{
    /// <summary>
    /// 插件管理类
    /// </summary>
    internal class RepositoriesManager
    {
        private const string LOG_TAG = "Repositories,RepositoriesManager,LoadRepositoriesPlugin";
        private const string INTERFACE_TAG = "Repositories.IRepositoriesManager";
        /// <summary>
        /// 插件管理接口
        /// </summary>
        public static IRepositoriesManager Manager;

        /// <summary>
        /// 加载插件
        /// </summary>
        public static void LoadRepositoriesPlugin(string assemblyName)
        {
            try
            {
                Assembly assembly = Assembly.LoadFile(Path.Combine(Environment.CurrentDirectory, assemblyName));
                Type[] types = assembly.GetTypes();
                foreach (var type in types)
                {
                    // Types are matched by full interface name and each matching type is
                    // instantiated in turn, so the last one wins. A load failure is only logged
                    // and leaves Manager as it was.
                    if (type.GetInterface(INTERFACE_TAG) != null)
                    {
                        Manager = (IRepositoriesManager)Activator.CreateInstance(type);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, LOG_TAG + ex.Message);
            }
        }
    }
}
