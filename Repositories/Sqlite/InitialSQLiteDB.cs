/*
 * Prepares the SQLite schema at startup. After ChangePassword succeeds, it runs the built-in
 * create scripts plus any from the loaded plugin as one batch, then adds missing columns listed by
 * the plugin and a fixed set on users. If ChangePassword returns false, nothing is created.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using DalmeVel.Models;

namespace Repositories.Sqlite
{
    class InitialSQLiteDB
    {
        /// <summary>
        /// Each script uses IF NOT EXISTS, so rerunning on an existing database keeps its tables
        /// and data; columns added later to an existing table have to come through
        /// CheckDataTableColumn.
        /// </summary>
        private const string USERS_CREATE_SCRIPT = @"CREATE TABLE IF NOT EXISTS 'users' ('ID' TEXT, 'LoginName' TEXT PRIMARY KEY  NOT NULL, 'Password' TEXT, 'LastDate' DATETIME);";
        private const string CUSTOMERS_CREATE_SCRIPT = @"CREATE TABLE IF NOT EXISTS 'customers' ([id] TEXT PRIMARY KEY NOT NULL,[name] TEXT,[gsswdjNo] TEXT,[ExistInLocal] BOOL,[IsApplyByNetwork] TEXT,[BeginDataState] TEXT,[InInvoiceState] TEXT,[OutInvoiceState] TEXT,[DeclarationState] TEXT,[TaxDate] TEXT,[Code] TEXT,[CustomerState] TEXT);";
        private const string BBSBSTATE_CREATE_SCRIPT = @"CREATE TABLE IF NOT EXISTS 'bbSbState' ('taxpayerID' TEXT, 'bbCode' TEXT, 'taxPeriod' TEXT, 'sbState' TEXT);";
        private const string LOGRECORD_CREATE_SCRIPT = @"CREATE TABLE IF NOT EXISTS 'logrecord' ('seq' TEXT,'logType' TEXT,'logTime' TEXT,'content' TEXT);";
        private const string SYSTEMINFO_CREATE_SCRIPT = @"CREATE TABLE IF NOT EXISTS 'systeminfo' ('IsUploadSystemInfo' BOOL);";

        public static void InitialTables()
        {
            if (SQLiteHelper.ChangePassword())
            {
                StringBuilder createScripts = new StringBuilder();
                Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
                createScripts.Append(USERS_CREATE_SCRIPT);
                createScripts.Append(CUSTOMERS_CREATE_SCRIPT);
                createScripts.Append(BBSBSTATE_CREATE_SCRIPT);
                createScripts.Append(LOGRECORD_CREATE_SCRIPT);
                createScripts.Append(SYSTEMINFO_CREATE_SCRIPT);
                if (null != RepositoriesManager.Manager)
                {
                    // Plugin scripts join the same command and transaction as the built-in ones,
                    // so an error in any script rolls back the whole batch.
                    createScripts.Append(RepositoriesManager.Manager.CreateSQLiteBase.ToString());
                    dic = RepositoriesManager.Manager.CheckColumnExists;
                }

                SQLiteHelper.ExecuteNonQuery(createScripts.ToString());
                if (null != dic && dic.Count > 0)
                {
                    foreach (var key in dic.Keys)
                    {
                        SQLiteHelper.CheckDataTableColumn(key, dic[key]);
                    }
                }
                // Runs after the batch so that users exists; the three names are added as nullable
                // TEXT only where they are missing.
                SQLiteHelper.CheckDataTableColumn("users", new List<string> { "isRememberPassword", "IsFirstExtraction", "IsInstalledInvoiceExtraction" });
            }
        }
    }
}
