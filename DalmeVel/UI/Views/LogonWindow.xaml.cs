/*
 * Drives the login window. It shows a four-digit image captcha, suggests accounts stored by
 * LoginService and checks the typed fields and captcha. It then calls one of LoginService's async
 * login methods, chosen by the product type. checkCode holds the answer to the captcha on screen,
 * and every path that draws a new image (constructor, failed login, server error, clicking the
 * image) replaces it in the same step. On success the window opens MainWindow unless the product
 * is Cszssc, sets LoginService.HasLogin, raises UnLoginCompleted and closes. Tray run mode skips
 * the form and logs in with the account from the app settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DalmeVel.Services;
using DalmeVel.UI.UiHelper;
using DalmeVel.UI.Views.UserControls;
using DalmeVel.Utilities;
using DalmeVel.Models;


namespace DalmeVel.UI.Views
{
    /// <summary>
    /// Interaction logic for LogonWindow.xaml
    /// </summary>
    public partial class LogonWindow : Window, System.Windows.Markup.IComponentConnector
    {
        //验证码
        private string checkCode;
        /// <summary>
        /// Set once a login succeeds. The interactive success handler checks it, so a later
        /// LoginCompleted raise cannot open a second MainWindow or raise UnLoginCompleted again.
        /// </summary>
        private bool haveMainOpen = false;
        /// <summary>
        /// 无需登录 (整体)
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> UnLoginCompleted;

        public LogonWindow()
        {
            this.InitializeComponent();
            //显示验证码
            ValidCode vc = new ValidCode(4, ValidCode.CodeType.Numbers);
            // The image and checkCode come from the same ValidCode instance, so the stored answer
            // matches what is drawn; 4 is the number of digits.
            imgValid.Source = BitmapFrame.Create(vc.CreateCheckCodeImage());
            //截取随机四位数验证码
            checkCode = vc.CheckCode;

            txtVersion.Text = AppData.VersionText;
            txtVersion1.Text = AppData.VersionText;


            // The icon is loaded from the application's resources through a pack URI.
            Icon = new BitmapImage(new Uri("pack://application:,,,/sap_ico.ico"));

            // Only the Cszssc product shows gridCszssc; every other type collapses it so it takes
            // no layout space.
            if (SystemInfoManager.systemInfo.ProductType == ProductType.Cszssc)
            {
                gridCszssc.Visibility = Visibility.Visible;
            }
            else
            {
                gridCszssc.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 登录界面默认加载账号
        /// </summary>
        private void DefaultUserName()
        {
            var userLoginService = new LoginService();

            List<DalmeVel.Models.User> userList = userLoginService.GetUsers();

            // Keeps the users whose LastDate equals the latest LastDate. If several tie, each is
            // written in turn and the last one stays in the box. An empty list runs no iteration
            // and leaves the box unchanged.
            foreach (Models.User user in userList.FindAll(t => t.LastDate == userList.Max(m => m.LastDate)))
            {
                txtUserNum.Text = user.LoginName;
            }
        }

        /// <summary>
        /// 加载进度条控制
        /// </summary>
        /// <param name="visible"></param>
        private void LoadingControlVisibility(bool visible)
        {
            // Keeps the loadingControl animation running only while loadingGrid is shown.
            if (visible)
            {
                this.loadingControl.Start();
                this.loadingGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.loadingControl.Stop();
                this.loadingGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // A new 32-character hex id is stored in AppData on every click (the 36-character GUID
            // minus its 4 dashes), including clicks that later fail local validation.
            AppData.GUID = System.Guid.NewGuid().ToString().Replace("-", "");

            // A new service instance per click; the handlers below are attached to this instance
            // only.
            LoginService loginService = new LoginService();

            if (SystemInfoManager.systemInfo.RunMode == Mode.TrayMode)
            {
                LoadingControlVisibility(true);

                loginService.LoginCompleted += (sender1, e1) =>
                {
                    LoadingControlVisibility(false);
                    // A null or empty Result means success; any other text is the error to show.
                    if (string.IsNullOrEmpty(e1.Result))
                    {
                        if (SystemInfoManager.systemInfo.ProductType != ProductType.Cszssc)
                        {
                            // Cszssc never opens MainWindow here; it only raises UnLoginCompleted
                            // and closes.
                            var mainWindow = new MainWindow();
                            mainWindow.Show();
                        }
                        haveMainOpen = true;
                        LoginService.HasLogin = true;
                        if (UnLoginCompleted != null)
                            UnLoginCompleted(this, new ServiceEventArgs<bool>(true));
                        // UnLoginCompleted is raised before Close, while this window is still
                        // open.
                        this.Close();
                    }
                    else
                    {
                        txbWrongMsg.Text = e1.Result;
                        // A failed attempt always gets a new captcha, so the previous answer is no
                        // longer accepted.
                        ValidCode vc = new ValidCode(4, ValidCode.CodeType.Numbers);
                        imgValid.Source = BitmapFrame.Create(vc.CreateCheckCodeImage());
                        checkCode = vc.CheckCode;
                    }
                };

                loginService.WebErrorOccurred += (sender1, e1) =>
                {
                    LoadingControlVisibility(false);
                    // Only a non-null Result replaces the message; the captcha is renewed either
                    // way.
                    if (e1.Result != null) txbWrongMsg.Text = e1.Result;
                    ValidCode vc = new ValidCode(4, ValidCode.CodeType.Numbers);
                    imgValid.Source = BitmapFrame.Create(vc.CreateCheckCodeImage());
                    checkCode = vc.CheckCode;
                };

                // The tray mode's account comes from the .config (trayLoginName, trayPassword).
                loginService.LoginAsync(ConfigurationManager.AppSettings["trayLoginName"], ConfigurationManager.AppSettings["trayPassword"], IsRememberPassword.IsChecked.Value);
            }
            else
            {
                // With AppData.IsForcibly set, no login is attempted. The modal update dialog
                // opens and the click ends once it closes.
                if (AppData.IsForcibly)//强制升级
                {
                    var dialog = new MessageWindow.UpdateMsgWindow { Owner = this };
                    dialog.ShowDialog();
                }
                else
                {
                    // Checks run in the order user name, password, captcha. The first empty one
                    // (whitespace counts as empty) gets a message and focus, and the click returns
                    // without calling the service.
                    if (string.IsNullOrEmpty(txtUserNum.Text.Trim()))
                    {
                        txbWrongMsg.Text = "请输入用户名";
                        txtUserNum.SelectAll();
                        txtUserNum.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(txtPassword.Password.Trim()))
                    {
                        txbWrongMsg.Text = "请输入密码";
                        // txtPassword is a user control: the selection is made in its inner
                        // password box, while focus goes to the control.
                        txtPassword.password.SelectAll();
                        txtPassword.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(txtValid.Text.Trim()))
                    {
                        txbWrongMsg.Text = "请输入验证码";
                        txtValid.SelectAll();
                        txtValid.Focus();
                        return;
                    }

                    // In the testing environment any trimmed entry of 1 to 4 characters passes
                    // without being compared to checkCode; for example "12" passes and "12345"
                    // fails.
                    if (SystemInfoManager.systemInfo.RunEnvironment == RunEnvironment.Testing)//测试环境
                    {
                        if (txtValid.Text.ToUpper().Trim().Length <= 4 && txtValid.Text.ToUpper().Trim().Length >= 1)
                        {
                            txtUserNum.SelectAll();
                            txbWrongMsg.Text = string.Empty;
                        }
                        else
                        {
                            txbWrongMsg.Text = "验证码错误";
                            txtValid.SelectAll();
                            txtValid.Focus();
                            return;
                        }
                    }
                    else
                    {
                        // Compared after trimming and upper-casing both sides, so with checkCode
                        // "0427" an entry of " 0427 " passes.
                        if (txtValid.Text.ToUpper().Trim() != checkCode.ToUpper())
                        {
                            txbWrongMsg.Text = "验证码错误";
                            txtValid.SelectAll();
                            txtValid.Focus();
                            return;

                        }
                        else {
                            txtUserNum.SelectAll();
                            txbWrongMsg.Text = string.Empty;
                        }
                    }
                    // The overlay appears only after every local check has passed.
                    LoadingControlVisibility(true);
                    //登录api交互
                    loginService.LoginCompleted += (sender1, e1) =>
                    {
                        LoadingControlVisibility(false);

                        if (string.IsNullOrEmpty(e1.Result))
                        {
                            // A success after the main window is already open does nothing, not
                            // even hiding or closing anything beyond the overlay.
                            if (!haveMainOpen)
                            {
                                if (SystemInfoManager.systemInfo.ProductType != ProductType.Cszssc)
                                {
                                    var mainWindow = new MainWindow();
                                    mainWindow.Show();
                                }

                                haveMainOpen = true;

                                LoginService.HasLogin = true;
                                if (UnLoginCompleted != null) UnLoginCompleted(this, new ServiceEventArgs<bool>(true));
                                this.Close();
                            }
                        }
                        else
                        {
                            // This exact server message is matched literally. Instead of showing
                            // it, the window opens the first-login password dialog with the typed
                            // password, and the captcha is not renewed.
                            if (e1.Result == "初次登录，请先修改密码。")
                            {
                                var changewnd = new ChangePasswordForFirstLogonWindow(txtPassword.Password.Trim()) { Owner = this };
                                changewnd.ShowDialog();
                            }
                            else
                            {
                                txbWrongMsg.Text = e1.Result;
                                imgValidResult.Visibility = Visibility.Visible;
                                // Relative pack URI to an image in the DalmeVel.UI assembly.
                                // txtValid_TextChanged shows this same image for a wrong captcha,
                                // and 1184723.png for a correct one.
                                imgValidResult.Source = new BitmapImage(new Uri("/DalmeVel.UI;component/Image/1184721.png", UriKind.Relative));
                                ValidCode vc = new ValidCode(4, ValidCode.CodeType.Numbers);
                                imgValid.Source = BitmapFrame.Create(vc.CreateCheckCodeImage());
                                checkCode = vc.CheckCode;
                            }
                        }
                    };

                    //服务器出现异常
                    loginService.WebErrorOccurred += (sender1, e1) =>
                    {
                        // Unlike the tray handler, this one posts its work to the window's
                        // Dispatcher at Background priority, so the controls are touched on the UI
                        // thread even if the event is raised on another thread.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            LoadingControlVisibility(false);

                            // The server text itself is never shown here; a non-null Result only
                            // triggers a fixed busy message.
                            if (e1.Result != null) txbWrongMsg.Text = "服务器繁忙,请稍后重试";
                            imgValidResult.Visibility = Visibility.Visible;
                            imgValidResult.Source = new BitmapImage(new Uri("/DalmeVel.UI;component/Image/1184721.png", UriKind.Relative));

                            ValidCode vc = new ValidCode(4, ValidCode.CodeType.Numbers);
                            imgValid.Source = BitmapFrame.Create(vc.CreateCheckCodeImage());
                            checkCode = vc.CheckCode;
                        }));
                    };

                    //调用登录接口登录
                    if (SystemInfoManager.systemInfo.ProductType == ProductType.Login)
                    {
                        loginService.LoginInitAsync(txtUserNum.Text.Trim(), txtPassword.Password.Trim(), IsRememberPassword.IsChecked.Value);
                    }
                    else if (SystemInfoManager.systemInfo.ProductType == ProductType.Cszssc)
                    {
                        loginService.LoginFiscalAsync(txtUserNum.Text.Trim(), txtPassword.Password.Trim(), IsRememberPassword.IsChecked.Value);
                    }
                    else
                    {
                        loginService.LoginAsync(txtUserNum.Text.Trim(), txtPassword.Password.Trim(), IsRememberPassword.IsChecked.Value);
                    }
                }
            }
        }

        /// <summary>
        /// 关闭，退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not only this window.
            App.Current.Shutdown();
        }

        private void imgValid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // If something was already typed, the result icon switches to the wrong mark, because
            // the new image invalidates that entry; the text box itself is not cleared.
            if (txtValid.Text.Trim().Length > 0)
            {
                imgValidResult.Visibility = Visibility.Visible;
                imgValidResult.Source = new BitmapImage(new Uri("/DalmeVel.UI;component/Image/1184721.png", UriKind.Relative));
            }

            ValidCode vc = new ValidCode(4, ValidCode.CodeType.Numbers);
            imgValid.Source = BitmapFrame.Create(vc.CreateCheckCodeImage());
            checkCode = vc.CheckCode;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // For Cszssc only this window closes; other products shut the application down.
            if (SystemInfoManager.systemInfo.ProductType == ProductType.Cszssc)
            {
                this.Close();
            }
            else
            {
                App.Current.Shutdown();
            }
        }

        private void ___Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void txtValid_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit clears the current error message before the entry is judged again.
            txbWrongMsg.Text = string.Empty;
            if (SystemInfoManager.systemInfo.RunEnvironment == RunEnvironment.Testing)
            {
                if (txtValid.Text.Trim().Length >= 1 && txtValid.Text.Trim().Length <= 4)
                {
                    imgValidResult.Visibility = Visibility.Visible;
                    imgValidResult.Source = new BitmapImage(new Uri("/DalmeVel.UI;component/Image/1184723.png", UriKind.Relative));
                    txbWrongMsg.Text = string.Empty;
                }
                else
                {
                    imgValidResult.Visibility = Visibility.Visible;
                    imgValidResult.Source = new BitmapImage(new Uri("/DalmeVel.UI;component/Image/1184721.png", UriKind.Relative));
                    txbWrongMsg.Text = "请输入验证码";
                }
            }
            else
            {
                // Outside testing, judging waits until exactly four characters are typed, and any
                // other length hides the icon. For example, with checkCode "5813", typing "581"
                // hides it and "5813" shows the correct mark.
                if (txtValid.Text.Trim().Length == 4)
                {
                    imgValidResult.Visibility = Visibility.Visible;
                    if (txtValid.Text.ToUpper().Trim() == checkCode.ToUpper())
                    {
                        imgValidResult.Source = new BitmapImage(new Uri("/DalmeVel.UI;component/Image/1184723.png", UriKind.Relative));
                        txbWrongMsg.Text = string.Empty;
                    }
                    else
                    {
                        imgValidResult.Source = new BitmapImage(new Uri("/DalmeVel.UI;component/Image/1184721.png", UriKind.Relative));
                        txbWrongMsg.Text = "验证码错误";
                    }
                }
                else
                {
                    imgValidResult.Visibility = Visibility.Hidden;
                }
            }
        }

        private void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var userLoginService = new LoginService();

                List<User> userList = userLoginService.GetUsers();
                if (userList.Count > 0)
                {
                    // Takes the first stored user as returned by GetUsers, not the one with the
                    // latest LastDate.
                    User user = userList[0];
                    txtUserNum.Text = user.LoginName;
                    // IsRememberPassword is a string flag where "0" means remembered; only then is
                    // the stored password decrypted into the inner password box.
                    if (user.IsRememberPassword == "0" && !string.IsNullOrEmpty(user.Password))
                    {
                        txtPassword.password.Password = LoginService.Decrypt(user.Password);
                    }
                    IsRememberPassword.IsChecked = (user.IsRememberPassword == "0");

                    if (user.IsRememberPassword == "0")
                    {
                        // Name and password are already filled, so focus jumps straight to the
                        // captcha.
                        txtValid.Focus();
                    }
                }

                // Setting txtUserNum.Text above runs txtUserNum_TextChanged, which can show the
                // suggestion list; it is hidden again here.
                lbname.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the window stays usable with empty fields.
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
            }
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Cuts AppData.ServerVersionUrl at its last "/", removes every "download", then
                // appends the page path. A value ending in "/download/file" therefore yields a
                // link ending in "/portal/findpwd.jsp". A value without "/" makes Substring throw,
                // which is logged.
                Process.Start(AppData.ServerVersionUrl.Substring(0, AppData.ServerVersionUrl.LastIndexOf("/")).Replace("download", string.Empty) + "portal/findpwd.jsp");
                // Marking the event handled stops it bubbling to the window's MouseLeftButtonDown,
                // which would start DragMove.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
            }
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            txbWrongMsg.Text = string.Empty;
        }


        private void LoginWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer pressed; that is only logged.
                DragMove();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
            }
        }

        private void txtUserNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                txbWrongMsg.Text = string.Empty;

                // The list is rebuilt from GetUsers on every change. Matching is a case-sensitive
                // substring test, and an empty entry matches nothing, so the list collapses.
                lbname.Items.Clear();
                var userNameList = new List<string>();
                string userName = txtUserNum.Text.Trim();

                var userLoginService = new LoginService();

                List<User> userList = userLoginService.GetUsers();

                foreach (User item in userList)
                {
                    if (!string.IsNullOrEmpty(userName) && item.LoginName.Contains(userName))
                    {
                        userNameList.Add(item.LoginName);
                    }
                }

                userNameList.ForEach(name => lbname.Items.Add(name));

                if (userNameList.Count == 0)
                {
                    lbname.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lbname.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Set false when Enter picks a name in lbname. The same keystroke then reaches
        /// LoginWindow_KeyDown, which skips one login attempt and resets the flag.
        /// </summary>
        private bool isLogonEnter = true;
        private void lbname_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (lbname.SelectedItems.Count > 0)
                {
                    isLogonEnter = false;
                    txtUserNum.Text = lbname.SelectedItems[0].ToString();
                    // Collapsing must follow the Text assignment, because that assignment runs
                    // txtUserNum_TextChanged, which shows the list again since the chosen name
                    // matches itself.
                    lbname.Visibility = Visibility.Collapsed;
                    txtPassword.password.Focus();

                }
            }
        }

        private void lbname_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (lbname.SelectedItems.Count > 0)
            {
                // Same order as the Enter path, but the mouse path leaves focus where it was.
                txtUserNum.Text = lbname.SelectedItems[0].ToString();
                lbname.Visibility = Visibility.Collapsed;
            }
        }

        private void txtUserNum_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                // The Down arrow moves focus into the suggestion list only when it is showing.
                if (lbname.Visibility == Visibility.Visible)
                {
                    lbname.Focus();
                }
            }

            if (e.Key == Key.Tab)
            {
                lbname.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 登录界面回车登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (isLogonEnter)
            {
                if (e.Key == Key.Enter)
                {
                    // Enter anywhere in the window runs the full login click with null arguments,
                    // which that handler never reads.
                    btnLogin_Click(null, null);
                }
            }
            else
            {
                isLogonEnter = true;
            }
        }

        private void btnMinSize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void txtUserNum_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus shows every stored name unfiltered, unlike the filtered list built in
                // txtUserNum_TextChanged.
                lbname.Items.Clear();

                var userLoginService = new LoginService();

                List<User> userList = userLoginService.GetUsers();

                foreach (User item in userList)
                {
                    lbname.Items.Add(item.LoginName);
                }
                if (lbname.Items.Count > 0)
                {
                    lbname.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
            }
        }

        private void txtUserNum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                lbname.Visibility = Visibility.Collapsed;
            }
        }
        private void lbname_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void txtUserNum_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reopens whatever the list currently holds, without reloading it.
            if (lbname.Items.Count > 0)
            {
                lbname.Visibility = Visibility.Visible;
            }
        }

        private void lbname_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbname.SelectedItems.Count > 0)
            {
                var userLoginService = new LoginService();
                // Runs on any selection change, arrow keys included, so moving through the list
                // loads each user's password state.
                User user = userLoginService.GetUserByName(lbname.SelectedItems[0].ToString());

                if (user.IsRememberPassword == "0" && !string.IsNullOrEmpty(user.Password))
                {
                    txtPassword.password.Password = LoginService.Decrypt(user.Password);
                }
                else
                {
                    // A user without a remembered password clears the box, so the previous user's
                    // password is not left behind.
                    txtPassword.password.Password = "";
                }

                IsRememberPassword.IsChecked = (user.IsRememberPassword == "0");

                if (user.IsRememberPassword == "0")
                {
                    txtValid.Focus();
                }
            }
        }

        /// <summary>
        /// 点击记住密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsAgree_Checked(object sender, RoutedEventArgs e)
        {
            // Checked gives btnLogin its normal style. Unchecked gives it the other style and
            // opens UserContractWindow modally.
            bool isChecked = this.IsAgree.IsChecked.Value;

            Style style = null;
            if (isChecked)
            {
                style = (Style)this.FindResource("FtspNotIncludedBackGroundButtonStyle");
            }
            else
            {
                style = (Style)this.FindResource("FtspIsNotEnabledButtonStyle");
            }
            // btnLogin may still be null if this runs while InitializeComponent is applying the
            // initial check state.
            if (btnLogin != null && style != null)
            {
                btnLogin.Style = style;
            }
            if (btnLogin != null && !isChecked)
            {
                var dialog = new MessageWindow.UserContractWindow(this);
                dialog.ShowDialog();
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the page with the system's default handler. Handled keeps the click from
                // reaching the window's drag handler.
                Process.Start(@"http://www.company.example/legal/pd/pc.html");

                e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
            }
        }

        private void txtPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting the whole password on focus lets new typing replace it.
            txtPassword.password.SelectAll();
        }

        private void txtCszssc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(@"https://help.company.example/fiscalassistant/");
            }
            catch (Exception ex)
            {
                // The exception source is logged as well.
                Logger.WriteLog(LogLevel.Error, ex.Message + ex.Source + ex.StackTrace);
            }
        }
    }
}
