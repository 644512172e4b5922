using System;
using System.Windows;
using DalmeVel.Services;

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

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
