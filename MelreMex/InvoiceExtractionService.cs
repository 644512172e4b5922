/*
 * Runs as a Windows service that reads invoice data from tax-control devices through the native
 * interface, scans a folder for bill-recognition images, and uploads both to a server. Three
 * timers drive the work: the extraction timer calls ExtractOperation, the scan timer calls
 * ScanPjsbOperation and then UploadPjsbOperation, and the login timer logs the last user on again
 * when the shared AppData login no longer matches. OnStart runs one pass of each before it
 * returns, and a USB watcher reports device insertion and removal so that online status is
 * uploaded. Shared state lives in AppData, Util.SoftwarePaths and System.ini, whose OnlineNsrsbhs
 * and LockSkpbh sections persist between passes and restarts.
 */
using ReadAreaCode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Timers;
using MelreMex.Sqlite;
using MelreMex.NetworkService;
using DalmeVel.Services;
using DalmeVel.Utilities;
using System.IO;
using Common;
using Common.Model;
using MelreMex.Model;
using System.Security.Principal;
using AppData = MelreMex.NetworkService.AppData;

namespace MelreMex
{
    /// <summary>
    /// 开票软件拔插事件服务类
    /// </summary>
    public partial class InvoiceExtractionService : ServiceBase
    {
        /// <summary>
        /// 通过初始化接口
        /// </summary>
        /// <returns></returns>
        [DllImport("interface.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int initial_interface();
        /// <summary>
        /// 清除初始化接口
        /// </summary>
        /// <returns></returns>
        [DllImport("interface.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int clean_interface();
        /// <summary>
        /// 打开USB端口
        /// </summary>
        /// <param name="terminalId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        [DllImport("interface.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int open_usbport(string terminalId, int port);
        /// <summary>
        /// 关闭USB端口
        /// </summary>
        /// <param name="terminalId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        [DllImport("interface.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int close_usbport(string terminalId, int port);
        /// <summary>
        /// 数据安全性验证
        /// </summary>
        /// <returns></returns>
        [DllImport("Encry.DLL")]
        private static extern string GetSelfPath();
        /// <summary>
        /// 发票提取定时器
        /// </summary>
        Timer extractionTimer = new Timer();
        /// <summary>
        /// 登录检查定时器
        /// </summary>
        Timer loginCheckTimer = new Timer();
        /// <summary>
        /// 扫描票据识别图片定时器
        /// </summary>
        Timer scanPjsbTimer = new Timer();
        /// <summary>
        /// USB事件监控客户端
        /// </summary>
        USB ezUSB = new USB();
        /// <summary>
        /// 服务操作的时间戳
        /// </summary>
        private static DateTime olddate; 
        /// <summary>
        /// 发票提取锁：同一时间只运行一次提取
        /// </summary>
        private readonly object extractLock = new object();

        /// <summary>
        /// 用户名名称
        /// </summary>
        private string userName { get; set; }
        /// <summary>
        /// 加密后的密码
        /// </summary>
        private string passWord { get; set; }
        /// <summary>
        /// 税控登录中标记进行票据识别流程处理
        /// </summary>
        private string pjsbPermission { get; set; }

        /// <summary>
        /// 服务类构造方法
        /// </summary>
        public InvoiceExtractionService()
        {
            InitializeComponent();
            //定义发票提取定时器事件
            extractionTimer.Elapsed += new ElapsedEventHandler(ExtractionTimer_Elapsed);
            // Each interval is read from AppData once, here; changing the AppData value later does
            // not reach a timer that is already running.
            extractionTimer.Interval = AppData.ExtractionInterval;
            //定义登录检查定时器事件
            loginCheckTimer.Elapsed += new ElapsedEventHandler(LoginCheckTimer_Elapsed);
            loginCheckTimer.Interval = AppData.LoginCheckInterval;
            //定义扫描票据识别图片定时器事件
            scanPjsbTimer.Elapsed += new ElapsedEventHandler(ScanPjsbTimer_Elapsed);
            scanPjsbTimer.Interval = AppData.ScanPjsbInterval;

            // MinValue makes the first USB event after construction always pass the 2000 ms gap
            // check in USBEventHandler.
            olddate = DateTime.MinValue;
        }

        #region 开票软件拔插事件

        /// <summary>
        /// 开票软件拔插事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void USBEventHandler(object sender, EventArrivedEventArgs e)
        {
            // Every event moves olddate forward, even one that is dropped, so a burst only acts on
            // its first event. For example, with events at 0 s, 1.5 s and 3 s, only the first
            // acts, because each later gap is 1.5 s.
            DateTime nowdate = DateTime.Now;
            TimeSpan sp = nowdate - olddate;
            olddate = nowdate;
            if (sp.TotalMilliseconds >= 2000)
            {
                // The class names are WMI instance events: creation is handled as a device
                // insertion and deletion as a removal.
                if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")    //USB插入事件
                {
                    Util.WriteLog("USB插入时间：" + DateTime.Now);
                    Util.SkpOnlineCheck();
                    // After the online check, the currently online taxpayer's status is uploaded
                    // with an empty FpkcInfo and isLock false. If Find returns null,
                    // UpdateInstallationStatus ignores it.
                    if (AppData.NsrsbhOnLine != string.Empty)
                    {
                        UpdateInstallationStatus(Util.SoftwarePaths.Find(x => x.sh == AppData.NsrsbhOnLine), new FpkcInfo(), false);
                    }
                }
                else if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")   //USB拔出事件
                {
                    Util.WriteLog("USB拔出时间：" + DateTime.Now);
                    Util.SkpOnlineCheck();
                    // Only when no taxpayer is left online are the tax numbers stored in
                    // System.ini reported. The list is then cleared so that a later removal does
                    // not report them again.
                    if (AppData.NsrsbhOnLine == string.Empty)
                    {
                        string value = SafeNativeMethods.INIGetStringValue(AppDomain.CurrentDomain.BaseDirectory + "\\System.ini", "OnlineNsrsbhs", "nsrsbhs", string.Empty);
                        if (!string.IsNullOrEmpty(value))
                        {
                            // A value such as "A|B" gives two tax numbers. A number with no
                            // matching software path gives null from Find, and
                            // UpdateInstallationStatus skips it.
                            string[] nsrsbhs = value.Split('|');
                            for (int i = 0; i < nsrsbhs.Length; i++)
                            {
                                string nsrsbh = nsrsbhs[i];
                                UpdateInstallationStatus(Util.SoftwarePaths.Find(x => x.sh == nsrsbh));
                            }
                            SafeNativeMethods.INIWriteValue(AppDomain.CurrentDomain.BaseDirectory + "\\System.ini", "OnlineNsrsbhs", "nsrsbhs", string.Empty);
                        }
                        
                    }
                }
            }
        }
        #endregion 开票软件拔插事件

        /// <summary>
        /// 检查是否需要重新登录的定时器回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The credential fields are filled only by UploadPjsbOperation, so this check does
            // nothing until a scan tick or the OnStart pass has run. It logs on again when the
            // shared login belongs to another user or has no token.
            if(userName!=null&&passWord!=null)
            {
                if (AppData.UserName != userName || AppData.Token == null)
                {
                    LogonService service = new LogonService();
                    // This handler only writes a log line; unlike UploadPjsbOperation, this path
                    // uploads nothing after logging on.
                    service.LoginCompleted += (sender1, e1) =>
                    {
                        Util.WriteLog("登录成功，用户名：" + userName);
                    };
                    service.Logon(userName, LoginService.Decrypt(passWord));
                }
            }
        }

        /// <summary>
        /// 扫描票据识别图片定时回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanPjsbTimer_Elapsed(object sender, ElapsedEventArgs e)
        {        
            // Each of the two steps catches and logs its own exceptions, so a failing scan does
            // not stop the upload on the same tick.
            ScanPjsbOperation();  
            UploadPjsbOperation();     
        }

        /// <summary>
        /// 发票提取的定时器回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtractionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // ExtractOperation skips itself when a pass is already running and logs its own
            // exceptions.
            ExtractOperation();
        }

        /// <summary>
        /// 计算机关闭时更新状态未离线 
        /// </summary>
        private void UpdateSkpStatusOnStop()
        {
            // Only the single online tax number is reported offline, and the stored online list is
            // cleared. Exceptions are logged so that stop and shutdown can carry on.
            try
            {
                //服务停止或则系统关闭时更新状态为离线
                if (AppData.NsrsbhOnLine != string.Empty &&
                    Util.SoftwarePaths != null && Util.SoftwarePaths.Count > 0)
                {
                    UpdateInstallationStatus(Util.SoftwarePaths.Find(x => x.sh == AppData.NsrsbhOnLine));
                    SafeNativeMethods.INIWriteValue(AppDomain.CurrentDomain.BaseDirectory + "\\System.ini", "OnlineNsrsbhs", "nsrsbhs", string.Empty);
                }
            }
            catch (Exception ex)
            {
                Util.WriteLog("计算机关闭后变更税盘状态出现异常." + ex.Message);
            }
        }

        protected override void OnStart(string[] args)
        {
            Util.WriteLog("服务启动。");
            //启用并启动发票提取定时器
            extractionTimer.Enabled = true;
            // Elapsed is raised on a thread-pool thread at every interval, whether or not the
            // previous call has finished; ExtractOperation skips a tick while a pass is running.
            extractionTimer.AutoReset = true;
            // Setting Enabled to true already starts the timer, so the Start call has the same
            // effect.
            extractionTimer.Start();
            //启动扫描票据识别图片定时器
            scanPjsbTimer.Enabled = true;
            scanPjsbTimer.Start();
            //启动用户登录检查定时器
            loginCheckTimer.Enabled = true;
            loginCheckTimer.Start();
            //监视税控设备的插拔
            ezUSB.AddUSBEventWatcher(USBEventHandler, USBEventHandler, new TimeSpan(0, 0, 3));
            // The timers are already running. The first scan, upload and extraction below run
            // inside OnStart, so the service stays start-pending until they return; a scan tick can
            // run alongside them, an extraction tick is skipped until the first pass has ended.
            AppData.IsFirstUploadedByToday = true; //服务启动，新的一天第一次上传
            // Both day flags are reset on every service start. The start-up steps below depend on
            // their order: SQLite is chosen as the connection before any storage call, the image
            // path is loaded before the scan, and old records are pruned before the first scan and
            // upload.
            AppData.IsExtractedByToday = false; //服务启动，新的一天第一次提取
            #region 第一次服务启动先执行
            //将数据库的连接配置成SQLite
            AppData.ConnName = Common.Utilities.ConnName.SQLite;
            //初始化开票软件发票信息
            Util.InitKprjInfo();
            //获取票据识别图片路径
            Util.GetPjsbPath();
            //删除指定月份之前上传的票据识别记录
            Util.DeletePjsbMoreThan(AppData.DeleteMorethanMonths);
            //服务即发票提取包：将最近一次登录用户的安装提取包标志改为已安装
            DALSQLiteFactory.Instance.CreateUserStorageInstance().UpdateInstallationFlag(Util.GetLastUser().Item1);
            //开始票据识别图片操作
            ScanPjsbOperation();
            //开始上传票据识别识别记录
            UploadPjsbOperation();
            //立即开始第一次发票抽取
            ExtractOperation();
            #endregion   
        }

        protected override void OnStop()
        {
            // Stopping the timers prevents new ticks, but it does not wait for a tick that is
            // already running on a pool thread.
            Util.WriteLog("服务停止.");
            //停止发票提取定时器
            extractionTimer.Enabled = false;
            extractionTimer.Stop();
            //停止用户登录检查定时器
            loginCheckTimer.Enabled = false;
            loginCheckTimer.Stop();
            //停止扫描票据识别图片定时器
            scanPjsbTimer.Enabled = false;
            scanPjsbTimer.Stop();
           
            // The offline status upload comes after the timers stop, so no new extraction tick
            // starts while it runs.
            UpdateSkpStatusOnStop();
        }

        protected override void OnShutdown()
        {
            // Only the extraction timer is stopped on shutdown; the offline update then runs in
            // the same way as in OnStop.
            base.OnShutdown();
            Util.WriteLog("计算机关闭.");
            //停止发票提取定时器
            extractionTimer.Enabled = false;
            extractionTimer.Stop();
            UpdateSkpStatusOnStop();
        }

        /// <summary>
        /// 上传票据识别记录操作
        /// </summary>
        private void UploadPjsbOperation()
        {
            try
            {
                // The last user is read again on every call, which also refreshes the fields that
                // LoginCheckTimer_Elapsed depends on. Uploading happens only when that user's
                // recognition flag equals "1".
                var user = Util.GetLastUser();
                userName = user.Item1;
                passWord = user.Item2;
                pjsbPermission = user.Item3;
                if (userName != null && passWord != null && pjsbPermission == "1")
                {
                    // With a matching login and token, the upload runs at once; otherwise it runs
                    // from the logon completion handler, after the logon finishes.
                    if (AppData.UserName == userName && AppData.Token != null)
                    {
                        UploadPjsb();
                    }
                    else
                    {
                        LogonService service = new LogonService();
                        service.LoginCompleted += (sender1, e1) =>
                        {
                            Util.WriteLog("登录成功，用户名：" + userName);
                            UploadPjsb();
                        };
                        service.Logon(userName, LoginService.Decrypt(passWord));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.WriteLog(ex.Message + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// 上传本地待上传票据识别记录
        /// </summary>
        private void UploadPjsb()
        {
            // At most PerUploadCount pending records are taken. For example, with 120 pending and
            // PerUploadCount set to 50, this call takes the first 50 that the storage returns.
            List<PjsbInfo> pjsbInfos = DALSQLiteFactory
                                     .Instance
                                     .CreatePJSBStorage()
                                     .GetUploadPjsbs()
                                     .Take(AppData.PerUploadCount)
                                     .ToList();
            if (pjsbInfos.Count > 0)
            {
                foreach (PjsbInfo p in pjsbInfos)
                {
                    // Each taken record is marked with status "2" and restamped before the batch
                    // is handed over, and each update goes through a new storage instance.
                    p.sczt = "2";
                    p.createdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    DALSQLiteFactory.Instance.CreatePJSBStorage().Update(p);
                }
            }
            // The object is not kept; only its constructor runs with the batch, and that batch may
            // be empty.
            UploadPjsb upPjsb = new UploadPjsb(pjsbInfos);          
        }

        /// <summary>
        /// 扫描票据识别图片操作
        /// </summary>
        private void ScanPjsbOperation()
        {
            try
            {
                // The path is read again on every tick, so a changed setting takes effect. An
                // empty path returns quietly, while a missing folder is logged first.
                Util.GetPjsbPath();
                if (string.IsNullOrEmpty(AppData.PjsbPath))
                {
                    return;
                }
                DirectoryInfo pjsbFolder = new DirectoryInfo(AppData.PjsbPath);
                List<PjsbInfo> pjsbs = new List<PjsbInfo>();
                if (!pjsbFolder.Exists)
                {
                    Util.WriteLog("未检测到票据识别图片文件夹路径。");
                    return;
                }
                // Only .jpg files directly in the folder are listed. Every such file is listed
                // again on each tick, because this method keeps no record of earlier scans.
                foreach (FileInfo fi in pjsbFolder.GetFiles("*.jpg"))
                {
                    PjsbInfo pi = new PjsbInfo();
                    // The "N" format gives 32 hex digits with no hyphens. The scan date comes from
                    // the file's creation time, and the upload date starts out empty with status
                    // "0".
                    pi.Id = Guid.NewGuid().ToString("N");
                    pi.smjbh = fi.Name;
                    pi.smybhmc = AppData.PCName;
                    pi.sczt = "0";
                    pi.imagepath = AppData.PjsbPath + @"\" + fi.Name;
                    pi.filename = fi.Name;
                    pi.smdate = fi.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                    pi.createdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    pi.uploaddate = string.Empty;
                    pjsbs.Add(pi);
                }

                // The object is not kept; only its constructor runs with the list, and that list
                // may be empty.
                InsertPjsb instance = new InsertPjsb(pjsbs);
            }
            catch (Exception ex)
            {
                Util.WriteLog(ex.Message + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// 发票提取操作
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ExtractOperation()
        {
            // A tick that comes while a pass is still running is skipped, so two passes never
            // switch the interface and the ports under each other; the lock is released when the
            // pass ends, also after an exception.
            if (!System.Threading.Monitor.TryEnter(extractLock))
            {
                return;
            }
            // The port opened for the current path and whether the interface is initialised, so
            // the catch below can release them when a pass fails halfway.
            int deviceReturnCode = 1;//usb端口连接失败:1;成功:0
            Tuple<string, int> deviceIDAndPort = new Tuple<string, int>(string.Empty, 0);
            bool isInterfaceInitialized = false;
            try
            {
                //非盘模式下，判断开票软件是否安装
                if (!Util.IsExistedInvoiceSoftwarePath(false))
                {
                    Util.WriteLog("未检测到开票软件安装路径。");
                    // Returning inside the try block still runs the finally block, so the lock is
                    // released.
                    return;
                }                

                #region 上传税盘打开状态为离线
                // When Util.GetLocks returns 0, the status of every software path is uploaded with
                // default arguments, and then Util.UpdateLocks(-1) is called.
                if (Util.GetLocks() == 0)
                {
                    foreach (SoftwarePathInfo info in Util.SoftwarePaths)
                    {
                        UpdateInstallationStatus(info);
                    }
                    Util.UpdateLocks(-1);
                }
                #endregion
             
                //初始化税盘
                SkpInfo skpInfo = InitSKP();
                // The return value is ignored. The flag is set only after the call, so the catch
                // block cleans up the interface only when it was actually initialised.
                initial_interface();
                isInterfaceInitialized = true;
                foreach (SoftwarePathInfo info in Util.SoftwarePaths)
                {
                    // Both values are reset for each path, so the catch block never closes a port
                    // that an earlier path already closed.
                    deviceReturnCode = 1;
                    deviceIDAndPort = new Tuple<string, int>(string.Empty, 0);
                    if (AppData.IsSKTG)
                    {
                        // Only in IsSKTG mode is a device ID and port looked up per tax number. A
                        // port is opened only for a non-empty ID and a positive port number.
                        deviceIDAndPort = DALSQLiteFactory.Instance.CreateSoftwarePathStorage().GetDeviceIDAndPort(info.sh);
                        if (!string.IsNullOrEmpty(deviceIDAndPort.Item1) && deviceIDAndPort.Item2 > 0)
                        {
                            deviceReturnCode = open_usbport(deviceIDAndPort.Item1, deviceIDAndPort.Item2);
                        }

                        // In IsSKTG mode, each path waits 2 s whether or not a port was opened, so
                        // five paths add at least 10 s to a pass.
                        System.Threading.Thread.Sleep(2000);                        
                    }                   

                    KPRJLX kprjlx = Util.GetKPRJLXBySoftwarePath(info);
                    if (kprjlx == KPRJLX.BPJ)
                    {
                        // When a port was opened for this path, the device is read again so that
                        // skpInfo describes the device on that port; otherwise the result read
                        // before the loop is reused.
                        if (AppData.IsSKTG && deviceReturnCode == 0)
                        {
                            skpInfo = InitSKP();
                        }
                        
                        // Reading the device itself (true) needs return code "0", a tax number
                        // equal to info.sh, and no read yet this month. On success, the device
                        // numbers copied into info are stored, together with the read status and
                        // date.
                        if (skpInfo!=null && skpInfo.returncode=="0" && skpInfo.nsrsbh == info.sh && !Util.IsReadInvoicesThisMonth(info))
                        {   
                            info.skpbh = skpInfo.skpbh;
                            info.swjgdm = skpInfo.swjgdm;
                            info.swjgmc = skpInfo.swjgmc;
                            info.nsrxz = skpInfo.nsrlx;
                            //创建发票提取对象,进行黑盒操作
                            Extract extract = new Extract(info, kprjlx, null, true);
                            if (extract.isSuccess)
                            {
                                info.readSkpStatus = "0";
                                info.lastReadTime = DateTime.Now.ToShortDateString();
                                Util.WriteLog("服务-黑盘【读盘】成功，税号为：" + info.sh);
                            }
                        }
                        else if (skpInfo!=null && skpInfo.returncode == "0" && skpInfo.nsrsbh == info.sh)
                        {
                            Extract extract = new Extract(info, kprjlx, null, false);
                            if (extract.isSuccess)
                            {
                                Util.WriteLog("服务-黑盘【读库】成功，税号为：" + info.sh);
                            }
                        }
                        else
                        {
                            //创建发票提取对象,进行黑盒操作,不读盘,系统休眠后唤醒读取
                            Extract extract = new Extract(info, kprjlx, null, false);
                            if (extract.isSuccess)
                            {
                                Util.WriteLog("服务-黑盘【读库】成功，税号为：" + info.sh);
                            }
                        }
                    }
                    if (kprjlx == KPRJLX.KPJ)
                    {
                        //创建发票提取对象,进行白盒操作
                        Extract extract = new Extract(info, kprjlx, null, true);
                        if (extract.isSuccess)
                        {
                            Util.WriteLog("服务-白盘【读盘】成功，税号为：" + info.sh);
                            info.readSkpStatus = "0";
                            info.lastReadTime = DateTime.Now.ToShortDateString();
                        }
                        else
                        {
                            //创建发票提取对象,进行黑盒操作,不读盘,系统休眠后唤醒读取
                            Extract extract2 = new Extract(info, kprjlx, null, false);
                            if (extract2.isSuccess)
                            {
                                Util.WriteLog("服务-白盘【读库】成功，税号为：" + info.sh);
                            }
                        }
                    }
                    // The path record is stored whatever the outcome. The port is then closed, and
                    // its code is reset so that the catch block will not close it a second time.
                    DALSQLiteFactory.Instance.CreateSoftwarePathStorage().Update(info);
                    if (AppData.IsSKTG && deviceReturnCode == 0)
                    {
                        close_usbport(deviceIDAndPort.Item1, deviceIDAndPort.Item2);
                        deviceReturnCode = 1;
                    }
                }
                clean_interface();
                isInterfaceInitialized = false;
                // Without a token, the invoice upload waits for a logon with the AppData
                // credentials; otherwise it runs at once.
                if (AppData.Token == null)
                {
                    LogonService service = new LogonService();
                    service.LoginCompleted += (sender, e) =>
                    {
                        new UploadService().UploadInvoice();
                    };
                    service.Logon(AppData.UserName, AppData.PassWord);
                }
                else
                {
                    new UploadService().UploadInvoice();
                }

            }
            catch (Exception ex)
            {
                // Because of the HandleProcessCorruptedStateExceptions attribute, on .NET
                // Framework this catch can also receive corrupted-state exceptions, such as access
                // violations from the native calls. An exception ends the pass, and the remaining
                // paths wait for the next tick.
                Util.WriteLog(ex.Message + ex.StackTrace.ToString());
                //提取中断时关闭已打开的端口并清除接口
                if (deviceReturnCode == 0)
                {
                    close_usbport(deviceIDAndPort.Item1, deviceIDAndPort.Item2);
                }
                if (isInterfaceInitialized)
                {
                    clean_interface();
                }
            }
            finally
            {
                // Exit is reached only after TryEnter succeeded, because the skipped-tick return
                // comes before the try block.
                System.Threading.Monitor.Exit(extractLock);
            }
        }

        #region 税盘初始化

        /// <summary>
        /// 税盘初始化
        /// </summary>
        /// <returns></returns>
        private SkpInfo InitSKP()
        {
            // The method returns the result of SKPXXCX, not of SKSBBH. It returns null when SKSBBH
            // gives no device number or when that number is already in the LockSkpbh list.
            SkpInfo skpInfo = null;
            SkpInfo getSkpInfo = null;
            skpInfo = ReadSkp.SKSBBH();
            if (skpInfo != null && !string.IsNullOrEmpty(skpInfo.skpbh))
            {
                string skpbhs = SafeNativeMethods.INIGetStringValue(AppDomain.CurrentDomain.BaseDirectory + "\\System.ini", "LockSkpbh", "skpbh", string.Empty);
                bool isContainedInSkpbhs = false;
                if (!string.IsNullOrEmpty(skpbhs))
                {
                    // Entries must match exactly. For example, with "A|B" stored and device number
                    // "B", the device counts as listed, SKPXXCX is not called, and null is
                    // returned.
                    string[] temp = skpbhs.Split('|');
                    foreach (string s in temp)
                    {
                        if (s == skpInfo.skpbh)
                        {
                            isContainedInSkpbhs = true;
                        }
                    }
                }
                if (!isContainedInSkpbhs)
                {
                    getSkpInfo = ReadSkp.SKPXXCX();
                    if (getSkpInfo != null)
                    {
                        // For these four return codes, the device number is added to the list,
                        // alone for the first entry and after "|" for later ones. Later calls then
                        // skip querying this device while its number stays in the list.
                        if (getSkpInfo.returncode == "09d1c1" ||
                            getSkpInfo.returncode == "09d1c2" ||
                            getSkpInfo.returncode == "09d1c3" ||
                            getSkpInfo.returncode == "09d1c4")
                        {
                            if (string.IsNullOrEmpty(skpbhs))
                            {
                                skpbhs = skpInfo.skpbh;
                            }
                            else
                            {
                                skpbhs = skpbhs + "|" + skpInfo.skpbh;
                            }
                            SafeNativeMethods.INIWriteValue(AppDomain.CurrentDomain.BaseDirectory + "\\System.ini", "LockSkpbh", "skpbh", skpbhs);
                            // The locked status is uploaded for the path whose tax number equals
                            // the queried nsrsbh, with isLock true.
                            UpdateInstallationStatus(Util.SoftwarePaths.Find(x => x.sh == getSkpInfo.nsrsbh), null, true);
                        }
                    }                   
                }
            }
            return getSkpInfo;
        }

        #endregion  

        /// <summary>
        /// 更新税盘打开和锁死状态
        /// </summary>
        /// <param name="info"></param>
        /// <param name="fpkcInfo"></param>
        /// <param name="isLock"></param>
        private void UpdateInstallationStatus(SoftwarePathInfo info, FpkcInfo fpkcInfo = null, bool isLock = false)
        {
            // A null info, as Find returns for an unknown tax number, is ignored.
            if (info == null)
            {
                return;
            }
            // Without a token, the status upload runs from the completion handler of a logon with
            // the AppData credentials; with a token, it runs at once.
            if (AppData.Token == null)
            {
                LogonService service = new LogonService();
                service.LoginCompleted += (sender1, e1) =>
                {
                    UploadService service1 = new UploadService();
                    service1.UploadLastExtractionTime(info, string.Empty, fpkcInfo, isLock);
                };
                service.Logon(AppData.UserName, AppData.PassWord);
            }
            else
            {
                UploadService service1 = new UploadService();
                service1.UploadLastExtractionTime(info, string.Empty, fpkcInfo, isLock);
            }
        }

    }
}
