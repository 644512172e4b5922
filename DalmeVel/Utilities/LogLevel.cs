namespace DalmeVel.Utilities
{
    /// <summary>
    /// 日志级别。
    /// </summary>
    public enum LogLevel
    {
        Trace,
        DEBUG,
        Info,
        Information,
        Error,
        ERROR
    }
}
