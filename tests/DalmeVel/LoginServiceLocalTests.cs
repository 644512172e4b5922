using System;
using DalmeVel.Models;
using DalmeVel.Services;
using Repositories;
using Xunit;

namespace Tests.DalmeVel
{
    /// <summary>
    /// LoginService's local jobs: the remembered users that LogonWindow lists and fills in.
    /// </summary>
    public class LoginServiceLocalTests
    {
        [Fact]
        public void RememberedUserIsListedFoundAndItsPasswordDecrypted()
        {
            IUserStorage users = DALSQLiteFactory.Instance.CreateUserStorageInstance();
            users.Delete("local.user");
            string encrypted = LoginService.Encrypt("pass 密码 123");
            Assert.NotEqual("pass 密码 123", encrypted);
            users.Create(new User { ID = "1", LoginName = "local.user", Password = encrypted, LastDate = DateTime.Now, IsRememberPassword = "0" });

            var service = new LoginService();
            Assert.Contains(service.GetUsers(), u => u.LoginName == "local.user");
            Assert.Equal("pass 密码 123", LoginService.Decrypt(service.GetUserByName("local.user").Password));
            Assert.Null(service.GetUserByName("nobody").LoginName);
            users.Delete("local.user");
        }
    }
}
