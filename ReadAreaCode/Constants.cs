using System.Data;
using System.Data.SQLite;

namespace ReadAreaCode
{
    /// <summary>
    /// 税控盘版开票软件数据库(*.dat，SQLite)的访问：打开、查询、关闭。
    /// </summary>
    public static class Constants
    {
        private static SQLiteConnection connection;

        /// <summary>
        /// 打开数据库
        /// </summary>
        /// <param name="dbPath">数据库文件</param>
        /// <param name="nsrsbh">纳税人识别号(数据目录名)</param>
        /// <param name="path">开票软件路径</param>
        public static void OpenDatabase(string dbPath, string nsrsbh, string path)
        {
            connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;FailIfMissing=true;Read Only=true");
            connection.Open();
        }

        /// <summary>
        /// 查询，出错时抛出异常
        /// </summary>
        public static DataTable ExecuteQuery(string sql)
        {
            DataTable dt = new DataTable();
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                dt.Load(reader);
            }
            return dt;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public static void CloseDatabase()
        {
            connection.Close();
        }
    }
}
