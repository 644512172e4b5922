using System.Runtime.Remoting.Messaging;

namespace DalmeVel.Aop.Common
{
    /// <summary>
    /// Hooks that AopProxyBase calls around a marked method; which one runs is chosen per method by
    /// MethodAopSwitcherAttribute.
    /// </summary>
    public interface IAopOperator
    {
        /// <summary>
        /// AOP前处理
        /// </summary>
        /// <param name="requestMs"></param>
        void PreProcess(IMessage requestMs);

        /// <summary>
        /// AOP后处理
        /// </summary>
        /// <param name="requestMsg"></param>
        /// <param name="respond"></param>
        void PostProcess(IMessage requestMsg, IMessage respond);
    }
}
