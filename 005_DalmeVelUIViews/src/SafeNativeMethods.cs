using System.Runtime.InteropServices;
using System.Text;

namespace DalmeVel.UI
{
    /// <summary>
    /// INI文件读取（Windows profile API）。
    /// </summary>
    internal static class SafeNativeMethods
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 读取INI文件中section下key的值，没有时返回defaultValue。
        /// </summary>
        internal static string INIGetStringValue(string path, string section, string key, string defaultValue)
        {
            StringBuilder value = new StringBuilder(1024);
            GetPrivateProfileString(section, key, defaultValue, value, value.Capacity, path);
            return value.ToString();
        }
    }
}
