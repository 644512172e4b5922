/*
 * Hands out SQLite repository objects through one lazily created factory. Building that factory
 * loads the plugin assemblies and then creates or upgrades the database tables, so the first read
 * of Instance does all setup before any storage object is created.
 */
using Repositories.Sqlite;
using DalmeVel.Utilities;
using DalmeVel.Models;

namespace Repositories
{
    public class DALSQLiteFactory
    {
        private static readonly object LockHelper = new object();//锁
        private static volatile DALSQLiteFactory instance = null;

        //在构造函数中加载插件
        private DALSQLiteFactory()
        {
            // Plugins load before InitialTables because a load may set
            // RepositoriesManager.Manager, and InitialTables reads that manager's extra scripts
            // and column checks. A later plugin with a matching type replaces an earlier one.
            RepositoriesManager.LoadRepositoriesPlugin("InitTools.dll");
            RepositoriesManager.LoadRepositoriesPlugin("Xxfp.dll");
            RepositoriesManager.LoadRepositoriesPlugin("SelbeVan.dll");
            InitialSQLiteDB.InitialTables();
        }

        //静态属性
        public static DALSQLiteFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    // The second null check under the lock means only one thread runs the
                    // constructor when several see null at the same time.
                    lock (LockHelper)
                    {
                        if (instance == null)
                        {
                            instance = new DALSQLiteFactory();
                        }
                    }
                }
                return instance;
            }
        }
        
        //引用数据层的工厂方法
        public IUserStorage CreateUserStorageInstance()
        {
            return new UserStorage();
        }
        public ICustomerStorage CreateCustomerStorageInstance()
        {
            return new CustomerStorage();
        }
        public ICommonOperatingStorage CreateCommonOperatingStroageInstance()
        {
            return new CommonOperatingStorage();
        }

        public ISystemInfoStorage CreateSystemInfoStorageInstance()
        {
            return new SystemInfoStorage();
        }

        public ILogRecordStorage CreateLogRecordStorageInstance()
        {
            return new LogRecordStorage();
        }
    }
}
