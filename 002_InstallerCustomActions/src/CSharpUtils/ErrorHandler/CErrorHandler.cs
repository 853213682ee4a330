/*
 * One shared record of the last error: its kind, code and message. Each setErrorCodeAndMsg
 * overwrites all three together under a lock, so readers never see a code from one error with the
 * message of another. Code and message start as empty strings.
 */
namespace CSharpUtils.ErrorHandler
{
    /// <summary>
    /// Keeps the last error of the process for the installer to report.
    /// </summary>
    public class CErrorHandler
    {
        public enum ERRORCODE_TYPE
        {
            WIN_ERROR,
            APP_ERROR
        }

        /// <summary>
        /// Created once per process. GetErrorCodeHandlerInstance returns this same object every
        /// time.
        /// </summary>
        private static readonly CErrorHandler instance = new CErrorHandler();

        public ERRORCODE_TYPE ErrorType { get; private set; }
        public string ErrorCode { get; private set; } = "";
        public string ErrorMessage { get; private set; } = "";

        public static CErrorHandler GetErrorCodeHandlerInstance()
        {
            return instance;
        }

        public void setErrorCodeAndMsg(ERRORCODE_TYPE type, string code, string message)
        {
            lock (this)
            {
                ErrorType = type;
                ErrorCode = code;
                ErrorMessage = message;
            }
        }
    }
}
