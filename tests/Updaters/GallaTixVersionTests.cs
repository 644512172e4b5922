using System;
using System.IO;
using System.Reflection;
using System.Text;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using GallaTix.Manager;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests.Updaters
{
    /// <summary>
    /// GallaTix's start (U2) up to its upgrade decision, as App and UpdateProgramManager run it: the local version
    /// from the install folder's System.ini, then the version check against the version XML that the server stand-in
    /// serves; and the unzip of an update archive into a folder. The window and the download (Windows paths) are
    /// followed through the code.
    /// </summary>
    [Collection("Server")]
    public class GallaTixVersionTests
    {
        private readonly ServerFixture server;

        public GallaTixVersionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void NewerServerVersionNeedsUpgradeFromTheDownloadUrl()
        {
            Assert.True(CheckVersion("1.0.0").NeedUpgrade);
            Assert.Equal("1.0.1", GallaTix.AppData.ServerVersion);
            Assert.Equal("http://127.0.0.1:" + server.Port + "/download/FtspWindowsClient_Init_Installer.zip", GallaTix.AppData.ServerUpgradeFileUrl);
        }

        [Fact]
        public void UnZipWritesFilesOfSubfoldersThatHaveNoFolderEntry()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string zip = folder + ".zip";
            using (var output = new ZipOutputStream(File.Create(zip)))
            {
                byte[] data = Encoding.UTF8.GetBytes("x86");
                output.PutNextEntry(new ZipEntry("x86/SQLite.Interop.dll"));
                output.Write(data, 0, data.Length);
            }

            // UnZip first looks for the running programs by name; under Mono a process that ends during that look makes
            // it fail (the name of an ended process can't be read), so such a false start is tried again.
            MethodInfo unZip = typeof(UpdateProgramManager).GetMethod("UnZip", BindingFlags.NonPublic | BindingFlags.Instance);
            bool unzipped = false;
            for (int i = 0; i < 5 && !unzipped; i++)
            {
                unzipped = (bool)unZip.Invoke(new UpdateProgramManager(), new object[] { zip, folder });
            }
            Assert.True(unzipped);
            Assert.Equal("x86", File.ReadAllText(Path.Combine(folder, "x86", "SQLite.Interop.dll")));
            Directory.Delete(folder, true);
            File.Delete(zip);
        }

        private ResponseVersion CheckVersion(string localVersion)
        {
            File.WriteAllText(Path.Combine(server.UpdateFolder, "FtspWindowsClient_Init_Installer.xml"),
                "<ResponseVersion><version>v1.0.1</version><content>修复发票上传问题。</content><apiversion>v1.0.0</apiversion><Forcibly>0</Forcibly></ResponseVersion>");
            string ini = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(ini, "[LocalVersion]\r\nVersion=" + localVersion + "\r\n");
            GallaTix.AppData.LocalVersion = global::DalmeVel.Utilities.SafeNativeMethods.INIGetStringValue(ini, "LocalVersion", "Version", "0");
            File.Delete(ini);

            ResponseVersion result = null;
            var service = new VersionService();
            service.GetVersionCompleted += (s, e) => result = e.Result;
            service.GetVersionAsync();
            return ServerFixture.WaitFor(() => result);
        }
    }
}
