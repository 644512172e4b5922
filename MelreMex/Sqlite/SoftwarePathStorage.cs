/*
 * Stores paths to invoicing software in a local SQLite table, at most one row per tax number sh,
 * and looks up a device id and port in a MySQL table. Create writes a batch inside one transaction
 * on the shared connection from SqliteConn, which it must hand back through ReleaseConn. Update
 * and GetSoftwarePaths go through SQLiteHelper instead. GetSoftwarePaths fills in a missing
 * software type from the path text, and GetDeviceIDAndPort encodes the tax number in Base64 before
 * matching it.
 */
using Common.MySQL;
using Common.Utilities;
using MelreMex.Model;
using MelreMex.Utilities;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace MelreMex.Sqlite
{
    public class SoftwarePathStorage : ISoftwarePathStorage
    {
        /// <summary>
        /// 存储开票软件路径
        /// </summary>
        /// <param name="paths">路径实体集合</param>
        /// <returns>成功 true  失败 false</returns>
        public bool Create(List<SoftwarePathInfo> paths)
        {
            // Returns true only when every row ran and the commit succeeded. Any SQLite error
            // rolls back the whole batch.
            bool flag = false;
            SQLiteConnection conn = null;

            try
            {
                // The connection comes from a shared instance, so it is not disposed here; the
                // finally block returns it through ReleaseConn even if this call throws.
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        // The same command object is reused for every item, so the previous item's
                        // parameters are cleared before the new ones are added.
                        SQLiteCommand cmd = new SQLiteCommand(conn);
                        // An empty list runs no inserts but still commits, so Create returns true.
                        foreach(SoftwarePathInfo item in paths)
                        {
                            //不存在相同税号则新增
                            string insertCmd = "INSERT INTO invoices_software_path SELECT @path, @sh, @extension,@kprjLx,@readSkpStatus,@lastReadTime,@skpbh,@swjgdm,@swjgmc,@nsrxz WHERE NOT EXISTS(SELECT * FROM invoices_software_path WHERE sh=@sh);";
                            SQLiteParameter[] paras = new SQLiteParameter[] { 
                                        new SQLiteParameter("@path",item.path),
                                        new SQLiteParameter("@sh",item.sh),
                                        new SQLiteParameter("@extension",item.extension),
                                        new SQLiteParameter("@kprjLx",item.kprjLx),
                                        new SQLiteParameter("readSkpStatus",item.readSkpStatus),
                                        new SQLiteParameter("lastReadTime",item.lastReadTime),
                                        new SQLiteParameter("skpbh",item.skpbh),
                                        new SQLiteParameter("swjgdm",item.swjgdm),
                                        new SQLiteParameter("swjgmc",item.swjgmc),
                                        new SQLiteParameter("nsrxz",item.nsrxz)
                                    };
                            cmd.CommandText = insertCmd;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddRange(paras);
                            // Only SQLiteException is caught below. Any other exception leaves the
                            // using block, which disposes the uncommitted transaction, and then
                            // passes through the finally block to the caller.
                            cmd.ExecuteNonQuery();
                        }                       
                        trans.Commit();
                        flag = true;
                    }
                    catch (SQLiteException ex)
                    {
                        trans.Rollback();
                        Util.WriteLog(ex.Message);
                    }
                }
            }
            finally
            {
                // This runs on success, on a caught SQLite error and on any other exception.
                SqliteConn.GetInstance().ReleaseConn();
            }
            return flag;
        }

        public int Update(SoftwarePathInfo softwarePathInfo)
        {
            SQLiteParameter[] paras = new SQLiteParameter[] { 
                new SQLiteParameter("path",softwarePathInfo.path),
                new SQLiteParameter("sh",softwarePathInfo.sh),
                new SQLiteParameter("extension",softwarePathInfo.extension),
                new SQLiteParameter("kprjLx",softwarePathInfo.kprjLx),
                new SQLiteParameter("readSkpStatus",softwarePathInfo.readSkpStatus),
                new SQLiteParameter("lastReadTime",softwarePathInfo.lastReadTime),
                new SQLiteParameter("skpbh",softwarePathInfo.skpbh),
                new SQLiteParameter("swjgdm",softwarePathInfo.swjgdm),
                new SQLiteParameter("swjgmc",softwarePathInfo.swjgmc),
                new SQLiteParameter("nsrxz",softwarePathInfo.nsrxz)
            };
            // Matches on sh and writes sh back unchanged, so this method cannot change a record's
            // tax number.
            return SQLiteHelper.ExecuteNonQuery("update invoices_software_path set path=@path,sh=@sh,extension=@extension,kprjLx=@kprjLx,readSkpStatus=@readSkpStatus,lastReadTime=@lastReadTime,skpbh=@skpbh,swjgdm=@swjgdm,swjgmc=@swjgmc,nsrxz=@nsrxz where sh=@sh;", paras);
        }

        public List<SoftwarePathInfo> GetSoftwarePaths()
        {
            List<SoftwarePathInfo> infos = new List<SoftwarePathInfo>();

            string sqlCmd = "select path,sh,extension,kprjLx,readSkpStatus,lastReadTime,skpbh,swjgdm,swjgmc,nsrxz from invoices_software_path";

            DataTable table = SQLiteHelper.ExecuteQuery(sqlCmd);

            // Assumes ExecuteQuery never returns null, which holds because the helper always
            // returns a table, possibly empty.
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    SoftwarePathInfo info = new SoftwarePathInfo();
                    info.path = row[0].ToString();
                    info.sh = row[1].ToString();
                    info.extension = row[2].ToString();
                    info.kprjLx = row[3].ToString();
                    // A database NULL arrives as DBNull rather than null, and its ToString gives
                    // an empty string, so these fields come out empty either way.
                    info.readSkpStatus = row[4] == null ? string.Empty : row[4].ToString();
                    info.lastReadTime = row[5] == null ? string.Empty : row[5].ToString();
                    info.skpbh = row[6] == null ? string.Empty : row[6].ToString();
                    info.swjgdm = row[7] == null ? string.Empty : row[7].ToString();
                    info.swjgmc = row[8] == null ? string.Empty : row[8].ToString();
                    info.nsrxz = row[9] == null ? string.Empty : row[9].ToString();

                    //兼容老提取数据没有开票软件类型，不存在kprjLx（开票软件类型）的，通过路径进行判断
                    //税控盘版或开票软件
                    if (string.IsNullOrEmpty(info.kprjLx))
                    {
                        // "税控盘版" is tested first, so a path that contains both markers gets type
                        // 2. A path that contains neither leaves kprjLx empty. The derived type is
                        // set only on the returned object and is not written back to the table.
                        if (info.path.Contains("税控盘版"))
                        {
                            info.kprjLx = "2";
                        }
                        else if (info.path.Contains("开票软件"))
                        {
                            info.kprjLx = "1";
                        }
                    }

                    infos.Add(info);
                }
            }
            
            return infos;
        }


        /// <summary>
        /// 从混合版开票软件中检测与报税登录机构没有匹配的税控盘版数据源
        /// </summary>
        /// <returns></returns>
        public Tuple<string,int> GetDeviceIDAndPort(String nsrsbh)
        {
            int port = 0;
            string deviceID = string.Empty;
            //本方法是特殊数据库，获取成功，则为混合版开票软件
            //获取报税登录设备id并存入
            //企业税号存入数据库是Base64编码格式，匹配查询时需要Base64编码
            nsrsbh = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(nsrsbh));
            string sqlCmd = "select devid,portno from usbkeytb where qysh=@nsrbsh;";
            MySqlParameter[] paras = new MySqlParameter[] { 
                    new MySqlParameter("nsrbsh",nsrsbh)
                };
 
            DataTable table = MySQLHelper.ExecuteQuery(sqlCmd, paras);
           
            // Only the first row is used. With no match the result is ("", 0), and a non-numeric
            // portno throws.
            if(table!=null && table.Rows!=null && table.Rows.Count>0)
            {
                deviceID = table.Rows[0][0].ToString();
                // The port is parsed from the text of the column, so a NULL portno becomes an
                // empty string and makes Convert.ToInt32 throw.
                port = Convert.ToInt32( table.Rows[0][1].ToString());
                Util.WriteLog(deviceID + "|"+port.ToString());
            }
            return new Tuple<string,int>(deviceID, port);
        }
    }
}
