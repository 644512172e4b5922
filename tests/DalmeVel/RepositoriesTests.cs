using System;
using System.Linq;
using DalmeVel.Models;
using Repositories;
using Xunit;

namespace Tests.DalmeVel
{
    public class RepositoriesTests
    {
        [Fact]
        public void UsersAreCreatedReadAndDeleted()
        {
            IUserStorage users = DALSQLiteFactory.Instance.CreateUserStorageInstance();
            users.Delete("repo.user");
            Assert.True(users.Create(new User { ID = "9", LoginName = "repo.user", Password = "secret", LastDate = DateTime.Now, IsRememberPassword = "0" }));
            Assert.Equal("secret", users.GetUserByLoginName("repo.user").Password);
            Assert.Contains(users.GetAllUsers(), u => u.LoginName == "repo.user");
            Assert.True(users.Delete("repo.user"));
        }
    }
}
