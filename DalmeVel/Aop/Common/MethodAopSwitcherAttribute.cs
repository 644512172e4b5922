/*
 * Tags a method with a number that AopProxyBase.Invoke reads: 1 enables post-processing, 2 enables
 * pre-processing, and any other value enables neither. Only one is allowed per method.
 */
using System;

namespace DalmeVel.Aop.Common
{
    /// <summary>
    /// 对需要实现的方法进行实现该特性，让其捕获该方法。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class MethodAopSwitcherAttribute : Attribute
    {
        //1:启用请求后处理
        //2：启用请求前处理
        public MethodAopSwitcherAttribute(int useAop)
        {
            useAspect = useAop;
        }

        private int useAspect;
        public int UseAspect
        {
            get
            {
                return useAspect;
            }
        }
    }
}
