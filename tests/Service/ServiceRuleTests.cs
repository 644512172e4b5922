using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Model;
using DalmeVel.Utilities;
using MelreMex;
using MelreMex.Model;
using MelreMex.NetworkService;
using MelreMex.Sqlite;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The rules the extraction service's jobs rest on: extraction windows and today-lists, the two invoice layouts,
    /// the upload flags of invoices and receipts, and the extraction status.
    /// </summary>
    public class ServiceRuleTests : ServiceTestBase
    {
        public ServiceRuleTests(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public void TheWindowRunsFromTwoMonthsBackToMonthEndAndOnceTheTaxNumberWasReadTodayFromTodayToTomorrow()
        {
            DateTime today = DateTime.Today, first = new DateTime(today.AddMonths(-2).Year, today.AddMonths(-2).Month, 1);
            DateTime last = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month));
            string db = JspSoftware("91310000W0000001"), skp = SkpSoftware("91500000W0000002");
            JspInvoice(db, "s", "70000001", first, "91310000W0000001", "甲", 1.0);
            JspInvoice(db, "s", "70000002", first.AddDays(-1), "91310000W0000001", "乙", 1.0);
            Register("91310000W0000001", "1");
            Register("91500000W0000002", "2");
            var service = NewService();

            service.Tick("ExtractionTimer_Elapsed");
            Assert.Equal(new[] { "70000001" }, StoredInvoices().Select(i => i.fphm));

            // Issued since the first pass, today at this time; an older one is not read again.
            JspInvoice(db, "s", "70000003", DateTime.Now, "91310000W0000001", "丙", 1.0);
            JspInvoice(db, "s", "70000004", first, "91310000W0000001", "丁", 1.0);
            SkpInvoice(skp, "007", "70000005", DateTime.Now, "91500000W0000002");
            service.Tick("ExtractionTimer_Elapsed");
            Assert.Equal(new[] { "70000001", "70000003", "70000005" }, StoredInvoices().Select(i => i.fphm));

            IInvoiceStorage invoices = DALSQLiteFactory.Instance.CreateInvoiceStorageInstance();
            Assert.Equal(Tuple.Create(first.ToString("yyyy/MM/dd"), last.ToString("yyyy/MM/dd")), invoices.GetStartDateAndEndDate("91310000W0000001", KPRJLX.SKP, true));
            AppData.ExtractedSkpTodayList.Add("91310000W0000001");
            Assert.Equal(Tuple.Create(today.ToString("yyyy/MM/dd"), today.AddDays(1).ToString("yyyy/MM/dd")), invoices.GetStartDateAndEndDate("91310000W0000001", KPRJLX.SKP, true));
        }

        [Fact]
        public void InvoicesIssuedDuringTheWindowsLastDayAreRead()
        {
            DateTime today = DateTime.Today, last = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month));
            JspInvoice(JspSoftware("91310000E0000001"), "s", "71000001", last.AddHours(10), "91310000E0000001", "甲", 1.0);
            SkpInvoice(SkpSoftware("91500000E0000002"), "007", "71000002", last.AddHours(10), "91500000E0000002");
            Register("91310000E0000001", "1");
            Register("91500000E0000002", "2");

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal(new[] { "71000001", "71000002" }, StoredInvoices().Select(i => i.fphm));
        }

        [Fact]
        public void WithoutTheListTableTheJspLinesComeFromTheDetailTable()
        {
            string db = JspSoftware("91310000Q0000001");
            Sql(db, "YOUR_DB_PASSWORD", "DROP TABLE XXFP_XHQD;");
            JspInvoice(db, "s", "72000001", DateTime.Today, "91310000Q0000001", "办公用品", 100.0);
            Register("91310000Q0000001", "1");

            NewService().Tick("ExtractionTimer_Elapsed");

            Assert.Equal("办公用品", StoredInvoices().Single().invoiceList.Single().spmc);
        }

        [Fact]
        public void FullInvoicesKeepTheirLinesVehicleInvoicesGetOneAndInvoicesWithoutLinesAreDropped()
        {
            string db = JspSoftware("91310000L0000001");
            JspInvoice(db, "s", "123", DateTime.Today, "91310000L0000001", "办公用品", 60.0, "原价合计", 40.0);
            JspInvoice(db, "j", "124", DateTime.Today, "91310000L0000001");
            JspInvoice(db, "c", "125", DateTime.Today, "91310000L0000001");
            Register("91310000L0000001", "1");

            NewService().Tick("ExtractionTimer_Elapsed");

            List<InvoiceInfo> invoices = StoredInvoices();
            Assert.Equal(new[] { "00000123", "00000124" }, invoices.Select(i => i.fphm));
            Assert.Equal(new[] { "办公用品", "原价合计" }, invoices[0].invoiceList.Select(d => d.spmc));
            Assert.Equal("4", invoices[1].fplx);
            InvoiceDetailInfo vehicle = invoices[1].invoiceList.Single();
            Assert.Equal(new[] { "辆", "100" }, new[] { vehicle.spdw, vehicle.spje });
        }

        [Fact]
        public void AnUploadThatIsRefusedOrFailsLeavesTheInvoicePendingAndAnAcceptedOneMarksItUploaded()
        {
            IInvoiceStorage invoices = DALSQLiteFactory.Instance.CreateInvoiceStorageInstance();
            invoices.Create(new InvoiceInfo
            {
                Id = Guid.NewGuid().ToString(), fpdm = "3100", fphm = "80000001", fplx = "2", kprq = DateTime.Today.ToString("yyyy-MM-dd"), kpje = "10", kpse = "1.3",
                xfsh = "91310000U0000001", zfbz = "0", status = "-1", invoiceList = new List<InvoiceDetailInfo>()
            }, false);
            Func<string> status = () => StoredInvoices().Single().status;
            AppData.UserName = User;

            AppData.Token = "expired";
            new UploadService().UploadInvoice();
            Assert.Equal("-1", status());

            string baseUrl = AppData.BaseUrl;
            AppData.BaseUrl = "http://127.0.0.1:1/api/";
            new UploadService().UploadInvoice();
            AppData.BaseUrl = baseUrl;
            Assert.Equal("-1", status());
            Assert.Empty(Stored("sap/fpxx/xxfp/importFpXxFromKhd", "fpxxVOList", "fpHm", "80000001"));

            LogIn();
            var service = new UploadService();
            service.UploadInvoice();
            Assert.Equal("0", status());
            Assert.Single(Stored("sap/fpxx/xxfp/importFpXxFromKhd", "fpxxVOList", "fpHm", "80000001"));

            // A second batch of the same service flags only its own invoices.
            invoices.Create(new InvoiceInfo { Id = Guid.NewGuid().ToString(), fpdm = "3100", fphm = "80000002", fplx = "2", kprq = DateTime.Today.ToString("yyyy-MM-dd"), zfbz = "0", status = "-1", invoiceList = new List<InvoiceDetailInfo>() }, false);
            AppData.Token = "expired";
            service.UploadInvoice();
            Assert.Equal(new[] { "0", "-1" }, StoredInvoices().Select(i => i.status));
        }

        [Fact]
        public void AnOverwritingSaveReplacesOnlyTheInvoiceWithTheSameNumber()
        {
            IInvoiceStorage invoices = DALSQLiteFactory.Instance.CreateInvoiceStorageInstance();
            Func<string, string, InvoiceInfo> invoice = (fphm, spmc) =>
            {
                string id = Guid.NewGuid().ToString();
                return new InvoiceInfo { Id = id, fpdm = "5000", fphm = fphm, fplx = "2", kprq = "2026-01-05", zfbz = "0", status = "-1", invoiceList = new List<InvoiceDetailInfo> { new InvoiceDetailInfo { id = Guid.NewGuid().ToString(), invoiceId = id, spmc = spmc } } };
            };
            invoices.Create(invoice("00010123", "甲"), false);
            invoices.Create(invoice("00000123", "乙"), false);

            Assert.True(invoices.Create(invoice("00000123", "丙"), true));

            Assert.Equal(new[] { "00000123:丙", "00010123:甲" }, StoredInvoices().Select(i => i.fphm + ":" + i.invoiceList.Single().spmc));
        }

        [Fact]
        public void TheJulyAugust2018InvoicesAreSentAgainOnceWhateverTheirStatus()
        {
            IInvoiceStorage invoices = DALSQLiteFactory.Instance.CreateInvoiceStorageInstance();
            invoices.Create(new InvoiceInfo
            {
                Id = Guid.NewGuid().ToString(), fpdm = "3100", fphm = "80180715", fplx = "1", kprq = "2018-07-15", xfsh = "91310000U2018001", zfbz = "0", status = "0",
                invoiceList = new List<InvoiceDetailInfo>()
            }, false);
            Util.UpdateLocks(-1);
            LogIn();

            new UploadService().UploadInvoice();
            Assert.Equal("0", StoredInvoices().Single().status);
            Assert.Single(Stored("sap/fpxx/xxfp/importFpXxFromKhd", "fpxxVOList", "fpHm", "80180715"));
            Assert.Equal(-2, Util.GetLocks());
            Assert.Empty(invoices.GetUntreatedInvoices());
        }

        [Fact]
        public void PendingFailedAndStuckReceiptsAreTakenAndARefusedSessionFailsTheReceiptAndLogsInAgain()
        {
            IPJSBStorage storage = DALSQLiteFactory.Instance.CreatePJSBStorage();
            string image = Path.Combine(Folder, "r.jpg");
            File.WriteAllBytes(image, new byte[] { 1, 2 });
            Func<string, string, double, PjsbInfo> receipt = (name, sczt, minutesAgo) => new PjsbInfo
            {
                Id = Guid.NewGuid().ToString("N"), smjbh = name, sczt = sczt, imagepath = Path.Combine(Folder, name), filename = name,
                smdate = "2026-01-01 00:00:00", createdate = DateTime.Now.AddMinutes(-minutesAgo).ToString("yyyy-MM-dd HH:mm:ss"), uploaddate = string.Empty
            };
            storage.CreateByList(new List<PjsbInfo>
            {
                receipt("r.jpg", "0", 5), receipt("done.jpg", "1", 4), receipt("now.jpg", "2", 0), receipt("stuck.jpg", "2", 3), receipt("failed.jpg", "3", 2)
            });
            Assert.True(new global::Common.InsertPjsb(new List<PjsbInfo> { receipt("new.jpg", "1", 1) }).insertResult);

            List<PjsbInfo> taken = storage.GetUploadPjsbs();
            Assert.Equal(new[] { "r.jpg", "stuck.jpg", "failed.jpg" }, taken.Select(p => p.smjbh));

            AppData.UserName = User;
            AppData.PassWord = UserPassword;
            AppData.Token = "expired";
            Assert.False(new UploadService().UploadPjsbFile(taken[0]));
            Assert.Equal("3", storage.GetAllIPjsbs(new PjsbInfo { smjbh = "r.jpg" }, 0, 0).Single().sczt);
            Assert.NotEqual("expired", AppData.Token);
        }

        [Fact]
        public void TheStatusIsOnlineWithStockLockedWhenLockedAndOtherwiseOffline()
        {
            var path = new SoftwarePathInfo { sh = "91310000K0000001", kprjLx = "2", skpbh = "661500000001", swjgdm = "13101000000", nsrxz = "1" };
            LogIn();

            new UploadService().UploadLastExtractionTime(path, "2026-12-01 10:00:00", Util.GetFpkcInfo("5|20|100"));
            new UploadService().UploadLastExtractionTime(path, string.Empty, Util.GetFpkcInfo("5|20|100"));
            new UploadService().UploadLastExtractionTime(path, string.Empty, null, true);
            new UploadService().UploadLastExtractionTime(path, string.Empty);

            List<Dictionary<string, object>> reports = Stored("sap/djxx/qdtz/savekhfpcj", "khFpcj", "nsrsbh", "91310000K0000001");
            Assert.Equal(new object[] { "1", "1", "2", "0" }, reports.Select(r => r["spljStatus"]));
            Dictionary<string, object> online = reports.Single(r => (string)r["ycfpDate"] != string.Empty && (string)r["spljStatus"] == "1");
            Assert.Equal(new object[] { "5", "20", "100", null, "661500000001" }, new[] { online["zpNum"], online["ppNum"], online["dzfpNum"], online["jdcfpNum"], online["spBh"] });
            Assert.Equal("91310000K0000001", SafeNativeMethods.INIGetStringValue(Ini, "OnlineNsrsbhs", "nsrsbhs", null));
        }
    }
}
