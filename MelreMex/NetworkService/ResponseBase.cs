namespace MelreMex.NetworkService
{
    /// <summary>
    /// 服务端接口返回参数的公共部分(success、message、errCode)，与DalmeVel的相同。
    /// </summary>
    public class ResponseBase : DalmeVel.Services.Models.ResponseBase
    {
    }
}
