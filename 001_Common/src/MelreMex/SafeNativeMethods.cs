using System.Runtime.InteropServices;
using System.Text;

namespace MelreMex
{
    /// <summary>
    /// INI文件读写(System.ini)，通过Windows的配置文件API(kernel32)。
    /// </summary>
    public static class SafeNativeMethods
    {
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern int WritePrivateProfileString(string section, string key, string value, string filePath);

        /// <summary>
        /// 读取INI文件的值，没有时返回def
        /// </summary>
        public static string INIGetStringValue(string filePath, string section, string key, string def)
        {
            StringBuilder value = new StringBuilder(4096);
            GetPrivateProfileString(section, key, def, value, value.Capacity, filePath);
            return value.ToString();
        }

        /// <summary>
        /// 写入INI文件的值
        /// </summary>
        public static void INIWriteValue(string filePath, string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, filePath);
        }
    }
}
