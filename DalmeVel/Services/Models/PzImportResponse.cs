namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 凭证导入接口返回参数。
    /// </summary>
    public class PzImportResponse : ResponseBase
    {
    }
}
