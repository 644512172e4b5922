/*
 * Lets AopProxyAttribute create whichever AopProxyBase subclass the factory type named in the
 * attribute chooses.
 */
using System;
using System.Runtime.Remoting;

namespace DalmeVel.Aop.Common
{
    /// <summary>
    /// 代理工厂接口
    /// </summary>
    public interface IAopProxyFactory
    {
        AopProxyBase CreateAopProxyInstance(MarshalByRefObject obj, Type type);
    }
}
