using System;
using System.Collections.Generic;
using System.Linq;
using DalmeVel.Models;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using Repositories;
using Xunit;
using static Tests.DalmeVel.ServiceCalls;

namespace Tests.DalmeVel
{
    /// <summary>
    /// D6: InitializationService's calls against the server stand-in, in the order an initialisation tool makes them.
    /// </summary>
    [Collection("Server")]
    public class InitializationServiceTests
    {
        private readonly ServerFixture server;

        public InitializationServiceTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void CustomerSyncKeepsLocalStatesAndCountsTheServerTotal()
        {
            new LoginService().LoginInitSyn("kuaiji01", "Abc12345");
            ICustomerStorage storage = DALSQLiteFactory.Instance.CreateCustomerStorageInstance();
            storage.Delete("kh001");
            var service = new InitializationService();

            List<Customer> page = Result<List<Customer>>(h => service.SyncCustomerCompleted += h, () => service.SyncCustomerAsync(1, 2));
            Assert.Equal(2, page.Count);
            Assert.Equal(3, InitializationService.CustomersCount);
            Customer local = storage.GetCustomerByID("kh001");
            Assert.Equal("未同步", local.QcyeState);

            local.QcyeState = "已同步";
            storage.Update(local);
            page = Result<List<Customer>>(h => service.SyncCustomerCompleted += h, () => service.SyncCustomerAsync(1, 2, "商贸"));
            Assert.Equal("已同步", page.Single().QcyeState);
            Assert.Equal("已同步", storage.GetCustomerByID("kh001").QcyeState);
        }

        [Fact]
        public void AccountsBalancesAndVouchersAreImportedAndReadBack()
        {
            new LoginService().LoginInitSyn("kuaiji01", "Abc12345");
            var service = new InitializationService();

            Ztinfo accountSet = Result<Ztinfo>(h => service.SearchGetZtInfoComplete += h, () => service.SearchGetZTInfo("kh001"));
            Assert.Equal("小企业会计准则", accountSet.kjzdCode);
            Assert.Equal("已同步", accountSet.isSync);
            Assert.True(accountSet.IsCheckout);

            // The batch asks for the account set of each customer; kh003 has none and is left out.
            var lookups = new List<Ywcz> { new CustomerLookup { khId = "kh001" }, new CustomerLookup { khId = "kh002" }, new CustomerLookup { khId = "kh003" } };
            List<Ztinfo> accountSets = Result<List<Ztinfo>>(h => service.GetYwczInfoCompltete += h, () => service.GetYwczInfo(lookups));
            Assert.Equal(new[] { "小企业会计准则", "企业会计制度" }, accountSets.Select(z => z.kjzdCode));
            Assert.Equal(new[] { true, false }, accountSets.Select(z => z.IsCheckout));

            Assert.True(Result<ResponseBase>(h => service.InsertKjkmComplete += h, () => service.InsertKjkm("zt001", new SAPKmxx { id = "1001", kmMc = "备用金", yeFx = "借" })).success);
            var added = new List<SAPKmxx> { new SAPKmxx { id = "2202", kmMc = "暂估应付款", yeFx = "贷" } };
            Assert.True(Result<ResponseBase>(h => service.MultiInsertKjkmComplete += h, () => service.MultiInsertKjkms("zt001", added)).success);
            List<SAPKmxx> accounts = Result<List<SAPKmxx>>(h => service.SearchGLAcctComplete += h, () => service.SearchAcctAync("kh001"));
            Assert.Equal(new[] { "备用金:借", "暂估应付款:贷" }, accounts.Select(a => a.kmMc + ":" + a.yeFx));
            Assert.Equal("1001", ((Dictionary<string, object>)server.Store("sap/ztkm/kjkm/insert").Single()["kjkm"])["parentId"]);

            Assert.True(Result<bool>(h => service.ImportGLCustComplete += h, () => service.ImportGLCustAnyc("kh001", new List<SAPWldw> { new SAPWldw() }, 1)));
            Assert.Single(Result<List<SAPWldw>>(h => service.SearchGLCustComplete += h, () => service.SearchGLCustAnyc("kh001")));

            Assert.True(Result<Tuple<bool, string>>(h => service.ImportKmyeComplete += h, () => service.ImportKmyeAsnyc("zt001", new List<Kmye> { new Kmye() })).Item1);
            Assert.True(Result<bool>(h => service.GetKmyeAsyncCompeleted += h, () => service.GetKmyeAsync("zt001", "1001")));
            Assert.False(Result<bool>(h => service.GetKmyeAsyncCompeleted += h, () => service.GetKmyeAsync("zt002", "1001")));
            Assert.True(Result<bool>(h => service.ImportWldwyeComplete += h, () => service.ImportWldwyeAsnyc("zt001", new List<Wldwye> { new Wldwye() })));
            Assert.True(Result<WlhsBbResponse>(h => service.GetCurrencyAccountsCompeleted += h, () => service.GetCurrencyAccountsAsync("zt001", "1", null)).success);

            var vouchers = new List<Pzxx> { new Pzxx { kjQj = "202403" }, new Pzxx { kjQj = "202401" } };
            Assert.True(Result<PzImportResponse>(h => service.ImportPzxxComplete += h, () => service.ImportPzxxAnyc("kh001", vouchers, true, "1", "1")).success);
            Dictionary<string, object> imported = server.Store("sap/pzxx/pzgl/import").Single();
            Assert.Equal(new object[] { "1", "202401", "202403" }, new[] { imported["czdm"], imported["minKjQj"], imported["maxKjQj"] });
            Assert.True(Result<CheckOutResponse>(h => service.CheckOutCompeleted += h, () => service.Checkout("zt001", "1", "202401")).success);
            Assert.Contains(server.Store("sap/pzxx/qmcl/jzcl"), r => "202401".Equals(r["kjQj"]) && "zt001".Equals(r["ztZtxxId"]));
            Assert.True(Result<ResponseBase>(h => service.ImportPjxxCompeleted += h, () => service.AsyncImportPjxx(new List<Pjxxye> { new Pjxxye() })).success);
            Assert.Single(server.Store("sap/pjxx/pjgl/import"));
        }

        /// <summary>A batch item naming the customer whose account set it asks for.</summary>
        private class CustomerLookup : Ywcz
        {
            public string khId { get; set; }
        }
    }
}
