using System;
using System.Threading;
using DalmeVel.Aop;
using DalmeVel.Models;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using Repositories;
using Xunit;

namespace Tests.DalmeVel
{
    /// <summary>
    /// LoginService's server calls beside the three logins of the logon window (those are the client's tests), its
    /// role and cooperation gates, and the error paths every service handles.
    /// </summary>
    [Collection("Server")]
    public class LoginServiceTests
    {
        private readonly ServerFixture server;

        public LoginServiceTests(ServerFixture server)
        {
            this.server = server;
            SystemInfoManager.systemInfo = new global::Common.SystemInfo();
        }

        [Fact]
        public void SynchronousLoginThenUserInfoAndAgencyInfo()
        {
            var service = new LoginService();
            service.LoginInitSyn("kuaiji01", "Abc12345");
            Assert.Equal(32, AppData.Token.Length);

            UserInfoResponse.UserInfo info = null;
            service.GetUseInfoCompleted += (s, e) => info = e.Result;
            service.GetUserInfoAsync("MT1001");
            Assert.Equal("王会计", ServerFixture.WaitFor(() => info).userName);

            ZjjgInfoResponse agency = null;
            service.GetZjjgxxByIdCompleted += (s, e) => agency = e.Result;
            service.GetZjjgxxByIdAsync(AppData.UserID);
            Assert.Equal("0", ServerFixture.WaitFor(() => agency).data.hzxz);
        }

        [Theory]
        [InlineData("kuaiji01", "wrong", "用户名或密码错误")]
        [InlineData("yingxiao", "Sale1234", "该用户没有导入数据的权限")]
        [InlineData("jigou01", "Jg123456", "部分功能尚未开放使用，敬请期待！")]
        public void LoginIsRefused(string name, string password, string message)
        {
            var service = new LoginService();
            string result = null;
            service.LoginCompleted += (s, e) => result = e.Result;
            service.LoginInitAsync(name, password);
            Assert.Equal(message, ServerFixture.WaitFor(() => result));
        }

        [Fact]
        public void AFailedLoginKeepsTheRememberedPassword()
        {
            IUserStorage users = DALSQLiteFactory.Instance.CreateUserStorageInstance();
            users.Delete("kuaiji01");
            users.Create(new User { ID = string.Empty, LoginName = "kuaiji01", Password = LoginService.Encrypt("Abc12345"), LastDate = DateTime.Now, IsRememberPassword = "0", IsFirstExtraction = "1", IsInstalledInvoiceExtraction = "0" });
            var service = new LoginService();
            string result = null;
            service.LoginCompleted += (s, e) => result = e.Result;
            service.LoginAsync("kuaiji01", "Abc1234", true);
            Assert.Equal("用户名或密码错误", ServerFixture.WaitFor(() => result));
            User user = users.GetUserByLoginName("kuaiji01");
            Assert.Equal("Abc12345", LoginService.Decrypt(user.Password));
            Assert.Equal("0", user.IsRememberPassword);
        }

        [Fact]
        public void EachLoginOnTheSameServiceCompletesOnce()
        {
            var service = new LoginService();
            int completed = 0;
            service.LoginCompleted += (s, e) => Interlocked.Increment(ref completed);
            for (int login = 1; login <= 2; login++)
            {
                service.LoginFiscalAsync("kuaiji01", "Abc12345");
                for (int i = 0; i < 200 && completed < login; i++)
                {
                    Thread.Sleep(50);
                }
            }
            Thread.Sleep(1000); // a repeated completion of the second login would have come by now
            Assert.Equal(2, completed);
        }

        [Fact]
        public void ErrorRepliesWithoutDataAreReported()
        {
            // the role lookup after a login that the server answers with an error
            var login = new LoginService();
            string roleError = null;
            login.LoginCompleted += (s, e) => { };
            login.WebErrorOccurred += (s, e) => roleError = e.Result;
            login.LoginInitAsync("wujuese", "Nr123456");
            Assert.Equal(AppData.ErrorCodes["00020000002"], ServerFixture.WaitFor(() => roleError));

            // the main window's tax period and user name in a session the server does not know
            AppData.Token = "not-a-session";
            var date = new LoginService();
            string dateError = null;
            date.GetDateCompleted += (s, e) => { };
            date.WebErrorOccurred += (s, e) => dateError = e.Result;
            date.GetSystemDateAsync();
            var name = new LoginService();
            string nameError = null;
            name.GetUserNameCompleted += (s, e) => { };
            name.WebErrorOccurred += (s, e) => nameError = e.Result;
            name.GetUserNameAsync();
            Assert.Equal(AppData.ErrorCodes["00020000008"], ServerFixture.WaitFor(() => dateError));
            Assert.Equal(AppData.ErrorCodes["00020000008"], ServerFixture.WaitFor(() => nameError));
        }

        [Fact]
        public void AnErrorCodeFromTheServerAndAnUnreachableServerAreReported()
        {
            AppData.Token = "not-a-session";
            var customers = new CustomerInfoService();
            string error = null;
            customers.WebErrorOccurred += (s, e) => error = e.Result;
            customers.SyncCustomerAsync(1, 10);
            Assert.Equal(AppData.ErrorCodes["00020000008"], ServerFixture.WaitFor(() => error));

            string baseUrl = AppData.BaseUrl;
            AppData.BaseUrl = "http://127.0.0.1:1/api/";
            try
            {
                var login = new LoginService();
                string busy = null;
                login.WebErrorOccurred += (s, e) => busy = e.Result;
                login.GetSystemDateAsync();
                Assert.Equal("服务器繁忙，请稍候重试", ServerFixture.WaitFor(() => busy));
            }
            finally
            {
                AppData.BaseUrl = baseUrl;
            }
        }

        [Fact]
        public void AopProxyLogsInAgainBeforeTheMarkedMethod()
        {
            new LoginService().LoginInitSyn("kuaiji01", "Abc12345");
            AppData.UserName = "kuaiji01";
            AppData.PassWord = "Abc12345";
            string old = AppData.Token;
            new AopControlProxy(new FiscalAssistantService(), typeof(FiscalAssistantService)).PreProcess(null);
            Assert.NotEqual(old, AppData.Token);
            Assert.Equal(32, AppData.Token.Length);
        }
    }
}
