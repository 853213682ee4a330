/*
 * Turns the files that appear in one printer's spool folder into jobs published to the IPC server,
 * once per path. Start creates the folder, subscribes to created and renamed events, and then
 * sweeps the files already there, so jobs written while nothing was watching are also handed on.
 * OnJob is reached from watcher threads and from the sweep. It drops temporary or vanished files
 * and records each path in a locked set before publishing. Stop detaches and disposes the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VPrinter.MonitorService
{
    /// <summary>
    /// Watches the folder the virtual printer's port writes its finished jobs to,
    /// &lt;dataDir&gt;/spool/&lt;printer&gt;, and hands each job file to the IPC server once. A file
    /// still being written ends in ".tmp" and counts once it is renamed.
    /// </summary>
    public sealed class PrinterMonitor
    {
        private readonly FileLogger _log;
        private readonly string _printerName;
        private readonly JobIpcServer _ipcServer;
        /// <summary>
        /// The set is case-insensitive, so one file reported with different casing is published
        /// once. Paths are never removed from it, so a file name that is reused is not published
        /// again.
        /// </summary>
        private readonly HashSet<string> _handed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private FileSystemWatcher _watcher;

        public string SpoolDirectory { get; }

        public PrinterMonitor(string dataDir, FileLogger log, string printerName, JobIpcServer ipcServer)
        {
            _log = log;
            _printerName = printerName;
            _ipcServer = ipcServer;
            SpoolDirectory = Path.Combine(dataDir, "spool", printerName);
        }

        public void Start()
        {
            Directory.CreateDirectory(SpoolDirectory);
            _watcher = new FileSystemWatcher(SpoolDirectory);
            _watcher.Created += (s, e) => OnJob(e.FullPath);
            // Renamed catches a ".tmp" file being given its final name; e.FullPath is the new
            // name.
            _watcher.Renamed += (s, e) => OnJob(e.FullPath);
            _watcher.EnableRaisingEvents = true;
            // The sweep runs after events are enabled, so one file can arrive both ways. The set
            // in OnJob keeps that to a single publish.
            foreach (string file in Directory.GetFiles(SpoolDirectory))
                OnJob(file);
            _log.Info("Monitoring print jobs in " + SpoolDirectory);
        }

        public void Stop()
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
            }
            _log.Info("Printer monitor stopped.");
        }

        private void OnJob(string path)
        {
            // A ".tmp" file is still being written, and a path that no longer exists is skipped.
            if (path.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
                return;
            lock (_handed)
            {
                // HashSet.Add returns false for a path that was already handed on, which makes
                // concurrent calls for one file publish it once.
                if (!_handed.Add(path))
                    return;
            }
            _log.Info("Print job finished: " + path);
            _ipcServer.Publish(_printerName, path);
        }
    }
}
