using System;
using System.Windows;
using DalmeVel.Services;

namespace DalmeVel.UI.Views
{
    /// <summary>
    /// CloseWindow.xaml 的交互逻辑：退出程序，或（type "1"）退出登录的确认。
    /// </summary>
    public partial class CloseWindow : Window
    {
        /// <summary>
        /// Raised with true when the logout is confirmed; the caller then opens the logon window.
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> ExitClicked;

        private readonly bool isLogout;

        internal CloseWindow()
        {
            InitializeComponent();
        }

        internal CloseWindow(string type) : this()
        {
            isLogout = type == "1";
            if (isLogout)
                txtTip.Text = "确定要退出登录吗？";
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (!isLogout)
            {
                // Closing the main window asks nothing else: the whole client ends here.
                App.Current.Shutdown();
                return;
            }
            Close();
            if (ExitClicked != null)
                ExitClicked(this, new ServiceEventArgs<bool>(true));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
