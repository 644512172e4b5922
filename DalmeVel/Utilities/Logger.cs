using System;
using System.IO;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// 日志类：每天一个文件，写在程序目录的Logger文件夹下。
    /// </summary>
    public static class Logger
    {
        private static readonly object LockHelper = new object();

        /// <summary>
        /// 写日志。
        /// </summary>
        /// <param name="level">日志级别</param>
        /// <param name="message">日志内容</param>
        public static void WriteLog(LogLevel level, string message)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logger");
                lock (LockHelper)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "Obnelix_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // 日志写入失败不影响业务。
            }
        }
    }
}
