using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalmeVel;
using DalmeVel.Models;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using Repositories;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The client's jobs C2-C7 (WPF does not run here): the service calls each window makes, in its order and with
    /// its arguments, against the server stand-in. The system info is the one the client's App sets.
    /// </summary>
    [Collection("Server")]
    public class ClientTests
    {
        private readonly ServerFixture server;

        public ClientTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// LogonWindow.btnLogin_Click: the login of the product type; "" is success, else the text it shows.
        /// </summary>
        private static string Login(ProductType product, string name, string password, bool remember)
        {
            SystemInfoManager.systemInfo = new Common.SystemInfo { ProductType = product };
            AppData.GUID = Guid.NewGuid().ToString().Replace("-", "");
            var loginService = new LoginService();
            string result = null;
            loginService.LoginCompleted += (s, e) => result = e.Result;
            loginService.WebErrorOccurred += (s, e) => result = result ?? "WebErrorOccurred: " + e.Result;
            if (product == ProductType.Login)
                loginService.LoginInitAsync(name, password, remember);
            else if (product == ProductType.Cszssc)
                loginService.LoginFiscalAsync(name, password, remember);
            else
                loginService.LoginAsync(name, password, remember);
            return ServerFixture.WaitFor(() => result);
        }

        [Theory]
        [InlineData(ProductType.Program)]
        [InlineData(ProductType.Login)]
        [InlineData(ProductType.Cszssc)]
        public void C2_LoginOfEachProductRemembersThePassword(ProductType product)
        {
            DALSQLiteFactory.Instance.CreateUserStorageInstance().Delete("kuaiji01");
            Assert.Equal(string.Empty, Login(product, "kuaiji01", "Abc12345", true));
            Assert.Equal("u1001", AppData.UserID);

            // LoginWindow_Loaded on the next start: the stored user, its password filled in and "记住密码" ticked.
            User user = new LoginService().GetUsers().Single(u => u.LoginName == "kuaiji01");
            Assert.Equal("0", user.IsRememberPassword);
            Assert.Equal("Abc12345", LoginService.Decrypt(user.Password));
        }

        [Fact]
        public void C3_FirstLogonChangesThePasswordBySmsCodeOrByTheOldPassword()
        {
            Assert.Equal("初次登录，请先修改密码。", Login(ProductType.Cszssc, "xinyonghu", "Init1234", false));

            // ChangePasswordForFirstLogonWindow: the SMS code is sent when it opens, then checked, then the reset.
            var codeService = new FiscalAssistantService();
            string vcodeId = null;
            codeService.SyncInitMsgCodeCompleted += (s, e) => vcodeId = e.Result;
            codeService.AsyncGetInitPwdCode();
            Assert.NotNull(ServerFixture.WaitFor(() => vcodeId));
            string sms = (string)server.Store("sdp/sms/vcode/getinitpwdvcode").Single(c => (string)c["vcodeId"] == vcodeId)["vcode"];

            var service = new FiscalAssistantService();
            ResponseBase reset = null;
            service.SyncCheckCodeCompleted += (s, e) =>
            {
                if (e.Result.success)
                {
                    service.SyncResetPasswordCompleted += (s3, e3) => reset = e3.Result;
                    service.AsyncResetPassword(vcodeId, "New12345");
                }
            };
            service.AsyncCheckPwdCode(vcodeId, sms);
            Assert.True(ServerFixture.WaitFor(() => reset).success);
            Assert.Equal(string.Empty, Login(ProductType.Cszssc, "xinyonghu", "New12345", false));

            // Without a code (gridCode hidden) the window changes it from the password typed at the login.
            var services = new LoginService();
            ResponseBase changed = null;
            services.ChangePasswordCompleted += (s, e) => changed = e.Result;
            services.ChangePasswordAsync(AppData.MtNo, AppData.UserID, "New12345", "Init1234");
            Assert.True(ServerFixture.WaitFor(() => changed).success);
            Assert.Equal(string.Empty, Login(ProductType.Cszssc, "xinyonghu", "Init1234", false));
        }

        [Fact]
        public void C4_MainWindowGetsTheTaxPeriodAndTheUserName()
        {
            Assert.Equal(string.Empty, Login(ProductType.Program, "kuaiji01", "Abc12345", false));

            // MainWindow.SetAppData
            LoginService lg = new LoginService();
            string date = null, name = null;
            lg.GetDateCompleted += (s, e) => date = AppData.TaxDate = e.Result;
            lg.GetSystemDateAsync();
            lg.GetUserNameCompleted += (s, e) => name = e.Result;
            Task.Factory.StartNew(() => lg.GetUserNameAsync());
            Assert.Equal(DateTime.Now.AddMonths(-1).ToString("yyyyMM"), ServerFixture.WaitFor(() => date));
            Assert.Equal("王会计", ServerFixture.WaitFor(() => name));
        }

        [Fact]
        public void C5_CheckForUpdatesOffersOnlyANewerVersion()
        {
            File.WriteAllText(Path.Combine(server.UpdateFolder, "FtspWindowsClient_Init_Installer.xml"),
                "<ResponseVersion><version>v1.0.1</version><content>修复发票上传问题。优化登录体验</content><apiversion>v1.0.0</apiversion><Forcibly>0</Forcibly></ResponseVersion>");

            // MainWindow.MenuItem_Click: NeedUpgrade starts JalnoVik with these values, else UpgradeWindow(content).
            Func<string, ResponseVersion> check = local =>
            {
                AppData.LocalVersion = local;
                VersionService vs = new VersionService();
                ResponseVersion version = null;
                vs.GetVersionCompleted += (s, e) => version = e.Result;
                vs.GetVersionAsync();
                return ServerFixture.WaitFor(() => version);
            };

            ResponseVersion newer = check("1.0.0");
            Assert.True(newer.NeedUpgrade);
            Assert.Equal("1.0.1", AppData.ServerVersion);
            Assert.Equal("修复发票上传问题;优化登录体验", newer.content);
            Assert.False(AppData.IsForcibly);
            Assert.False(check("1.0.1").NeedUpgrade);
        }

        [Fact]
        public void C6_LogoutAndLoginAgainServesTheNewUser()
        {
            Assert.Equal(string.Empty, Login(ProductType.Program, "kuaiji01", "Abc12345", false));
            string token = AppData.Token;

            // CloseWindow("1") confirmed: a modal LogonWindow, then SetAppData for whoever logged in.
            Assert.Equal(string.Empty, Login(ProductType.Program, "yingxiao", "Sale1234", false));
            Assert.NotEqual(token, AppData.Token);
            LoginService lg = new LoginService();
            string name = null;
            lg.GetUserNameCompleted += (s, e) => name = e.Result;
            lg.GetUserNameAsync();
            Assert.Equal("赵营销", ServerFixture.WaitFor(() => name));
        }

        /// <summary>C7, and DalmeVel's CustomerInfoService calls (D4) as the main window makes them.</summary>
        [Fact]
        public void C7_DataSyncUploadsTheLocalCustomersAndListsTheOthers()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "{\"92500000MA5U000003\":{\"name\":\"重庆示例餐饮店\",\"address\":\"重庆市渝中区\",\"xfs\":\"Y\",\"sbzqCode\":\"2\"}}");
            Environment.SetEnvironmentVariable("PLUGIN_CUSTOMERS", file);
            Assert.Equal(string.Empty, Login(ProductType.Program, "kuaiji01", "Abc12345", false));
            foreach (object dll in SystemInfoManager.systemInfo.LoadDllName)
            {
                PluginManager.LoadMainWindowPlugin(dll.ToString());
            }

            // MainWindow.btnSynch_Click, then SynCustomerInfo for each customer found locally.
            CustomerInfoService cis = new CustomerInfoService();
            List<Customer> synced = null;
            cis.SyncCustomerCompleted += (s, e) => synced = e.Result;
            cis.SyncCustomerAsync(1, 1000);
            Assert.NotNull(ServerFixture.WaitFor(() => synced));
            string baseInfo = null;
            ResponseBase taxes = null;
            foreach (var item in CustomerInfoService.Customers.FindAll(t => t.ExistInLocal == true))
            {
                CustomerDetail cd = PluginManager.CustomerManager.GetCustomerDetailByTexpayerID(item.gsswdjNo);
                cd.id = item.id;
                cis.UpdateCustomerBaseInfoCompleted += (s, e) => baseInfo = e.Result.ToString();
                cis.UpLoadCustomerBaseInfoAsync(cd);
                cis.UpdateTaxesInfoCompleted += (s, e) => taxes = e.Result;
                cis.UpLoadTaxesInfoAsync(cd);
            }
            Assert.Equal("True", ServerFixture.WaitFor(() => baseInfo));
            Assert.True(ServerFixture.WaitFor(() => taxes).success);
            Assert.Equal("重庆市渝中区", ((Dictionary<string, object>)server.Store("sdp/khxx/khgl/updatebasekhxx").Last()["customer"])["address"]);
            Assert.Equal("kh003", server.Store("sdp/khxx/khgl/importszhdxx").Last()["khId"]);
            Assert.Equal("已同步", cis.GetCustomerByID("kh003").KhxxState);

            // MessageWindow lists the customers not found locally.
            Assert.Equal(new[] { "kh001", "kh002" }, CustomerInfoService.Customers.FindAll(t => t.ExistInLocal == false).Select(c => c.id).OrderBy(id => id));
        }
    }
}
