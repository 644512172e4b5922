using System;
using System.Data.SQLite;
using System.Linq;
using DalmeVel.Models;
using Repositories;
using Xunit;

namespace Tests.DalmeVel
{
    /// <summary>
    /// The client's local storages, each through DALSQLiteFactory on the real, password-keyed Ftsp.db.
    /// </summary>
    public class RepositoriesTests
    {
        [Fact]
        public void UsersAreCreatedUpdatedReadAndDeleted()
        {
            IUserStorage users = DALSQLiteFactory.Instance.CreateUserStorageInstance();
            users.Delete("repo.user");
            Assert.True(users.Create(new User { ID = "9", LoginName = "repo.user", Password = "secret", LastDate = DateTime.Now, IsRememberPassword = "1" }));
            Assert.True(users.Update(new User { LoginName = "repo.user", Password = "changed", IsRememberPassword = "0" }));
            User user = users.GetAllUsers().Single(u => u.LoginName == "repo.user");
            Assert.Equal("changed", user.Password);
            Assert.Equal("0", user.IsRememberPassword);
            Assert.True(users.Delete("repo.user"));
            Assert.Null(users.GetUserByLoginName("repo.user"));
        }

        [Fact]
        public void CustomersKeepTheirStatesAndRefuseADuplicateId()
        {
            ICustomerStorage customers = DALSQLiteFactory.Instance.CreateCustomerStorageInstance();
            customers.Delete("c-1");
            var customer = new Customer { id = "c-1", name = "甲公司", gsswdjNo = "91310000MA1XYZ001", code = "K01", ExistInLocal = true, KhxxState = "未同步", TaxDate = "202611" };
            Assert.True(customers.Create(customer));
            Assert.False(customers.Create(customer));
            customer.name = "乙公司";
            Assert.True(customers.Update(customer));
            Customer read = customers.GetCustomerByID("c-1");
            Assert.Equal("乙公司", read.name);
            Assert.Equal("未同步", read.KhxxState);
            Assert.True(read.ExistInLocal);
            Assert.Contains(customers.GetAllCustomers(), c => c.id == "c-1" && c.code == "K01");
            Assert.True(customers.Delete("c-1"));
        }

        [Fact]
        public void ListedCustomersCarryTheirTaxDateThroughAnUpdate()
        {
            ICustomerStorage customers = DALSQLiteFactory.Instance.CreateCustomerStorageInstance();
            customers.Delete("c-2");
            Assert.True(customers.Create(new Customer { id = "c-2", name = "丙公司", gsswdjNo = "91310000MA1XYZ002", code = "K02", KhxxState = "未同步", TaxDate = "202611" }));
            Customer listed = customers.GetAllCustomers().Single(c => c.id == "c-2");
            Assert.Equal("202611", listed.TaxDate);
            listed.KhxxState = "已同步";
            Assert.True(customers.Update(listed));
            Assert.Equal("202611", customers.GetCustomerByID("c-2").TaxDate);
            Assert.True(customers.Delete("c-2"));
        }

        [Fact]
        public void AnUpdateWhoseInsertFailsKeepsTheStoredCustomer()
        {
            // A plug-in may add columns to customers (IRepositoriesManager.CheckColumnExists); the insert of
            // Update then fails, and the stored customer has to stay.
            ICommonOperatingStorage sql = DALSQLiteFactory.Instance.CreateCommonOperatingStroageInstance();
            ICustomerStorage customers = DALSQLiteFactory.Instance.CreateCustomerStorageInstance();
            Assert.Equal(0, sql.ExecuteNonQuery("ALTER TABLE customers RENAME TO customers_kept"));
            try
            {
                sql.ExecuteNonQuery("CREATE TABLE customers AS SELECT * FROM customers_kept WHERE 0; ALTER TABLE customers ADD COLUMN PluginColumn TEXT NULL");
                Assert.Equal(1, sql.ExecuteNonQuery("INSERT INTO customers (id, name, ExistInLocal, TaxDate) VALUES ('c-3', '丁公司', 0, '202611')"));
                Assert.False(customers.Update(new Customer { id = "c-3", name = "戊公司", TaxDate = "202612" }));
                Customer kept = customers.GetCustomerByID("c-3");
                Assert.NotNull(kept);
                Assert.Equal("丁公司", kept.name);
            }
            finally
            {
                sql.ExecuteNonQuery("DROP TABLE customers; ALTER TABLE customers_kept RENAME TO customers");
            }
        }

        [Fact]
        public void LogRecordsAreKeptUntilDeleted()
        {
            ILogRecordStorage logs = DALSQLiteFactory.Instance.CreateLogRecordStorageInstance();
            logs.DeleteLogRecord();
            Assert.True(logs.CreateLogRecord(new LogRecord { seq = "s1", logType = "1", logTime = "2026-12-18 10:00:00", content = "登录" }));
            LogRecord record = logs.GetAllLogRecords().Single();
            Assert.Equal("登录", record.content);
            Assert.Equal("s1", record.seq);
            Assert.True(logs.DeleteLogRecord());
            Assert.Null(logs.GetAllLogRecords());
        }

        [Fact]
        public void SystemInfoIsMarkedUploaded()
        {
            ISystemInfoStorage systemInfo = DALSQLiteFactory.Instance.CreateSystemInfoStorageInstance();
            systemInfo.Delete();
            Assert.False(systemInfo.GetSystemInfo().IsUploadSystemInfo);
            Assert.True(systemInfo.Create(new SystemInfo { IsUploadSystemInfo = false }));
            Assert.True(systemInfo.Update());
            Assert.True(systemInfo.GetSystemInfo().IsUploadSystemInfo);
            Assert.True(systemInfo.Delete());
        }

        [Fact]
        public void CommonSqlRunsWithAndWithoutParameters()
        {
            ICommonOperatingStorage sql = DALSQLiteFactory.Instance.CreateCommonOperatingStroageInstance();
            sql.ExecuteNonQuery("delete from bbSbState");
            Assert.Equal(1, sql.ExecuteNonQuery("insert into bbSbState values(@id,'A01','202611','1')", new[] { new SQLiteParameter("@id", "913100") }));
            Assert.Equal("A01", sql.ExecuteQuery("select bbCode from bbSbState where taxpayerID=@id", new[] { new SQLiteParameter("@id", "913100") }).Rows[0][0]);
            Assert.Equal(-1, sql.ExecuteNonQuery("insert into no_such_table values(1)"));
            Assert.Equal(0, sql.ExecuteQuery("select * from no_such_table").Rows.Count);
        }
    }
}
