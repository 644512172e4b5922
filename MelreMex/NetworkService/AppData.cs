using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;

namespace MelreMex.NetworkService
{
    /// <summary>
    /// 发票提取服务的运行数据。The values nothing sets in code come from the appSettings of the running program's
    /// .config (MelreMex.exe.config), with the coded value as default, or from the machine.
    /// </summary>
    public static class AppData
    {
        /// <summary>
        /// 服务端地址
        /// </summary>
        public static string BaseUrl { get; set; } = Setting("baseUrl", "https://api-dev.example/api/");

        /// <summary>
        /// 登录后的会话：token、用户名、密码
        /// </summary>
        public static string Token { get; set; }

        public static string UserName { get; set; }

        public static string PassWord { get; set; }

        /// <summary>
        /// 发票提取、登录检查、扫描票据识别图片的定时器间隔(毫秒)
        /// </summary>
        public static double ExtractionInterval { get; set; } = double.Parse(Setting("extractionInterval", "3600000"), CultureInfo.InvariantCulture);

        public static double LoginCheckInterval { get; set; } = double.Parse(Setting("loginCheckInterval", "600000"), CultureInfo.InvariantCulture);

        public static double ScanPjsbInterval { get; set; } = double.Parse(Setting("scanPjsbInterval", "600000"), CultureInfo.InvariantCulture);

        /// <summary>
        /// 删除多少个月之前上传的票据识别记录
        /// </summary>
        public static int DeleteMorethanMonths { get; set; } = int.Parse(Setting("deleteMorethanMonths", "3"), CultureInfo.InvariantCulture);

        /// <summary>
        /// 每次上传的票据识别记录数
        /// </summary>
        public static int PerUploadCount { get; set; } = int.Parse(Setting("perUploadCount", "10"), CultureInfo.InvariantCulture);

        /// <summary>
        /// 在线税控盘的税号，没有在线的为空串
        /// </summary>
        public static string NsrsbhOnLine { get; set; } = string.Empty;

        /// <summary>
        /// 票据识别图片路径
        /// </summary>
        public static string PjsbPath { get; set; }

        /// <summary>
        /// 已安装的开票软件目录，以;分隔
        /// </summary>
        public static string InvoiceSoftwarePaths { get; set; } = Setting("invoiceSoftwarePaths", string.Empty);

        /// <summary>
        /// 计算机名
        /// </summary>
        public static string PCName { get; set; } = Environment.MachineName;

        /// <summary>
        /// 财税助手版本、操作系统、开票软件版本
        /// </summary>
        public static string CszsVersion { get; set; } = Setting("cszsVersion", string.Empty);

        public static string OS { get; set; } = Environment.OSVersion.ToString();

        public static string JspVersion { get; set; } = Setting("jspVersion", string.Empty);

        public static string SkpVersion { get; set; } = Setting("skpVersion", string.Empty);

        public static string KprjVersion { get; set; }

        /// <summary>
        /// 当天第一次上传、当天已提取
        /// </summary>
        public static bool IsFirstUploadedByToday { get; set; }

        public static bool IsExtractedByToday { get; set; }

        /// <summary>
        /// 开票软件是否打开
        /// </summary>
        public static bool IsKprjOpened { get; set; }

        /// <summary>
        /// 税控柜(USB集线器)模式
        /// </summary>
        public static bool IsSKTG { get; set; } = bool.Parse(Setting("isSKTG", "false"));

        /// <summary>
        /// 税控柜的MySQL服务器(库mbusbdb)
        /// </summary>
        public static string MySqlServer { get; set; } = Setting("mysqlServer", "192.168.20.250");

        /// <summary>
        /// 当天已读库、已读盘的税号
        /// </summary>
        public static List<string> ExtractedDBTodayList { get; set; } = new List<string>();

        public static List<string> ExtractedSkpTodayList { get; set; } = new List<string>();

        /// <summary>
        /// 数据库连接名称
        /// </summary>
        public static Common.Utilities.ConnName ConnName { get; set; }

        private static string Setting(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
