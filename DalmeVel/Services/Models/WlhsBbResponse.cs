namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 往来核算币别接口返回参数。
    /// </summary>
    public class WlhsBbResponse : ResponseBase
    {
    }
}
