using System;
using DalmeVel.Services;
using Xunit;

namespace Tests.DalmeVel
{
    /// <summary>
    /// Makes a service call the way a caller does (subscribe to its completed event, call) and waits for the result.
    /// </summary>
    internal static class ServiceCalls
    {
        public static T Result<T>(Action<EventHandler<ServiceEventArgs<T>>> subscribe, Action call)
        {
            Tuple<T> result = null;
            subscribe((s, e) => result = result ?? Tuple.Create(e.Result));
            call();
            Assert.NotNull(ServerFixture.WaitFor(() => result));
            return result.Item1;
        }
    }
}
