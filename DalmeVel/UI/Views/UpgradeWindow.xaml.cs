using System;
using System.Windows;

namespace DalmeVel.UI.Views
{
    /// <summary>
    /// UpgradeWindow.xaml 的交互逻辑：无需升级时显示当前版本的更新内容。
    /// </summary>
    public partial class UpgradeWindow : Window
    {
        /// <summary>
        /// content is the server's update log, its items separated by ';' (see VersionService).
        /// </summary>
        internal UpgradeWindow(string content)
        {
            InitializeComponent();
            txtContent.Text = content.Replace(";", Environment.NewLine);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
