/*
 * Wraps objects created through AopProxyAttribute so that methods marked with MethodAopSwitcher
 * value 2 first log in again with the stored user name and password. Value 1 reaches PostProcess,
 * which does nothing here.
 */
using DalmeVel.Aop.Common;
using DalmeVel.Services;
using System;
using System.Runtime.Remoting.Messaging;
using System.Windows;

namespace DalmeVel.Aop
{
    /// <summary>
    ///  服务端调用代理  请求服务器前重新登录
    /// </summary>
    public class AopControlProxy : AopProxyBase
    {
        public AopControlProxy(MarshalByRefObject obj, Type type) : base(obj, type)
        {
        }

        /// <summary>
        ///  发送请求服务器前处理
        /// </summary>
        /// <param name="requestMsg"></param>
        public override void PreProcess(IMessage requestMsg)
        {
            // A new LoginService is made on every intercepted call, and its login is called before
            // AopProxyBase forwards the call to the target.
            LoginService loginService = new LoginService();
            loginService.LoginInitSyn(AppData.UserName, AppData.PassWord);
        }

        /// <summary>
        ///  收到服务器的响应后处理
        /// </summary>
        /// <param name="requestMsg"></param>
        /// <param name="respond"></param>
        public override void PostProcess(IMessage requestMsg, System.Runtime.Remoting.Messaging.IMessage respond)
        {
        }
    }
}
