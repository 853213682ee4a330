using System;
using System.Windows.Forms;
using AdUtils;

namespace UnattendedMassDeploymentTool
{
    public static class Program
    {
        public static class Logger
        {
            public static ADUtilLogger Log = new ADUtilLogger();
        }

        /// <summary>
        /// "-pipe &lt;name&gt;" runs the IPC worker for the parent that owns that pipe; otherwise the window opens.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The HTTP client logs through CSharpUtils.Logger.Logger.Instance, in both modes.
            new CSharpUtils.Logger.Logger().InitializeLogger(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "EvdezaMeeting", "log", ADUtilsServerDataPostHandler.LogsFileName + ".log"), true);
            int pipeArg = Array.IndexOf(args, "-pipe");
            if (pipeArg >= 0 && pipeArg + 1 < args.Length)
            {
                Logger.Log = new ADUtilLogger("ADUtilizerIPC", true);
                AdUtilPipeManager.InitiateAdUtil(args[pipeArg + 1]);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new main_form());
        }
    }
}
