using Repositories;
using System.Data;
using System.Data.SQLite;

namespace Repositories
{
    /// <summary>
    /// Raw SQL access for cases the typed storage interfaces do not cover; the parameter overloads
    /// are the ones to use whenever a value comes from outside the code.
    /// </summary>
    public interface ICommonOperatingStorage
    {
        /// <summary>
        /// 执行数据操作
        /// </summary>
        /// <param name="sql">sql</param>
        /// <returns>受影响的行数</returns>
        int ExecuteNonQuery(string sql);

        /// <summary>
        /// 执行数据操作
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="paras">参数</param>
        /// <returns>受影响的行数</returns>
        int ExecuteNonQuery(string sql, SQLiteParameter[] paras);

        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sql">sql</param>
        /// <returns>查询到的数据的DataTable</returns>
        DataTable ExecuteQuery(string sql);

        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="paras">参数</param>
        /// <returns>查询到的数据的DataTable</returns>
        DataTable ExecuteQuery(string sql, SQLiteParameter[] paras);
    }
}
