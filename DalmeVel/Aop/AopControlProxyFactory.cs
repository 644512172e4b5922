/*
 * Named in AopProxyAttribute so that each intercepted object is wrapped in AopControlProxy;
 * Activator can create it through its implicit parameterless constructor.
 */
using DalmeVel.Aop.Common;
using System;

namespace DalmeVel.Aop
{
    /// <summary>
    ///  重写AopProxyFactory
    /// </summary>
    public class AopControlProxyFactory : IAopProxyFactory
    {
        public AopProxyBase CreateAopProxyInstance(MarshalByRefObject obj, Type type)
        {
            return new AopControlProxy(obj, type);
        }
    }
}
