/*
 * Text logging for the installer helpers. ILogger is the contract the helpers take. Logger formats
 * each entry with the time, process id and level, echoes it to the console when enabled, and
 * appends it to its file under a per-instance lock. Until SetFileName or Start gives an instance a
 * path, that instance writes only to the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace CSharpUtils.CSLogger
{
    public interface ILogger
    {
        void SetFileName(string fileName, string directory, bool append);
        void Trace(string text);
        void Debug(string text);
        void Info(string text);
        void Info(string format, params object[] args);
        void Error(string text);
        void Fatal(string text);
    }

    /// <summary>
    /// Plain file logger. An instance writes to the file given by SetFileName; the static Start
    /// opens the process-wide log that the static settings apply to.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// These switches are static, so they affect every Logger instance, not only Default.
        /// </summary>
        public static bool LogToConsole = true;
        public static bool IgnoreDebug = false;
        public static Logger Default { get; private set; }

        private readonly object fileLock = new object();
        private string filePath;

        public static void Start(FileInfo logFile)
        {
            Directory.CreateDirectory(logFile.DirectoryName);
            // Each Start replaces Default with a new instance. An earlier Default keeps its own
            // file path.
            Default = new Logger { filePath = logFile.FullName };
            Default.Info("Logging started: " + Process.GetCurrentProcess().MainModule.FileName);
        }

        public void SetFileName(string fileName, string directory, bool append)
        {
            Directory.CreateDirectory(directory);
            filePath = Path.Combine(directory, fileName + ".log");
            // With append false, an existing log of that name is removed, so the next write starts
            // a new file.
            if (!append && File.Exists(filePath))
                File.Delete(filePath);
        }

        public void Trace(string text) { Write("TRACE", text); }
        public void Debug(string text) { if (!IgnoreDebug) Write("DEBUG", text); }
        public void Info(string text) { Write("INFO", text); }
        public void Info(string format, params object[] args) { Write("INFO", string.Format(format, args)); }
        public void Error(string text) { Write("ERROR", text); }
        public void Fatal(string text) { Write("FATAL", text); }

        private void Write(string level, string text)
        {
            // The line is the day/month/year time with milliseconds, then the process id between
            // bars, then the level in brackets, then the text.
            string line = string.Format("{0:dd/MM/yyyy HH:mm:ss.fff} |{1}| [{2}] {3}", DateTime.Now, Process.GetCurrentProcess().Id, level, text);
            if (LogToConsole)
                Console.WriteLine(line);
            if (filePath == null)
                return;
            // The lock belongs to this instance, so two Logger objects given the same path are not
            // serialized against each other.
            lock (fileLock)
            {
                File.AppendAllText(filePath, line + Environment.NewLine, Encoding.UTF8);
            }
        }
    }
}
