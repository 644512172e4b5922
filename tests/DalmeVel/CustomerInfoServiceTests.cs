using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalmeVel;
using DalmeVel.Models;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using Xunit;

namespace Tests.DalmeVel
{
    [Collection("Server")]
    public class CustomerInfoServiceTests
    {
        private readonly ServerFixture server;

        public CustomerInfoServiceTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void SyncMarksLocalCustomersAndUploadsTheirBaseAndTaxInfo()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "{\"91500000MA5U000002\":{\"id\":\"kh002\",\"name\":\"重庆示例科技有限公司\",\"phoneNo\":\"023-1234\",\"zzs\":\"Y\",\"sbzqCode\":\"1\",\"sydlqyCode\":\"Y\",\"xydj\":\"A\"}}");
            Environment.SetEnvironmentVariable("PLUGIN_CUSTOMERS", file);
            PluginManager.LoadMainWindowPlugin("SelbeVan.dll");
            new LoginService().LoginInitSyn("kuaiji01", "Abc12345");

            var service = new CustomerInfoService();
            List<Customer> synced = null;
            service.SyncCustomerCompleted += (s, e) => synced = e.Result;
            service.SyncCustomerAsync(1, 1000);
            Assert.NotNull(ServerFixture.WaitFor(() => synced));
            Assert.True(synced.Single(c => c.id == "kh002").ExistInLocal);
            Assert.False(synced.Single(c => c.id == "kh001").ExistInLocal);

            CustomerDetail detail = PluginManager.CustomerManager.GetCustomerDetailByTexpayerID("91500000MA5U000002");
            string baseInfo = null;
            service.UpdateCustomerBaseInfoCompleted += (s, e) => baseInfo = e.Result.ToString();
            service.UpLoadCustomerBaseInfoAsync(detail);
            Assert.Equal("True", ServerFixture.WaitFor(() => baseInfo));
            ResponseBase taxes = null;
            service.UpdateTaxesInfoCompleted += (s, e) => taxes = e.Result;
            service.UpLoadTaxesInfoAsync(detail);
            Assert.True(ServerFixture.WaitFor(() => taxes).success);
            Assert.Equal("已同步", service.GetCustomerByID("kh002").KhxxState);
            Assert.Equal("023-1234", ((Dictionary<string, object>)server.Store("sdp/khxx/khgl/updatebasekhxx").Last()["customer"])["phoneNo"]);
        }
    }
}
