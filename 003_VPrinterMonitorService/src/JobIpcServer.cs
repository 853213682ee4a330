using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace VPrinter.MonitorService
{
    /// <summary>
    /// Named-pipe server that hands each print job to the connected client (the meeting
    /// application), one line "&lt;printer&gt;|&lt;job file&gt;" per job. Jobs wait while no client is
    /// connected, and a job whose write fails is kept for the next client.
    /// </summary>
    public sealed class JobIpcServer
    {
        public const string PipeName = "RemoteAccessVirtualPrinterJobs";

        private readonly FileLogger _log;
        private readonly BlockingCollection<string> _jobs = new BlockingCollection<string>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private Thread _thread;

        public JobIpcServer(FileLogger log)
        {
            _log = log;
        }

        public void Start()
        {
            // Start runs on a task of its own, so Stop may come at any time: it sees the thread only once started.
            var thread = new Thread(Serve) { IsBackground = true, Name = "JobIpcServer" };
            thread.Start();
            _thread = thread;
            _log.Info("IPC server listening on pipe " + PipeName);
        }

        public void Publish(string printerName, string jobFile)
        {
            _jobs.Add(printerName + "|" + jobFile);
        }

        public void Stop()
        {
            _stop.Cancel();
            _thread?.Join(5000);
            _log.Info("IPC server stopped.");
        }

        private void Serve()
        {
            string pending = null;
            while (!_stop.IsCancellationRequested)
            {
                try
                {
                    using (var pipe = new NamedPipeServerStream(PipeName, PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        pipe.WaitForConnectionAsync().Wait(_stop.Token);
                        _log.Info("IPC client connected.");
                        var writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
                        while (true)
                        {
                            pending = pending ?? _jobs.Take(_stop.Token);
                            writer.WriteLine(pending);
                            _log.Info("Job handed to client: " + pending);
                            pending = null;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (IOException ex)
                {
                    _log.Info("IPC client disconnected: " + ex.Message);
                }
            }
        }
    }
}
