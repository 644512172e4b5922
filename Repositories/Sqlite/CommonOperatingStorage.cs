/*
 * Passes raw SQL from other features straight to SQLiteHelper through ICommonOperatingStorage.
 * Each call opens its own connection and transaction, and the non-query methods return -1 after a
 * SQLite error.
 */
using System.Data.SQLite;
using System.Data;

namespace Repositories.Sqlite
{
    /// <summary>
    /// 提供基本的数据访问操作，以供其它功能使用
    /// </summary>
    class CommonOperatingStorage:ICommonOperatingStorage
    {

        public int ExecuteNonQuery(string sql)
        {
            return SQLiteHelper.ExecuteNonQuery(sql);
        }

        public int ExecuteNonQuery(string sql, SQLiteParameter[] paras)
        {
            return SQLiteHelper.ExecuteNonQuery(sql, paras);
        }

        public System.Data.DataTable ExecuteQuery(string sql)
        {
            return SQLiteHelper.ExecuteQuery(sql);
        }

        public System.Data.DataTable ExecuteQuery(string sql, SQLiteParameter[] paras)
        {
            return SQLiteHelper.ExecuteQuery(sql, paras);
        }
    }
}
