namespace DalmeVel.Models
{
    /// <summary>
    /// 本地系统信息。
    /// </summary>
    public class SystemInfo
    {
        [DataField("IsUploadSystemInfo")]
        public bool IsUploadSystemInfo { get; set; }
    }
}
