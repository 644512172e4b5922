using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Model;
using DalmeVel.Utilities;
using Common.Utilities;
using MelreMex;
using MelreMex.Model;
using MelreMex.NetworkService;
using MelreMex.Sqlite;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The extraction service's jobs (S1-S6, S9, S11, S13-S15 of JOBS.md), each through its start, its timer callbacks or
    /// its stop, against the server stand-in.
    /// </summary>
    public class ServiceJobTests : ServiceTestBase
    {
        public ServiceJobTests(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public void S1_StartLearnsTheSoftwareAndTheReceiptFolderThenScansUploadsAndExtracts()
        {
            JspInvoice(JspSoftware("91310000S1000001"), "s", "10000001", DateTime.Today, "91310000S1000001", "办公用品", 100.0);
            AppData.InvoiceSoftwarePaths = Path.Combine(Folder, "jsp");
            string receipts = Directory.CreateDirectory(Path.Combine(Folder, "receipts")).FullName;
            File.WriteAllBytes(Path.Combine(receipts, "s1.jpg"), new byte[] { 0xff, 0xd8, 1 });
            DALSQLiteFactory.Instance.CreatePJSBStorage().SavePjsbPath(new PjsbPathInfo { path = receipts });
            SaveUser();

            NewService().Start();

            SoftwarePathInfo path = Util.SoftwarePaths.Single();
            Assert.Equal(new[] { "91310000S1000001", "001", "1" }, new[] { path.sh, path.extension, path.kprjLx });
            Assert.Equal(receipts, AppData.PjsbPath);
            Assert.Equal("10000001", StoredInvoices().Single().fphm);
            Assert.Contains(Server.Store("sdp/wjxx/wjgl/upload"), f => (string)f["originalName"] == "s1.jpg");
        }

        [Fact]
        public void S2_ScanStoresEachJpgOfTheReceiptFolderOnce()
        {
            string receipts = Directory.CreateDirectory(Path.Combine(Folder, "receipts")).FullName;
            File.WriteAllBytes(Path.Combine(receipts, "a.jpg"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(receipts, "b.jpg"), new byte[] { 2 });
            File.WriteAllText(Path.Combine(receipts, "note.txt"), "x");
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(receipts, "old")).FullName, "c.jpg"), new byte[] { 3 });
            DALSQLiteFactory.Instance.CreatePJSBStorage().SavePjsbPath(new PjsbPathInfo { path = receipts });
            SaveUser();
            var service = NewService();

            service.Tick("ScanPjsbTimer_Elapsed");
            service.Tick("ScanPjsbTimer_Elapsed");

            List<PjsbInfo> stored = DALSQLiteFactory.Instance.CreatePJSBStorage().GetAllIPjsbs(new PjsbInfo(), 0, 0).OrderBy(p => p.smjbh).ToList();
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, stored.Select(p => p.smjbh));
            Assert.Equal(receipts + "\\a.jpg", stored[0].imagepath);
            Assert.All(stored, p => Assert.Equal("0", p.sczt));
            Assert.All(stored, p => Assert.Equal(Environment.MachineName, p.smybhmc));
        }

        [Fact]
        public void S3_TheServiceMarksTheLastUserInstalledAndUploadsTheReceiptsAsThatUserWithTheirRecords()
        {
            string receipts = Directory.CreateDirectory(Path.Combine(Folder, "receipts")).FullName;
            byte[] image = { 0xff, 0xd8, 0xff, 0xe0, 3, 3 };
            File.WriteAllBytes(Path.Combine(receipts, "s3.jpg"), image);
            DALSQLiteFactory.Instance.CreatePJSBStorage().SavePjsbPath(new PjsbPathInfo { path = receipts });
            SaveUser();

            NewService().Start();

            PjsbInfo row = DALSQLiteFactory.Instance.CreatePJSBStorage().GetAllIPjsbs(new PjsbInfo { smjbh = "s3.jpg" }, 0, 0).Single();
            Assert.Equal("1", row.sczt);
            Dictionary<string, object> file = Server.Store("sdp/wjxx/wjgl/upload").Last(f => (string)f["originalName"] == "s3.jpg");
            Assert.Equal(image, File.ReadAllBytes((string)file["path"]));
            Assert.Equal(new[] { "PJSB", "1" }, new[] { file["mkPath"], file["stlx"] });
            Assert.Equal(file["fileName"], row.fileId);
            Assert.Equal(file["fileName"], Stored("sap/djxx/pjsb/savepjsb", "pjsb", "smjbh", "s3.jpg").Single()["fileId"]);
            Assert.Equal(User, AppData.UserName);
        }

        [Fact]
        public void S4_StartDeletesTheReceiptRecordsUploadedMoreThanTheSetMonthsAgo()
        {
            IPJSBStorage storage = DALSQLiteFactory.Instance.CreatePJSBStorage();
            Func<string, string, int, PjsbInfo> receipt = (name, sczt, monthsAgo) => new PjsbInfo
            {
                Id = Guid.NewGuid().ToString("N"), smjbh = name, sczt = sczt, imagepath = Folder + "\\" + name, filename = name,
                smdate = DateTime.Now.AddMonths(-monthsAgo).ToString("yyyy-MM-dd HH:mm:ss"), createdate = DateTime.Now.AddMonths(-monthsAgo).ToString("yyyy-MM-dd HH:mm:ss")
            };
            storage.CreateByList(new List<PjsbInfo> { receipt("old.jpg", "1", 4), receipt("recent.jpg", "1", 2), receipt("waiting.jpg", "3", 4) });
            SaveUser();
            AppData.DeleteMorethanMonths = 3;

            NewService().Start();

            Assert.Equal(new[] { "recent.jpg", "waiting.jpg" }, storage.GetAllIPjsbs(new PjsbInfo(), 0, 0).Select(p => p.smjbh).OrderBy(n => n));
        }

        [Fact]
        public void S5_ThePassExtractsTheJspSoftwaresInvoicesIntoTheDatabase()
        {
            string db = JspSoftware("91310000S5000001");
            JspInvoice(db, "s", "50000001", DateTime.Today, "91310000S5000001", "办公用品", 60.0, "运费", 40.0);
            JspInvoice(db, "c", "50000002", DateTime.Today.AddMonths(-1), "91310000S5000001", "咨询费", 100.0);
            Register("91310000S5000001", "1");

            NewService().Tick("ExtractionTimer_Elapsed");

            List<InvoiceInfo> invoices = StoredInvoices();
            Assert.Equal(new[] { "50000001", "50000002" }, invoices.Select(i => i.fphm));
            Assert.Equal(new[] { "1", "2" }, invoices.Select(i => i.fplx));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), invoices[0].kprq);
            Assert.Equal(new[] { "办公用品", "运费" }, invoices[0].invoiceList.Select(d => d.spmc));
            Assert.All(invoices, i => Assert.Equal("-1", i.status));
        }

        [Fact]
        public void S6_ThePassExtractsTheSkpSoftwaresInvoicesIntoTheDatabase()
        {
            string db = SkpSoftware("91500000S6000001");
            SkpInvoice(db, "007", "60000001", DateTime.Today, "91500000S6000001");
            SkpInvoice(db, "026", "60000002", DateTime.Today.AddMonths(-1), "91500000S6000001");
            Register("91500000S6000001", "2");

            NewService().Tick("ExtractionTimer_Elapsed");

            List<InvoiceInfo> invoices = StoredInvoices();
            Assert.Equal(new[] { "60000001", "60000002" }, invoices.Select(i => i.fphm));
            Assert.Equal(new[] { "2", "3" }, invoices.Select(i => i.fplx));
            Assert.Equal(DateTime.Today.AddMonths(-1).ToString("yyyy-MM-dd"), invoices[1].kprq);
            Assert.Equal("100.5", invoices[0].invoiceList.Single().spje);
        }

        [Fact]
        public void S9_ThePassReportsEachSoftwareOnceAndTheOnlineOnesExtractionTime()
        {
            JspSoftware("91310000S9000001");
            Register("91310000S9000001", "1");
            Util.UpdateLocks(0);
            SafeNativeMethods.INIWriteValue(Ini, "OnlineNsrsbhs", "nsrsbhs", "91310000S9000002|91310000S9000001");
            LogIn();

            NewService().Tick("ExtractionTimer_Elapsed");

            List<Dictionary<string, object>> reports = Stored("sap/djxx/qdtz/savekhfpcj", "khFpcj", "nsrsbh", "91310000S9000001");
            Assert.Equal(2, reports.Count);
            Assert.All(reports, r => Assert.Equal(new object[] { "0", "1" }, new[] { r["spljStatus"], r["kprjLx"] }));
            Assert.Equal(new[] { string.Empty, DateTime.Today.ToString("yyyy-MM-dd") }, reports.Select(r => ((string)r["ycfpDate"]).Split(' ')[0]).OrderBy(d => d));
            Assert.Equal("91310000S9000002", SafeNativeMethods.INIGetStringValue(Ini, "OnlineNsrsbhs", "nsrsbhs", null));
        }

        [Fact]
        public void S11_TheLoginCheckLogsInAgainWithoutASessionOrForAnotherUser()
        {
            SaveUser();
            var service = NewService();
            service.Start();
            AppData.Token = null;

            service.Tick("LoginCheckTimer_Elapsed");
            Assert.NotNull(AppData.Token);
            Assert.Equal(User, AppData.UserName);

            string token = AppData.Token;
            AppData.UserName = "other";
            service.Tick("LoginCheckTimer_Elapsed");
            Assert.NotEqual(token, AppData.Token);
            Assert.Equal(User, AppData.UserName);
        }

        [Fact]
        public void S13_StopReportsTheOnlineTaxNumberOfflineAndClearsTheList()
        {
            SkpSoftware("91500000S1300001");
            Register("91500000S1300001", "2");
            string disk = Path.Combine(Folder, "disk.txt");
            File.WriteAllLines(disk, new[] { "nsrsbh=91500000S1300001", "skpbh=661500000013", "nsrmc=重庆示例", "swjgdm=15001000000", "swjgmc=重庆市税务局", "blxx=0000010000000", "returncode=0" });
            Environment.SetEnvironmentVariable("DEVICE_FILE", disk);
            SaveUser();
            var service = NewService();
            service.Start();
            Assert.Equal("91500000S1300001", AppData.NsrsbhOnLine);
            LogIn();
            SafeNativeMethods.INIWriteValue(Ini, "OnlineNsrsbhs", "nsrsbhs", "91500000S1300001");

            service.Stop();

            Assert.Equal("0", Stored("sap/djxx/qdtz/savekhfpcj", "khFpcj", "nsrsbh", "91500000S1300001").Single()["spljStatus"]);
            Assert.Equal(string.Empty, SafeNativeMethods.INIGetStringValue(Ini, "OnlineNsrsbhs", "nsrsbhs", null));
        }

        [Fact]
        public void S14_ThePassUploadsTheStoredInvoicesAndMarksThemUploaded()
        {
            JspInvoice(JspSoftware("91310000S1400001"), "s", "14000001", DateTime.Today, "91310000S1400001", "办公用品", 100.0);
            Register("91310000S1400001", "1");
            LogIn();

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal("0", StoredInvoices().Single().status);
            Dictionary<string, object> sent = Stored("sap/fpxx/xxfp/importFpXxFromKhd", "fpxxVOList", "fpHm", "14000001").Single();
            Assert.Equal(new object[] { "91310000S1400001", "010001", DateTime.Today.ToString("yyyyMM") }, new[] { sent["xfSbh"], sent["fplxCode"], sent["ssQj"] });
            Assert.Equal("办公用品", ((Dictionary<string, object>)((object[])sent["mxList"]).Single())["name"]);
        }

        [Fact]
        public void S15_ClientsKeepTheReceiptFolderAndReceiptsAndRegisterSoftwarePaths()
        {
            AppData.ConnName = ConnName.Client;
            IPJSBStorage receipts = DALSQLiteFactory.Instance.CreatePJSBStorage();
            receipts.SavePjsbPath(new PjsbPathInfo { path = "D:\\扫描1" });
            receipts.SavePjsbPath(new PjsbPathInfo { path = "D:\\扫描2" });
            Assert.Equal("D:\\扫描2", receipts.GetPjsbPath());

            Func<string, string, string, PjsbInfo> receipt = (name, sczt, smdate) => new PjsbInfo
            {
                Id = Guid.NewGuid().ToString("N"), smjbh = name, sczt = sczt, imagepath = "D:\\扫描2\\" + name, filename = name, smdate = smdate, createdate = smdate
            };
            Assert.Equal(4, receipts.CreateByList(new List<PjsbInfo>
            {
                receipt("a.jpg", "0", "2026-03-01 09:00:00"), receipt("b.jpg", "1", "2026-03-02 09:00:00"),
                receipt("c.jpg", "1", "2026-04-01 09:00:00"), receipt("d.jpg", "3", "2026-04-02 09:00:00")
            }));
            Assert.Equal(0, receipts.Create(receipt("a.jpg", "0", "2026-03-01 09:00:00")));

            Assert.Equal(new[] { "d.jpg", "a.jpg", "c.jpg", "b.jpg" }, receipts.GetAllIPjsbs(new PjsbInfo(), 0, 0).Select(p => p.smjbh));
            Assert.Equal(new[] { "c.jpg", "b.jpg" }, receipts.GetAllIPjsbs(new PjsbInfo { sczt = "1" }, 0, 0).Select(p => p.smjbh));
            Assert.Equal(new[] { "a.jpg", "c.jpg" }, receipts.GetAllIPjsbs(new PjsbInfo(), 1, 2).Select(p => p.smjbh));
            Assert.Equal(new[] { "d.jpg", "a.jpg" }, receipts.GetAllIPjsbs(new PjsbInfo(), 0, 2).Select(p => p.smjbh));
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, receipts.GetAllIPjsbs(new PjsbInfo { smdate = "2026-03-01 00:00:00,2026-03-31 00:00:00" }, 0, 0).Select(p => p.smjbh).OrderBy(n => n));
            UploadStatus all = receipts.GetUploadAndUnuploadCount(new PjsbInfo());
            Assert.Equal(new[] { 1, 2, 0, 1 }, new[] { all.Pending, all.Success, all.Ongoing, all.Failed });
            Assert.Equal(1, receipts.GetUploadAndUnuploadCount(new PjsbInfo { smdate = "2026-04-01 00:00:00,2026-04-30 00:00:00" }).Success);
            Assert.Equal("a.jpg", receipts.GetPjsbsByImagePath(new List<string> { "D:\\扫描2\\a.jpg", "D:\\扫描2\\b.jpg" }).Single().smjbh);
            Assert.Equal(2, receipts.Delete(new List<string> { "D:\\扫描2\\a.jpg", "D:\\扫描2\\b.jpg" }));
            Assert.Equal(2, receipts.GetAllIPjsbs(new PjsbInfo(), 0, 0).Count);

            ISoftwarePathStorage paths = DALSQLiteFactory.Instance.CreateSoftwarePathStorage();
            var jsp = new SoftwarePathInfo { path = "C:\\开票软件", sh = "91310000S1500001", extension = "001", kprjLx = "1" };
            var skp = new SoftwarePathInfo { path = "C:\\税控盘版", sh = "91310000S1500002", extension = "dat", kprjLx = "2" };
            Assert.True(paths.Create(new List<SoftwarePathInfo> { jsp, skp }));
            Assert.True(paths.Create(new List<SoftwarePathInfo> { jsp }));
            Assert.Equal(new[] { "91310000S1500001|1|C:\\开票软件", "91310000S1500002|2|C:\\税控盘版" },
                paths.GetSoftwarePaths().Select(p => p.sh + "|" + p.kprjLx + "|" + p.path).OrderBy(p => p));
        }
    }
}
