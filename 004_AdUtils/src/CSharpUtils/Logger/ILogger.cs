/*
 * Declares the logging contract: a logger is set up with a log file path and an optional debug
 * flag, writes messages at five severities, and is torn down with DestroyLogger.
 */
using Serilog;
using Serilog.Events;
using System.Diagnostics;

namespace CSharpUtils.Logger
{
    public interface ILogger
    {
        /// <summary>
        /// Instantiate the logger method with the path to the log file
        /// and optionally a bool to enable debug mode
        /// </summary>
        /// <param name="LogFile"></param>
        /// <param name="IsDebugMode"></param>
        void InitializeLogger(string LogFile, bool IsDebugMode = false);
        /// <summary>
        /// The caller attributes make the compiler fill in the calling member's name and line
        /// number when the caller leaves them out; passing them explicitly overrides that.
        /// </summary>
        void Debug(string Message, [System.Runtime.CompilerServices.CallerMemberName] string CallerMemberName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int CallerLineNumber = 0);
        void Info(string Message, [System.Runtime.CompilerServices.CallerMemberName] string CallerMemberName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int CallerLineNumber = 0);
        void Warning(string Message, [System.Runtime.CompilerServices.CallerMemberName] string CallerMemberName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int CallerLineNumber = 0);
        void Error(string Message, [System.Runtime.CompilerServices.CallerMemberName] string CallerMemberName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int CallerLineNumber = 0);
        void Fatal(string Message, [System.Runtime.CompilerServices.CallerMemberName] string CallerMemberName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int CallerLineNumber = 0);
        void DestroyLogger();
    }
}
