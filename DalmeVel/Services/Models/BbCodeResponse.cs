namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 币别代码接口返回参数。
    /// </summary>
    public class BbCodeResponse : ResponseBase
    {
    }
}
