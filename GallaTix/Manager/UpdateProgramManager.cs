/*
 * Checks the server version and, when an upgrade is needed, downloads the package, stops the
 * related client processes and the Windows service, extracts the package into the parent of the
 * base directory, records the new version and restarts the service. UpdateProgram drives
 * everything from the GetVersionCompleted callback: DownloadFile, then UnZip (which itself calls
 * ShutDownMainProcess and StartInvoiceExtractionService), then UpdateLocalVersion and the
 * UpdateProgramCompleted event. DeleteUpdateFile runs last in every case. The package URL and
 * version numbers come from the shared AppData state, and failures are caught and logged through
 * Utils.WriteLog.
 */
using DalmeVel.Services;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using GallaTix.Commons;
using GallaTix.Model;
using GallaTix.Service;
using GallaTix.Sqlite;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Transactions;

namespace GallaTix.Manager
{
    public class UpdateProgramManager
    {
        /// <summary>
        /// Raised with true after the package is extracted and the local version recorded; the code
        /// here never raises it with false, so subscribers learn of failures only through the log.
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> UpdateProgramCompleted;

        /// <summary>
        /// Starts an asynchronous version check and returns at once; the whole upgrade then runs
        /// inside the completion handler.
        /// </summary>
        public void UpdateProgram()
        {
            VersionService service = new VersionService();
            service.GetVersionCompleted += delegate(object sender, ServiceEventArgs<ResponseVersion> e)
            {
                // When the result is null or NeedUpgrade is false, nothing happens, not even
                // cleanup, because the try/finally lies inside this branch.
                if (e.Result != null && e.Result.NeedUpgrade)
                {
                    try
                    {
                        // 添加当前路径
                        string currentPath = System.AppDomain.CurrentDomain.BaseDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.LastIndexOf('\\'));
                        // With BaseDirectory C:\App\Updater\ the line above yields C:\App\Updater;
                        // a URL ending in /pkg.zip gives "/pkg.zip" with its slash, so dest is
                        // C:\App\Updater/pkg.zip, which Windows reads as a file in that folder.
                        string dest = currentPath + AppData.ServerUpgradeFileUrl.Substring(AppData.ServerUpgradeFileUrl.LastIndexOf('/'));
                        // Drops the last folder, so C:\App\Updater becomes C:\App: the package is
                        // extracted into the parent of the running program's folder, and
                        // System.ini is updated there.
                        string pathZipDestPath = currentPath.Substring(0, currentPath.LastIndexOf('\\'));
                        // DownloadFile returns false instead of throwing; in that case nothing
                        // else is attempted and only the finally cleanup runs.
                        bool isDownLoadCompleted = DownloadFile(AppData.ServerUpgradeFileUrl, dest);
                        if (isDownLoadCompleted)
                        {
                            // UnZip stops the clients and the service itself, so they are only
                            // stopped once the download has succeeded.
                            bool isSuccess = UnZip(dest, pathZipDestPath);
                            if (isSuccess)
                            {
                                // Reached only after a successful extraction, so the stored
                                // version does not move ahead of the installed files.
                                UpdateLocalVersion(pathZipDestPath + "\\System.ini");
                                if (UpdateProgramCompleted != null)
                                {
                                    // The sender passed on is the VersionService that raised the
                                    // version result, not this manager.
                                    UpdateProgramCompleted(sender, new ServiceEventArgs<bool>(true));
                                }
                            }
                            else
                            {
                                // For a missing package file this is the only failure log; when
                                // extraction threw, UnZip's finally has already written the same
                                // message once.
                                UpdateFileFailed();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteLog("", ex);
                    }
                    finally
                    {
                        // Runs whether download or extraction succeeded or threw, so the package
                        // does not stay on disk.
                        DeleteUpdateFile();
                    }
                }
            };
            // Errors reported by VersionService are only logged; no upgrade is attempted from this
            // handler.
            service.WebErrorOccurred += delegate(object sender, ServiceEventArgs<string> e)
            {
                Utils.WriteLog(e.Result, null);
            };
            // Both handlers are attached before this call so a fast response cannot arrive with no
            // handler in place.
            service.GetVersionAsync();
        }

        /// <summary>
        /// Streams the response body to filename in 1 KB chunks, overwriting any existing file, and
        /// reports success unless something threw; an empty body still yields true with a
        /// zero-length file.
        /// </summary>
        private bool DownloadFile(string url, string filename)
        {
            bool isDownloadSuccess = true;
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();

                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (Stream fileStream = new FileStream(filename, FileMode.Create))
                    {
                        byte[] byteArray = new byte[1024];
                        int size = responseStream.Read(byteArray, 0, byteArray.Length);

                        // Read returns 0 only at the end of the stream, so each partial read is
                        // written as it arrives.
                        while (size > 0)
                        {
                            fileStream.Write(byteArray, 0, size);
                            size = responseStream.Read(byteArray, 0, byteArray.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog("", ex);
                isDownloadSuccess = false;
            }

            return isDownloadSuccess;
        }

        /// <summary>
        /// Extracts the package entries into unzippedFolder after shutting down the running
        /// clients; the service is restarted afterwards whether extraction succeeds or fails, but
        /// not when the package file is missing, which returns false first.
        /// </summary>
        private bool UnZip(string fileToUnZip, string unzippedFolder)
        {
                bool success = true;

                if (ShutDownMainProcess())
                {
                    // Gives the killed processes a second between the kill and the overwriting of
                    // their files.
                    Thread.Sleep(1000);
                    if (!File.Exists(fileToUnZip))
                    {
                        return false;
                    }
                    if (!Directory.Exists(unzippedFolder))
                    {
                        Directory.CreateDirectory(unzippedFolder);
                    }
                    using (TransactionScope transactionScope = new TransactionScope())
                    {
                        try
                        {
                            using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(fileToUnZip)))
                            {
                                ZipEntry zipEntry;

                                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                                {
                                    //exclude the backstage exe
                                    if (!String.IsNullOrEmpty(zipEntry.Name) && !zipEntry.Name.Contains("UpdateBackground"))
                                    {
                                        // Zip names use forward slashes, e.g. bin/a.dll, so
                                        // C:\App\bin/a.dll becomes C:\App\bin\a.dll; the
                                        // trailing-separator test below relies on this.
                                        string pathToZip = Path.Combine(unzippedFolder, zipEntry.Name);
                                        pathToZip = pathToZip.Replace('/', '\\');

                                        // Entries whose resolved path leaves the target, such as
                                        // ../x.dll resolving beside C:\App, are skipped with a log
                                        // line instead of failing the whole update.
                                        if (!IsInsideFolder(unzippedFolder, pathToZip))
                                        {
                                            Utils.WriteLog("跳过升级包条目：" + zipEntry.Name, null);
                                            continue;
                                        }

                                        // Directory entries are stored with a trailing slash, now
                                        // a backslash, and carry no data to write.
                                        if (pathToZip.EndsWith("\\"))
                                        {
                                            Directory.CreateDirectory(pathToZip);
                                            continue;
                                        }
                                        // Creates parent folders for file entries whose directory
                                        // entry is absent or comes later in the archive.
                                        Directory.CreateDirectory(Path.GetDirectoryName(pathToZip));
                                        using (FileStream fileWriter = File.Create(pathToZip))
                                        {
                                            int size = 2048;
                                            byte[] data = new byte[size];
                                            // ZipInputStream.Read returns 0 at the end of the
                                            // current entry, not the archive, so this loop copies
                                            // exactly one file.
                                            while (true)
                                            {
                                                size = zipInputStream.Read(data, 0, data.Length);
                                                if (size > 0)
                                                {
                                                    fileWriter.Write(data, 0, size);
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached only once every entry has been written; an exception on any
                            // entry jumps to the catch and skips this.
                            transactionScope.Complete();
                        }
                        catch (Exception ex)
                        {
                            Utils.WriteLog("", ex);
                            Transaction.Current.Rollback();

                            success = false;
                        }
                        finally
                        {
                            // The failure message here is the same one UpdateProgram writes when
                            // UnZip returns false.
                            if (success)
                            {
                                Utils.WriteLog("升级完成，版本号：" + AppData.ServerVersion, null);
                            }
                            else
                            {
                                UpdateFileFailed();
                            }

                            // Restarts or installs the service whether extraction succeeded or
                            // failed, so a failed update does not leave it stopped.
                            StartInvoiceExtractionService();
                        }
                    }
                }
                else
                {
                    // Nothing is extracted, but the service, which ShutDownMainProcess may already
                    // have stopped before a kill failed, is still brought back.
                    success = false;
                    StartInvoiceExtractionService();
                }

            return success;
       
        }

        /// <summary>
        /// Full paths resolve parts like .. first; the root gets a trailing separator so C:\App
        /// does not match C:\AppData\x.dll, and case is ignored as in Windows paths.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true when none of the listed clients is running, without touching the service;
        /// otherwise stops the service and kills matching processes, returning false as soon as one
        /// kill throws and otherwise true only if at least one was killed.
        /// </summary>
        private bool ShutDownMainProcess()
        {
            bool isSuccess = false;
            try
            {
                // IsRun compares against lowercased process names, so each name must be lowercase
                // and without .exe; the loop below repeats the same six names, so a change to one
                // list must be made in the other.
                if (IsRun("obnelixwindowsclient") || IsRun("melremex") || IsRun("ftspinvoiceextractionclient") || IsRun("出口退税辅助工具") || IsRun("发票助手1.0(pc版)") || IsRun("jalnovik"))
                {
                    StopService();

                    Process[] processes = Process.GetProcesses();
                    for (int i = 0; i < processes.Length; i++)
                    {
                        // A process that exited after the check above is simply not found; if none
                        // is killed the method returns false and UnZip extracts nothing.
                        if (processes[i].ProcessName.ToLower() == "obnelixwindowsclient"
                        || processes[i].ProcessName.ToLower() == "melremex"
                        || processes[i].ProcessName.ToLower() == "ftspinvoiceextractionclient"
                        || processes[i].ProcessName.ToLower() == "jalnovik"
                         || processes[i].ProcessName.ToLower() == "出口退税辅助工具"
                          || processes[i].ProcessName.ToLower() == "发票助手1.0(pc版)")
                        {
                            try
                            {
                                processes[i].Kill();
                            }
                            catch (Exception ex)
                            {
                                Utils.WriteLog("升级失败，版本号：" + processes[i].ProcessName + ",", ex);
                                // One failed kill returns at once, so processes later in the array
                                // are left running.
                                return false;
                            }

                            isSuccess = true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog("升级失败，版本号：" + AppData.ServerVersion + ",", ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Requests a stop only when the service is Running and does not wait for it to reach
        /// Stopped; any error, such as the service not being installed, is logged.
        /// </summary>
        private void StopService()
        {
            try
            {
                using (ServiceController service = new ServiceController("InvoiceExtractionService"))
                {
                    if (service != null)
                    {
                        if (service.Status == ServiceControllerStatus.Running)
                        {
                            service.Stop();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog("未找到InvoiceExtractionService，版本号：" + AppData.ServerVersion + ",", ex);
            }
        }

        /// <summary>
        /// Rebuilds the package name from the URL, leading slash included, and deletes it from
        /// BaseDirectory, where UpdateProgram saved it; failures are only logged.
        /// </summary>
        private void DeleteUpdateFile()
        {
            try
            {
                string fileName = AppData.ServerUpgradeFileUrl.Substring(AppData.ServerUpgradeFileUrl.LastIndexOf('/'));
                if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + fileName))
                {
                    File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + fileName);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog("", ex);
            }
        }

        /// <summary>
        /// Needs the argument already lowercased, since only the process name is lowercased before
        /// the exact comparison; stops at the first match.
        /// </summary>
        private bool IsRun(string processName)
        {
            bool isrun = false;
            foreach (Process p in Process.GetProcesses())
            {
                if (processName == p.ProcessName.ToLower())
                {
                    isrun = true;
                    break;
                }
            }

            return isrun;
        }

        /// <summary>
        /// Starts a hidden cmd.exe and types commands into it: the drive, e.g. D: from D:\Apps,
        /// then cd to path, the executable name and exit; no output is read and Close does not wait
        /// for the program.
        /// </summary>
        private void OpenMainProcess(string path, string exeFileName)
        {
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                p.StandardInput.WriteLine(Path.GetPathRoot(path).Replace("\\", string.Empty));
                p.StandardInput.WriteLine("cd " + path);
                p.StandardInput.WriteLine(exeFileName);
                p.StandardInput.WriteLine("exit");
                p.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteLog("", ex);
            }
        }

        private void UpdateFileFailed()
        {
            Utils.WriteLog("升级失败，版本号：" + AppData.ServerVersion, null);
        }

        /// <summary>
        /// The in-memory version is set before System.ini is written, so if the write throws,
        /// AppData.LocalVersion already holds the server version while the file keeps the old one.
        /// </summary>
        private void UpdateLocalVersion(string path)
        {
            try
            {
                AppData.LocalVersion = AppData.ServerVersion;
                SafeNativeMethods.INIWriteValue(path, "LocalVersion", "Version", AppData.ServerVersion);
            }
            catch (Exception ex)
            {
                Utils.WriteLog("", ex);
            }
        }

        /// <summary>
        /// Looks the service up by exact name; when it is absent, runs Install.bat from the base
        /// directory with the argument 10 and blocks until the script exits.
        /// </summary>
        private void StartInvoiceExtractionService()
        {
            try
            {
                ServiceController serviceCon = ServiceController.GetServices().FirstOrDefault(service =>
                {
                    return service.ServiceName == "InvoiceExtractionService";
                });

                //InstallService
                if (serviceCon == null)
                {
                    string installBatFolder = AppDomain.CurrentDomain.BaseDirectory;
                    Process process = new Process();
                    process.StartInfo.WorkingDirectory = installBatFolder;
                    process.StartInfo.FileName = "Install.bat";
                    process.StartInfo.Arguments = string.Format("10");

                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    process.WaitForExit();
                }
                else if (serviceCon.Status != ServiceControllerStatus.Running && serviceCon.Status != ServiceControllerStatus.StartPending && serviceCon.Status != ServiceControllerStatus.ContinuePending)
                {
                    serviceCon.Start();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog("打开服务失败，版本号：" + AppData.ServerVersion + "，原因：", ex);
            }
        }
    }
}
