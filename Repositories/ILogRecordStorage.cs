using DalmeVel.Models;
using System.Collections.Generic;

namespace Repositories
{
    /// <summary>
    /// 日志记录存储库接口
    /// </summary>
    public interface ILogRecordStorage
    {
        /// <summary>
        /// 创建日志记录
        /// </summary>
        /// <param name="logRecord">日志</param>
        /// <returns>bool</returns>
        bool CreateLogRecord(LogRecord logRecord);

        /// <summary>
        /// 删除日志记录
        /// </summary>
        /// <returns>bool</returns>
        bool DeleteLogRecord();

        ///<summary>
        ///获取所有日志记录
        ///</summary>
        ///<returns>日志记录的集合</returns>
        List<LogRecord> GetAllLogRecords();
    }
}
