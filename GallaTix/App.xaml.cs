/*
 * Sets up the application at startup: it logs the launch, registers the executable to run at
 * login, and loads the local version into AppData.
 */
using System;
using System.Windows;
using DalmeVel.Utilities;
using GallaTix.Service;
using ICSharpCode.SharpZipLib.Zip;
using System.Web.Configuration;

namespace GallaTix
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Utils.WriteLog("自动升级程序启动");
            // Drops the trailing backslash from the base directory, so C:\A\B\ becomes C:\A\B.
            var localPath = AppDomain.CurrentDomain.BaseDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.LastIndexOf('\\'));
            Utils.WriteLog("localPath：" + localPath);

            //让程序开机自动运行
            Utils.RunWhenStart(true, "GallaTix", AppDomain.CurrentDomain.BaseDirectory + "GallaTix.exe");

            // Cutting one more segment gives C:\A, so System.ini is read from the folder above the
            // application folder, with "0" passed as the fallback value.
            AppData.LocalVersion = SafeNativeMethods.INIGetStringValue(localPath.Substring(0,localPath.LastIndexOf('\\')) + @"\System.ini", "LocalVersion", "Version", "0");

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }
    }
}
