using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the server stand-in (stubs/server, Server.exe beside the tests) under Mono on a free port, points
    /// DalmeVel's AppData at it, and reads back what it stored. Where /etc/hosts points ip.taobao.com at this machine
    /// (.ci/run does), it also answers that http IP lookup on port 80.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly Process process;

        public ServerFixture()
        {
            Port = FreePort();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Suite.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            string stub = Path.Combine(root, "stubs", "server");
            UpdateFolder = Path.Combine(Path.GetTempPath(), "update-" + Port);
            Directory.CreateDirectory(UpdateFolder);
            File.Copy(Path.Combine(stub, "update", "FtspWindowsClient_Init_Installer.xml"), Path.Combine(UpdateFolder, "FtspWindowsClient_Init_Installer.xml"), true);
            AnswersTaobao = TaobaoIsHere();
            string extra = AnswersTaobao ? " http://*:80/" : string.Empty;
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server.exe") + "\" " + Port
                + " \"" + Path.Combine(stub, "seed.json") + "\" \"" + UpdateFolder + "\"" + extra)
            { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(start);
            string line = process.StandardOutput.ReadLine();
            Assert.StartsWith("listening", line);

            BaseUrl = "http://127.0.0.1:" + Port + "/api/";
            global::DalmeVel.Services.AppData.BaseUrl = BaseUrl;
            global::DalmeVel.Services.AppData.ServerVersionUrl = "http://127.0.0.1:" + Port + "/download/FtspWindowsClient_Init_Installer.xml";
            global::DalmeVel.Services.AppData.ServerDownLoadUrl = "http://127.0.0.1:" + Port + "/download/FtspWindowsClient_Init_Installer.zip";
        }

        public int Port { get; }

        /// <summary>Whether the stand-in also answers the http IP lookup host (see TaobaoIsHere).</summary>
        public static bool AnswersTaobao { get; private set; }

        public string BaseUrl { get; }

        /// <summary>The folder the stand-in serves the version XML and the update zip from.</summary>
        public string UpdateFolder { get; }

        /// <summary>What the stand-in stored for an API path, e.g. "sap/fpxx/xxfp/importFpXxFromKhd".</summary>
        public List<Dictionary<string, object>> Store(string path)
        {
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                var items = (object[])new JavaScriptSerializer().DeserializeObject(client.DownloadString("http://127.0.0.1:" + Port + "/stub/store/" + path));
                return items.Cast<Dictionary<string, object>>().ToList();
            }
        }

        /// <summary>Waits until a callback has set the value (the services answer on other threads).</summary>
        public static T WaitFor<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 200 && value() == null; i++)
            {
                Thread.Sleep(50);
            }
            return value();
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Whether ip.taobao.com is pointed at this machine and its port 80 can be served.</summary>
        private static bool TaobaoIsHere()
        {
            try
            {
                var port80 = new TcpListener(IPAddress.Any, 80);
                port80.Start();
                port80.Stop();
                return Dns.GetHostAddresses("ip.taobao.com").Any(IPAddress.IsLoopback);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
