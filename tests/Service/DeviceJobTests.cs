using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Common.MySQL;
using DalmeVel.Utilities;
using MelreMex;
using MelreMex.Model;
using MelreMex.NetworkService;
using MelreMex.Sqlite;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The extraction service's device jobs (S7, S8, S10 of JOBS.md) through its extraction pass, with the device
    /// stand-ins of stubs/ answering from the descriptions each test writes, against the server stand-in. The USB hub's
    /// table is MariaDB's mbusbdb.usbkeytb (Common/MySQL/mbusbdb.sql) at the server that MelreMex.exe.config
    /// names; .ci/run starts it.
    /// </summary>
    public class DeviceJobTests : ServiceTestBase
    {
        public DeviceJobTests(ServerFixture server) : base(server)
        {
            AppData.MySqlServer = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelreMex.exe.config")).Descendants("add")
                .Single(a => (string)a.Attribute("key") == "mysqlServer").Attribute("value").Value;
        }

        [Fact]
        public void S7_ThePassReadsTheDiskAndTheCardStoresAndUploadsTheirInvoicesAndSavesTheDeviceOnThePath()
        {
            Register("91500000S7000001", "2");
            Register("91310000S7000002", "1");
            Attach("disk", "nsrsbh=91500000S7000001", "skpbh=661500000007", "nsrmc=重庆示例", "swjgdm=15001000000", "swjgmc=国家税务总局重庆市税务局",
                "blxx=0000080000000", "returncode=0", "stock=5|20|100|1", Inv("70000001", DateTime.Today, "91500000S7000001", "办公用品"));
            Attach("card", "nsrsbh=91310000S7000002", "jspbh=499000000007", "nsrlx=2", "swjgdm=13101000000", "swjgmc=国家税务总局上海市税务局",
                Inv("70000002", DateTime.Today.AddMonths(-1), "91310000S7000002", "咨询费"));
            LogIn();

            NewService().Tick("ExtractionTimer_Elapsed");

            List<InvoiceInfo> invoices = StoredInvoices();
            Assert.Equal(new[] { "70000001", "70000002" }, invoices.Select(i => i.fphm));
            Assert.Equal(new[] { "办公用品", "咨询费" }, invoices.Select(i => i.invoiceList.Single().spmc));
            Assert.All(invoices, i => Assert.Equal("0", i.status));
            Assert.Single(Stored("sap/fpxx/xxfp/importFpXxFromKhd", "fpxxVOList", "fpHm", "70000001"));
            Assert.Single(Stored("sap/fpxx/xxfp/importFpXxFromKhd", "fpxxVOList", "fpHm", "70000002"));
            Dictionary<string, SoftwarePathInfo> paths = DALSQLiteFactory.Instance.CreateSoftwarePathStorage().GetSoftwarePaths().ToDictionary(p => p.sh);
            SoftwarePathInfo disk = paths["91500000S7000001"], card = paths["91310000S7000002"];
            Assert.Equal(new[] { "661500000007", "15001000000", "国家税务总局重庆市税务局", "1", "0" }, new[] { disk.skpbh, disk.swjgdm, disk.swjgmc, disk.nsrxz, disk.readSkpStatus });
            Assert.Equal(new[] { "499000000007", "13101000000", "国家税务总局上海市税务局", "2", "0" }, new[] { card.skpbh, card.swjgdm, card.swjgmc, card.nsrxz, card.readSkpStatus });
            Assert.True(Util.IsReadInvoicesThisMonth(disk) && Util.IsReadInvoicesThisMonth(card));
            Dictionary<string, object> online = Stored("sap/djxx/qdtz/savekhfpcj", "khFpcj", "nsrsbh", "91500000S7000001").Single();
            Assert.Equal(new object[] { "1", "5", "20", "100", "1", "661500000007" }, new[] { online["spljStatus"], online["zpNum"], online["ppNum"], online["dzfpNum"], online["jdcfpNum"], online["spBh"] });
        }

        [Fact]
        public void S8_ALockedDiskIsAddedToTheLockListInSystemIniAndReportedLocked()
        {
            Register("91500000S8000001", "2");
            Attach("disk", "nsrsbh=91500000S8000001", "skpbh=661500000008", "returncode=09d1c2", Inv("80000001", DateTime.Today, "91500000S8000001", "办公用品"));
            SafeNativeMethods.INIWriteValue(Ini, "LockSkpbh", "skpbh", "661500000099");
            LogIn();

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal("661500000099|661500000008", SafeNativeMethods.INIGetStringValue(Ini, "LockSkpbh", "skpbh", null));
            Assert.Equal("2", Stored("sap/djxx/qdtz/savekhfpcj", "khFpcj", "nsrsbh", "91500000S8000001").Single()["spljStatus"]);
            Assert.Empty(StoredInvoices());
        }

        [Fact]
        public void S10_InHubModeThePassOpensThePortThatTheTableGivesForEachTaxNumberAndReadsTheDiskOnIt()
        {
            Register("91500000SA000001", "2");
            Register("91500000SA000002", "2");
            string disk = Attach("disk", "nsrsbh=91500000SA000001", "skpbh=661500000010", "swjgdm=15001000000", "blxx=0000010000000", "returncode=0",
                "port=HUB-01:3", Inv("10000001", DateTime.Today, "91500000SA000001", "办公用品"));
            Attach("disk2", "nsrsbh=91500000SA000002", "skpbh=661500000011", "swjgdm=15001000000", "blxx=0000010000000", "returncode=0",
                "port=HUB-01:4", Inv("10000002", DateTime.Today, "91500000SA000002", "咨询费"));
            Hub("91500000SA000001", "HUB-01", 3);
            Hub("91500000SA000002", "HUB-01", 4);
            AppData.IsSKTG = true;
            LogIn();

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal(new[] { "initial", "open HUB-01 3 0", "close HUB-01 3 0", "open HUB-01 4 0", "close HUB-01 4 0", "clean" }, File.ReadAllLines(disk + ".log"));
            Assert.Equal(new[] { "10000001", "10000002" }, StoredInvoices().Select(i => i.fphm));
            Assert.Equal(new[] { "661500000010", "661500000011" }, DALSQLiteFactory.Instance.CreateSoftwarePathStorage().GetSoftwarePaths().Select(p => p.skpbh).OrderBy(b => b));
        }

        [Fact]
        public void ADiskAlreadyListedAsLockedIsNeitherQueriedNorReadAgainAndItsSoftwareIsRead()
        {
            SkpInvoice(SkpSoftware("91500000L0000001"), "007", "81000001", DateTime.Today, "91500000L0000001");
            Register("91500000L0000001", "2");
            Attach("disk", "nsrsbh=91500000L0000001", "skpbh=661500000081", "returncode=0", Inv("81000002", DateTime.Today, "91500000L0000001", "办公用品"));
            SafeNativeMethods.INIWriteValue(Ini, "LockSkpbh", "skpbh", "661500000081|661500000099");
            LogIn();

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal("81000001", StoredInvoices().Single().fphm);
            Assert.Equal("661500000081|661500000099", SafeNativeMethods.INIGetStringValue(Ini, "LockSkpbh", "skpbh", null));
            Assert.Empty(Stored("sap/djxx/qdtz/savekhfpcj", "khFpcj", "nsrsbh", "91500000L0000001"));
            Assert.Equal(string.Empty, DALSQLiteFactory.Instance.CreateSoftwarePathStorage().GetSoftwarePaths().Single().skpbh);
        }

        [Fact]
        public void ADiskOrCardOfAnotherTaxNumberIsNotReadAndTheSoftwareIsReadInstead()
        {
            SkpInvoice(SkpSoftware("91500000T0000001"), "007", "82000001", DateTime.Today, "91500000T0000001");
            Register("91500000T0000001", "2");
            JspInvoice(JspSoftware("91310000T0000002"), "s", "82000002", DateTime.Today, "91310000T0000002", "咨询费", 100.0);
            Register("91310000T0000002", "1");
            Attach("disk", "nsrsbh=91500000T0000009", "skpbh=661500000082", "returncode=0", Inv("82000003", DateTime.Today, "91500000T0000001", "办公用品"));
            Attach("card", "nsrsbh=91310000T0000009", "jspbh=499000000082", Inv("82000004", DateTime.Today, "91310000T0000002", "咨询费"));

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal(new[] { "82000001", "82000002" }, StoredInvoices().Select(i => i.fphm));
            Assert.All(DALSQLiteFactory.Instance.CreateSoftwarePathStorage().GetSoftwarePaths(), p => Assert.Equal(string.Empty, p.skpbh));
        }

        [Fact]
        public void InHubModeATaxNumberWithoutAPortInTheTableOrWithAPortTheHubLacksIsNotSwitchedAndItsSoftwareIsRead()
        {
            SkpInvoice(SkpSoftware("91500000P0000001"), "007", "83000001", DateTime.Today, "91500000P0000001");
            Register("91500000P0000001", "2");
            JspInvoice(JspSoftware("91310000P0000002"), "s", "83000002", DateTime.Today, "91310000P0000002", "咨询费", 100.0);
            Register("91310000P0000002", "1");
            string hub = Attach("hub", "port=HUB-01:3");
            Hub("91500000P0000001", null, 0);
            Hub("91310000P0000002", "HUB-01", 9);
            AppData.IsSKTG = true;

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal(new[] { "initial", "open HUB-01 9 1", "clean" }, File.ReadAllLines(hub + ".log"));
            Assert.Equal(new[] { "83000001", "83000002" }, StoredInvoices().Select(i => i.fphm));
        }

        [Fact]
        public void InHubModeATickWhileAPassRunsIsSkippedAndTheNextTickRunsAPass()
        {
            SkpInvoice(SkpSoftware("91500000SB000001"), "007", "11000001", DateTime.Today, "91500000SB000001");
            Register("91500000SB000001", "2");
            string hub = Attach("hub", "port=HUB-01:5");
            Hub("91500000SB000001", "HUB-01", 5);
            AppData.IsSKTG = true;
            var service = NewService();
            var first = new System.Threading.Thread(() => service.Tick("ExtractionTimer_Elapsed"));

            first.Start();
            // The first pass has opened the port and waits two seconds on it.
            System.Threading.SpinWait.SpinUntil(() => File.Exists(hub + ".log") && File.ReadAllText(hub + ".log").Contains("open"), 10000);
            service.Tick("ExtractionTimer_Elapsed");
            first.Join();
            service.Tick("ExtractionTimer_Elapsed");

            string[] pass = { "initial", "open HUB-01 5 0", "close HUB-01 5 0", "clean" };
            Assert.Equal(pass.Concat(pass), File.ReadAllLines(hub + ".log"));
        }

        [Fact]
        public void AHubTableQueryThatFailsThrows()
        {
            Assert.Throws<MySqlException>(() => MySQLHelper.ExecuteQuery("select devid from usbkeytb where nsrsbh=@qysh;", new[] { new MySqlParameter("qysh", "x") }));
        }

        /// <summary>
        /// A device description in Folder (the format of stubs/native/device.h), attached after those attached before:
        /// DEVICE_FILE lists them joined by ':'.
        /// </summary>
        private string Attach(string name, params string[] lines)
        {
            string file = Path.Combine(Folder, name + ".txt");
            File.WriteAllLines(file, lines);
            string attached = Environment.GetEnvironmentVariable("DEVICE_FILE");
            Environment.SetEnvironmentVariable("DEVICE_FILE", string.IsNullOrEmpty(attached) ? file : attached + ":" + file);
            return file;
        }

        /// <summary>An inv= line: one invoice of the device (the full layout) with one line.</summary>
        private static string Inv(string fphm, DateTime kprq, string xfsh, string spmc)
        {
            return "inv=<Inv_Info><billcode/><fpdm>5000</fpdm><fphm>" + fphm + "</fphm><fplx>2</fplx><gfmc>买方</gfmc><gfsh>91500000BUYER0001</gfsh><gfdz>重庆</gfdz>"
                + "<gfyh>银行</gfyh><kpje>100</kpje><kpsl>0.13</kpsl><kpse>13</kpse><kprq>" + kprq.ToString("yyyyMMdd") + "</kprq><skr>收</skr><fhr>复</fhr><kpr>开</kpr>"
                + "<mw>mw</mw><xfmc>卖方</xfmc><xfsh>" + xfsh + "</xfsh><xfdz>重庆</xfdz><xfyh>银行</xfyh><kpjh>0</kpjh><bz/><zfbz>0</zfbz><qdbz>0</qdbz><Inv_Detail><Detail>"
                + "<spbm>SP1</spbm><spmc>" + spmc + "</spmc><spgg>GG</spgg><spdw>次</spdw><spsm/><spsl>1</spsl><spslv>0.13</spslv><spje>100</spje><spse>13</spse>"
                + "<spdj>100</spdj><hsjbj>0</hsjbj><zkhbj>0</zkhbj><flbm>FL</flbm><pfmxxh>1</pfmxxh></Detail></Inv_Detail></Inv_Info>";
        }

        /// <summary>
        /// The USB hub's row for the tax number (none when devid is null), written through the service's MySQLHelper.
        /// </summary>
        private static void Hub(string sh, string devid, int portno)
        {
            string qysh = Convert.ToBase64String(Encoding.Default.GetBytes(sh));
            Func<MySqlParameter[]> parameters = () => new[] { new MySqlParameter("devid", devid), new MySqlParameter("portno", portno), new MySqlParameter("qysh", qysh) };
            try
            {
                MySQLHelper.ExecuteQuery("delete from usbkeytb where qysh=@qysh;" + (devid == null ? string.Empty : " insert into usbkeytb values(@devid, @portno, @qysh);"), parameters());
            }
            catch (MySqlException ex)
            {
                throw new InvalidOperationException("MariaDB is not reachable at " + AppData.MySqlServer + " (mysqlServer of MelreMex.exe.config) as the service's user: start it and load Common/MySQL/mbusbdb.sql as .ci/run does.", ex);
            }
            Assert.True(MySQLHelper.ExecuteQuery("select devid from usbkeytb where qysh=@qysh;", parameters()).Rows.Count == (devid == null ? 0 : 1),
                "mbusbdb.usbkeytb is missing at " + AppData.MySqlServer + ": load Common/MySQL/mbusbdb.sql as .ci/run does.");
        }
    }
}
