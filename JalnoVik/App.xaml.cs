using System;
using System.Windows;

namespace JalnoVik
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // 客户端传入一个以&连接的参数：下载地址&服务端版本&更新内容&本地版本&是否强制升级。
            // 参数未加引号，更新内容中的空格会把它拆开，所以先重新连接。
            string[] args = string.Join(" ", e.Args).Split('&');
            AppData.ServerUpgradeFileUrl = args[0];
            AppData.ServerVersion = args[1];
            AppData.UpdateLog = args[2];
            AppData.LocalVersion = args[3];
            AppData.IsForcibly = bool.Parse(args[4]);

            base.OnStartup(e);
        }
    }
}
