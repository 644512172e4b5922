/*
 * Stores a list of PjsbInfo records through the SQLite PJSB storage as soon as the object is
 * constructed, exposes through insertResult whether any row was written, and logs the stored
 * count.
 */
using System.Collections.Generic;
using Common.Model;
using MelreMex;
using MelreMex.Sqlite;

namespace Common
{
    /// <summary>
    /// 票据识别入库
    /// </summary>
    public class InsertPjsb
    {
        /// <summary>
        /// True when the insert stored at least one row.
        /// </summary>
        public bool insertResult;

        public InsertPjsb(List<PjsbInfo> pjsbInfos)
        {
            insertResult = false;
            // An empty list skips storage and leaves insertResult false.
            if (pjsbInfos.Count > 0)
            {
                CreateByList(pjsbInfos);
            }
        }

        private void CreateByList(List<PjsbInfo> pjsbInfos)
        {
            if (pjsbInfos.Count > 0)
            {
                var count = DALSQLiteFactory.Instance.CreatePJSBStorage().CreateByList(pjsbInfos);
                // A storage count of zero or less leaves insertResult false and writes no log
                // line.
                insertResult = count > 0;
                if (count > 0)
                {
                    Util.WriteLog("入库:" + count);
                }
            }
        }
    }
}
