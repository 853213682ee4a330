using System;
using System.Linq;
using System.ServiceProcess;

namespace VPrinter.MonitorService
{
    internal static class Program
    {
        /// <summary>
        /// "-console" (or an interactive session) runs the service in this console; otherwise the
        /// service control manager runs it.
        /// </summary>
        private static void Main(string[] args)
        {
            if (Environment.UserInteractive || args.Contains("-console", StringComparer.OrdinalIgnoreCase))
            {
                VPrinterMonitorService.RunConsole(args);
                return;
            }
            ServiceBase.Run(new VPrinterMonitorService());
        }
    }
}
