/*
 * Runs an updater window that shows the local and server versions and an update log from AppData.
 * It downloads the upgrade zip named by AppData.ServerUpgradeFileUrl into the working directory
 * and extracts it over that directory. Before extracting, it stops the InvoiceExtractionService
 * service and kills the listed client processes. The text on btnConfig is the state:
 * UPGRADE_MSG_TAG means download then extract, SECUPGRADE_MSG_TAG means extract the file already
 * on disk, and any other text launches ObnelixWindowsClient.exe. Success and failure rewrite that
 * text, the progress bar and System.ini, and results and exceptions are appended to a daily log
 * under Logger.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Net;
using System.Diagnostics;
using Microsoft.KtmIntegration;
using System.Transactions;
using System.ServiceProcess;
using System.Threading;

namespace JalnoVik
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// User-facing texts. UPGRADE, SECUPGRADE and PROCSTART also serve as button states:
        /// btnClose_Click and btnConfig_Click compare btnConfig.Content against these exact
        /// strings, so they must match whatever is assigned to that content.
        /// </summary>
        private const string WRONG_MSG_TAG = "下载文件异常，请重新升级";
        private const string UPGRADE_MSG_TAG = "立即升级";
        private const string SECUPGRADE_MSG_TAG = "重新安装";
        /// <summary>
        /// DOWNLOAD and SETUP end in an opening parenthesis; callers append the percentage and ")".
        /// </summary>
        private const string DOWNLOAD_MSG_TAG = "正在下载新版慧算账客户端...(";
        private const string SETUP_MSG_TAG = "正在安装慧算账客户端...(";
        private const string SERVERVERSION_MSG_TAG = "最新版本：";
        private const string PROCSTART_MSG_TAG = "立即启动";
        private const string FAILED_MSG_TAG = "安装失败，请确认客户端是否关闭";

        /// <summary>
        /// The path is fixed once, when the type initializes, from the working directory and that
        /// day's date, so a session that runs past midnight keeps writing to the earlier day's
        /// file. File.AppendAllText does not create the Logger folder, so that folder has to exist
        /// already.
        /// </summary>
        private static string fullPath = Environment.CurrentDirectory + "\\Logger\\Obnelix_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

        public MainWindow()
        {
            InitializeComponent();
            // Appends to the label text already in place rather than replacing it.
            txtVersion.Text += AppData.ServerVersion;

            // The update log is a semicolon-separated string, and each trimmed piece becomes one
            // list item; for example, "a; b;" splits into "a", " b" and "", so a trailing
            // semicolon adds an empty item.
            string[] updateLog = AppData.UpdateLog.Trim().Split(new char[] { ';' });
            txtLocalVersion.Text += AppData.LocalVersion;
            txtServerVersion1.Text += AppData.ServerVersion;
            foreach (string item in updateLog)
            {
                lbUpdateLog.Items.Add(item.Trim());
            }
            // Reads Update/Open with a default of "0" and writes the value straight back. Any
            // value other than "0" is rewritten as "1" and checks the box, so the key ends up
            // holding exactly "0" or "1".
            if (SafeNativeMethods.INIGetStringValue(
            Environment.CurrentDirectory + "\\System.ini",
            "Update", "Open", "0") == "0")
            {
                SafeNativeMethods.INIWriteValue(
                    Environment.CurrentDirectory + "\\System.ini",
                    "Update", "Open", "0");
                cbCue.IsChecked = false;
            }
            else
            {
                SafeNativeMethods.INIWriteValue(
                   Environment.CurrentDirectory + "\\System.ini",
                   "Update", "Open", "1");
                cbCue.IsChecked = true;
            }

            // For a forced update the opt-out checkbox is hidden, a notice is shown instead, and
            // the button is widened into the freed space.
            if (AppData.IsForcibly)
            {
                txtCue.Visibility = System.Windows.Visibility.Visible;
                cbCue.Visibility = System.Windows.Visibility.Collapsed;
                btnConfig.Width = 400;
            }
            else
            {
                txtCue.Visibility = System.Windows.Visibility.Collapsed;
                cbCue.Visibility = System.Windows.Visibility.Visible;
                btnConfig.Width = 250;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // If the upgrade has not been started or retried yet, closing asks through CloseWindow
            // first. Once the button reads the reinstall or launch text, the window shuts down at
            // once.
            if (btnConfig.Content.ToString() == UPGRADE_MSG_TAG)
            {
                CloseWindow wind = new CloseWindow();
                wind.Owner = this;
                wind.CloseComplete += (sender1, e1) =>
                    {
                        if (wind.IsUpgrade)
                        {
                            wind.Close();
                            // Runs the upgrade with the original sender and null event args;
                            // btnConfig_Click never reads its args.
                            btnConfig_Click(sender, null);
                        }
                        else
                        {
                            Application.Current.Shutdown();
                        }
                    };
                wind.ShowDialog();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            // The local name is the last URL segment, including its slash, appended to the working
            // directory; a URL ending in "/pkg.zip" gives CurrentDirectory + "/pkg.zip". A URL
            // with no '/' makes LastIndexOf return -1, and Substring then throws.
            string localFilename = Environment.CurrentDirectory + AppData.ServerUpgradeFileUrl.Substring(AppData.ServerUpgradeFileUrl.LastIndexOf('/'));
            // The buttons stay hidden for the whole operation because the download and extract
            // loops pump messages with DoEvents, and without this a second click could re-enter
            // this handler.
            btnConfig.Visibility = System.Windows.Visibility.Hidden;
            btnCancle.Visibility = System.Windows.Visibility.Hidden;
            proBar.Visibility = System.Windows.Visibility.Visible;
            txtWrongMsg.Text = String.Empty;
            if (btnConfig.Content.ToString() == UPGRADE_MSG_TAG)
            {
                // A failed download shows WRONG_MSG_TAG and leaves the label as UPGRADE_MSG_TAG,
                // so the next click downloads again.
                if (DownloadFile(AppData.ServerUpgradeFileUrl, localFilename))
                {
                    if (!UnZip(localFilename, Environment.CurrentDirectory))
                    {
                        // Covers UnZip's early false returns (processes not shut down, file
                        // missing), which change no UI themselves; after this the label reads
                        // SECUPGRADE_MSG_TAG.
                        UpdateFileFailed();
                    }
                }
                else
                {
                    txtWrongMsg.Text = WRONG_MSG_TAG;
                    txtProgress.Text = string.Empty;
                    proBar.Value = 0;
                }
                // On success UnZip has already switched the label to PROCSTART_MSG_TAG, so the
                // same button now launches the client.
                btnConfig.Visibility = System.Windows.Visibility.Visible;
                btnCancle.Visibility = System.Windows.Visibility.Visible;
                proBar.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (btnConfig.Content.ToString() == SECUPGRADE_MSG_TAG)
            {
                // Reinstall skips the download and re-extracts the package already on disk from
                // the earlier attempt.
                if (!UnZip(localFilename, Environment.CurrentDirectory))
                {
                    UpdateFileFailed();
                }
                btnConfig.Visibility = System.Windows.Visibility.Visible;
                btnCancle.Visibility = System.Windows.Visibility.Visible;
                proBar.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                OpenMainProcess();
            }
        }

        /// <summary>
        /// Downloads synchronously on the UI thread in 1024-byte chunks and returns false after
        /// logging any exception. A failure can leave a partial file behind. DoEvents lets the
        /// window repaint the progress between chunks.
        /// </summary>
        private bool DownloadFile(string url, string filename)
        {
            bool isFinish = true;
            int tmpProgress = 0;
            try
            {
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(url);
                HttpWebResponse myRes = (HttpWebResponse)myReq.GetResponse();
                // ContentLength is -1 when the server sends no length; the percentage text is then
                // never updated.
                long length = myRes.ContentLength;
                if (proBar != null)
                    proBar.Maximum = (int)length;
                using (System.IO.Stream ReadStream = myRes.GetResponseStream())
                {
                    // FileMode.Create truncates any package left over from an earlier attempt.
                    using (System.IO.Stream WriteStream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
                    {
                        long startIndex = 0;
                        Byte[] btArray = new Byte[1024];
                        int size = ReadStream.Read(btArray, 0, btArray.Length);
                        while (size > 0)
                        {
                            // startIndex is the running byte total, and it drives both the bar and
                            // the percentage.
                            startIndex = size + startIndex;
                            System.Windows.Forms.Application.DoEvents();
                            WriteStream.Write(btArray, 0, size);
                            if (proBar != null)
                                proBar.Value = (int)startIndex;
                            size = ReadStream.Read(btArray, 0, btArray.Length);
                            if (length > 0)
                            {
                                // The percentage is computed after the next read; for example,
                                // 512000 of 1024000 bytes gives (int)(0.5 * 100) = 50.
                                tmpProgress = (int)((float)startIndex / (float)length * 100);
                                txtProgress.Text = DOWNLOAD_MSG_TAG + tmpProgress.ToString() + "%)";
                            }
                            System.Windows.Forms.Application.DoEvents();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex);
                isFinish = false;
            }
            return isFinish;
        }

        /// <summary>
        /// Extracts only when ShutDownMainProcess returns true, then waits a second before touching
        /// files. Entries for the updater's own exe and the zip library it is running on are
        /// skipped. Progress is the sum of compressed entry sizes over the archive file length. The
        /// finally block applies the success or failure UI and System.ini changes. It returns false
        /// if the processes could not be closed, the file is missing or extraction throws.
        /// </summary>
        private bool UnZip(string fileToUnZip, string unzippedFolder)
        {
            bool isSuccess = true;
            if (ShutDownMainProcess())
            {
                System.Threading.Thread.Sleep(1000);
                if (!File.Exists(fileToUnZip))
                {
                    return false;
                }
                if (!Directory.Exists(unzippedFolder))
                {
                    Directory.CreateDirectory(unzippedFolder);
                }
                using (TransactionScope ts = new TransactionScope())
                {
                    try
                    {
                        using (FileStream inStream = File.OpenRead(fileToUnZip))
                        {

                            using (ZipInputStream stream = new ZipInputStream(inStream))
                            {
                                long length = inStream.Length;
                                long pro = 0;
                                int currentPro = 0, lastPro = 0;
                                // The bar is rescaled from download bytes to archive bytes.
                                proBar.Value = 0;
                                proBar.Maximum = (int)length;
                                string fileName;
                                ZipEntry entry;
                                while ((entry = stream.GetNextEntry()) != null)
                                {
                                    // Empty names are skipped, as are the two files this running
                                    // process has open.
                                    if (!string.IsNullOrEmpty(entry.Name) && entry.Name != "JalnoVik.exe" && entry.Name != "ICSharpCode.SharpZipLib.dll")
                                    {
                                        // Added before the folder check, so entries that are
                                        // skipped later still advance the progress.
                                        pro += entry.CompressedSize;
                                        fileName = Path.Combine(unzippedFolder, entry.Name);
                                        // Zip entry names use '/', and they are converted to
                                        // Windows separators before the checks below.
                                        fileName = fileName.Replace('/', '\\');
                                        // Entries whose full path resolves outside the target
                                        // folder, such as names with "..\", are skipped.
                                        if (!IsInsideFolder(fileName, unzippedFolder))
                                        {
                                            continue;
                                        }
                                        // Names ending in a separator are directory entries and
                                        // get no file written.
                                        if (fileName.EndsWith("\\"))
                                        {
                                            Directory.CreateDirectory(fileName);
                                        }
                                        else
                                        {
                                            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                                            using (FileStream streamWriter = File.Create(fileName))
                                            {
                                                int size = 2048;
                                                byte[] data = new byte[size];
                                                while (true)
                                                {
                                                    // ZipInputStream.Read returns only the current
                                                    // entry's data and gives 0 at that entry's end.
                                                    size = stream.Read(data, 0, data.Length);
                                                    if (size > 0)
                                                    {
                                                        streamWriter.Write(data, 0, size);
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                proBar.Value = (int)pro;
                                                currentPro = (int)((float)pro / (float)length * 100);
                                                // The text moves one percent at a time with 10 ms
                                                // pauses; going from 20 to 23 shows 21, 22 and 23
                                                // over about 30 ms.
                                                for (int i = 1; i <= (currentPro - lastPro); i++)
                                                {
                                                    txtProgress.Text = SETUP_MSG_TAG + (lastPro + i).ToString() + "%)";
                                                    System.Windows.Forms.Application.DoEvents();
                                                    System.Threading.Thread.Sleep(10);
                                                }
                                                lastPro = currentPro;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Marks the scope to commit when it is disposed; an exception skips this.
                        ts.Complete();
                    }
                    catch (Exception ex)
                    {
                        WriteLog(ex);
                        // Rolls back the ambient transaction the scope created, before the flag
                        // turns the finally block onto the failure path.
                        System.Transactions.Transaction.Current.Rollback();
                        isSuccess = false;
                    }
                    finally
                    {
                        // On success it restarts the service, resets the progress UI, switches the
                        // button to launch mode and shows the success panel. It then clears
                        // Update/Open and records ServerVersion as the LocalVersion in System.ini,
                        // so the next run compares against the new version.
                        if (isSuccess)
                        {
                            StartInvoiceExtractionService();
                            txtWrongMsg.Text = string.Empty;
                            txtProgress.Text = string.Empty;
                            txtVersion.Text = SERVERVERSION_MSG_TAG + AppData.ServerVersion;
                            this.btnConfig.Content = PROCSTART_MSG_TAG;
                            proBar.Value = 0;
                            proBar.Visibility = System.Windows.Visibility.Hidden;
                            gridUpdateSuccess.Visibility = System.Windows.Visibility.Visible;
                            SafeNativeMethods.INIWriteValue(
                                Environment.CurrentDirectory + "\\System.ini",
                                "Update", "Open", "0");
                            SafeNativeMethods.INIWriteValue(
                                Environment.CurrentDirectory + "\\System.ini",
                                "LocalVersion", "Version", AppData.ServerVersion);
                            File.AppendAllText(fullPath, string.Format("{0},{1}", "升级完成，版本号：" + AppData.ServerVersion + ",", Environment.NewLine), Encoding.UTF8);
                        }
                        else
                        {
                            UpdateFileFailed();
                        }
                    }
                }
            }
            else isSuccess = false;
            return isSuccess;
        }

        /// <summary>
        /// Adds a trailing separator to the root before the prefix test, so "C:\App" does not
        /// accept "C:\AppOld\x". The comparison ignores case, as Windows paths do.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        //升级前关闭程序
        private bool ShutDownMainProcess()
        {
            // Returns true at once if none of the six processes is running. Otherwise it stops the
            // service and kills every match, returning true once at least one is killed. A failed
            // Kill logs and returns false immediately, and any other exception logs and returns
            // false.
            bool isSuccess = false;
            try
            {
                if (!IsRun("obnelixwindowsclient") && !IsRun("melremex") && !IsRun("ftspinvoiceextractionclient") && !IsRun("gallatix") && !IsRun("出口退税辅助工具") && !IsRun("发票助手1.0(pc版)"))
                {
                    
                    return true;
                }
                StopService();
                
                // Process names are lowercased before the exact comparison; they carry no ".exe"
                // extension.
                Process[] myProcesses = Process.GetProcesses();
                for (int i = 0; i < myProcesses.Length; i++)
                {
                    if (myProcesses[i].ProcessName.ToLower() == "obnelixwindowsclient" || myProcesses[i].ProcessName.ToLower() == "melremex" || myProcesses[i].ProcessName.ToLower() == "ftspinvoiceextractionclient" || myProcesses[i].ProcessName.ToLower() == "gallatix" || myProcesses[i].ProcessName.ToLower() == "出口退税辅助工具" || myProcesses[i].ProcessName.ToLower() == "发票助手1.0(pc版)")
                    {
                        try
                        {
                            myProcesses[i].Kill();
                        }
                        catch (Exception ex)
                        {
                            File.AppendAllText(fullPath, string.Format("{0},{1}", "关闭程序异常失败，版本号：" + AppData.ServerVersion + "," + ex.Message + ex.StackTrace, Environment.NewLine), Encoding.UTF8);
                            return false;
                        }
                       
                        isSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText(fullPath, string.Format("{0},{1}", "升级失败，版本号：" + AppData.ServerVersion + "," + ex.Message + ex.StackTrace, Environment.NewLine), Encoding.UTF8);
            }
            return isSuccess;
        }

        /// <summary>
        /// Compares the argument against each lowercased ProcessName, so callers must pass the name
        /// in lowercase and without an extension.
        /// </summary>
        private bool IsRun(string processName)
        {
            bool isRun = false;
            Process[] myProcesses = Process.GetProcesses();
            foreach (Process item in myProcesses)
            {
                if (processName == item.ProcessName.ToLower())
                {
                    isRun = true;
                    break;
                }
            }
            return isRun;
        }

        private void StopService()
        {
            try
            {
                // Only requests a stop and does not wait for Stopped. A missing service throws
                // when Status is read, and that exception is caught and logged.
                using (ServiceController sc = new ServiceController("InvoiceExtractionService"))
                {
                    if (null != sc && sc.Status == ServiceControllerStatus.Running)
                        sc.Stop();
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText(fullPath, string.Format("{0},{1}", "未找到InvoiceExtractionService，版本号：" + AppData.ServerVersion + "," + ex.Message + ex.Source, Environment.NewLine), Encoding.UTF8);
            }
        }

        //启动主程序
        private void OpenMainProcess()
        {
            try
            {
                // Starts the client from the working directory and then exits the updater. If
                // Start throws, the error is logged and the updater stays open.
                Process.Start(Environment.CurrentDirectory + "\\ObnelixWindowsClient.exe");
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                WriteLog(ex);
            }
        }

        //删除升级文件
        private void DeleteUpdateFile()
        {
            try
            {
                // Builds the same name btnConfig_Click uses for localFilename, so it targets the
                // downloaded package.
                string fileName = AppData.ServerUpgradeFileUrl.Substring(AppData.ServerUpgradeFileUrl.LastIndexOf('/'));
                if (File.Exists(Environment.CurrentDirectory + fileName))
                {
                    File.Delete(Environment.CurrentDirectory + fileName);
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex);
            }
        }

        /// <summary>
        /// Sets the button to SECUPGRADE_MSG_TAG so the next click re-extracts without downloading
        /// again, and logs the failed version.
        /// </summary>
        private void UpdateFileFailed()
        {
            txtProgress.Text = string.Empty;
            txtWrongMsg.Text = FAILED_MSG_TAG;
            txtVersion.Text = SERVERVERSION_MSG_TAG + AppData.ServerVersion;
            this.btnConfig.Content = SECUPGRADE_MSG_TAG;
            proBar.Value = 0;
            proBar.Visibility = System.Windows.Visibility.Hidden;
            File.AppendAllText(fullPath, string.Format("{0},{1}", "升级失败，版本号：" + AppData.ServerVersion + ",", Environment.NewLine), Encoding.UTF8);
        }

        private void WriteLog(Exception ex)
        {
            // Appends the full exception text, followed by a comma and a newline.
            File.AppendAllText(fullPath, string.Format("{0},{1}", ex.ToString() + ",", Environment.NewLine), Encoding.UTF8);
        }

        private void cbCue_Click(object sender, RoutedEventArgs e)
        {
            // Keeps Update/Open in step with the checkbox as the user toggles it.
            if (cbCue.IsChecked == true)
            {
                SafeNativeMethods.INIWriteValue(
                  Environment.CurrentDirectory + "\\System.ini",
                  "Update", "Open", "1");
            }
            else
            {
                SafeNativeMethods.INIWriteValue(
                  Environment.CurrentDirectory + "\\System.ini",
                  "Update", "Open", "0");
            }
        }

        private void btnConfig1_Click(object sender, RoutedEventArgs e)
        {
            // A second button that launches the client directly, whatever btnConfig's state.
            OpenMainProcess();
        }

        private void StartInvoiceExtractionService()
        {
            try
            {
                // Looks the service up by exact name, because ServiceController.GetServices
                // returns every installed service.
                ServiceController service = ServiceController.GetServices().FirstOrDefault(service1 => service1.ServiceName == "InvoiceExtractionService");
                if (service == null)
                {
                    // If the service is not installed, Install.bat runs hidden with argument 10
                    // from the application's base directory, not the working directory used
                    // elsewhere, and this call blocks until the script exits.
                    var currentCatalog = AppDomain.CurrentDomain.BaseDirectory;
                    Process p = new Process();
                    p.StartInfo.WorkingDirectory = currentCatalog;
                    p.StartInfo.FileName = "Install.bat";
                    p.StartInfo.Arguments = string.Format("{0}", 10);
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    p.WaitForExit();
                }
                else if (service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StartPending && service.Status != ServiceControllerStatus.ContinuePending)
                {
                    // Start is called only from a stopped or paused state, and the method does not
                    // wait for Running. Errors from either path are logged and not rethrown.
                    service.Start();
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText(fullPath, string.Format("{0},{1}", "打开服务失败，版本号：" + AppData.ServerVersion + "，原因：" + ex.Message + ex.StackTrace, Environment.NewLine), Encoding.UTF8);
            }
        }
    }
}
