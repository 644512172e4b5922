using System;
using System.Windows;
using System.Windows.Controls;
using DalmeVel.Services;

namespace DalmeVel.UI.Views.UserControls
{
    /// <summary>
    /// MyPassword.xaml 的交互逻辑：密码输入框。
    /// </summary>
    public partial class MyPassword : UserControl
    {
        /// <summary>
        /// Raised on each change of the password with the message to show: empty, so a previous message is cleared.
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> PasswordTextChanged;

        public MyPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return password.Password; }
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (PasswordTextChanged != null)
                PasswordTextChanged(this, new ServiceEventArgs<string>(string.Empty));
        }
    }
}
