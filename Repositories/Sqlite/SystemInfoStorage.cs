/*
 * Keeps the upload flag of the systeminfo table through SQLiteHelper: GetSystemInfo reads it,
 * Create adds a row, Update sets it to true on every row and Delete removes all rows. Each write
 * reports success as an affected-row count above zero.
 */
using System.Linq;
using DalmeVel.Models;
using System.Data.SQLite;

namespace Repositories.Sqlite
{
    class SystemInfoStorage:ISystemInfoStorage
    {
        public SystemInfo GetSystemInfo()
        {
            // Only the first row is used. Tables with no rows or a failed query give a default
            // SystemInfo.
            string sql = "select IsUploadSystemInfo from systeminfo";

            var systemInfos = SQLiteHelper.ExecuteQuery<SystemInfo>(sql);

            if (systemInfos != null && systemInfos.Count > 0)
            {
                return systemInfos[0];
            }
            else
            {
                return new SystemInfo();
            }
            
        }

        /// <summary>
        /// No check is made for an existing row, so each call adds another, while GetSystemInfo
        /// reads only the first.
        /// </summary>
        public bool Create(DalmeVel.Models.SystemInfo systemInfo)
        {
            string sql = "insert into systeminfo values(@IsUploadSystemInfo)";
            SQLiteParameter[] paras = 
            { 
                new SQLiteParameter()
                {
                    ParameterName="@IsUploadSystemInfo",
                    Value=systemInfo.IsUploadSystemInfo
                }
            };
            return SQLiteHelper.ExecuteNonQuery(sql, paras) > 0;
        }

        /// <summary>
        /// With no row present, nothing is updated and the result is false, so Create has to run
        /// first.
        /// </summary>
        public bool Update()
        {
            // 标记系统信息已上传。
            string sql = "update systeminfo set IsUploadSystemInfo=@IsUploadSystemInfo";
            SQLiteParameter[] paras = { new SQLiteParameter("@IsUploadSystemInfo", true) };
            return SQLiteHelper.ExecuteNonQuery(sql, paras) > 0;
        }

        public bool Delete()
        {
            // False when the table was already empty or the delete failed.
            return SQLiteHelper.ExecuteNonQuery("delete from systeminfo") > 0;
        }
    }
}
