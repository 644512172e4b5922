namespace MelreMex.NetworkService
{
    /// <summary>
    /// 登录接口返回参数(data.token)，与DalmeVel的相同。
    /// </summary>
    public class LogonResponse : DalmeVel.Services.Models.LoginResponse
    {
    }
}
