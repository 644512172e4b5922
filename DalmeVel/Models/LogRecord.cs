namespace DalmeVel.Models
{
    /// <summary>
    /// 日志记录。
    /// </summary>
    public class LogRecord
    {
        [DataField("seq")]
        public string seq { get; set; }
        [DataField("logType")]
        public string logType { get; set; }
        [DataField("logTime")]
        public string logTime { get; set; }
        [DataField("content")]
        public string content { get; set; }
    }
}
