using System;
using System.Diagnostics;
using System.Windows;
using DalmeVel.Services;
using DalmeVel.Utilities;

namespace DalmeVel.UI.Views.MessageWindow
{
    /// <summary>
    /// UpdateMsgWindow.xaml 的交互逻辑：强制升级时登录前的提示。
    /// </summary>
    public partial class UpdateMsgWindow : Window
    {
        internal UpdateMsgWindow()
        {
            InitializeComponent();
            txtTopMsg.Text = string.Format("发现新版本 {0}，请升级后再登录。", AppData.ServerVersion);
            txtContent.Text = (AppData.VersionContent ?? string.Empty).Replace(";", Environment.NewLine);
        }

        /// <summary>
        /// 升级：如主窗口的检查更新，启动客户端旁的 JalnoVik，由它关闭客户端。
        /// </summary>
        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            if (!RunThirdAppliaction.IsRun("JalnoVik"))
            {
                Process.Start(System.Windows.Forms.Application.StartupPath + "\\" + "JalnoVik.exe",
                    AppData.ServerDownLoadUrl + "&" + AppData.ServerVersion + "&" + AppData.VersionContent + "&" + AppData.LocalVersion + "&" + AppData.IsForcibly.ToString());
            }
            Close();
        }
    }
}
