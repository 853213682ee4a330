/*
 * Runs a Windows service that, on start, creates a shared data directory, opens a file logger
 * backed by the service's EventLog, and picks a printer name. It then launches an IPC server on a
 * background task and starts a printer monitor that is given that server. Stopping tears down the
 * monitor before the IPC server, and shutdown takes the same path. A console mode drives the same
 * start and stop pair around Ctrl+C.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace VPrinter.MonitorService
{
    public sealed class VPrinterMonitorService : ServiceBase
    {
        private PrinterMonitor _monitor;
        private FileLogger _log;
        private JobIpcServer _ipcServer;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Registers the event source before the first write so that errors logged in OnStart,
        /// before the file logger exists, have a source to go to.
        /// </summary>
        public VPrinterMonitorService()
        {
            InitializeComponent();

            // Create the Event Log source if it doesn't exist.
            if (!System.Diagnostics.EventLog.SourceExists("RemoteAccessVirtualPrinter"))
            {
                System.Diagnostics.EventLog.CreateEventSource("RemoteAccessVirtualPrinter", "Application");
            }

            EventLog.Source = "RemoteAccessVirtualPrinter";
            EventLog.Log = "Application";
        }

        protected override void OnStart(string[] args)
        {
            var dataDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "EvdezaMeeting");

            try
            {
                Directory.CreateDirectory(dataDir);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(
                    "Failed to create data directory: " + dataDir + " - " + ex.Message,
                    System.Diagnostics.EventLogEntryType.Error);
                throw; // Service cannot run without its directory — fail loudly.
            }

            var logPath = Path.Combine(dataDir, "log", "VPrinterService.log");
            // The third argument is 5 × 1024 × 1024 = 5,242,880, written with the L suffix so it
            // is a long literal.
            _log = new FileLogger(logPath, EventLog, 5L * 1024 * 1024);
            _log.Info("==== RemoteAccessVirtualPrinter starting ====");
            _log.Info("Data dir: " + dataDir);
            _log.Info("Log file: " + logPath);
            _log.Info("Args: " + (args == null ? "<null>" : string.Join(" ", args)));

            // Printer name: SCM start-args first, then App.config, then default.
            string printerName = null;
            if (args != null)
            {
                // Takes the first argument that is not blank and does not look like a switch, so
                // {"/debug", "-v", "Office"} yields "Office".
                printerName = args.FirstOrDefault(a =>
                    !string.IsNullOrWhiteSpace(a) && !a.StartsWith("-", StringComparison.Ordinal) && !a.StartsWith("/", StringComparison.Ordinal));
            }
            if (string.IsNullOrWhiteSpace(printerName))
                printerName = System.Configuration.ConfigurationManager.AppSettings["PrinterName"];
            if (string.IsNullOrWhiteSpace(printerName))
                printerName = "ZAVirtualPrinter";
            _log.Info("Printer name: " + printerName);

            _ipcServer = new JobIpcServer(_log);
            // IPC startup runs on the thread pool so a slow or blocking Start cannot delay
            // OnStart; a failure there is only logged and the service keeps running.
            Task.Run(() =>
            {
                try { _ipcServer.Start(); }
                catch (Exception ex) { _log?.Error("IPC server failed to start", ex); }
            });

            try
            {
                _monitor = new PrinterMonitor(dataDir, _log, printerName, _ipcServer);
                _monitor.Start();
                _log.Info("OnStart completed.");
            }
            catch (Exception ex)
            {
                _log.Error("OnStart failed", ex);
                // Rethrowing makes the service fail to start rather than run without a monitor.
                throw;
            }
        }

        protected override void OnStop()
        {
            _log?.Info("==== RemoteAccessVirtualPrinter stopping ====");

            // Each teardown has its own try, so a failing monitor stop still lets the IPC server
            // stop. Nulling the fields makes a repeated OnStop skip both.
            try { _monitor?.Stop(); }
            catch (Exception ex) { _log?.Error("OnStop monitor error", ex); }
            _monitor = null;

            try { _ipcServer?.Stop(); }
            catch (Exception ex) { _log?.Error("OnStop IPC error", ex); }
            _ipcServer = null;

            _log?.Info("OnStop completed.");
        }

        protected override void OnShutdown()
        {
            _log?.Info("OnShutdown signalled.");
            OnStop();
        }

        // -----------------------------------------------------------------
        // Console mode for dev machines (no service install needed)
        // -----------------------------------------------------------------
        internal static void RunConsole(string[] args)
        {
            using (var svc = new VPrinterMonitorService())
            {
                Console.WriteLine("[VPrinterMonitor] Starting in console mode. Ctrl+C to stop.");
                svc.OnStart(args);
                var done = new ManualResetEventSlim();
                // Setting Cancel keeps the process alive after Ctrl+C so that OnStop runs before
                // the service object is disposed.
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
                done.Wait();
                Console.WriteLine("[VPrinterMonitor] Stopping...");
                svc.OnStop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the monitor, logger and IPC server are
            // not touched.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "RemoteAccessVirtualPrinter";
            AutoLog = false; // We manage our own Event Log writes
            CanStop = true;
            CanShutdown = true;
            CanPauseAndContinue = false;
        }
    }
}
