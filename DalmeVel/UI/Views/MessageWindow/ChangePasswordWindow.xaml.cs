/*
 * Lets the user change their password. The save handler checks the old, new and confirm fields in
 * turn, shows the first problem in txbWrongMsg, then calls LoginService asynchronously with the
 * AppData identifiers. On success a short result window is shown modally and ChangePasswordChanged
 * is raised with true; on failure the service's message replaces the error text. Pressing in a
 * password control clears that message, and text reported by the control replaces it.
 */
using DalmeVel.Services;
using DalmeVel.Services.Models;
using DalmeVel.UI.Views.UserControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DalmeVel.UI.Views.MessageWindow
{
    /// <summary>
    /// ChangePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        /// <summary>
        /// Raised only after a successful change, once the success window has closed; a failed
        /// change never raises it.
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> ChangePasswordChanged;
        public ChangePasswordWindow()
        {
            InitializeComponent();

            Icon = new BitmapImage(new Uri("pack://application:,,,/sap_ico.ico", UriKind.Absolute));

        }



     
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order and stop at the first failure. The emptiness and length tests
            // use trimmed text, while the comparison and the service call use the passwords as
            // typed.
            if (ymmPw.password.Password.Trim().Length <= 0)
            {
                txbWrongMsg.Text = ("请输入原密码");
                return;
            }
            if (xmmPw.password.Password.Trim().Length <= 0)
            {
                txbWrongMsg.Text = ("请输入新密码");
                return;
            }
            if (xmmPw.password.Password.Trim().Length < 6)
            {
                txbWrongMsg.Text = ("新密码须为6~20位，请核对");
                return;
            }
            if (xmmPw.password.Password != qrxmmPw.password.Password)
            {
                txbWrongMsg.Text = ("密码不一致，请重新输入。");
                return;
            }

            LoginService service = new LoginService();
            // The handler is subscribed before the call starts so that the completion is not
            // missed.
            service.ChangePasswordCompleted += (sender1, e1 )=>
            {
                if (e1.Result.success)
                {
                    var win = new ResultMsgWindow("修改密码成功。"); win.Owner = this; 
                    win.ShowDialog();
                    if (ChangePasswordChanged != null)
                        ChangePasswordChanged(this, new ServiceEventArgs<bool>(true));
                }
                else
                {
                    txbWrongMsg.Text = e1.Result.message;
                }
            };
            service.ChangePasswordAsync(AppData.MtNo, AppData.UserID, ymmPw.password.Password, xmmPw.password.Password);
        }

        private void password_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txbWrongMsg.Text = "";
        }

        /// <summary>
        /// A null Result leaves the current message unchanged.
        /// </summary>
        private void password_PasswordTextChanged(object sender, ServiceEventArgs<string> e)
        {
            if (e.Result!=null)
                txbWrongMsg.Text = e.Result;
        }
    }
}
