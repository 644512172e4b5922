namespace JalnoVik
{
    /// <summary>
    /// 升级信息，启动时由客户端传入的参数填写。
    /// </summary>
    public static class AppData
    {
        /// <summary>
        /// 升级包下载地址。
        /// </summary>
        public static string ServerUpgradeFileUrl { get; set; }

        /// <summary>
        /// 服务端版本。
        /// </summary>
        public static string ServerVersion { get; set; }

        /// <summary>
        /// 更新内容，以;分隔。
        /// </summary>
        public static string UpdateLog { get; set; }

        /// <summary>
        /// 本地版本。
        /// </summary>
        public static string LocalVersion { get; set; }

        /// <summary>
        /// 是否强制升级。
        /// </summary>
        public static bool IsForcibly { get; set; }
    }
}
