using System;
using System.Configuration;
using System.Windows;
using Common;
using DalmeVel.Services;
using DalmeVel.Utilities;
using DalmeVel.UI.Views;

namespace DalmeVel.UI
{
    /// <summary>
    /// App.xaml 的交互逻辑：客户端启动。
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Sets what LogonWindow reads (system info with the product type, local version, version text; the server
        /// settings come from the .config through AppData), starts the version check that sets AppData.IsForcibly
        /// for the login, and opens LogonWindow.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // NoTabHeight unset (negative): MainWindow keeps its 40 px title row, which holds its buttons and menus
            // (SystemInfo's default 0 would remove that row).
            SystemInfo systemInfo = new SystemInfo { NoTabHeight = -1 };
            // The host program's product: productType of the .config (a ProductType name), Program when absent.
            systemInfo.ProductType = (ProductType)Enum.Parse(typeof(ProductType), ConfigurationManager.AppSettings["productType"] ?? "Program");
            SystemInfoManager.systemInfo = systemInfo;

            // System.ini [LocalVersion] Version is written by the updaters (JalnoVik, GallaTix) beside the client.
            AppData.LocalVersion = SafeNativeMethods.INIGetStringValue(AppDomain.CurrentDomain.BaseDirectory + "System.ini", "LocalVersion", "Version", "0");
            AppData.VersionText = systemInfo.ProductName + " V" + AppData.LocalVersion;

            new VersionService().GetVersionAsync();
            new LogonWindow().Show();
        }
    }
}
