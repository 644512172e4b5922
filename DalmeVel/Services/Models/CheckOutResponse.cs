namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 结账接口返回参数。
    /// </summary>
    public class CheckOutResponse : ResponseBase
    {
    }
}
