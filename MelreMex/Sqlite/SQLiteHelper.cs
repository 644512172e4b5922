/*
 * Runs SQL against SQLite and wraps each statement in a transaction. The transaction commits on
 * success and rolls back on an SQLiteException, which is logged through Util.WriteLog instead of
 * thrown. Pooled connections come from the SqliteConn singleton's GetConnection and are handed
 * back with ReleaseConn in a finally block, so the release happens even when another exception
 * escapes. The query methods can instead open a fresh connection with CreateConn and close it
 * afterward. Writes report the affected row count or -1 on failure, and queries return a DataTable
 * even after a failure.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using Common.Utilities;
using MelreMex.Utilities;

namespace MelreMex.Sqlite
{
    /// <summary>
    /// SQLite数据库访问
    /// </summary>
    public static class SQLiteHelper
    {
        /// <summary>
        /// 执行Insert,update,delete操作
        /// </summary>
        /// <param name="sql">要执行的sql语句</param>
        /// <returns>受影响的行数，-1为执行失败</returns>
        public static int ExecuteNonQuery(string sql)
        {
            // The result stays -1 unless the command completes, and it is set back to -1 after a
            // rollback.
            int rowsAffected = -1;
            SQLiteConnection conn = null;

            try
            {
                // The connection belongs to SqliteConn and is not disposed here. It is only handed
                // back by ReleaseConn in finally, which also runs when GetConnection or
                // BeginTransaction throws.
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                        {
                            rowsAffected = cmd.ExecuteNonQuery();
                            // Commit comes only after ExecuteNonQuery returns, so a failure in any
                            // statement of a multi-statement string also undoes the statements
                            // before it.
                            trans.Commit();
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        trans.Rollback();
                        rowsAffected = -1;
                        // Only SQLiteException is caught. Any other exception reaches the caller
                        // after the transaction is disposed and the connection released.
                        Util.WriteLog(ex.Message);
                    }
                }
            }

            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }

            return rowsAffected;
        }

        /// <summary>
        /// 执行Insert,update,delete操作
        /// </summary>
        /// <param name="sql">要执行的sql语句</param>
        /// <param name="paras">参数</param>
        /// <returns>受影响的行数，-1为执行失败</returns>
        public static int ExecuteNonQuery(string sql, SQLiteParameter[] paras)
        {
            int rowsAffected = -1;
            SQLiteConnection conn = null;

            try
            {
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                        {
                            // The @names in the SQL must match the ParameterName of each added
                            // parameter.
                            cmd.Parameters.AddRange(paras);
                            rowsAffected = cmd.ExecuteNonQuery();
                            trans.Commit();
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        trans.Rollback();
                        rowsAffected = -1;
                        Util.WriteLog(ex.Message);
                    }
                }
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }

            return rowsAffected;
        }

        /// <summary>
        /// 执行Query操作
        /// </summary>
        /// <param name="sql">要执行的sql语句</param>
        /// <returns>返回的查询结果</returns>
        public static DataTable ExecuteQuery(string sql, bool isUsedPool=true)
        {
            DataTable dt = new DataTable();
            SQLiteConnection conn = null;
            try
            {
                // With isUsedPool, the shared connection is borrowed and returned through
                // ReleaseConn. Otherwise a new connection serves this call alone and is closed and
                // disposed in finally.
                if (isUsedPool)
                {
                    conn = SqliteConn.GetInstance().GetConnection();
                }
                else
                {
                    conn = SqliteConn.CreateConn();
                }
                
                if (conn != null)
                {
                    using (SQLiteTransaction trans = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                            {
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {
                                    // Load reads the whole result set before Commit, so all rows
                                    // are in the table by the time the reader is disposed.
                                    dt.Load(reader);
                                    trans.Commit();
                                }
                            }
                        }
                        catch (SQLiteException ex)
                        {
                            // The table is disposed but still returned. When the reader failed to
                            // open, callers receive a table with no rows.
                            dt.Dispose();
                            trans.Rollback();
                            Util.WriteLog(ex.Message);
                        }
                    }
                }
            }
            finally
            {
                // ReleaseConn is called whenever the pool was chosen, even if GetConnection
                // returned null.
                if (isUsedPool)
                {
                    SqliteConn.GetInstance().ReleaseConn();
                }
                else if (conn != null)
                {
                    // CreateConn returns null when it fails; there is nothing to close then.
                    conn.Close();
                    conn.Dispose();
                    conn = null;

                }
            }
            return dt;
        }


        /// <summary>
        /// 执行Query操作
        /// </summary>
        /// <param name="sql">要执行的sql语句</param>
        /// <param name="isUsedPool">是否使用连接池，默认true，当不使用连接池时，会创建新的conn对象，使用完毕后关闭连接</param>
        /// <returns>返回的查询结果</returns>
        public static DataTable ExecuteQuery(string sql, SQLiteParameter[] paras, bool isUsedPool = true)
        {
            DataTable dt = new DataTable();
            SQLiteConnection conn = null;
            try
            {
                if (isUsedPool)
                {
                    conn = SqliteConn.GetInstance().GetConnection();
                }
                else
                {
                    conn = SqliteConn.CreateConn();
                }
                
                if (conn != null)
                {
                    using (SQLiteTransaction trans = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                            {
                                // Parameters are bound the same way as in the write overload, by
                                // name.
                                cmd.Parameters.AddRange(paras);                             
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {
                                    dt.Load(reader);
                                    trans.Commit();
                                }
                            }
                        }
                        catch (SQLiteException ex)
                        {
                            dt.Dispose();
                            trans.Rollback();
                            Util.WriteLog(ex.Message);
                        }
                    }
                }
            }
            finally
            {
                if (isUsedPool)
                {
                    SqliteConn.GetInstance().ReleaseConn();
                }
                else if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
            }
            return dt;
        }

        /// <summary>
        /// 查询数据库表是否存在指定的字段，不存在则插入新字段
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static int CheckDataTableColumn(string table, List<string> columns)
        {
            //定义执行结果为受影响行数，-1为失败
            int rowsAffected = -1;
            // The outer catch logs any exception from either step instead of throwing it, and
            // returns whatever result was reached.
            try
            {
                DataTable dt = new DataTable();
                SQLiteConnection conn = null;

                try
                {
                    conn = SqliteConn.GetInstance().GetConnection();
                    //查询指定表的表结构
                    string Cmd = "PRAGMA table_info(" + table + ")";
                    using (SQLiteTransaction trans = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(Cmd, conn))
                            {
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {
                                    dt.Load(reader);
                                    trans.Commit();
                                }
                            }
                        }
                        catch (SQLiteException ex)
                        {
                            dt.Dispose();
                            trans.Rollback();
                            Util.WriteLog(ex.Message);
                        }
                    }
                }
                finally
                {
                    // The pooled connection is released before the names are compared, and it is
                    // borrowed again only if there are columns to add.
                    SqliteConn.GetInstance().ReleaseConn();
                }

                // A null list or an empty table_info result skips the update. An unknown table or
                // a failed read gives an empty result.
                if (dt != null && columns != null && dt.Rows.Count > 0)
                {
                    //判断新配置的字段是否存在于数据库中
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // This removes the table's existing names from the caller's list, so
                        // afterward columns holds only the missing names. With table columns id
                        // and name and a list of name and note, the list becomes just note.
                        if (columns.Find(c => c == dt.Rows[i].ItemArray[1].ToString()) != null)
                        {
                            columns.Remove(dt.Rows[i].ItemArray[1].ToString());
                        }
                    }
                    // When no names are missing, no ALTER runs and the method returns -1.
                    if (columns.Count > 0)
                    {
                        //数据库表中不存在的字段进行追加
                        StringBuilder sbCmd = new StringBuilder(10000);
                        foreach (string column in columns)
                        {
                            // Each missing name becomes a nullable TEXT column. All the ALTER
                            // statements run as one command in one transaction, so either every
                            // column is added or, on an SQLiteException, none is.
                            sbCmd.Append("ALTER TABLE " + table + " ADD COLUMN '" + column + "' TEXT NULL;");
                        }

                        SQLiteConnection connAdd = null;


                        try
                        {
                            connAdd = SqliteConn.GetInstance().GetConnection();

                            using (SQLiteTransaction trans = connAdd.BeginTransaction())
                            {
                                try
                                {
                                    using (SQLiteCommand cmd = new SQLiteCommand(sbCmd.ToString(), connAdd))
                                    {
                                        rowsAffected = cmd.ExecuteNonQuery();
                                        trans.Commit();
                                    }
                                }
                                catch (SQLiteException ex)
                                {
                                    trans.Rollback();
                                    rowsAffected = -1;
                                    Util.WriteLog(ex.Message);
                                }
                            }
                        }
                        finally
                        {
                            SqliteConn.GetInstance().ReleaseConn();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Util.WriteLog(ex.Message);
            }

            return rowsAffected;
        }
    }
}
