using System;

namespace MelreMex.NetworkService
{
    /// <summary>
    /// Service EventArgs.
    /// </summary>
    /// <typeparam name="T">The type of result data.</typeparam>
    public sealed class ServiceEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Result data.
        /// </summary>
        public T Result;

        public ServiceEventArgs(T result)
        {
            this.Result = result;
        }
    }
}
