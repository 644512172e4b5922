namespace DalmeVel.Services
{
    using System;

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

        /// <summary>
        /// Initializes a new instance of the ServiceEventArgs class.
        /// </summary>
        /// <param name="result">Web result.</param>
        public ServiceEventArgs(T result)
        {
            // The result is stored as given, so a null result reaches handlers unchanged, as
            // XxfpService does on failure.
            this.Result = result;
        }
    }
}
