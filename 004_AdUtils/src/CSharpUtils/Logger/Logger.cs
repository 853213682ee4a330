/*
 * Wraps a Serilog logger that writes leveled lines to a file, adding the calling member and source
 * line to each line. InitializeLogger builds the Serilog logger and makes this object the shared
 * Instance. DestroyLogger disposes it, and clears Instance only if it still points here. Calls
 * made before initialization or after destroy write nothing, because Write skips a null logger.
 */
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Events;

namespace CSharpUtils.Logger
{
    /// <summary>
    /// Serilog file logger. The last one initialized is the shared Instance; until then Instance
    /// is null and callers skip logging.
    /// </summary>
    public class Logger : ILogger
    {
        public static Logger Instance { get; private set; }

        private Serilog.Core.Logger log;

        public void InitializeLogger(string LogFile, bool IsDebugMode = false)
        {
            // Debug mode lowers the minimum level to Debug. Otherwise Debug entries are dropped,
            // and Information and above are written.
            log = new LoggerConfiguration()
                .MinimumLevel.Is(IsDebugMode ? LogEventLevel.Debug : LogEventLevel.Information)
                .WriteTo.File(LogFile, outputTemplate: "{Timestamp:dd/MM/yyyy HH:mm:ss.ffff} [{Level:u3}] {Caller}:{Line} {Message:lj}{NewLine}{Exception}")
                .CreateLogger();
            // Instance is set only after the logger has been built, so a configuration that throws
            // leaves the previous Instance in place.
            Instance = this;
        }

        private void Write(LogEventLevel level, string message, string caller, int line)
        {
            // Caller and Line fill the {Caller}:{Line} slots of the output template. {Text:l}
            // passes the message as a literal argument, so braces in it are not parsed as
            // placeholders.
            log?.ForContext("Caller", caller).ForContext("Line", line).Write(level, "{Text:l}", message);
        }

        /// <summary>
        /// The compiler fills CallerMemberName and CallerLineNumber at each call site, so callers
        /// pass only the message.
        /// </summary>
        public void Debug(string Message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Write(LogEventLevel.Debug, Message, CallerMemberName, CallerLineNumber);
        }
        public void Info(string Message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Write(LogEventLevel.Information, Message, CallerMemberName, CallerLineNumber);
        }
        public void Warning(string Message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Write(LogEventLevel.Warning, Message, CallerMemberName, CallerLineNumber);
        }
        public void Error(string Message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Write(LogEventLevel.Error, Message, CallerMemberName, CallerLineNumber);
        }
        public void Fatal(string Message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Write(LogEventLevel.Fatal, Message, CallerMemberName, CallerLineNumber);
        }

        public void DestroyLogger()
        {
            log?.Dispose();
            log = null;
            // Another logger may have become Instance since this one was set up; only a reference
            // to this object is cleared.
            if (Instance == this)
                Instance = null;
        }
    }
}
