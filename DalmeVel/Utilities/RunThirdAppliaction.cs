using System.Diagnostics;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// 第三方程序运行状态。
    /// </summary>
    public static class RunThirdAppliaction
    {
        /// <summary>
        /// 给定进程名的程序是否正在运行。
        /// </summary>
        public static bool IsRun(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }
    }
}
