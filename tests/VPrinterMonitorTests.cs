/*
 * Tests the print-job monitor service in two ways: by calling its protected OnStart and OnStop
 * through reflection, and by running it under mono-service as a separate process. Results are
 * judged from the shared service log. WaitForLog anchors on the last line holding a marker, such
 * as the logged arguments, so lines from earlier runs do not satisfy a check. Each test uses a
 * fresh printer name, which gives it its own spool folder and log lines. The last test checks
 * FileLogger's size-based rollover on its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using VPrinter.MonitorService;
using Xunit;

namespace Tests
{
    public class VPrinterMonitorTests
    {
        private static readonly string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvdezaMeeting");
        private static readonly string LogPath = Path.Combine(DataDir, "log", "VPrinterService.log");

        private static void Call(ServiceBase service, string method, params object[] args)
        {
            // OnStart and OnStop are protected on ServiceBase, so they are looked up as non-public
            // methods on VPrinterMonitorService.
            typeof(VPrinterMonitorService).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        /// <summary>Waits for text to stand in the service log after the last line that holds marker.</summary>
        private static bool WaitForLog(string marker, string text)
        {
            // Polls 150 times at 100 ms, about 15 seconds, rereading the whole log each time.
            for (int i = 0; i < 150; i++)
            {
                string log = File.Exists(LogPath) ? File.ReadAllText(LogPath) : "";
                // Only text written after the latest occurrence of the marker counts. IndexOf
                // starts its search at that position.
                int at = log.LastIndexOf(marker);
                if (at >= 0 && log.IndexOf(text, at) >= 0)
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void ConsoleStartHandsADroppedJobToThePipeClient()
        {
            string printer = "Printer" + Guid.NewGuid().ToString("N");
            using (var service = new VPrinterMonitorService())
            {
                // The string array is wrapped in an object array so that Invoke passes it as the
                // single args parameter instead of spreading it.
                Call(service, "OnStart", new object[] { new[] { "-console", printer } });
                try
                {
                    Assert.True(WaitForLog("Args: -console " + printer, "OnStart completed."));
                    // The client connects before the job file appears, and then reads what the
                    // service sends for it.
                    using (var client = new NamedPipeClientStream(".", JobIpcServer.PipeName, PipeDirection.In))
                    {
                        client.Connect(5000);
                        string job = Path.Combine(DataDir, "spool", printer, "job.pdf");
                        // The job is written under a temporary name and then moved, so it appears
                        // under its final name with its content in one step.
                        File.WriteAllText(job + ".tmp", "%PDF");
                        File.Move(job + ".tmp", job);
                        // ReadLine runs on a task, so a missing line fails after 10 seconds
                        // instead of blocking the test.
                        var line = System.Threading.Tasks.Task.Run(() => new StreamReader(client).ReadLine());
                        Assert.True(line.Wait(10000), "no job reached the pipe client");
                        // One line per job in the form printer|full path to the job.
                        Assert.Equal(printer + "|" + job, line.Result);
                    }
                }
                finally
                {
                    Call(service, "OnStop");
                }
            }
        }

        [Fact]
        public void PrinterNameSkipsSwitchesAndBlanksThenFallsBackToTheDefault()
        {
            using (var service = new VPrinterMonitorService())
            {
                // Neither the "/x" switch nor the blank argument is taken as the printer name, so
                // the logged name is the default.
                Call(service, "OnStart", new object[] { new[] { "-console", "/x", "  " } });
                Call(service, "OnStop");
            }
            Assert.True(WaitForLog("Args: -console /x", "Printer name: ZAVirtualPrinter"));
        }

        [Fact]
        public void ServiceModeRunsStartAndStopUnderMonoService()
        {
            string exe = typeof(VPrinterMonitorService).Assembly.Location;
            // GetTempFileName creates the file, so it is deleted to let mono-service create the
            // lock file itself. The lock file then holds the process id that kill uses.
            string lockFile = Path.GetTempFileName();
            File.Delete(lockFile);
            string printer = "Svc" + Guid.NewGuid().ToString("N");
            Process.Start(new ProcessStartInfo("mono-service", $"-l:{lockFile} -d:{Path.GetDirectoryName(exe)} {exe} {printer}") { UseShellExecute = false }).WaitForExit();
            Assert.True(WaitForLog("Args: " + printer, "Monitoring print jobs in " + Path.Combine(DataDir, "spool", printer)));
            // Killing the process id from the lock file stops the service, and "OnStop completed."
            // must then follow the same Args line.
            Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
            Assert.True(WaitForLog("Args: " + printer, "OnStop completed."));
        }

        [Fact]
        public void FileLoggerRollsThePastSizeFileOver()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "svc.log");
            var log = new FileLogger(path, null, 200);
            for (int i = 0; i < 5; i++)
                log.Info("line " + i + new string('.', 60));
            log.Error("failed", new InvalidOperationException("boom"));
            Assert.True(File.Exists(path + ".1"));
            Assert.True(new FileInfo(path + ".1").Length >= 200);
            Assert.Contains("boom", File.ReadAllText(path));
            Assert.DoesNotContain("line 0", File.ReadAllText(path));
        }
    }
}
