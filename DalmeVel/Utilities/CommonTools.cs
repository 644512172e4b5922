using System.Security.Cryptography;
using System.Text;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// 通用工具类。
    /// </summary>
    public static class CommonTools
    {
        /// <summary>
        /// 16位MD5：32位小写MD5的第9到24位。
        /// </summary>
        public static string MD5Encrypt16(string input, Encoding encoding)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(encoding.GetBytes(input)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString().Substring(8, 16);
            }
        }
    }
}
