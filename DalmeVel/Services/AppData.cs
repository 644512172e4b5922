/*
 * Holds process-wide state as static members: server addresses read from application settings with
 * fixed fallbacks, the signed-in user's details and token, update information, key strings, and
 * two lookup tables from error code to message. A value set by any caller is seen by every other
 * caller, because nothing here is held per instance. The static constructor fills both tables with
 * the same code keys. ErrorCodesForDev keeps the underlying cause for each code, while ErrorCodes
 * gives the text meant for display.
 */
using DalmeVel.Services.Models;
using System.Collections.Generic;
using System.Configuration;

namespace DalmeVel.Services
{
    public static class AppData
    {
        /// <summary>
        /// Keyed by the same codes as ErrorCodes, but it stores the underlying cause rather than
        /// the text shown to users.
        /// </summary>
        public static Dictionary<string, string> ErrorCodesForDev = new Dictionary<string, string>();

        /// <summary>
        /// 错误代码。
        /// </summary>
        public static Dictionary<string, string> ErrorCodes = new Dictionary<string, string>();

        /// <summary>
        /// Backed by a field initialised from the serverVersionUrl setting, so calling the setter
        /// overrides the configured value for the rest of the process.
        /// </summary>
        public static string ServerVersionUrl
        {
            get { return serverVersionUrl; }
            set { serverVersionUrl = value; }
        }

        /// <summary>
        /// Backed by a field read from the serverDownLoadUrl setting, with a fixed fallback used
        /// when that key is absent.
        /// </summary>
        public static string ServerDownLoadUrl
        {
            get { return serverDownLoadUrl; }
            set { serverDownLoadUrl = value; }
        }

        /// <summary>
        /// ServerVersion and LocalVersion are plain auto-properties that start as null; no code
        /// here compares them.
        /// </summary>
        public static string ServerVersion { get; set; }

        public static string LocalVersion { get; set; }

        /// <summary>
        /// Read from the baseUrl setting when that key is present; otherwise a fixed fallback
        /// address is used.
        /// </summary>
        public static string BaseUrl
        {
            get { return baseUrl; }
            set { baseUrl = value; }
        }

        public static string Token { get; set; }

        public static string UserName { get; set; }

        public static string UserID { get; set; }

        public static string UserFullName { get; set; }

        public static string MobilePhone { get; set; }

        public static string PassWord { get; set; }

        public static string CustomerName { get; set; }

        /// <summary>
        /// Falls back to a fixed default when no tax period has been stored or it was set to null
        /// or an empty string, so assigning null restores the default.
        /// </summary>
        public static string TaxDate
        {
            get
            {
                // 未设置税期时使用默认税期。
                var default_taxDate = "201505";
                if (!string.IsNullOrEmpty(taxDate))
                {
                    default_taxDate = taxDate;
                }
                return default_taxDate;
            }
            set { taxDate = value; }
        }

        /// <summary>
        /// Flags whether the in-progress filing page is showing; it reads false until something
        /// sets it.
        /// </summary>
        public static bool IsSbChecking
        {
            get { return isSbchecking; }
            set { isSbchecking = value; }
        }

        public static string VersionText { get; set; }

        public static string GUID { get; set; }

        public static string MtNo { get; set; }

        public static bool IsForcibly
        {
            get { return isForcibly; }
            set { isForcibly = value; }
        }

        public static string VersionContent { get; set; }

        /// <summary>
        /// Null until assigned; IsExistsUserRole handles the null case without throwing.
        /// </summary>
        public static List<UserRole> UserRole { get; set; }

        public static ZjjgInfoResponse.ZjjgInfo ZjjgInfo { get; set; }

        /// <summary>
        /// Returns true when UserRole holds an entry equal to role. A null list or an empty list
        /// returns false.
        /// </summary>
        public static bool IsExistsUserRole(UserRole role) {
            // For a null list the null-conditional Count gives null, and null > 0 is false, so
            // both the null case and the empty case skip the loop.
            if (UserRole?.Count>0)
            {
                foreach (var i in UserRole)
                {
                    if (i == role)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Because this is a const, its value is compiled into every assembly that reads it, so
        /// changing it requires rebuilding those callers as well.
        /// </summary>
        public const string Salt = "[SALT_PLACEHOLDER]";

        /// <summary>
        /// Runs once, before any member is first used. Dictionary.Add throws on a repeated key, so
        /// each code may appear only once per table; a duplicate would make the whole type fail to
        /// initialise with a TypeInitializationException.
        /// </summary>
        static AppData()
        {
            ErrorCodesForDev.Add("00020000001", "该服务不存在");
            ErrorCodesForDev.Add("00020000002", "系统内部错误");
            ErrorCodesForDev.Add("00020000003", "需要的参数不存在");
            ErrorCodesForDev.Add("00020000004", "参数JSON转换错误");
            ErrorCodesForDev.Add("00020000005", "token已过期");
            ErrorCodesForDev.Add("00020000006", "修改对象不存在");
            ErrorCodesForDev.Add("00020000007", "渠道不存在");
            ErrorCodesForDev.Add("00020000008", "token无效");
            ErrorCodesForDev.Add("00020000009", "自定义错误");
            ErrorCodesForDev.Add("00020000010", "参数Int转换错误");
            ErrorCodesForDev.Add("00020000011", "参数验证");
            ErrorCodesForDev.Add("00020000012", "逻辑验证");
            ErrorCodesForDev.Add("00020020001", "中介部门信息不存在");
            ErrorCodesForDev.Add("00020020002", "账套信息不存在");

            // Most internal failures map to the same busy message, while expired and invalid
            // tokens get messages that ask the user to log in again or check their user details.
            ErrorCodes.Add("00020000001", "该服务不存在");
            ErrorCodes.Add("00020000002", "服务器繁忙");
            ErrorCodes.Add("00020000003", "服务器繁忙");
            ErrorCodes.Add("00020000004", "服务器繁忙");
            ErrorCodes.Add("00020000005", "服务已过期，请重新登录");
            ErrorCodes.Add("00020000006", "服务器繁忙");
            ErrorCodes.Add("00020000007", "服务器繁忙");
            ErrorCodes.Add("00020000008", "用户异常，请确认用户信息");
            ErrorCodes.Add("00020000009", "服务器繁忙");
            ErrorCodes.Add("00020000010", "服务器繁忙");
            ErrorCodes.Add("00020000011", "服务器繁忙");
            ErrorCodes.Add("00020000012", "服务器繁忙");
            ErrorCodes.Add("00020020001", "中介部门信息不存在");
            ErrorCodes.Add("00020020002", "账套信息不存在");
        }

        /// <summary>
        /// 升级服务器端版本地址，升级发布的时候修改
        /// </summary>
        private static string serverVersionUrl = ConfigurationManager.AppSettings["serverVersionUrl"] ?? "https://update.example/download/FtspWindowsClient_Init_Installer.xml";
        /// <summary>
        /// 升级服务器文件地址，升级发布的时候修改
        /// </summary>
        private static string serverDownLoadUrl = ConfigurationManager.AppSettings["serverDownLoadUrl"] ?? "https://update.example/download/FtspWindowsClient_Init_Installer.zip";
        /// <summary>
        /// 服务端地址。
        /// </summary>
        private static string baseUrl = ConfigurationManager.AppSettings["baseUrl"] ?? "https://api-dev.example/api/";

        /// <summary>
        /// RSA公钥。
        /// </summary>
        public const string PublicKeyRSA = @"<RSAKeyValue><Modulus>o065HGB8R9/Ix/5azBsKlmxYXXZH+9rNT/efHB5IwONvZ9iyAeaJAgupNhDhikRLEYuKHU9KTY8hFfal5A3jP2Wt/4T5X0tugBxqVRDYAF0u4zuJdPTYBImVhQna+8ALT5i+a48BSD+LM1Kj6Vmmt+4u28POZ6vwu7ZAGEmMwI2L5m3On7DIb4QaHYa/MAdXAfbibC2gxchZ0U32rmU7DiNJfoNPcoNcyhtuS706fi0TS+xI6HkFQB/FV9QhPdZFoUGIEIwUzJhbCxwLmKo++YSiPZxQf51kRMLhYvcQsJR5gJw1gzLoxgfBn3GsDDAloo4e8PE0iWBRfsGCFBI2jQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// RSA私钥。
        /// </summary>
        public const string PrivateKeyRSA = @"<RSAKeyValue>RSA_PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>";
        /// <summary>
        /// 是否强制下载。
        /// </summary>
        private static bool isForcibly = false;

        /// <summary>
        /// 税期。
        /// </summary>
        private static string taxDate;

        /// <summary>
        /// 申报中进度页面
        /// </summary>
        private static bool isSbchecking = false;     

        /// <summary>
        /// This field is static and shared, and any code can replace it. It holds the client's
        /// main window; it is typed object so that the class loads where WPF is absent.
        /// </summary>
        public static object CenterWindow;
    }
}
