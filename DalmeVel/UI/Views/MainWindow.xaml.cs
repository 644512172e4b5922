/*
 * Hosts the application's main shell window. The constructor caps the window at the screen work
 * area, reads layout and product settings from SystemInfoManager.systemInfo, then calls SetAppData
 * and LoadPlugins. LoadPlugins places each loaded plugin's tabs, menus and optional user-defined
 * control into the window, and hands every plugin gridAddControl as its detail area and this
 * window as its parent. Plugin events drive the login cycle: unlogin, logout and update-check
 * completions open LogonWindow, CloseWindow or the version check, and after a successful relogin
 * SetAppData runs again before plugin data reloads. The sync button pulls customers through
 * CustomerInfoService, passes them to the plugins and uploads each local customer's details
 * through its own service instance, while the resize handlers switch between the full work area
 * and a fixed centered size tracked by isFormSizeChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalmeVel.Ui;
using DalmeVel.Services;
using DalmeVel.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DalmeVel.UI.Views;
using DalmeVel.Models;
using System.IO;
using DalmeVel.Services.Models;
using System.Diagnostics;
using DalmeVel.UI.Views.MessageWindow;
using System.Threading.Tasks;

namespace DalmeVel.UI.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 全局方法
        internal MainWindow()
        {
            InitializeComponent();
            // Caps the window at the work area, the screen minus the taskbar; the next check also
            // shrinks a taller design height to fit.
            MaxWidth = SystemParameters.WorkArea.Width;
            MaxHeight = SystemParameters.WorkArea.Height;

            if (this.Height > SystemParameters.WorkArea.Height)
            {
                this.Height = SystemParameters.WorkArea.Height;
            }

            txbTitle.Text = AppData.VersionText;

            // The window starts in the full-size state; plus_Click and Window_MouseDoubleClick
            // read this flag to decide which way to toggle.
            isFormSizeChange = false;
            // Publishes this window through AppData.CenterWindow so other code can reach it.
            AppData.CenterWindow = this;

            // Both the title-bar image and the window icon load sap_ico.ico from the application's
            // resources by pack URI.
            imageIco.ImageSource = new BitmapImage(new Uri("pack://application:,,,/sap_ico.ico", UriKind.Absolute));
            this.Icon = new BitmapImage(new Uri("pack://application:,,,/sap_ico.ico", UriKind.Absolute));

            // The sync button and its waiting indicator stay visible only when LoginService.Debut
            // is true, CustomerInfo.dll exists in the current directory, and the product is
            // neither AdviserProduct nor ClientProduct; every other combination hides both.
            if (!LoginService.Debut || !File.Exists(Environment.CurrentDirectory + "\\CustomerInfo.dll"))
            {
                this.gridSynchControl.Visibility = Visibility.Hidden;
                this.waitingControl.Visibility = Visibility.Hidden;
            }
            else
            {
                if (SystemInfoManager.systemInfo.ProductType == ProductType.AdviserProduct ||
                    SystemInfoManager.systemInfo.ProductType == ProductType.ClientProduct)
                {
                    this.gridSynchControl.Visibility = Visibility.Hidden;
                    this.waitingControl.Visibility = Visibility.Hidden;
                }
            }
            // SetAppData starts the date and user-name requests, then LoadPlugins fills the tabs
            // and menus and starts the plugin data loads.
            SetAppData();
            LoadPlugins();

            cvsMainWindow.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Canvas_MouseLeftButtonDown);

            // A negative NoTabHeight is replaced with 40, so DefaultTab below never gets a
            // negative GridLength; a zero value is kept and also strips the panel margins further
            // down.
            if (SystemInfoManager.systemInfo.NoTabHeight < 0)
            {
                SystemInfoManager.systemInfo.NoTabHeight = 40;
            }

            // A saved width is applied only if it is positive and no wider than the work area, so
            // 2000 on a 1920-wide work area is ignored and the XAML width stays.
            if (SystemInfoManager.systemInfo.WindowsWidth > 0)
            {
                if (SystemInfoManager.systemInfo.WindowsWidth <= SystemParameters.WorkArea.Width)
                {
                    this.Width = SystemInfoManager.systemInfo.WindowsWidth;
                }
            }

            // DefaultTab sizes the title row from NoTabHeight, DefinedTab fixes it at 140 pixels,
            // and any other value leaves the XAML height.
            switch (SystemInfoManager.systemInfo.TabControlType)
            {
                case TabControlType.DefaultTab:
                    gridRowDefinitionTitle.Height = new GridLength(SystemInfoManager.systemInfo.NoTabHeight);
                    break;
                case TabControlType.DefinedTab:
                    gridRowDefinitionTitle.Height = new GridLength(140);
                    break;
                default:
                    break;
            }

            if (SystemInfoManager.systemInfo.NoTabHeight == 0)
            {
                gridOutControl.Margin = new Thickness(0);
                gridAddControl.Margin = new Thickness(0);
            }

            // ClientProduct gets a fixed window title; other products keep the title from XAML.
            if (SystemInfoManager.systemInfo.ProductType == ProductType.ClientProduct)
            {
                this.Title = "慧算账财税助手";
            }
        }

        /// <summary>
        /// False while the window fills the work area, true while it sits at the 1024×630 centered
        /// size.
        /// </summary>
        private bool isFormSizeChange;
        /// <summary>
        /// Set once the last tab has been entered and its plugin asked to load, so further
        /// selection events on that tab do not reload it; cleared when any other tab is selected.
        /// </summary>
        private bool isLastTabFocus;
        /// <summary>
        /// These three flags are set to true at the start of each SynCustomerInfo run and cleared
        /// when their message is shown, so each message appears at most once per run.
        /// </summary>
        private bool hasShowRightMsg;
        private bool hasShowWrongMsg;
        private bool hasShowCusWrongMsg;
        #endregion


        /// <summary>
        /// 加载外部界面
        /// </summary>
        private void LoadPlugins()
        {
            // Tabs are spaced by their left margin across all plugins, giving offsets 10, 120, 230
            // and so on; menus are spaced by their right margin in 85-pixel steps, giving 0, 85,
            // 170.
            int marginBegin = 10;
            int menuMargin = 0;
            // With no configured names, nothing is loaded and the window keeps only its XAML tabs.
            if (SystemInfoManager.systemInfo.LoadDllName != null && SystemInfoManager.systemInfo.LoadDllName.Count > 0)
            {
                foreach (object obj in SystemInfoManager.systemInfo.LoadDllName)
                {
                    // Each configured entry is passed by its string form; the plugins are then
                    // read back from PluginManager.MainWindows.
                    PluginManager.LoadMainWindowPlugin(obj.ToString());
                }

                if (PluginManager.MainWindows != null && PluginManager.MainWindows.Count > 0)
                {
                    foreach (IPlugin plugin in PluginManager.MainWindows)
                    {

                        // Plugins get gridAddControl as their detail area, which bt_Click and
                        // every tab switch hide and empty.
                        plugin.DetailPage = this.gridAddControl;
                        plugin.ParentWindow = this;

                        if (plugin.TabItems != null && plugin.TabItems.Count > 0)
                        {
                            foreach (TabItem plugintabitem in plugin.TabItems)
                            {
                                plugintabitem.Margin = new Thickness(marginBegin, 40, 0, 0);
                                this.tabMainControl.Items.Add(plugintabitem);
                                marginBegin = marginBegin + 110;
                            }
                        }

                        if (plugin.MenuItems != null && plugin.MenuItems.Count > 0)
                        {
                            // The menu column is sized at 85 pixels per menu of the current
                            // plugin, so 3 menus give 255 pixels, and a later plugin with menus
                            // replaces the width set by an earlier one.
                            MenuColumnDef.Width = new GridLength(85 * plugin.MenuItems.Count, GridUnitType.Pixel);
                            foreach (Menu pluginMenu in plugin.MenuItems)
                            {
                                pluginMenu.Margin = new Thickness(0, 12, menuMargin, 0);
                                this.GridFtspMenu.Children.Add(pluginMenu);
                                menuMargin = menuMargin + 85;
                            }
                        }

                        // Both grids are set on every pass, so the last plugin in the list decides
                        // whether the user-defined panel or the system panel shows.
                        if (SystemInfoManager.systemInfo.UserDefinition && plugin.UserDefinitionControl != null)
                        {
                            this.UserDefinitionGrid.Visibility = Visibility.Visible;
                            this.UserDefinitionControl.Children.Add(plugin.UserDefinitionControl);
                            this.SystemDefinitionGrid.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            this.UserDefinitionGrid.Visibility = Visibility.Hidden;
                            this.SystemDefinitionGrid.Visibility = Visibility.Visible;
                        }
                    }

                    // For DorisProduct, and only when Debut is false, the first plugin loads
                    // alone; when it finishes, plugins 1 through Count-2 load, and the last one
                    // waits for tabMainControl_SelectionChanged. With 4 plugins, indices 1 and 2
                    // load here.
                    if (SystemInfoManager.systemInfo.ProductType == ProductType.DorisProduct)
                    {
                        if (!LoginService.Debut)
                        {
                            PluginManager.MainWindows[0].LoadDataCompleted += (sender, e) =>
                            {
                                for (int i = 1; i < PluginManager.MainWindows.Count - 1; i++)
                                {
                                    PluginManager.MainWindows[i].LoadDataAsync(null);
                                }
                            };
                            PluginManager.MainWindows[0].LoadDataAsync(null);
                        }
                    }
                    else if (SystemInfoManager.systemInfo.ProductType == ProductType.AdviserProduct
                        || SystemInfoManager.systemInfo.ProductType == ProductType.ClientProduct)
                    {
                        // For Adviser and Client products every plugin starts loading at once, and
                        // its login, logout and update events are wired to this window.
                        foreach (var item in PluginManager.MainWindows)
                        {
                            item.LoadDataAsync(null);
                            // An update-check completion runs the same version check as the menu
                            // item, with the plugin as sender and no event args.
                            item.CheckUpdateCompleted += (sender, e) =>
                            {
                                MenuItem_Click(sender, null);
                            };
                            // When a plugin reports an unlogged state, a modal login opens; on
                            // success the app data is refreshed and only that plugin reloads.
                            item.UnLoginCompleted += (sender, e) =>
                            {
                                LogonWindow lw = new LogonWindow();
                                lw.Owner = this;
                                lw.UnLoginCompleted += (sender1, e1) =>
                                {
                                    if (e1.Result)
                                    {
                                        SetAppData();
                                        item.LoadDataAsync(null);
                                    }
                                };
                                lw.ShowDialog();
                            };
                            // A true result goes through the normal exit confirmation; otherwise
                            // the login state is dropped, this window closes, its tabs and plugin
                            // list are emptied, and a new non-modal LogonWindow is shown.
                            item.LogoutCompleted += (sender, e) =>                            
                            {                                        
                                if (e.Result)                                          
                                {
                                    txbloginout_MouseDown(sender, null);                    
                                }                                   
                                else                           
                                {                                     
                                    LoginService.HasLogin = false;                                           
                                    LogonWindow l = new LogonWindow();                                        
                                    this.Close();
                                    this.tabMainControl.Items.Clear();
                                    PluginManager.MainWindows.Clear();
                                    l.Show();
                                }                       
                            };      
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txbloginout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a true ExitClicked result logs out, clearing HasLogin and the user roles before
            // the login dialog opens.
            CloseWindow cw = new CloseWindow("1");
            cw.Owner = this;
            cw.ExitClicked += (sender1, e1) =>
            {
                if (e1.Result)
                {
                    LoginService.HasLogin = false;    
                    AppData.UserRole = new List<UserRole>();  
                    LogonWindow lw = new LogonWindow();
                    lw.Owner = this;
                    lw.UnLoginCompleted += (sender2, e2) =>
                    {
                        if (e2.Result)
                        {
                            SetAppData();
                            PluginManager.MainWindows?.FirstOrDefault()?.LoadDataAsync(null);
                        }
                    };
                    // Tabs and plugins are cleared before the modal login blocks, so the window
                    // sits empty behind it; after a successful login SetAppData runs and the first
                    // plugin, if the list still holds one, reloads.
                    this.ClearControl();
                    lw.ShowDialog();
                }
            };
            cw.ShowDialog();
        }
        /// <summary>
        /// Starts two requests on one LoginService: the system date goes into AppData.TaxDate, and
        /// the user name becomes the second title text plus a name menu with an exit item.
        /// </summary>
        private void SetAppData()
        {
            LoginService lg = new LoginService();
            lg.GetDateCompleted += (sender, e) =>
            {
                // TaxDate is set whenever the date request completes; nothing here waits for it.
                AppData.TaxDate = e.Result;
            };
            lg.GetSystemDateAsync();

            // The user-name request is started from a thread-pool task, so the handler posts its
            // control updates through Dispatcher.BeginInvoke to run on the UI thread.
            lg.GetUserNameCompleted += (sender1, e1) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.txbTitle1.Text = e1.Result;
                    Menu m = new Menu()
                    {
                        Background = Brushes.Transparent,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        Cursor = Cursors.Hand,
                        BorderThickness = new Thickness(0),
                        Foreground = Brushes.White,
                    };
                    MenuItem mi = new MenuItem()
                    {
                        Style = Application.Current.Resources["FtspMenuItemStyle"] as Style,
                        Header = e1.Result
                    };
                    MenuItem childmi = new MenuItem()
                    {
                        Style = Application.Current.Resources["FtspMenuItemStyle"] as Style,
                        Header = "退出",
                        Foreground = Brushes.Black,    
                    };
                    // The exit item opens the confirm-then-login flow in menuItemchild_Click.
                    childmi.Click += new RoutedEventHandler(menuItemchild_Click);

                    mi.Items.Add(childmi);
                    m.Items.Add(mi);
                    mi.Margin = new Thickness(0, 12, 0, 0);
                    // Each completion appends another Menu to GridFtspNameMenu, and this method
                    // removes none added by earlier calls.
                    GridFtspNameMenu.Children.Add(m);
                }));
            };

            Task.Factory.StartNew(() =>
            {
                lg.GetUserNameAsync();
            });
        }

        private void menuItemchild_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as txbloginout_MouseDown, except that LoginService.HasLogin and
            // AppData.UserRole are left unchanged.
            CloseWindow cw = new CloseWindow("1");
            cw.Owner = this;
            cw.ExitClicked += (sender1, e1) =>
                 {
                     if (e1.Result)
                     {
                         LogonWindow lw = new LogonWindow();
                         lw.Owner = this;
                         lw.UnLoginCompleted += (sender2, e2) =>
                         {
                             if (e2.Result)
                             {
                                 SetAppData();
                                 PluginManager.MainWindows?.FirstOrDefault()?.LoadDataAsync(null);
                             }
                         };
                         this.ClearControl();
                         lw.ShowDialog();
                     }
                 };
            cw.ShowDialog();
        }
        private void ClearControl()
        {
            // The first plugin is told about the logout; for every product except ClientProduct
            // the tabs and the plugin list are then emptied, while ClientProduct keeps both.
            PluginManager.MainWindows?.FirstOrDefault()?.LogOutSuccessAsync();
            if (SystemInfoManager.systemInfo.ProductType != ProductType.ClientProduct)
            {
                this.tabMainControl.Items.Clear();
                PluginManager.MainWindows.Clear();
            }
        }

        private void bt_Click(object sender, RoutedEventArgs e)
        {
            // Hides the detail area and drops whatever a plugin put into it.
            gridAddControl.Visibility = Visibility.Hidden;
            gridAddControl.Children.Clear();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // No handler is attached, so any follow-up is left to CloseWindow itself.
            CloseWindow cw = new CloseWindow();
            cw.Owner = this;
            cw.ShowDialog();
        }

        private void btnMinSize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// 窗体缩放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void plus_Click(object sender, RoutedEventArgs e)
        {
            // From the small state the window returns to the full work area at the top-left
            // corner; otherwise it becomes 1024×630 and centered, which on a 1920×1040 work area
            // gives Left 448 and Top 205.
            if (isFormSizeChange == true)
            {
                this.Width = SystemParameters.WorkArea.Width;
                this.Height = SystemParameters.WorkArea.Height;
                this.Left = 0;
                this.Top = 0;
                isFormSizeChange = false;
                return;
            }
            if (isFormSizeChange == false)
            {
                this.Width = 1024;
                this.Height = 630;
                this.Left = SystemParameters.WorkArea.Width / 2 - this.Width / 2;
                this.Top = SystemParameters.WorkArea.Height / 2 - this.Height / 2;
                isFormSizeChange = true;
            }
        }

        /// <summary>
        /// 双击窗体缩放
        /// </summary>
        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as plus_Click, triggered by a double-click on the window.
            if (isFormSizeChange == true)
            {
                this.Width = SystemParameters.WorkArea.Width;
                this.Height = SystemParameters.WorkArea.Height;
                this.Left = 0;
                this.Top = 0;
                isFormSizeChange = false;
                return;
            }
            if (isFormSizeChange == false)
            {
                this.Width = 1024;
                this.Height = 630;

                this.Left = SystemParameters.WorkArea.Width / 2 - this.Width / 2;
                this.Top = SystemParameters.WorkArea.Height / 2 - this.Height / 2;
                isFormSizeChange = true;
            }
        }
        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSynch_Click(object sender, RoutedEventArgs e)
        {
            // The waiting indicator replaces the sync button until either the completion handler
            // or WebErrorOccurred runs.
            waitingControl.Visibility = Visibility.Visible;
            gridSynchControl.Visibility = Visibility.Hidden;
            CustomerInfoService cis = new CustomerInfoService();
            cis.SyncCustomerCompleted += (sender1, e1) =>
            {
                // A non-empty result goes to every plugin except the last, which loads only
                // through tab selection.
                if (e1.Result.Count > 0)
                {
                    for (int i = 0; i < PluginManager.MainWindows.Count - 1; i++)
                    {
                        PluginManager.MainWindows[i].LoadDataAsync(e1.Result);
                    }
                }
                this.waitingControl.Visibility = Visibility.Hidden;
                gridSynchControl.Visibility = Visibility.Visible;
                // SynCustomerInfo only starts the uploads; their results arrive later through
                // handlers for each customer.
                SynCustomerInfo(cis);
                // Customers the sync marked as missing locally are listed in a modal
                // MessageWindow, which must be closed before the first plugin reloads.
                if (CustomerInfoService.Customers.FindAll(t => t.ExistInLocal == false).Count > 0)
                {
                    MessageWindow.MessageWindow mw = new MessageWindow.MessageWindow(CustomerInfoService.Customers.FindAll(t => t.ExistInLocal == false));
                    mw.Owner = this;
                    mw.ShowDialog();
                }               
                PluginManager.MainWindows.FirstOrDefault()?.LoadDataAsync(null);

            };
            // The service reports a failed sync, an empty customer list too, only through
            // WebErrorOccurred, so the controls come back there as well.
            cis.WebErrorOccurred += (sender1, e1) =>
            {
                this.waitingControl.Visibility = Visibility.Hidden;
                gridSynchControl.Visibility = Visibility.Visible;
            };
            cis.SyncCustomerAsync(1, 1000);
        }

        private void SynCustomerInfo(CustomerInfoService cis)
        {
            hasShowRightMsg = true;
            hasShowWrongMsg = true;
            hasShowCusWrongMsg = true;
            // The try covers only the lookups and the start of each upload; the completion
            // handlers run later, outside it, so exceptions there are not logged here.
            try
            {
                int num = 0;
                foreach (var item in CustomerInfoService.Customers.FindAll(t => t.ExistInLocal == true))
                {
                    // Each customer present locally is matched to a detail record by gsswdjNo, and
                    // a customer with no detail is skipped.
                    CustomerDetail cd = PluginManager.CustomerManager.GetCustomerDetailByTexpayerID(item.gsswdjNo);
                    num++;

                    if (cd != null)
                    {
                        // The synced id is copied onto the detail before both uploads.
                        cd.id = item.id;
                        // Each customer uploads through its own service, so a completion runs only
                        // the handlers of the customer it answers.
                        CustomerInfoService customerService = new CustomerInfoService();
                        customerService.UpdateCustomerBaseInfoCompleted += (sender2, e2) =>
                          {
                              if (!e2.Result && hasShowCusWrongMsg)
                              {
                                  hasShowCusWrongMsg = false;
                                  ResultMsgWindow rmw = new ResultMsgWindow("客户信息同步失败");
                                  rmw.ShowDialog();                
                              }
                          };

                        // Each handler is attached before its own request begins, the base-info
                        // one here and the taxes one before the second upload.
                        customerService.UpLoadCustomerBaseInfoAsync(cd);

                        customerService.UpdateTaxesInfoCompleted += (sender2, e2) =>
                          {
                              // Only the first successful answer in a run sets KhxxState to 已同步,
                              // saves it through cis.Update and shows the success message; every
                              // failure sets 未同步 and saves it, while its message shows only once.
                              if (e2.Result.success)
                              {
                                  if (hasShowRightMsg)
                                  {

                                      item.KhxxState = "已同步";
                                      hasShowRightMsg = false;
                                      cis.Update(item);              
                                      ResultMsgWindow rmw = new ResultMsgWindow("客户信息同步成功");            
                                      rmw.ShowDialog();
                                  }
                              }
                              else
                              {
                                  item.KhxxState = "未同步";
                                  cis.Update(item);
                                  if (hasShowWrongMsg)
                                  {
                                      hasShowWrongMsg = false;
                                      ResultMsgWindow rmw = new ResultMsgWindow("客户信息同步失败");
                                      rmw.ShowDialog();
                                  }
                              }
                          };
                        customerService.UpLoadTaxesInfoAsync(cd);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, "FtspWindowsClient.Views.MainWindow SynCustomerInfo " + ex.Message);
            }
        }


        /// <summary>
        /// 系统内部拖动移动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException when the left button is not pressed, and
            // the catch keeps that from escaping the handler.
            try
            {
                this.DragMove();               
            }
            catch (Exception ex)
            {
                ResultMsgWindow rs = new ResultMsgWindow(ex.ToString());
            }
        }
        /// <summary>
        /// 当选项卡切换时，清空内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every tab change closes the detail area first.
            gridAddControl.Visibility = Visibility.Hidden;
            gridAddControl.Children.Clear();

            // The final tab is treated as the last plugin's. It loads only when more than one
            // plugin exists, and only on arriving at that tab; with 3 plugins, selecting the last
            // tab calls MainWindows[2].LoadDataAsync once.
            if (tabMainControl.SelectedIndex == (tabMainControl.Items.Count - 1)
                && PluginManager.MainWindows != null && PluginManager.MainWindows.Count > 1)
            {
                if (isLastTabFocus == false)
                {
                    isLastTabFocus = true;
                    try
                    {
                        PluginManager.MainWindows[PluginManager.MainWindows.Count - 1].LoadDataAsync(null);                      
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(LogLevel.ERROR, "tabMainControl_SelectionChanged" + ex.Message + ex.StackTrace);
                    }
                }
            }
            else
            {
                isLastTabFocus = false;
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // When an upgrade is needed and JalnoVik is not running, JalnoVik.exe starts from the
            // startup folder with the download URL, server version, content, local version and
            // forced flag joined by '&'; otherwise UpgradeWindow shows the returned content.
            VersionService vs = new VersionService();

            vs.GetVersionCompleted += (sender1, e1) =>
                {
                    if (e1.Result.NeedUpgrade)
                    {                    
                        if (!RunThirdAppliaction.IsRun("JalnoVik"))
                        {
                            Process.Start(
    System.Windows.Forms.Application.StartupPath + "\\" + "JalnoVik.exe",
    AppData.ServerDownLoadUrl + "&" + AppData.ServerVersion + "&" + e1.Result.content + "&" + AppData.LocalVersion + "&" + AppData.IsForcibly.ToString());
                        }
                    }
                    else
                    {
                        UpgradeWindow ugw = new UpgradeWindow(e1.Result.content);
                        ugw.Owner = this;
                        ugw.ShowDialog();
                    }
                };
            vs.GetVersionAsync();
        }

    }
}
