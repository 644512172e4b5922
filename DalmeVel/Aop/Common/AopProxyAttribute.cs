/*
 * Turns `new` on a class that carries this attribute into creation of an AOP proxy. The attribute
 * builds its factory once; each instantiation then creates the raw object, has the factory wrap
 * it, and hands back the proxy's transparent proxy.
 */
using System;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Proxies;

namespace DalmeVel.Aop.Common
{
    /// <summary>
    /// 代理请求特性
    ///  对需要实现的类实现该特性，让其捕获该类。
    /// </summary>
    public class AopProxyAttribute : ProxyAttribute
    {
        private IAopProxyFactory proxyFactory;

        /// <summary>
        /// factoryType must implement IAopProxyFactory and have a public parameterless constructor;
        /// otherwise the activation or the cast throws when the attribute is created.
        /// </summary>
        public AopProxyAttribute(Type factoryType)
        {
            proxyFactory
                    = (IAopProxyFactory)Activator.CreateInstance(factoryType);
        }

        public override MarshalByRefObject
                          CreateInstance(Type serverType)
        {
            MarshalByRefObject target
                              = base.CreateInstance(serverType);
            AopProxyBase proxy
                              = proxyFactory.CreateAopProxyInstance(target, serverType);
            return (MarshalByRefObject)
                               proxy.GetTransparentProxy();
        }
    }
}
