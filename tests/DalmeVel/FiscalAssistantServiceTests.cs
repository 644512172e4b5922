using System.Collections.Generic;
using System.Linq;
using DalmeVel.Models;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using Xunit;
using static Tests.DalmeVel.ServiceCalls;

namespace Tests.DalmeVel
{
    /// <summary>
    /// D5: FiscalAssistantService F1-F3 and F5-F7 against the server stand-in (F4, the SMS reset, is C3's).
    /// </summary>
    [Collection("Server")]
    public class FiscalAssistantServiceTests
    {
        private readonly ServerFixture server;

        public FiscalAssistantServiceTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void AnAccountantListsCustomersAndSavesATaxAccount()
        {
            new LoginService().LoginInitSyn("kuaiji01", "Abc12345");
            AppData.UserRole = new List<UserRole> { UserRole.PORTAL_ZBKJ };
            var service = new FiscalAssistantService();

            QyzInfo kh001 = Result<List<QyzInfo>>(h => service.SyncQyzInfoCompleted += h, () => service.AsyncQyzInfo()).Single(c => c.khxxId == "kh001");
            Assert.Equal("KH001", kh001.khBh);
            Assert.Equal("重庆示例商贸有限公司", kh001.khMc);

            // page 2 of 1 among the three customers named 示例
            List<QyzInfo> page = Result<List<QyzInfo>>(h => service.SyncCustomerHaveZtInfoCompleted += h, () => service.AsyncQyzKhxxHaveZt("1", "2", "示例"));
            Assert.Equal("zt002", page.Single().id);

            Customer customer = Result<Customer>(h => service.SyncCustomerInfoCompleted += h, () => service.AsyncKhxxInfo("kh002"));
            Assert.Equal("91500000MA5U000002", customer.gsswdjNo);

            CksBgdResponse reports = Result<CksBgdResponse>(h => service.SyncCksBgdListCompleted += h, () => service.AsyncCksBgdList("kh002", null, "202611", null, null));
            Assert.Equal("0", reports.data.total);

            ResponseBase saved = Result<ResponseBase>(h => service.SyncSaveKhswxxAndDsfZhCompleted += h, () => service.AsyncSaveKhswxxAndDsfZh("kh002", "91500000MA5U00000X", "zh01", "dsf.user", "dsf.pwd"));
            Assert.True(saved.success);
            var sent = (Dictionary<string, object>)server.Store("sdp/khxx/khgl/saveKhSwxxAndDsfZh").Last()["ftspInfraCustomerVO"];
            Assert.Equal("dsf.user", ((Dictionary<string, object>)((object[])sent["obnelixKhDsfXtzhList"])[0])["username"]);

            TaxSwxxResponse taxInfo = Result<TaxSwxxResponse>(h => service.SyncQueryFtspInfraCustomerByUserIdCompleted += h, () => service.AsyncQueryFtspInfraCustomerByUserId("u1001", "示例科技", null, null));
            TaxSwxxInfo info = taxInfo.data.list.Single();
            Assert.Equal("91500000MA5U00000X", info.nsrsbh);
            Assert.Equal("dsf.pwd", info.obnelixKhDsfXtzhList.Single().password);
        }

        [Fact]
        public void AnOwnerGetsCompaniesFromTheAccountSetList()
        {
            new LoginService().LoginInitSyn("qiyezhu", "Boss1234");
            AppData.UserRole = new List<UserRole> { UserRole.PORTAL_QYZ };
            var service = new FiscalAssistantService();
            QyzInfo kh001 = Result<List<QyzInfo>>(h => service.SyncQyzInfoCompleted += h, () => service.AsyncQyzInfo()).Single(c => c.khxxId == "kh001");
            Assert.Equal("zt001", kh001.id);
            Assert.Equal("91500000MA5U000001", kh001.KhxxNsrsbh);
        }
    }
}
