using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Common.Model;
using DalmeVel.Utilities;
using MelreMex.Model;
using MelreMex.NetworkService;
using MelreMex.Sqlite;
using ReadAreaCode;

namespace MelreMex
{
    /// <summary>
    /// 发票提取服务的工具类
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 发票类型代码：1增值税专用发票 2增值税普通发票 3增值税电子普通发票 4机动车销售统一发票 7定额发票
        /// </summary>
        private static readonly Dictionary<int, string> InvoiceTypes = new Dictionary<int, string>
        {
            { 1, "010001" }, { 2, "010002" }, { 3, "010003" }, { 4, "010004" }, { 7, "010007" }
        };

        /// <summary>
        /// 已安装的开票软件路径
        /// </summary>
        public static List<SoftwarePathInfo> SoftwarePaths { get; set; } = new List<SoftwarePathInfo>();

        /// <summary>
        /// 写运行日志
        /// </summary>
        public static void WriteLog(string message)
        {
            Logger.WriteLog(LogLevel.Info, message);
        }

        /// <summary>
        /// 初始化开票软件信息：在配置的开票软件目录(AppData.InvoiceSoftwarePaths)下找出已安装的开票软件并存入
        /// invoices_software_path，读回SoftwarePaths，再检查在线的税控盘。
        /// 金税盘版(JSP)：目录\税号.扩展名\bin\cc3268.dll；税控盘版(SKP)：目录\税号\*.dat。
        /// </summary>
        public static void InitKprjInfo()
        {
            List<SoftwarePathInfo> paths = new List<SoftwarePathInfo>();
            foreach (string folder in AppData.InvoiceSoftwarePaths.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DirectoryInfo directory = new DirectoryInfo(folder);
                if (!directory.Exists)
                {
                    continue;
                }
                foreach (DirectoryInfo sub in directory.GetDirectories())
                {
                    int dot = sub.Name.IndexOf('.');
                    if (dot > 0 && File.Exists(Path.Combine(sub.FullName, "bin", "cc3268.dll")))
                    {
                        paths.Add(new SoftwarePathInfo { path = folder, sh = sub.Name.Substring(0, dot), extension = sub.Name.Substring(dot + 1), kprjLx = "1" });
                    }
                    else if (sub.GetFiles("*.dat").Length > 0)
                    {
                        paths.Add(new SoftwarePathInfo { path = folder, sh = sub.Name, extension = "dat", kprjLx = "2" });
                    }
                }
            }
            ISoftwarePathStorage storage = DALSQLiteFactory.Instance.CreateSoftwarePathStorage();
            if (paths.Count > 0)
            {
                storage.Create(paths);
            }
            SoftwarePaths = storage.GetSoftwarePaths();
            SkpOnlineCheck();
        }

        /// <summary>
        /// 是否有开票软件路径：读回已存的路径，isRefresh时先重新初始化
        /// </summary>
        public static bool IsExistedInvoiceSoftwarePath(bool isRefresh)
        {
            if (isRefresh)
            {
                InitKprjInfo();
            }
            SoftwarePaths = DALSQLiteFactory.Instance.CreateSoftwarePathStorage().GetSoftwarePaths();
            return SoftwarePaths.Count > 0;
        }

        /// <summary>
        /// 检查税控盘是否在线：在线时NsrsbhOnLine为其税号，否则为空串
        /// </summary>
        public static void SkpOnlineCheck()
        {
            SkpInfo skpInfo = ReadSkp.SKPXXCX();
            AppData.NsrsbhOnLine = skpInfo != null && skpInfo.returncode == "0" ? skpInfo.nsrsbh : string.Empty;
        }

        /// <summary>
        /// 票据识别图片路径：pjsb_path中保存的，没有时取appSettings pjsbPath
        /// </summary>
        public static void GetPjsbPath()
        {
            string path = DALSQLiteFactory.Instance.CreatePJSBStorage().GetPjsbPath();
            AppData.PjsbPath = string.IsNullOrEmpty(path) ? ConfigurationManager.AppSettings["pjsbPath"] : path;
        }

        /// <summary>
        /// 删除指定月份之前上传的票据识别记录
        /// </summary>
        public static void DeletePjsbMoreThan(int months)
        {
            IPJSBStorage storage = DALSQLiteFactory.Instance.CreatePJSBStorage();
            string before = DateTime.Now.AddMonths(-months).ToString("yyyy-MM-dd HH:mm:ss");
            List<string> imagePaths = storage.GetAllIPjsbs(new PjsbInfo { sczt = "1" }, 0, 0)
                .Where(p => string.CompareOrdinal(p.createdate, before) < 0).Select(p => p.imagepath).ToList();
            storage.Delete(imagePaths);
        }

        /// <summary>
        /// 最近一次登录的用户：登录名、加密的密码、票据识别权限(已安装发票提取为"1")；没有用户时都为null
        /// </summary>
        public static Tuple<string, string, string> GetLastUser()
        {
            UserInfo user = DALSQLiteFactory.Instance.CreateUserStorageInstance().GetLastUser();
            return new Tuple<string, string, string>(user.LoginName, user.Password, user.IsInstalledInvoiceExtraction);
        }

        /// <summary>
        /// 锁标志(表locks)：0未上传开票软件状态，-1已上传，-2已补传2018年7月的发票
        /// </summary>
        public static int GetLocks()
        {
            DataTable table = SQLiteHelper.ExecuteQuery("select value from locks;");
            return table.Rows.Count > 0 ? Convert.ToInt32(table.Rows[0][0]) : 0;
        }

        public static void UpdateLocks(int value)
        {
            SQLiteHelper.ExecuteNonQuery("delete from locks; insert into locks (value) values(@value);", new[] { new SQLiteParameter("@value", value) });
        }

        /// <summary>
        /// 开票软件类型：kprjLx 1金税盘版，2税控盘版
        /// </summary>
        public static KPRJLX GetKPRJLXBySoftwarePath(SoftwarePathInfo info)
        {
            switch (info.kprjLx)
            {
                case "1":
                    return KPRJLX.JSP;
                case "2":
                    return KPRJLX.SKP;
                default:
                    return KPRJLX.Unknown;
            }
        }

        /// <summary>
        /// 本月是否已读过税控盘
        /// </summary>
        public static bool IsReadInvoicesThisMonth(SoftwarePathInfo info)
        {
            DateTime lastReadTime;
            return DateTime.TryParse(info.lastReadTime, out lastReadTime)
                && lastReadTime.Year == DateTime.Now.Year && lastReadTime.Month == DateTime.Now.Month;
        }

        /// <summary>
        /// 发票库存：专票|普票|电子发票|机动车发票的余张，以|分隔
        /// </summary>
        public static FpkcInfo GetFpkcInfo(string stock)
        {
            string[] counts = (stock ?? string.Empty).Split('|');
            Func<int, string> count = i => i < counts.Length ? counts[i] : null;
            return new FpkcInfo { zpNum = count(0), ppNum = count(1), dzfpNum = count(2), jdcfpNum = count(3) };
        }

        public static Dictionary<int, string> GetInvoiceType()
        {
            return InvoiceTypes;
        }

        /// <summary>
        /// 税控盘版开票软件路径
        /// </summary>
        public static string GetSkpPath()
        {
            SoftwarePathInfo info = SoftwarePaths.Find(x => x.kprjLx == "2");
            return info == null ? string.Empty : info.path;
        }

        public static string GetJspVersion()
        {
            return AppData.JspVersion;
        }

        /// <summary>
        /// MD5(32位小写)
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            StringBuilder sBuilder = new StringBuilder();
            using (MD5 md5Hash = MD5.Create())
            {
                foreach (byte b in md5Hash.ComputeHash(Encoding.Default.GetBytes(input)))
                {
                    sBuilder.Append(b.ToString("x2"));
                }
            }
            return sBuilder.ToString();
        }

        public static string MD5Encrypt16(string input, Encoding encoding)
        {
            return CommonTools.MD5Encrypt16(input, encoding);
        }
    }
}
