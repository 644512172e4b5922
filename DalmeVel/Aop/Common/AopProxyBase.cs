/*
 * Intercepts every call on a proxied object and reads the called method's
 * MethodAopSwitcherAttribute. Depending on its value, it runs the subclass's PreProcess or
 * PostProcess around forwarding the call to the wrapped target. Constructor calls are completed
 * against the target but answered with this proxy, so callers keep holding the proxy.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Services;

namespace DalmeVel.Aop.Common
{
    /// <summary>
    /// 代理实现基类
    /// </summary>
    public abstract class AopProxyBase : RealProxy, IAopOperator
    {
        private readonly MarshalByRefObject target;

        public AopProxyBase(MarshalByRefObject obj, Type type)
            :base(type)
        {
            target = obj;
        }

        public override IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
        {
            // 0 means no hooks run. Only the first MethodAopSwitcherAttribute found counts, and
            // any value other than 1 or 2 behaves like 0.
            int useAspect = 0;
            IMethodCallMessage methodCall = (IMethodCallMessage)msg;
            foreach (object attr in methodCall.MethodBase.GetCustomAttributes(false))
            {
                MethodAopSwitcherAttribute switcher
                     = attr as MethodAopSwitcherAttribute;
                if (switcher != null)
                {
                    useAspect = switcher.UseAspect;
                    break;
                }
            }
            // PreProcess runs before the constructor/method split, so value 2 also applies to
            // constructor calls, while PostProcess is reached only for ordinary methods.
            if (useAspect == 2)
            {
                PreProcess(msg);
            }
            IConstructionCallMessage ctorCallMsg = methodCall
                             as IConstructionCallMessage;
            if (ctorCallMsg != null)
            {
                // The target's own real proxy initializes the server object. The returned
                // construction message carries this proxy, so the `new` expression yields the
                // intercepted object rather than the bare target.
                RemotingServices.GetRealProxy(target)
                  .InitializeServerObject(ctorCallMsg);
                MarshalByRefObject tp
                      = (MarshalByRefObject)GetTransparentProxy();
                return EnterpriseServicesHelper
                  .CreateConstructionReturnMessage(ctorCallMsg, tp);
            }
            else
            {
                // ExecuteMessage runs the call on the target, and its return message goes back to
                // the caller unchanged.
                IMethodReturnMessage respond
                        = RemotingServices.ExecuteMessage(target
                               , methodCall);
                if (useAspect == 1)
                {
                    PostProcess(msg, respond);
                }
                return respond;
            }
        }

        /// <summary>
        ///  代理前预处理信息
        /// </summary>
        /// <param name="requestMs"></param>
        public abstract void PreProcess(IMessage requestMs);

        /// <summary>
        ///  代理后处理请求
        /// </summary>
        /// <param name="requestMsg"></param>
        /// <param name="response"></param>
        public abstract void PostProcess(IMessage requestMsg, IMessage response);
    }
}
