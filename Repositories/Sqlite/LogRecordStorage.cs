/*
 * Keeps log entries in the logrecord table: it inserts one LogRecord, deletes every row, or reads
 * all rows back as LogRecord objects through SQLiteHelper.
 */
using System.Collections.Generic;
using System.Linq;
using DalmeVel.Models;
using System.Data.SQLite;

namespace Repositories.Sqlite
{
    public class LogRecordStorage:ILogRecordStorage
    {

        public bool CreateLogRecord(DalmeVel.Models.LogRecord logRecord)
        {
            // No column list is given, so the parameters must follow the table's column order:
            // seq, logType, logTime, content.
            string sql = "insert into logrecord values (@seq,@logType,@logTime,@content)";
            var parameters = new SQLiteParameter[] 
            {
                new SQLiteParameter("@seq",logRecord.seq),
                new SQLiteParameter("@logType",logRecord.logType),
                new SQLiteParameter("@logTime",logRecord.logTime),
                new SQLiteParameter("@content",logRecord.content)
            };
            return SQLiteHelper.ExecuteNonQuery(sql, parameters) == 1;
        }

        public bool DeleteLogRecord()
        {
            string sql = "delete from logrecord";
            // Returns false both for an empty table (0 rows) and for an error (-1).
            return SQLiteHelper.ExecuteNonQuery(sql) > 0;
        }

        public List<DalmeVel.Models.LogRecord> GetAllLogRecords()
        {
            string sql = "select * from logrecord";
            return SQLiteHelper.ExecuteQuery<LogRecord>(sql);
        }

    }
}
