using System.Runtime.InteropServices;
using System.Text;

namespace JalnoVik
{
    /// <summary>
    /// INI文件读写（Windows kernel32 profile API）。
    /// </summary>
    public static class SafeNativeMethods
    {
        [DllImport("kernel32")]
        private static extern uint GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnValue, int size, string filePath);

        [DllImport("kernel32")]
        private static extern uint WritePrivateProfileString(string section, string key, string value, string filePath);

        /// <summary>
        /// 读取节点值，没有时返回默认值。
        /// </summary>
        public static string INIGetStringValue(string filePath, string section, string key, string defaultValue)
        {
            StringBuilder value = new StringBuilder(1024);
            GetPrivateProfileString(section, key, defaultValue, value, value.Capacity, filePath);
            return value.ToString();
        }

        /// <summary>
        /// 写入节点值，文件或节点不存在时创建。
        /// </summary>
        public static void INIWriteValue(string filePath, string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, filePath);
        }
    }
}
