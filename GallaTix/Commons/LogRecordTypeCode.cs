namespace GallaTix.Commons
{
    /// <summary>
    /// Log记录类型
    /// </summary>
    public enum LogRecordTypeCode
    {
        /// <summary>
        /// 服务崩溃
        /// </summary>
        CRASHCODE
    }
}
