using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using DalmeVel;
using DalmeVel.Models;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using Repositories;
using Xunit;
using static Tests.DalmeVel.ServiceCalls;

namespace Tests.DalmeVel
{
    /// <summary>
    /// D7: XxfpService, JxfpService, QcyeService and SbManageService against the server stand-in, for the tax period
    /// 202611, with kh001/kh002 synced to the local customers as the client's main window does.
    /// </summary>
    [Collection("Server")]
    public class AccountingServicesTests
    {
        private const string TaxDate = "202611";

        private readonly ServerFixture server;

        private readonly ICustomerStorage storage = DALSQLiteFactory.Instance.CreateCustomerStorageInstance();

        public AccountingServicesTests(ServerFixture server)
        {
            this.server = server;
            new LoginService().LoginInitSyn("kuaiji01", "Abc12345");
            AppData.TaxDate = TaxDate;
        }

        [Fact]
        public void SalesInvoicesUploadedByTheExtractionServiceAreListedWithRatesAndLines()
        {
            // uploaded as the extraction service does (001 UploadService.UploadInvoice)
            var invoice = new { xfSbh = "91500000MA5U000002", ssQj = TaxDate, fpHm = "00012345", fpDate = "2026-11-05 10:20:00", jeHj = "200", seHj = "26", mxList = new[] { new { je = "200", se = "26", num = "4", sl = "0.13" } } };
            using (var client = new WebClient())
            {
                client.Headers["token"] = AppData.Token;
                client.UploadValues(server.BaseUrl + "sap/fpxx/xxfp/importFpXxFromKhd", new NameValueCollection { { "fpxxVOList", new[] { invoice }.Serialize() } });
            }

            var service = new XxfpService();
            Xxfp listed = Result<List<Xxfp>>(h => service.SearchCompleted += h, () => service.SearchAsync("kh002")).Single();
            Assert.Equal(new object[] { 1, "13%", "2026-11-05", "200.00" }, new object[] { listed.number, listed.sl, listed.fpDate, listed.jeHj });
            MxList line = listed.mxList.Single();
            Assert.Equal(new[] { "50", "226", "13%", "00012345", TaxDate }, new[] { line.dj, line.jshj, line.sl, line.fpHm, line.ssQj });
        }

        [Fact]
        public void ASalesInvoiceWithAnEmptyDetailEntryIsListed()
        {
            var invoice = new { xfSbh = "91500000MA5U000001", ssQj = TaxDate, fpHm = "00012346", fpDate = "2026-11-06 10:20:00", jeHj = "100", seHj = "13", mxList = new object[] { new { je = "100", se = "13", num = "2", sl = "0.13" }, null } };
            using (var client = new WebClient())
            {
                client.Headers["token"] = AppData.Token;
                client.UploadValues(server.BaseUrl + "sap/fpxx/xxfp/importFpXxFromKhd", new NameValueCollection { { "fpxxVOList", new[] { invoice }.Serialize() } });
            }

            var service = new XxfpService();
            Xxfp listed = Result<List<Xxfp>>(h => service.SearchCompleted += h, () => service.SearchAsync("kh001")).Single();
            Assert.Equal(new[] { "50", "113", "13%" }, new[] { listed.mxList[0].dj, listed.mxList[0].jshj, listed.mxList[0].sl });
            Assert.Null(listed.mxList[1]);
        }

        [Fact]
        public void PurchaseInvoicesAreImportedSearchedAndQueried()
        {
            SyncLocalCustomers();
            var service = new JxfpService();
            string state = Result<string>(h => service.ImportCompleted += h, () => service.ImportAsync("kh002", "91500000MA5U000002", Invoices()));
            Assert.Equal("未同步", state);
            var sent = (Dictionary<string, object>)((object[])server.Store("sap/fpxx/cgfp/importbykhid").Single()["cgfpList"])[0];
            var line = (Dictionary<string, object>)((object[])sent["mxList"])[0];
            Assert.Equal(new object[] { "1", "应税服务", "113.00", "0.13" }, new[] { sent["rzZt"], line["name"], line["jshj"], line["sl"] });

            Jxfp found = Result<List<Jxfp>>(h => service.SearchCompleted += h, () => service.SearchAsync("kh002")).Single();
            Assert.Equal(new[] { "1", TaxDate, TaxDate }, new[] { found.ztZtxxId, found.dkQj, found.ssQj });

            List<Jxfp> queried = Result<List<Jxfp>>(h => service.QueryCompleted += h, () => service.QueryAsync("kh002"));
            Jxfp shown = queried.Single();
            Assert.Equal(new[] { "已认证", "100.00", "13.00", "2026-11-03" }, new[] { shown.rzZt, shown.jeHj, shown.seHj, shown.fpDate });
            Assert.Same(queried, JxfpService.list);
        }

        [Fact]
        public void PurchaseInvoicesOfAClosedPeriodMarkTheCustomerClosed()
        {
            SyncLocalCustomers();
            var initialization = new InitializationService();
            Result<CheckOutResponse>(h => initialization.CheckOutCompeleted += h, () => initialization.Checkout("zt001", "1", TaxDate));

            var service = new JxfpService();
            Assert.Equal("已结账", Result<string>(h => service.ImportCompleted += h, () => service.ImportAsync("kh001", "91500000MA5U000001", Invoices())));
            Assert.Equal("已结账", storage.GetCustomerByID("kh001").JxfpState);
        }

        [Fact]
        public void TaxExemptPurchaseInvoicesKeepTheirLineInBothImports()
        {
            SyncLocalCustomers();
            var initialization = new InitializationService();
            Result<CheckOutResponse>(h => initialization.CheckOutCompeleted += h, () => initialization.Checkout("zt001", "1", TaxDate));

            // no tax and no rate to convert; the closed period keeps the server from storing them
            var service = new JxfpService();
            var invoice = new Jxfp { rzZt = "0", rzQj = TaxDate, fpDate = "2026-11-04 09:00:00", jeHj = "300", seHj = "", sl = "免税" };
            Assert.Equal("已结账", Result<string>(h => service.ImportCompleted += h, () => service.ImportAsync("kh001", "91500000MA5U000001", new List<Jxfp> { invoice })));
            Assert.Equal(new[] { "300", "一般货物及劳务" }, new[] { invoice.mxList.Single().je, invoice.mxList.Single().name });
            invoice = new Jxfp { rzZt = "0", rzQj = TaxDate, fpDate = "2026-11-04 09:00:00", jeHj = "300", seHj = "", sl = "免税" };
            Assert.Equal("已结账", Result<string>(h => service.ImportCompleted += h, () => service.ImportAsync("kh001", "91500000MA5U000001", new List<Jxfp> { invoice }, "2")));
            Assert.Equal(new[] { "300", "应税服务" }, new[] { invoice.mxList.Single().je, invoice.mxList.Single().name });
        }

        [Fact]
        public void OpeningBalancesAreImportedAndTheCustomerMarkedSynced()
        {
            SyncLocalCustomers();
            var service = new QcyeService();
            Assert.NotNull(Result<List<Szlb>>(h => service.GetSbcsyeXmCompleted += h, () => service.GetSbcsyeXmAsync()));
            Assert.NotNull(Result<List<Swlb>>(h => service.GetSbcsyeswLbCompleted += h, () => service.GetSbcsyeswLbAsync("10101")));

            var balances = new List<Qcye> { new Balance { swlbId = "lb2", je = "7.5", hc = "2" }, new Balance { swlbId = "lb1", je = "88.5", hc = "3" }, new Balance { swlbId = "lb1", hc = "1" } };
            Assert.True(Result<bool>(h => service.ImportCompleted += h, () => service.ImportAsync("kh002", balances)));
            Assert.Equal("已同步", storage.GetCustomerByID("kh002").QcyeState);
            List<Swlbye> rows = Result<List<Swlbye>>(h => service.GetSbcsyeswLbYeCompleted += h, () => service.GetSbcsyeswLbYeAsync("kh002", "lb1"));
            Assert.Equal(new[] { "1:0.00", "3:88.50" }, rows.Select(r => r.hc + ":" + r.je));
        }

        [Fact]
        public void OpeningBalancesWithoutARowNumberAndImportsAnsweredWithoutAMessage()
        {
            SyncLocalCustomers();
            var service = new QcyeService();
            var balances = new List<Qcye> { new Balance { swlbId = "lb3", je = "20", hc = "2" }, new Balance { swlbId = "lb3", je = "5", hc = "" } };
            Assert.True(Result<bool>(h => service.ImportCompleted += h, () => service.ImportAsync("kh002", balances)));
            List<Swlbye> rows = Result<List<Swlbye>>(h => service.GetSbcsyeswLbYeCompleted += h, () => service.GetSbcsyeswLbYeAsync("kh002", "lb3"));
            Assert.Equal(new[] { ":5.00", "2:20.00" }, rows.Select(r => r.hc + ":" + r.je));

            // the reply to ImportAsync's request, a success without a message, as the HTTP layer hands it over
            bool? imported = null;
            service = new QcyeService();
            service.ImportCompleted += (s, e) => imported = e.Result;
            service.ReceiveResponse("{\"success\":true,\"message\":\"\",\"errCode\":null,\"data\":null}", "ImportAsync", new List<string> { "kh001" });
            Assert.True(imported);
            Assert.Equal("已同步", storage.GetCustomerByID("kh001").QcyeState);
            string state = null;
            var invoices = new JxfpService();
            invoices.ImportCompleted += (s, e) => state = e.Result;
            invoices.ReceiveResponse("{\"success\":true,\"message\":null,\"errCode\":null,\"data\":null}", "ImportAsync", new List<string> { "kh002" });
            Assert.Equal("未同步", state);
        }

        [Fact]
        public void DeclarationsAreListedDownloadedAndTheirResultUploaded()
        {
            var service = new SbManageService();
            Assert.True(Result<BbCodeResponse>(h => service.DownloadSbListCompleted += h, () => service.DownloadSbListAsync(1, 10)).success);
            Assert.Contains("\"success\":true", Result<string>(h => service.DownloadSbDataCompleted += h, () => service.DownloadSbDataAsync("kh002", "zzs", 0)));
            Assert.True(Result<ResponseBase>(h => service.UploadSbjgCompleted += h, () => service.UploadSbjgAsync("kh002", "zzs", new Sbjg { sbbz = "1", hkbz = "0" })).success);
            Dictionary<string, object> stored = server.Store("stp/sbxx/sbgl/importsbbjg").Single();
            Assert.Equal(new object[] { "kh002", "zzs", TaxDate, "1", "0" }, new[] { stored["khId"], stored["bbCode"], stored["ssQj"], stored["sbzt"], stored["hkbz"] });
        }

        private static List<Jxfp> Invoices()
        {
            return new List<Jxfp> { new Jxfp { rzZt = "0", rzQj = TaxDate, fpDate = "2026-11-03 09:00:00", jeHj = "100", seHj = "13", sl = "13%" } };
        }

        /// <summary>
        /// The plug-in's local taxpayers and a customer sync, as the main window runs them: kh001 and kh002 start over
        /// in the local customers with the default states.
        /// </summary>
        private void SyncLocalCustomers()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "{\"91500000MA5U000001\":{\"id\":\"kh001\",\"xydj\":\"1\"},\"91500000MA5U000002\":{\"id\":\"kh002\",\"xydj\":\"2\"}}");
            Environment.SetEnvironmentVariable("PLUGIN_CUSTOMERS", file);
            PluginManager.LoadMainWindowPlugin("SelbeVan.dll");
            storage.Delete("kh001");
            storage.Delete("kh002");
            var customers = new CustomerInfoService();
            Result<List<Customer>>(h => customers.SyncCustomerCompleted += h, () => customers.SyncCustomerAsync(1, 100));
        }

        /// <summary>An opening balance of a tax category.</summary>
        private class Balance : Qcye
        {
            public string swlbId { get; set; }

            public string je { get; set; }

            public string hc { get; set; }
        }
    }
}
