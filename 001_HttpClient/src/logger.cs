/*
 * Writes plain-text log lines to the file chosen by SetFileName. That call must come first,
 * because it fills the diagnostic dictionary the banner reads and sets the path every write opens;
 * without it writes fail and are reported only on the console. SetFileName may truncate the file,
 * then appends a banner with application name, version, process path, file creation time, OS and
 * machine name. Each level method prefixes its message with the caller's line number and member
 * name, supplied by the compiler, and WriteFormattedLog adds date, time, process id and a level
 * tag. WriteLine then opens, writes and closes the file under a lock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.VisualBasic.Devices;

namespace Http_Client
{
    /// <summary>
    /// No class interface is generated for COM; the fixed GUID and ProgId let COM clients create
    /// the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("ACB4BBE7-3C14-4F03-8C95-31817ED42C7A")]
    [ProgId("HttpClient.Logger")]
    public class Logger
    {
        /// <summary>
        /// Per-instance lock: it serializes writes from threads sharing this Logger, but not writes
        /// from separate Logger instances or processes to the same file.
        /// </summary>
        private readonly object fileLock = new object();

        /// <summary>
        /// Levels only choose the tag text in WriteFormattedLog; no minimum level filters anything
        /// out.
        /// </summary>
        [Flags]
        private enum LogLevel
        {
            TRACE = 0,
            INFO = 1,
            DEBUG=2,
            WARNING=3,
            ERROR=4,
            FATAL=5
        }

        /// <summary>
        /// Set by SetFileName; WriteLine reopens this path on every write.
        /// </summary>
        public string log_fle_path { get; set; }

        /// <summary>
        /// Day/month/year date used in line prefixes and the banner; the time is formatted
        /// separately.
        /// </summary>
        const string datetimeFormat = "dd/MM/yyyy";
      
        /// <summary>
        /// Stays null until SetFileName runs, so InitLogeHeader cannot run before it.
        /// </summary>
        private Dictionary<string, string> GlobalDiagnosticsContext;

        /// <summary>
        /// Example: SetFileName("a.log") with no such file forces append to false, so the file is
        /// created holding "date a.log is created.", and the banner is then appended.
        /// </summary>
        public void SetFileName(string Filename, bool append =true)
        {
            InitGlobalparamsForLog();

            log_fle_path = Filename;
            var message = log_fle_path + " is created.";

            if (!File.Exists(log_fle_path))
            {
                append = false;
            }

            // With append false, WriteLine truncates whatever the file held before.
            if (!append)
                WriteLine(DateTime.Now.ToString(datetimeFormat) + " " + message, false);

            // The banner is always appended, so each call adds a fresh banner even to an existing
            // log.
            InitLogeHeader();

        }

        private void InitLogeHeader()
        {
            WriteLine("\n\n****************************************************************************************************************************",true);
            // All six keys are added by InitGlobalparamsForLog, so this check passes whenever
            // initialization finished without throwing.
            if (GlobalDiagnosticsContext.ContainsKey("Application") && GlobalDiagnosticsContext.ContainsKey("Version")
                && GlobalDiagnosticsContext.ContainsKey("ProcessFullpath") && GlobalDiagnosticsContext.ContainsKey("BuildTimestamp")
                && GlobalDiagnosticsContext.ContainsKey("OsName") && GlobalDiagnosticsContext.ContainsKey("MachineName"))
            {
                // DateTime.Today gives the date only, so the start line carries no time.
                String text = String.Format(" Logging started from: [{0}] \n Product Name: Evdeza Assist \n Application: {1} \n Version: {2} \n Process path: {3} \n BuildTimestamp: {4} \n Os Details: {5} \n Machine Name: {6}",                 
                DateTime.Today.ToString(datetimeFormat),
                GlobalDiagnosticsContext["Application"], GlobalDiagnosticsContext["Version"], GlobalDiagnosticsContext["ProcessFullpath"],
                 GlobalDiagnosticsContext["BuildTimestamp"], GlobalDiagnosticsContext["OsName"], GlobalDiagnosticsContext["MachineName"]);
                WriteLine(text, true);
            }

            WriteLine("****************************************************************************************************************************\n", true);
        }

        /// <summary>
        /// Builds a new dictionary on each call, so repeated SetFileName calls do not fail on
        /// duplicate keys from Add. Exceptions here, such as from reading MainModule, are not
        /// caught and leave SetFileName.
        /// </summary>
        private void InitGlobalparamsForLog()
        {
            GlobalDiagnosticsContext = new Dictionary<string, string>();
            GlobalDiagnosticsContext.Add("Application", Assembly.GetExecutingAssembly().GetName().Name);
            GlobalDiagnosticsContext.Add("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            GlobalDiagnosticsContext.Add("MachineName", Environment.MachineName.ToString());
            GlobalDiagnosticsContext.Add("ProcessFullpath", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            OperatingSystem OsInfo = Environment.OSVersion;
            string OsDetails = String.Format("Version:{0} - Name: {1} ", OsInfo.VersionString, new Microsoft.VisualBasic.Devices.ComputerInfo().OSFullName);
            GlobalDiagnosticsContext.Add("OsName", OsDetails);

            DateTime BuildTime;

            // Location is empty for an assembly loaded from bytes, so the entry assembly's file is
            // used instead; the value is a file creation time.
            if (!String.IsNullOrEmpty(Assembly.GetExecutingAssembly().Location))
            {
                BuildTime = new FileInfo(Assembly.GetExecutingAssembly().Location).CreationTime;
            }
            else
            {
                BuildTime = new FileInfo(Assembly.GetEntryAssembly().Location).CreationTime;
            }

            // Parameterless ToString formats with the current culture.
            GlobalDiagnosticsContext.Add("BuildTimestamp", BuildTime.ToString());
        }


        public void Debug(string text, [CallerMemberName] string methodName = "",[CallerLineNumber] Int32 LineNumber = 0)
        {
            WriteFormattedLog(LogLevel.DEBUG, String.Format("Line No : {0} - {1}()   {2}",LineNumber, methodName,text));
        }

        public void Error(string text, [CallerMemberName] string methodName = "", [CallerLineNumber] Int32 LineNumber = 0)
        {
            WriteFormattedLog(LogLevel.ERROR, String.Format("Line No : {0} - {1}()   {2}",LineNumber,methodName, text));
        }

        public void Fatal(string text, [CallerMemberName] string methodName = "", [CallerLineNumber] Int32 LineNumber = 0)
        {
            WriteFormattedLog(LogLevel.FATAL, String.Format("Line No : {0} - {1}()   {2}",LineNumber,methodName, text));
        }

        public void Info(string text, [CallerMemberName] string methodName = "", [CallerLineNumber] Int32 LineNumber = 0)
        {
            WriteFormattedLog(LogLevel.INFO, String.Format("Line No : {0} - {1}()   {2}", LineNumber, methodName, text));
        }

        public void Trace(string text, [CallerMemberName] string methodName = "", [CallerLineNumber] Int32 LineNumber = 0)
        {
            WriteFormattedLog(LogLevel.TRACE, String.Format("Line No : {0} - {1}()   {2}", LineNumber, methodName, text));
        }

        public void Warning(string text, [CallerMemberName] string methodName = "", [CallerLineNumber] Int32 LineNumber = 0)
        {
            WriteFormattedLog(LogLevel.WARNING, String.Format("Line No : {0} - {1}()   {2}", LineNumber, methodName, text));
        }
      
        /// <summary>
        /// Null or empty text writes nothing. The file is opened and closed per line, so each line
        /// reaches disk at once, at the cost of an open on every write.
        /// </summary>
        private void WriteLine(string text, bool append =true)
        {
            try
            {
                if (String.IsNullOrEmpty(text))
                {
                    return;
                }

                lock (fileLock)
                {
                    using (StreamWriter w = new StreamWriter(log_fle_path, append, Encoding.UTF8))
                    {
                        w.WriteLine(text);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception Occurred in LOG : " + ex.Message);
            }
        }

        /// <summary>
        /// Produces "date time |pid| [TAG] text". The tags are padded to equal width so the message
        /// text lines up in the same column.
        /// </summary>
        private void WriteFormattedLog(LogLevel level, string text)
        {
            string date = DateTime.Now.ToString(datetimeFormat);
            // ffff gives ten-thousandths of a second, joined by a colon rather than a dot.
            string time = DateTime.Now.ToString("HH:mm:ss:ffff");
            string process_id = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            string message;

            switch (level)
            {                
                case LogLevel.TRACE:
                    message = date + " " + time + " |" + process_id  + "| [TRACE]   "; 
                    break;

                case LogLevel.INFO:
                    message = date + " " + time + " |" + process_id + "| [INFO]    ";
                    break;

                case LogLevel.DEBUG:
                    message = date + " " + time + " |" + process_id + "| [DEBUG]   ";
                    break;

                case LogLevel.WARNING:
                    message = date + " " + time + " |" + process_id + "| [WARNING] ";
                    break;

                case LogLevel.ERROR:
                    message = date + " " + time + " |" + process_id + "| [ERROR]   ";
                    break;

                case LogLevel.FATAL:
                    message = date + " " + time + " |" + process_id + "| [FATAL]   ";
                    break;

                // Reached only by a value outside the declared levels, which then gets no process
                // id or tag.
                default:
                    message = date + " " + time;
                    break;
            }

            message = message + text;

            // Always appends; only SetFileName truncates.
            WriteLine(message);
        }           
    }
}
