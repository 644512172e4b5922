/*
 * Runs the password-change dialog shown at first logon. The constructor asks
 * FiscalAssistantService to send an SMS code. If the code is sent, the code row appears, the
 * returned id is kept in vcodeId, and a 120-second countdown locks the resend label. If it is not
 * sent, the code row is hidden. On save, the inputs are checked locally, and the code row's
 * visibility picks the path. A visible row means the SMS code is verified and the password is then
 * reset with vcodeId. A hidden row means LoginService changes the password using the old password
 * given to the constructor. Service errors open a ResultMsgWindow, and validation or server
 * messages go to txbWrongMsg.
 */
using DalmeVel.Services;
using DalmeVel.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DalmeVel.UI.Views
{
    /// <summary>
    /// ChangePasswordForFirstLogonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordForFirstLogonWindow : Window
    {
        /// <summary>
        /// Raised once an SMS code has been sent; its only subscriber is the countdown handler.
        /// </summary>
        event EventHandler<ServiceEventArgs<bool>> SendCodeChanged;

        /// <summary>
        /// Id returned by the SMS send and passed to both the code check and the reset; it is null
        /// until a send succeeds.
        /// </summary>
        string vcodeId;
        /// <summary>
        /// Current password supplied by the caller, sent as the old password in the forced-change
        /// path.
        /// </summary>
        string sourcePassword;

        /// <summary>
        /// Masked phone for the title, e.g. 13812345678 becomes 138****5678; it stays null unless
        /// the phone has exactly 11 characters, and string.Format then prints nothing in its place.
        /// </summary>
        string mobile ;

        public ChangePasswordForFirstLogonWindow(string sourcePassword)
        {
            InitializeComponent();
            this.sourcePassword = sourcePassword;
            this.Icon = new BitmapImage(new Uri("pack://application:,,,/sap_ico.ico"));
            if (!string.IsNullOrEmpty(AppData.MobilePhone)&&AppData.MobilePhone.Length==11){
                mobile = AppData.MobilePhone.Substring(0, 3) + "****" + AppData.MobilePhone.Substring(7, 4);
            }
            //点击时发送验证码
            SendCodeChanged += ChangePasswordForFirstLogonWindow_SendCodeChanged;
            // Requests the first code at once, with null arguments because the handler ignores
            // them; the subscription above must come first so the countdown starts when the code
            // arrives.
            Label_MouseLeftButtonDown(null,null);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Canvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The code is only demanded while the code row is shown; a hidden row means no code
            // was sent, and the save falls through to the forced-change branch.
            if (gridCode.Visibility == System.Windows.Visibility.Visible && this.txtCode.Text.Trim().Length <= 0)
            {
                txbWrongMsg.Text = "请输入短信验证码";
                return;
            }

            if (xmmPw.password.Password.Trim().Length <= 0)
            {
                txbWrongMsg.Text = "请输入新密码";
                return;
            }
            else if (xmmPw.password.Password.Trim().Length < 6)
            {
                // Only the lower bound of six is checked here, and it is checked on the trimmed
                // text, while the untrimmed text is compared and sent.
                txbWrongMsg.Text = "新密码须为6~20位，请核对";
                return;
            }
            else if (xmmPw.password.Password != qrxmmPw.password.Password)
            {
                txbWrongMsg.Text = "密码不一致，请重新输入。";
                return;
            }
            //首次登录，需要用户才能修改密码
            if (gridCode.Visibility == System.Windows.Visibility.Visible)
            {
                var service = new FiscalAssistantService();
                service.WebErrorOccurred += (sender1, e1) =>
                {
                    new ResultMsgWindow(e1.Result).ShowDialog();
                };
                // The steps are chained on one service instance: the reset handler is attached and
                // the reset sent only after the code check reports success.
                service.SyncCheckCodeCompleted += (sender1, e1) =>
                {
                    if (e1.Result.success)
                    {
                        service.SyncResetPasswordCompleted += (sender3, e3) =>
                        {
                            if (e3.Result.success)
                            {
                                // The window closes before the modal success message is shown.
                                this.Close();
                                new ResultMsgWindow("修改密码成功。").ShowDialog();
                            }
                            else
                            {
                                txbWrongMsg.Text = e3.Result.message;
                            }
                        };
                        service.AsyncResetPassword(vcodeId, xmmPw.password.Password);
                    }
                    else
                    {
                        txbWrongMsg.Text = e1.Result.message;
                    }
                };
                service.AsyncCheckPwdCode(vcodeId, txtCode.Text);
            }
            else
            {
                //第二次，被强制修改密码的用户
                var services = new LoginService();
                services.ChangePasswordCompleted += (sender1, e1) =>
                {
                    if (e1.Result.success)
                    {
                        this.Close();
                        new ResultMsgWindow("修改密码成功。").ShowDialog();
                    }
                    else
                    {
                        txbWrongMsg.Text = e1.Result.message;
                    }
                };
                services.WebErrorOccurred += (sender1, e1) =>
                {
                    new ResultMsgWindow(e1.Result).ShowDialog();
                };
                // Sends the shop and user ids from AppData with the constructor's old password and
                // the new one.
                services.ChangePasswordAsync(AppData.MtNo, AppData.UserID, sourcePassword, this.xmmPw.password.Password);
            }

        }

        /// <summary>
        /// Clicking into a password box clears any earlier message.
        /// </summary>
        private void password_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            txbWrongMsg.Text = "";
        }

        private void Label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Re-enabled when the countdown below finishes, or at once when the request fails.
            lblGetCode.IsEnabled = false;
            var service = new FiscalAssistantService();
            service.WebErrorOccurred += (sender1, e1) =>
            {
                lblGetCode.IsEnabled = true;
                new ResultMsgWindow(e1.Result).ShowDialog();
            };
            // On a sent code, the dialog grows to 300 to show the code row, the title names the
            // masked phone, and the result becomes vcodeId.
            service.SyncInitMsgCodeCompleted += (sender1, e1) =>
            {
                lblDxyzm.Visibility = System.Windows.Visibility.Visible;
                gridCode.Visibility = Visibility.Visible;
                this.Height = 300;
                txtTitle.Text = string.Format("您正在使用 {0} 登录慧算账客户端，这是您第一次登录本系统，已发送短信验证码至您的{1}手机号码。为保障账号安全，请修改初始密码。", AppData.UserName, mobile);
                vcodeId = e1.Result;
                // Guards against raising the event with no subscribers.
                if (SendCodeChanged != null)
                {
                    SendCodeChanged(this, new ServiceEventArgs<bool>(true));
                }
            };
            // When no code is sent, the code row is hidden and the height drops to 262, which
            // routes btnSave to LoginService.
            service.SyncInitMsgCodeWrongCompleted += (sender1, e1) =>
            {
                txtTitle.Text = string.Format("您正在使用 {0} 登录慧算账客户端，这是您第一次登录本系统，为保障账号安全，请修改初始密码。", AppData.UserName);
                lblDxyzm.Visibility = System.Windows.Visibility.Hidden;
                gridCode.Visibility = Visibility.Hidden;
                this.Height = 262;
            };
            service.AsyncGetInitPwdCode();
        }
        //验证码倒数
        private void ChangePasswordForFirstLogonWindow_SendCodeChanged(object sender, ServiceEventArgs<bool> e)
        {
            // The countdown runs on a worker thread, and each label change is posted to the UI
            // thread through Dispatcher.BeginInvoke.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // 120 one-second steps, so the label is re-enabled and reset about two minutes
                // after the code was sent.
                for (int i = 120; i > 0; i--)
                {
                    lblGetCode.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lblGetCode.Content = string.Format("{0}秒重新获取验证码", i);
                    }));
                    System.Threading.Thread.Sleep(1000);
                }
                lblGetCode.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lblGetCode.IsEnabled = true;
                        lblGetCode.Content = "获取短信验证码";
                    }));
            });
        }

        /// <summary>
        /// Cancels a paste if it carries no string data or if IsStringWithChinese accepts the
        /// string; any exception also cancels the paste and is logged.
        /// </summary>
        private void txtCode_Pasting(object sender, System.Windows.DataObjectPastingEventArgs e)
        {
            try
            {
                if (e.DataObject.GetDataPresent(typeof(System.String)))
                {
                    if (((string)e.DataObject.GetData(typeof(System.String))).IsStringWithChinese())
                    {
                        e.CancelCommand();
                    }
                }
                else
                {
                    e.CancelCommand();
                }
            }
            catch (Exception ex)
            {
                if (e != null)
                {
                    e.CancelCommand();
                }
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
            }
        }


        /// <summary>
        /// Shows a message sent up by a password control; a null Result leaves the current text
        /// unchanged.
        /// </summary>
        private void password_PasswordTextChanged(object sender, ServiceEventArgs<string> e)
        {
            if (e.Result != null)
            {
                txbWrongMsg.Text = e.Result;
            }
        }

    }
}
