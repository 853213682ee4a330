/*
 * Shared names for the installer actions: the helper executable and its shortcut, the scheduled
 * update task, a second executable, and a service configuration registry path.
 */
namespace CSharpUtils.Globals
{
    public static class Globals
    {
        public const string QUICKSUPPORT_EXE_NAME = "QuickSupport.exe";
        public const string QUICKSUPPORT_SHORTCUT = "Evdeza Assist QuickSupport.lnk";
        public const string QUICKSUPPORT_SCHEDULER_NAME = "EvdezaAssistQuickSupportUpdate";
        public const string CONNECT_EXE_NAME = "Connect.exe";
        public const string RS_SERVICE_CONFIG = @"SOFTWARE\EvdezaMeeting\RemoteSupport\ServiceConfig";
    }
}
