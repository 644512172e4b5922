namespace GallaTix
{
    /// <summary>
    /// 升级信息。版本检查由DalmeVel的VersionService完成，这里的名称指向它所读写的DalmeVel.Services.AppData。
    /// </summary>
    public static class AppData
    {
        /// <summary>
        /// 本地版本（System.ini [LocalVersion] Version）。
        /// </summary>
        public static string LocalVersion
        {
            get { return DalmeVel.Services.AppData.LocalVersion; }
            set { DalmeVel.Services.AppData.LocalVersion = value; }
        }

        /// <summary>
        /// 服务端版本，由VersionService填写。
        /// </summary>
        public static string ServerVersion
        {
            get { return DalmeVel.Services.AppData.ServerVersion; }
        }

        /// <summary>
        /// 升级包下载地址（配置serverDownLoadUrl）。
        /// </summary>
        public static string ServerUpgradeFileUrl
        {
            get { return DalmeVel.Services.AppData.ServerDownLoadUrl; }
        }
    }
}
