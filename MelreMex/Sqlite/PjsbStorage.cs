/*
 * Stores and reads pjsb rows in SQLite through SQLiteHelper. It covers inserts that skip an
 * existing imagepath, updates keyed by Id, deletes by imagepath, filtered and paged listing, a
 * queue of rows to upload, and per-status counts. The sczt column holds the status as the text '0'
 * to '3', and the read queries order, select and count by those values. Readers copy the ten
 * columns into PjsbInfo by position, so each select list and the row indexes after it must stay in
 * the same order. A pjsb_path table holds a single storage path, which is replaced as a whole on
 * save.
 */
using Common.Model;
using MelreMex;
using MelreMex.Sqlite;
using MelreMex.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace MelreMex.Sqlite
{
    /// <summary>
    /// The class holds no fields. Each method makes its own SQLiteHelper calls, so every write runs
    /// in its own transaction and nothing carries over between calls.
    /// </summary>
    public class PjsbStorage : IPJSBStorage
    {
        public int Create(PjsbInfo pjsbInfo)
        {
            // The insert fills all ten columns by position, so the parameter order must match the
            // table's column order. The where-not-exists guard turns the insert into a no-op when
            // a row with the same imagepath exists. The result is 1 when a row is inserted, 0 when
            // it is skipped and -1 when SQLiteHelper catches an SQLite error.
            string sql = "insert into pjsb select @id,@smjbh,@smybhmc,@sczt,@fileId,@imagepath,@filename,@smdate,@createdate,@uploaddate where not exists(select * from pjsb where imagepath=@imagepath);";
            SQLiteParameter[] paras = new SQLiteParameter[] { 
                new SQLiteParameter("@id",pjsbInfo.Id),
                new SQLiteParameter("@smjbh",pjsbInfo.smjbh),
                new SQLiteParameter("@smybhmc",pjsbInfo.smybhmc),
                new SQLiteParameter("@sczt",pjsbInfo.sczt),
                new SQLiteParameter("@fileId",pjsbInfo.fileId),
                new SQLiteParameter("@imagepath",pjsbInfo.imagepath),
                new SQLiteParameter("@filename",pjsbInfo.filename),
                new SQLiteParameter("@smdate",pjsbInfo.smdate),
                new SQLiteParameter("@createdate",pjsbInfo.createdate),
                new SQLiteParameter("@uploaddate",pjsbInfo.uploaddate)
            };
            return SQLiteHelper.ExecuteNonQuery(sql, paras);
        }

        /// <summary>
        /// 依据集合批量创建
        /// </summary>
        /// <param name="pjsbInfos"></param>
        /// <returns></returns>
        public int CreateByList(List<PjsbInfo> pjsbInfos)
        {
            int result = 0;
            // Each item goes through Create in its own transaction, so an error on one item leaves
            // earlier inserts committed. Example: three items where the second repeats a stored
            // imagepath give 1 + 0 + 1 = 2. A null list throws.
            foreach (PjsbInfo item in pjsbInfos)
            {
                // Only inserted rows are counted; a -1 from a failed insert is not subtracted.
                result += Math.Max(Create(item), 0);
            }
            return result;
        }


        public int Delete(List<string> imagePaths)
        {
            int result = 0;
            // A null or empty list returns 0 without touching the database.
            if (imagePaths != null && imagePaths.Count > 0)
            {
                List<string> names = new List<string>();
                List<SQLiteParameter> paras = new List<SQLiteParameter>();
                // One numbered parameter per path builds the IN list. Two paths give in(@p0,@p1),
                // with @p0 and @p1 bound to the values rather than written into the SQL text.
                for (int i = 0; i < imagePaths.Count; i++)
                {
                    names.Add("@p" + i);
                    paras.Add(new SQLiteParameter("@p" + i, imagePaths[i]));
                }
                string delCmd = "delete from pjsb where imagepath in(" + string.Join(",", names.ToArray()) +  ");";
                // Returns the number of rows removed, or -1 if the statement fails.
                result = SQLiteHelper.ExecuteNonQuery(delCmd, paras.ToArray());          
            }               
            return result;
        }

        /// <summary>
        /// 获取所有采集记录
        /// </summary>
        /// <returns>PjsbInfo实体集合</returns>
        public List<PjsbInfo> GetAllIPjsbs(PjsbInfo pjsbInfo, int rownum, int pagenum)
        {
            List<PjsbInfo> infos = new List<PjsbInfo>();

            string startdate = string.Empty;
            string enddate = string.Empty;
            // Here smdate is read as a "start,end" range rather than a single value. Anything
            // without exactly one comma leaves both bounds empty, which disables the date filter.
            if (!string.IsNullOrEmpty(pjsbInfo.smdate) && 
                pjsbInfo.smdate.Split(',').Length == 2)
            {
                startdate = pjsbInfo.smdate.Split(',')[0];
                enddate = pjsbInfo.smdate.Split(',')[1];
            }


            // Every filter is passed as a string, and the SQL treats an empty string as "no
            // filter" for that column. So a PjsbInfo with only sczt set lists every row of that
            // status.
            SQLiteParameter[] paras = new SQLiteParameter[] { 
                new SQLiteParameter("@id",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.Id,string.Empty)),
                new SQLiteParameter("@smjbh",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.smjbh, string.Empty)),
                new SQLiteParameter("@smybhmc",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.smybhmc, string.Empty)),
                new SQLiteParameter("@sczt",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.sczt, string.Empty)),
                new SQLiteParameter("@fileId",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.fileId, string.Empty)),
                new SQLiteParameter("@imagepath",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.imagepath, string.Empty)),
                new SQLiteParameter("@filename",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.filename, string.Empty)),
                new SQLiteParameter("@startdate",startdate),
                new SQLiteParameter("@enddate",enddate),
                new SQLiteParameter("@createdate",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.createdate, string.Empty)),
                new SQLiteParameter("@uploaddate",DalmeVel.Utilities.Extension.GetDefaultString(pjsbInfo.uploaddate, string.Empty)),
                new SQLiteParameter("@rownum",rownum),
                new SQLiteParameter("@pagenum",pagenum)
            };
            // scztorder ranks status '3' first, then '0', '2' and '1', with the newest smdate
            // first within a status. Any other status gives NULL, which SQLite sorts before all
            // values in ascending order. The smdate range is inclusive at both ends and compared
            // through datetime(). The createdate filter keeps rows created at least ten minutes
            // before the given time: with @createdate 12:30, a row created at 12:20 passes and one
            // created at 12:25 does not.
            string getCmd = @"select id,smjbh,smybhmc,sczt,fileId,imagepath,filename,smdate,createdate,uploaddate,
                            case sczt when '3' then '0' 
                              when '0' then '1' 
                              when '2' then '2'
                              when '1' then '3' end as scztorder from pjsb where 
                            (case when @id='' then 1=1 else id=@id end) and 
                            (case when @smjbh='' then 1=1 else smjbh=@smjbh end) and 
                            (case when @smybhmc='' then 1=1 else smybhmc=@smybhmc end) and 
                            (case when @sczt='' then 1=1 else sczt=@sczt end) and 
                            (case when @fileId='' then 1=1 else fileId=@fileId end) and 
                            (case when @imagepath='' then 1=1 else imagepath=@imagepath end) and 
                            (case when @filename='' then 1=1 else filename=@filename end) and 
                            (case when @startdate='' then 1=1 else datetime(smdate)<=datetime(@enddate) and datetime(smdate)>=datetime(@startdate) end) and 
                            (case when @createdate='' then 1=1 else datetime(createdate, '+10 minute')<= datetime(@createdate) end) and 
                            (case when @uploaddate='' then 1=1 else uploaddate=@uploaddate end) order by scztorder,smdate desc";
                            
            // Paging applies when pagenum is positive and rownum not negative. rownum is the offset
            // and pagenum the page size; rownum 20 with pagenum 10 returns rows 21-30, and rownum 0
            // the first page.
            if (rownum >= 0 && pagenum > 0)
            {
                getCmd += " limit @pagenum offset @rownum;";
            }
            else
            {
                getCmd += ";";
            }


            // Passing false makes SQLiteHelper open a fresh connection for this read and close it
            // afterward, instead of borrowing the pooled one.
            DataTable table = SQLiteHelper.ExecuteQuery(getCmd, paras, false);
            foreach (DataRow row in table.Rows)
            {
                PjsbInfo pjsb = new PjsbInfo();
                // Keeps only the last 32 characters of the stored id, so a 36-character id drops
                // its first 4. An id shorter than 32 characters gives Remove a negative count and
                // throws ArgumentOutOfRangeException.
                pjsb.Id = row[0].ToString().Remove(0,row[0].ToString().Length-32);
                pjsb.smjbh = row[1].ToString();
                pjsb.smybhmc = row[2].ToString();
                pjsb.sczt = row[3].ToString();
                pjsb.fileId = row[4].ToString();
                pjsb.imagepath = row[5].ToString();
                pjsb.filename = row[6].ToString();
                pjsb.smdate = row[7].ToString();
                pjsb.createdate = row[8].ToString();
                pjsb.uploaddate = row[9].ToString();
                infos.Add(pjsb);
            }
            return infos;
        }

        /// <summary>
        /// 获取需要上传的采集记录
        /// </summary>
        /// <returns>PjsbInfo实体集合</returns>
        public List<PjsbInfo> GetUploadPjsbs()
        {
            List<PjsbInfo> infos = new List<PjsbInfo>();
            // The queue holds every row with status '0' or '3', plus status '2' rows whose
            // createdate is at least one minute older than the current local time. A '2' row
            // created at 12:00 is picked up from 12:01 on. The oldest createdate comes first.
            string getCmd = @"select id,smjbh,smybhmc,sczt,fileId,imagepath,filename,smdate,createdate,uploaddate from pjsb 
                             where sczt in('0','3') or (sczt='2' and datetime(createdate, '+1 minute')<= datetime(CURRENT_TIMESTAMP,'localtime'))
                             order by createdate asc;";
            DataTable table = SQLiteHelper.ExecuteQuery(getCmd);
            foreach (DataRow row in table.Rows)
            {
                PjsbInfo pjsb = new PjsbInfo();
                pjsb.Id = row[0].ToString().Remove(0, row[0].ToString().Length - 32);
                pjsb.smjbh = row[1].ToString();
                pjsb.smybhmc = row[2].ToString();
                pjsb.sczt = row[3].ToString();
                pjsb.fileId = row[4].ToString();
                pjsb.imagepath = row[5].ToString();
                pjsb.filename = row[6].ToString();
                pjsb.smdate = row[7].ToString();
                pjsb.createdate = row[8].ToString();
                pjsb.uploaddate = row[9].ToString();
                infos.Add(pjsb);
            }
            return infos;
        }


        /// <summary>
        /// 依据ImagePath查询列表
        /// </summary>
        /// <param name="imagePaths"></param>
        /// <returns></returns>
        public List<PjsbInfo> GetPjsbsByImagePath(List<string> imagePaths)
        {
            List<PjsbInfo> infos = new List<PjsbInfo>();
            List<string> names = new List<string>();
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            // A null list throws here. An empty list produces in(), which SQLite accepts and which
            // matches nothing.
            for (int i = 0; i < imagePaths.Count; i++)
            {
                names.Add("@p" + i);
                paras.Add(new SQLiteParameter("@p" + i, imagePaths[i]));
            }
            // Only rows with status '0' or '2' are returned, whatever paths are asked for.
            string getCmd = "select id,smjbh,smybhmc,sczt,fileId,imagepath,filename,smdate,createdate,uploaddate from pjsb where sczt in('0','2') and  imagepath in(" + string.Join(",", names.ToArray()) + ")";

            DataTable table = SQLiteHelper.ExecuteQuery(getCmd, paras.ToArray(), true);
            foreach (DataRow row in table.Rows)
            {
                PjsbInfo pjsb = new PjsbInfo();
                // The id is copied as stored, without the 32-character trimming that GetAllIPjsbs
                // and GetUploadPjsbs apply.
                pjsb.Id = row[0].ToString();
                pjsb.smjbh = row[1].ToString();
                pjsb.smybhmc = row[2].ToString();
                pjsb.sczt = row[3].ToString();
                pjsb.fileId = row[4].ToString();
                pjsb.imagepath = row[5].ToString();
                pjsb.filename = row[6].ToString();
                pjsb.smdate = row[7].ToString();
                pjsb.createdate = row[8].ToString();
                pjsb.uploaddate = row[9].ToString();
                infos.Add(pjsb);
            }
            return infos;
        }

        /// <summary>
        /// 更新采集信息
        /// </summary>
        /// <param name="pjsbInfo"></param>
        /// <returns></returns>
        public int Update(PjsbInfo pjsbInfo)
        {
            // Every column is overwritten with the values in pjsbInfo, matched on an exact Id. The
            // result is 1 for a matching row, 0 when none matches and -1 on an SQLite error.
            string updateCmd = "update pjsb set smjbh=@smjbh,smybhmc=@smybhmc,sczt=@sczt,fileId=@fileId,imagepath=@imagepath,filename=@filename,smdate=@smdate,createdate=@createdate,uploaddate=@uploaddate where Id=@Id;";
            SQLiteParameter[] paras = new SQLiteParameter[] { 
                new SQLiteParameter("@Id",pjsbInfo.Id),
                new SQLiteParameter("@smjbh",pjsbInfo.smjbh),
                new SQLiteParameter("@smybhmc",pjsbInfo.smybhmc),
                new SQLiteParameter("@sczt",pjsbInfo.sczt),
                new SQLiteParameter("@fileId",pjsbInfo.fileId),
                new SQLiteParameter("@imagepath",pjsbInfo.imagepath),
                new SQLiteParameter("@filename",pjsbInfo.filename),
                new SQLiteParameter("@smdate",pjsbInfo.smdate),
                new SQLiteParameter("@createdate",pjsbInfo.createdate),
                new SQLiteParameter("@uploaddate",pjsbInfo.uploaddate)
            };
            return SQLiteHelper.ExecuteNonQuery(updateCmd, paras);
        }

        /// <summary>
        /// 获取采集的文件存储路径
        /// </summary>
        /// <returns></returns>
        public string GetPjsbPath()
        {
            string getCmd = "select path from pjsb_path;";
            // Reads through the pooled connection and returns the first column of the first row.
            // It returns an empty string when the table has no rows or the read fails.
            DataTable table = SQLiteHelper.ExecuteQuery(getCmd, true);
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                return table.Rows[0][0].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 保存采集的文件存储路径
        /// </summary>
        /// <param name="pathInfo"></param>
        /// <returns></returns>
        public int SavePjsbPath(PjsbPathInfo pathInfo)
        {
            // Both statements run as one command inside one transaction. The table is left holding
            // only the new path, and if the insert raises an SQLite error the rollback keeps the
            // old one.
            string insertCmd = @"delete from [pjsb_path];
                            insert into [pjsb_path] (path) Values(@path);";
            SQLiteParameter[] paras = new SQLiteParameter[] { 
                new SQLiteParameter("@path",pathInfo.path)
            };
            return SQLiteHelper.ExecuteNonQuery(insertCmd, paras);
        }

        /// <summary>
        /// 获取上传和未上传记录条数
        /// </summary>
        /// <param name="pjsbInfo"></param>
        /// <returns></returns>
        public UploadStatus GetUploadAndUnuploadCount(PjsbInfo pjsbInfo)
        {
            string startdate = string.Empty;
            string enddate = string.Empty;
            if (!string.IsNullOrEmpty(pjsbInfo.smdate) &&
                pjsbInfo.smdate.Split(',').Length == 2)
            {
                startdate = pjsbInfo.smdate.Split(',')[0];
                enddate = pjsbInfo.smdate.Split(',')[1];
            }
            // count() skips NULLs, and each case yields NULL for the other statuses. So each
            // column counts the rows of exactly one status, all in a single pass over the table.
            string selectCmd = @"select 
                                count(case when sczt='0' then sczt end) as '未上传',
                                count(case when sczt='1' then sczt end) as '已上传',
                                count(case when sczt='2' then sczt end) as '上传中',
                                count(case when sczt='3' then sczt end) as '上传失败'
                                from pjsb ";
            SQLiteParameter[] paras = new SQLiteParameter[0];
            // Unlike GetAllIPjsbs, this range compares smdate as plain text with between,
            // inclusive at both ends. The stored values and the bounds therefore need a format
            // that sorts correctly as text.
            if (startdate!=string.Empty && enddate!=string.Empty)
            {
                selectCmd += "where smdate between @startdate and @enddate";
                paras = new SQLiteParameter[] { 
                    new SQLiteParameter("@startdate",startdate),
                    new SQLiteParameter("@enddate",enddate)
                };
            }
            else
            {
                selectCmd += ";";
            }
            UploadStatus uploadStatus = new UploadStatus();
            try
            {
                // Any exception, not only an SQLite one, leaves all four counts at zero, the same
                // result as an empty table.
                DataTable table = SQLiteHelper.ExecuteQuery(selectCmd, paras, false);
                if (table != null && table.Rows != null && table.Rows.Count > 0)
                {
                    //未上传、已上传、上传中、上传失败数目
                    uploadStatus.Pending = Convert.ToInt32(table.Rows[0][0]);
                    uploadStatus.Success = Convert.ToInt32(table.Rows[0][1]);
                    uploadStatus.Ongoing = Convert.ToInt32(table.Rows[0][2]);
                    uploadStatus.Failed = Convert.ToInt32(table.Rows[0][3]);
                }
                else
                {
                    uploadStatus.Pending = 0;
                    uploadStatus.Success = 0;
                    uploadStatus.Ongoing = 0;
                    uploadStatus.Failed = 0; ;
                }
            }
            catch(Exception )
            {
                uploadStatus.Pending = 0;
                uploadStatus.Success = 0;
                uploadStatus.Ongoing = 0;
                uploadStatus.Failed = 0; ;

            }
            return uploadStatus;
        }       
    }
}
