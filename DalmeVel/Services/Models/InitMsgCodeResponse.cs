namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 获取初始化短信验证码接口返回参数。
    /// </summary>
    public class InitMsgCodeResponse : ResponseBase
    {
        /// <summary>
        /// 申请短信验证码响应数据。
        /// </summary>
        public MessageCode data { get; set; }
    }

    /// <summary>
    /// 短信验证码。
    /// </summary>
    public class MessageCode
    {
        /// <summary>
        /// 消息验证码ID。
        /// </summary>
        public string vcodeId { get; set; }
    }
}
