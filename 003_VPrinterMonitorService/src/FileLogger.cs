using System;
using System.Diagnostics;
using System.IO;

namespace VPrinter.MonitorService
{
    /// <summary>
    /// Appends timestamped lines to the service log. Past maxBytes the file is moved to
    /// "&lt;path&gt;.1" (replacing the previous one) and a new file begins. Errors also go to the
    /// event log.
    /// </summary>
    public sealed class FileLogger
    {
        private readonly string _path;
        private readonly EventLog _eventLog;
        private readonly long _maxBytes;
        private readonly object _lock = new object();

        public FileLogger(string path, EventLog eventLog, long maxBytes)
        {
            _path = path;
            _eventLog = eventLog;
            _maxBytes = maxBytes;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        public void Info(string text)
        {
            Write("INFO ", text);
        }

        public void Error(string text, Exception ex)
        {
            Write("ERROR", text + (ex == null ? "" : " - " + ex));
            try
            {
                _eventLog?.WriteEntry(text + (ex == null ? "" : Environment.NewLine + ex), EventLogEntryType.Error);
            }
            catch (Exception)
            {
                // The file already has the error; an event log that cannot be written is skipped.
            }
        }

        private void Write(string level, string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + text + Environment.NewLine;
            lock (_lock)
            {
                var info = new FileInfo(_path);
                if (info.Exists && info.Length >= _maxBytes)
                {
                    string rolled = _path + ".1";
                    if (File.Exists(rolled))
                        File.Delete(rolled);
                    File.Move(_path, rolled);
                }
                File.AppendAllText(_path, line);
            }
        }
    }
}
