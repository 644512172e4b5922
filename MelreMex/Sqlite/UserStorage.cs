/*
 * Reads and updates the users table through SQLiteHelper. It loads the user with the latest
 * LastDate and sets the IsFirstExtraction and IsInstalledInvoiceExtraction flags for a given
 * LoginName.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

using MelreMex.Model;

namespace MelreMex.Sqlite
{
    internal class UserStorage : IUserStorage
    {
        /// <summary>
        /// 获取最近一次登录用户
        /// </summary>
        /// <returns></returns>
        public UserInfo GetLastUser()
        {
            UserInfo user = new UserInfo();
            // With limit 0,1, at most one row comes back. With none, the returned UserInfo keeps
            // its default field values. Every value read is trimmed.
            string query = "select LoginName, Password,LastDate,IsFirstExtraction,IsInstalledInvoiceExtraction from users order by LastDate desc limit 0,1";
            DataTable table = SQLiteHelper.ExecuteQuery(query);
            foreach (DataRow row in table.Rows)
            {
                user.LoginName = row[0].ToString().Trim();
                user.Password = row[1].ToString().Trim();
                user.LastDate = row[2].ToString().Trim();
                user.IsFirstExtraction = row[3].ToString().Trim();
                user.IsInstalledInvoiceExtraction = row[4].ToString().Trim();
            }
            return user;
        }

        public bool UpdateFirstExtractionFlag(string userName)
        {
            StringBuilder cmdText = new StringBuilder();
            cmdText.Append("update users set IsFirstExtraction='0' where LoginName = @userName;");
            SQLiteParameter[] paras = new SQLiteParameter[] { 
                new SQLiteParameter("@userName",userName)
            };
            // Returns true only when at least one row with this LoginName was updated. No match
            // gives 0 and an SQLite error gives -1, and both yield false.
            return SQLiteHelper.ExecuteNonQuery(cmdText.ToString(), paras) > 0;
        }

        /// <summary>
        /// 将用户的安装提取包标志改为首次安装且已安装
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool UpdateInstallationFlag(string userName)
        {
            StringBuilder cmdText = new StringBuilder();
            // This only sets the flag to '1'; nothing in this class sets it back.
            cmdText.Append("update users set IsInstalledInvoiceExtraction='1' where LoginName = @userName;");
            SQLiteParameter[] paras = new SQLiteParameter[] { 
                new SQLiteParameter("@userName",userName)
            };
            return SQLiteHelper.ExecuteNonQuery(cmdText.ToString(), paras) > 0;
        }
    }
}
