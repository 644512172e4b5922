/*
 * Runs a parameterized SQL query against MySQL and returns the rows as a DataTable. Each call
 * rebuilds the connection string from AppData.MySqlServer, opens a new connection and reads inside
 * a transaction, which is committed once the table is loaded.
 */
using MelreMex.NetworkService;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;

namespace Common.MySQL
{
    public class MySQLHelper
    {
        private static string connectionStrings;
        /// <summary>
        /// The string is rewritten before every query, so a changed AppData.MySqlServer takes
        /// effect on the next call; the database name and port are fixed.
        /// </summary>
        private static void SetConnectionString()
        {
            connectionStrings = "server=" + AppData.MySqlServer + ";user=root;password=YOUR_PASSWORD;Database=mbusbdb;Port=3306;charset=utf8;SslMode=None";
        }
        /// <summary>
        /// Only a MySqlException gets the explicit rollback. Any other exception type propagates
        /// without it, and the using block disposes the connection.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, MySqlParameter[] paras)
        {
            SetConnectionString();
            DataTable data = new DataTable();
            using (MySqlConnection cnn = new MySqlConnection(connectionStrings))
            {
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }

                if (cnn != null)
                {
                    MySqlTransaction tran = cnn.BeginTransaction();
                    try
                    {
                        using (MySqlCommand cmd = new MySqlCommand(sql, cnn))
                        {
                            // The parameter names must match the placeholders written in sql.
                            cmd.Parameters.AddRange(paras);
                            using (MySqlDataReader reader = cmd.ExecuteReader())
                            {
                                data.Load(reader);
                                // The commit runs only after Load has consumed the whole reader,
                                // so a failure while reading leaves the transaction uncommitted.
                                tran.Commit();
                            }
                        }                      
                    }
                    catch (MySqlException)
                    {
                        // The table is disposed, the transaction rolled back, and the
                        // MySqlException rethrown to the caller, as when the connection fails.
                        data.Dispose();
                        tran.Rollback();
                        throw;
                    }
                }
            }

            return data;
        }
    }


}
