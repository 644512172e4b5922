using System;
using DalmeVel.Utilities;
using Microsoft.Win32;

namespace GallaTix
{
    /// <summary>
    /// 日志与开机启动。
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 写日志（程序目录Logger文件夹）。
        /// </summary>
        public static void WriteLog(string message, Exception ex = null)
        {
            if (ex == null)
            {
                Logger.WriteLog(LogLevel.Info, message);
            }
            else
            {
                Logger.WriteLog(LogLevel.Error, message + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// 设置或取消开机自动运行（当前用户的Run注册表项）。
        /// </summary>
        public static void RunWhenStart(bool started, string name, string path)
        {
            try
            {
                using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (started)
                    {
                        run.SetValue(name, path);
                    }
                    else
                    {
                        run.DeleteValue(name, false);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("设置开机启动失败：", ex);
            }
        }
    }
}
