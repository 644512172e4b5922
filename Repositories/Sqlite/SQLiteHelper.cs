/*
 * Runs the repositories' SQLite statements against one database file beside the executable. Each
 * public method rebuilds the connection strings, creates the file if it is missing, opens a fresh
 * pooled connection, and runs its work inside a transaction that is rolled back on
 * SQLiteException. ChangePassword must run first, because only it sets the password field that the
 * other methods copy into their connection string. CheckDataTableColumn reads a table's schema and
 * adds missing TEXT columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using DalmeVel.Utilities;

namespace Repositories.Sqlite
{
    class SQLiteHelper
    {
        private const string LogFormat = "Repositories.Sqlite,SQLiteHelper,";
        private const string DataBase = "Ftsp.db";
        /// <summary>
        /// Directory of the running executable with a trailing backslash. The existence check and
        /// CreateFile use it, while the connection strings rely on the |DataDirectory| substitution
        /// to reach the file.
        /// </summary>
        private static string localFilePath;
        private static string connectionString;
        /// <summary>
        /// The connection string with no password, used only when opening with the key fails, for
        /// example on a database created without encryption.
        /// </summary>
        private static string connectionStringWithoutPassword;
        private static string sqlitepassword;
        /// <summary>
        /// Called at the start of each public method so the strings carry the current
        /// sqlitepassword; FailIfMissing=false lets opening a connection create a missing file.
        /// </summary>
        private static void SetConnectionString()
        {
            connectionStringWithoutPassword = "Data Source=|DataDirectory|\\" + DataBase + ";Version=3;Pooling=true;FailIfMissing=false;";
            connectionString = "Data Source=|DataDirectory|\\" + DataBase + ";Version=3;Pooling=true;FailIfMissing=false;" + "Password=" + sqlitepassword;

            localFilePath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\";
        }

        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Computes the password, makes sure the file exists, and sets that password on the
        /// database, returning true if either connection attempt succeeded. It first opens with the
        /// password and, on SQLiteException, retries through connectionStringWithoutPassword. Any
        /// other failure is logged and the method returns false.
        /// </summary>
        public static bool ChangePassword()
        {
            bool result = false;
            try
            {
                // The password comes from CommonTools.MD5Encrypt16 applied to a fixed passphrase.
                // It must be set before SetConnectionString, which copies it into
                // connectionString.
                sqlitepassword = CommonTools.MD5Encrypt16("YOUR_DATABASE_PASSPHRASE", new UTF8Encoding());
                SetConnectionString();
                if (!File.Exists(localFilePath + DataBase))
                {
                    SQLiteConnection.CreateFile(localFilePath + DataBase);
                }
                SQLiteConnection conn = null;

                using (conn = new SQLiteConnection(connectionString))
                {
                    try
                    {
                        conn.Open();
                        conn.ChangePassword(sqlitepassword);
                        result = true;
                    }
                    catch (SQLiteException)
                    {
                        using (conn = new SQLiteConnection(connectionStringWithoutPassword))
                        {
                            conn.Open();
                            conn.ChangePassword(sqlitepassword);
                            result = true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace);
            }
            return result;
        }
        public static int CheckDataTableColumn(string table, List<string> columns)
        {
            int result = -1;
            try
            {
                DataTable dt = new DataTable();
                SetConnectionString();
                if (!File.Exists(localFilePath + DataBase))
                {
                    SQLiteConnection.CreateFile(localFilePath + DataBase);
                }
                SQLiteConnection conn = null;
                using (conn = new SQLiteConnection(connectionString))
                {
                    string sql = "PRAGMA table_info(" + QuoteIdentifier(table) + ")";
                    conn.Open();
                    SQLiteCommand cmd = null;
                    SQLiteTransaction tran = conn.BeginTransaction();
                    try
                    {
                        using (cmd = new SQLiteCommand(sql, conn))
                        {
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                dt.Load(reader);
                                tran.Commit();
                            }
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        dt.Dispose();
                        tran.Rollback();
                        Logger.WriteLog(LogLevel.ERROR, LogFormat + "ExecuteQuery," + ex.Message);
                    }
                }
                if (null != dt && null != columns && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (null != columns.Find(c => c == dt.Rows[i].ItemArray[1].ToString()))
                        {
                            columns.Remove(dt.Rows[i].ItemArray[1].ToString());
                        }
                    }
                    if (columns.Count > 0)
                    {
                        // Builds one ALTER TABLE statement per missing column in a single command.
                        // With {Extra, Note}, both statements run in one transaction and are
                        // rolled back together if either fails.
                        StringBuilder sbAlterSql = new StringBuilder(10000);
                        foreach (string strColumn in columns)
                        {
                            sbAlterSql.Append("ALTER TABLE " + QuoteIdentifier(table) + " ADD COLUMN " + QuoteIdentifier(strColumn) + " TEXT NULL;");
                        }
                        using (conn = new SQLiteConnection(connectionString))
                        {
                            conn.Open();
                            SQLiteTransaction tran = conn.BeginTransaction();
                            try
                            {
                                using (SQLiteCommand cmd = new SQLiteCommand(sbAlterSql.ToString(), conn))
                                {
                                    result = cmd.ExecuteNonQuery();
                                    tran.Commit();
                                }
                            }
                            catch (SQLiteException ex)
                            {
                                tran.Rollback();
                                result = -1;
                                Logger.WriteLog(LogLevel.ERROR, LogFormat + "ExecuteNonQuery," + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, LogFormat + "ExecuteQuery," + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Runs sql, which may hold several statements, in one transaction and returns the
        /// affected-row count, or -1 after a rollback on SQLiteException. Failures in CreateFile or
        /// Open, and exception types other than SQLiteException, are not caught here and reach the
        /// caller.
        /// </summary>
        public static int ExecuteNonQuery(string sql)
        {
            int result = -1;
            SetConnectionString();
            if (!File.Exists(localFilePath + DataBase))
            {
                SQLiteConnection.CreateFile(localFilePath + DataBase);
            }
            SQLiteConnection conn = null;

            using (conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteTransaction tran = conn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        result = cmd.ExecuteNonQuery();
                        tran.Commit();
                    }
                }
                catch (SQLiteException ex)
                {
                    tran.Rollback();
                    result = -1;
                    Logger.WriteLog(LogLevel.ERROR, LogFormat + "ExecuteNonQuery," + ex.Message);
                }
            }
            return result;
        }

        public static int ExecuteNonQuery(string sql, SQLiteParameter[] paras)
        {
            int result = -1;
            SetConnectionString();
            if (!File.Exists(localFilePath + DataBase))
            {
                SQLiteConnection.CreateFile(localFilePath + DataBase);
            }
            SQLiteConnection conn = null;

            using (conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteTransaction tran = conn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        cmd.Parameters.AddRange(paras);
                        result = cmd.ExecuteNonQuery();
                        tran.Commit();
                    }
                }
                catch (SQLiteException ex)
                {
                    tran.Rollback();
                    result = -1;
                    Logger.WriteLog(LogLevel.ERROR, LogFormat + "ExecuteNonQuery," + ex.Message);
                }
            }
            return result;
        }


        //执行数据库查询操作
        public static DataTable ExecuteQuery(string sql)
        {
            DataTable dataTable = new DataTable();
            SetConnectionString();
            if (!File.Exists(localFilePath + DataBase))
            {
                SQLiteConnection.CreateFile(localFilePath + DataBase);
            }
            SQLiteConnection conn = null;

            using (conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteTransaction tran = conn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            dataTable.Load(reader);
                            tran.Commit();
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    dataTable.Dispose();
                    tran.Rollback();
                    Logger.WriteLog(LogLevel.ERROR, LogFormat + "ExecuteQuery," + ex.Message);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// Parameterised form of the query above, with the same error handling.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, SQLiteParameter[] paras)
        {
            DataTable dataTable = new DataTable();
            SetConnectionString();
            if (!File.Exists(localFilePath + DataBase))
            {
                SQLiteConnection.CreateFile(localFilePath + DataBase);
            }
            SQLiteConnection conn = null;

            using (conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteTransaction tran = conn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        cmd.Parameters.AddRange(paras);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            dataTable.Load(reader);
                            tran.Commit();
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    dataTable.Dispose();
                    tran.Rollback();
                    Logger.WriteLog(LogLevel.ERROR, LogFormat + "ExecuteQuery," + ex.Message);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// Loads the result into a DataTable and maps it with DataConverter.ConvertToList. Unlike
        /// the other methods, it catches every exception, logs it and returns an empty list. A
        /// query with no rows yields null, because ConvertToList returns null for an empty table.
        /// </summary>
        public static List<T> ExecuteQuery<T>(string sql)
        {
            try
            {
                DataTable dataTable = new DataTable();
                SetConnectionString();
                if (!File.Exists(localFilePath + DataBase))
                {
                    SQLiteConnection.CreateFile(localFilePath + DataBase);
                }
                SQLiteConnection conn = null;
                using (conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    SQLiteTransaction tran = conn.BeginTransaction();
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            dataTable.Load(reader);
                        }
                    }
                }
                return DataConverter.ConvertToList<T>(dataTable);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace);
                return new List<T>();
            }
        }
    }
}
