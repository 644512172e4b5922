/*
 * Reads and writes rows of the Users table through the static SQLiteHelper query and non-query
 * methods, mapping each column by position onto a User. Lookups, updates and deletes match rows on
 * LoginName, not ID. Each write reports true only when exactly one row was affected.
 * GetUserByLoginName is the only method that catches exceptions: it logs them and returns null.
 * The other methods pass failures on to the caller.
 */
using DalmeVel.Models;
using DalmeVel.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Repositories.Sqlite
{
    /// <summary>
    /// 用户存储库类的实现
    /// </summary>
    class UserStorage : IUserStorage
    {
        /// <summary>
        /// 日志格式
        /// </summary>
        private const string LogFormat = "Repositories.Sqlite,UserStorage,";

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserStorage()
        {
        }

        #region IUserStorage 成员

        /// <summary>
        /// 获取全部用户信息的集合
        /// </summary>
        /// <returns>全部用户信息的集合</returns>
        public List<User> GetAllUsers()
        {
            List<User> users = new List<User>();
            // Rows come back newest LastDate first. An empty table yields an empty list.
            DataTable dtUsers = SQLiteHelper.ExecuteQuery("SELECT * FROM Users order by LastDate desc");

            foreach (DataRow row in dtUsers.Rows)
            {
                User user = new User();
                // Columns are read by index, so this mapping and the INSERT in Create both rely on
                // the table order ID, LoginName, Password, LastDate, then the three flag columns.
                user.ID = row[0].ToString().Trim();
                user.LoginName = row[1].ToString().Trim();
                user.Password = row[2].ToString();
                // A LastDate value that Convert.ToDateTime cannot convert throws here, and nothing
                // in GetAllUsers catches it.
                user.LastDate = Convert.ToDateTime(row[3]);
                user.IsRememberPassword = row[4].GetDefaultString( string.Empty).Trim();
                user.IsFirstExtraction = row[5].GetDefaultString( string.Empty).Trim();
                // Column 6 passes "0" as its fallback, while columns 4 and 5 pass an empty string.
                user.IsInstalledInvoiceExtraction = row[6].GetDefaultString( "0").Trim();
                users.Add(user);
            }

            return users;
        }

        /// <summary>
        /// 获取指定登陆帐号的用户信息
        /// </summary>
        /// <param name="loginName">登陆名</param>
        /// <returns>指定登陆帐号的用户信息</returns>
        public User GetUserByLoginName(string loginName)
        {
            // Stays null when no row matches or when the query or mapping throws.
            User user = null;

            try
            {
                string sql = "SELECT * FROM Users WHERE LoginName = @LoginName";
                SQLiteParameter para = new SQLiteParameter("@LoginName", loginName);
                DataTable dtUsers = SQLiteHelper.ExecuteQuery(sql, new SQLiteParameter[] { para });

                // If several rows share the login name, each pass overwrites user, so the last row
                // returned is the one kept.
                foreach (DataRow row in dtUsers.Rows)
                {
                    user = new User();
                    user.ID = row[0].GetDefaultString( string.Empty).Trim();
                    user.LoginName = row[1].GetDefaultString( string.Empty).Trim();
                    user.Password = row[2].GetDefaultString( string.Empty).Trim();
                    user.LastDate = Convert.ToDateTime(row[3]);
                    user.IsRememberPassword = row[4].GetDefaultString( string.Empty).Trim();
                    user.IsFirstExtraction = row[5].GetDefaultString( string.Empty).Trim();
                    user.IsInstalledInvoiceExtraction = row[6].GetDefaultString( "0").Trim();
                }
            }
            catch (Exception ex)
            {
				// The error is logged with its stack trace and swallowed, so callers see the same
				// null as a missing user.
				Logger.WriteLog(LogLevel.Error,ex.Message + ex.StackTrace);
            }

            return user;
        }

        /// <summary>
        /// 创建用户
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns>bool</returns>
        public bool Create(User user)
        {
            bool result = false;

            // The INSERT has no column list, so its seven values bind by table column order and
            // must match the table's column count.
            string sql = "INSERT INTO Users VALUES(@ID, @LoginName, @Password, @lastDate,@IsRememberPassword,@IsFirstExtraction,@IsInstalledInvoiceExtraction)";
            SQLiteParameter[] paras = new SQLiteParameter[]
            {
                new SQLiteParameter("@ID", user.ID)
                ,new SQLiteParameter("@LoginName", user.LoginName)
                ,new SQLiteParameter("@Password", user.Password)
                ,new SQLiteParameter("@lastDate", user.LastDate)
                ,new SQLiteParameter("@IsRememberPassword", user.IsRememberPassword)
                 ,new SQLiteParameter("@IsFirstExtraction", user.IsFirstExtraction)
                  ,new SQLiteParameter("@IsInstalledInvoiceExtraction", user.IsInstalledInvoiceExtraction)
            };
            int rowCount = SQLiteHelper.ExecuteNonQuery(sql, paras);

            // For example, a rowCount of 1 gives true, and any other count gives false.
            if (1 == rowCount)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 修改用户
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns>bool</returns>
        public bool Update(User user)
        {
            bool result = false;

            // @LoginName is both the new value and the match key, so this cannot rename a user.
            // LastDate is stamped with the current time instead of user.LastDate, and the other
            // flag columns stay unchanged.
            string sql = "UPDATE Users SET LoginName = @LoginName, Password = @Password,IsRememberPassword=@IsRememberPassword,LastDate=@LastDate WHERE LoginName = @LoginName";
            SQLiteParameter[] paras = new SQLiteParameter[]
            {
                new SQLiteParameter("@LoginName", user.LoginName)
                ,new SQLiteParameter("@Password", user.Password)
                ,new SQLiteParameter("@IsRememberPassword", user.IsRememberPassword)
                ,new SQLiteParameter("@LastDate", DateTime.Now)
            };
            int rowCount = SQLiteHelper.ExecuteNonQuery(sql, paras);

            // If duplicate login names make rowCount 2, the rows are still updated but the method
            // returns false.
            if (1 == rowCount)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="loginName">登录名</param>
        /// <returns>bool</returns>
        public bool Delete(string loginName)
        {
            bool result = false;

            string sql = "DELETE FROM Users WHERE LoginName = @LoginName";
            SQLiteParameter[] paras = new SQLiteParameter[]
            { 
                new SQLiteParameter("@LoginName", loginName)
            };
            int rowCount = SQLiteHelper.ExecuteNonQuery(sql, paras);

            // A missing login name deletes 0 rows and returns false, and so do duplicates that
            // delete more than one row.
            if (1 == rowCount)
            {
                result = true;
            }

            return result;
        }

        #endregion
    }
}
