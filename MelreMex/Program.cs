/*
 * Entry point that hands a single InvoiceExtractionService instance to ServiceBase.Run, which then
 * runs it under the service control manager.
 */
using System.ServiceProcess;

namespace MelreMex
{
    /// <summary>
    /// 程序的主要入口类
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 应用程序的主要入口点。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new InvoiceExtractionService() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
