/*
 * Removes QuickSupport and related leftovers during uninstall, called from the installer's
 * Uninstall with the target folder and install mode. UnInstallApplication stops the running
 * program, deletes its scheduled task, its install and local-data folders and its desktop
 * shortcut, then calls DeleteRemotesupportEntries. That step, only when the process is elevated
 * and remote support is not installed, runs the Connect executable beside this process if its
 * signature matches, ends the Agent process tree, deletes the ZAService.exe service and a service
 * registry key, and clears the EvdezaMeeting folder under Program Files (x86); the per-user
 * EvdezaMeeting folder is cleared in every case. Errors are logged and recorded with CErrorHandler
 * rather than thrown.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using CSharpUtils;
using CSharpUtils.CommonUtils;
using CSharpUtils.CSLogger;
using CSharpUtils.ErrorHandler;
using CSharpUtils.Globals;
using CSharpUtils.RegUtils;
using CSharpUtils.SchedulerUtils;
using System.Security.Principal;
using CSharpUtils.SignatureUtils;
using System.Collections.Generic;
using System.Security.AccessControl;

namespace InstallerCustomActions.Sources
{
    internal class UninstallQuickSupport
    {
        /// <summary>
        /// Each step runs in order inside one try, so an exception skips every later step; the
        /// method returns true even then, leaving failures visible only in the log and
        /// CErrorHandler.
        /// </summary>
        public static bool UnInstallApplication(string targetPath, bool isAllUsers, ILogger log)
        {
            bool status = true;
            try
            {
                if (log != null)
                    log.Trace("UnInstall QuickSupport Application");

                //Close QuickSupport if running
                Utils.KillProcess(Globals.QUICKSUPPORT_EXE_NAME, log);

                //Delete QuickSupport scheduler task
                TaskScheduler.DeleteSchedulerTask(Globals.QUICKSUPPORT_SCHEDULER_NAME, log);

                //Delete QuickSupport Directory
                Utils.DeleteDirectory(targetPath, log);

                //Delete QuickSupport Directory in appdata\local
                Utils.DeleteDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvdezaAssist", "QuickSupport"), log);

                //Delete Desktop shortcut
                if (isAllUsers){
                    // The desktop cleared follows the mode passed in: the common desktop for all
                    // users, otherwise the desktop of the account running the uninstall.
                    Utils.DeleteFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), Globals.QUICKSUPPORT_SHORTCUT), log);
                }
                else
                {
                    Utils.DeleteFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Globals.QUICKSUPPORT_SHORTCUT), log);
                }

                DeleteRemotesupportEntries(log);
            }
            catch (Exception exc)
            {
                if (log != null)
                    log.Fatal($"Exception occurred msg:{exc.Message} - exc:{exc.ToString()} - inn_exc:{(exc.InnerException != null ? exc.InnerException.ToString() : "NULL")}");
                // Records the exception type and message as a Windows error code entry.
                CErrorHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(CErrorHandler.ERRORCODE_TYPE.WIN_ERROR, exc.GetType().ToString(), exc.Message);
            }
            return status;
        }

        private static bool DeleteRemotesupportEntries(ILogger log)
        {
            bool status = true;
            try
            {
                if (log != null)
                    log.Trace("Delete RemoteSupport Related Files");

                // Files exist in remote support folders but user may want to keep those files they created - Hence these keywords
                List<string> exceptional_files = new List<string>(new string[] {"UnAttended", "log", "CustomerPlugin"});

                // Computed before the check below; the single & evaluates IsRemoteSupportInstalled
                // every time, whatever isProcessElevated is.
                bool isProcessElevated = IsCurrentProcessAdmin(log);
                string ProgramFilesx86Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "EvdezaMeeting");

                // Machine-wide cleanup needs elevation and is skipped while remote support is
                // still installed, so its service and files are left alone then.
                if (!Utils.IsRemoteSupportInstalled(log) & isProcessElevated)
                {
                    if (log != null)
                        log.Trace($"Proceeding to clean remote support files for the sessions taken via customer plugin");

                    // Connect is run and waited for before the Agent processes, the service and
                    // the files are removed.
                    LaunchConnectToUninstall("-UNINSTALL REMOTE_PRINTER", log);
                    Utils.KillProcessTree("Agent", log);
                    Utils.DeleteService("ZAService.exe", ProgramFilesx86Path, log);

                    // The service configuration key is deleted only when it exists.
                    if (CRegUtils.RegCheckPathExists(HKMODE.HKLM, Globals.RS_SERVICE_CONFIG, log))
                        CRegUtils.RegDelSubKeyTree(HKMODE.HKLM, Globals.RS_SERVICE_CONFIG, log);

                    Utils.DeleteDirectoryFiles(ProgramFilesx86Path, exceptional_files, log);
                }

                if (log != null)
                    log.Info($"Delete local app data RemoteSupport Files");

                // This per-user cleanup runs regardless of elevation or whether remote support is
                // installed.
                Utils.DeleteDirectoryFiles(Path.Combine(Utils.GetLocalAppDataPath(log), "EvdezaMeeting"), exceptional_files, log);
            }
            catch (Exception exc)
            {
                if (log != null)
                    log.Fatal($"Exception occurred msg:{exc.Message} - exc:{exc.ToString()} - inn_exc:{(exc.InnerException != null ? exc.InnerException.ToString() : "NULL")}");
                CErrorHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(CErrorHandler.ERRORCODE_TYPE.WIN_ERROR, exc.GetType().ToString(), exc.Message);
            }
            return status;
        }

        private static bool IsCurrentProcessAdmin(ILogger log)
        {
            bool status = false;
            try
            {
                // Under UAC a non-elevated token reports false even for an administrator account;
                // an exception also yields false.
                status =  new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
                if (log != null)
                    log.Debug($"IsCurrentProcessAdmin: {status}");
            }
            catch (Exception exc)
            {
                if (log != null)
                    log.Fatal($"Exception occurred msg:{exc.Message} - exc:{exc.ToString()} - inn_exc:{(exc.InnerException != null ? exc.InnerException.ToString() : "NULL")}");
                CErrorHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(CErrorHandler.ERRORCODE_TYPE.WIN_ERROR, exc.GetType().ToString(), exc.Message);
            }
            return status;
        }

        private static bool LaunchConnectToUninstall(string cmdLine, ILogger log)
        {
            bool sucess = false;
            try
            {
                string connectPath = "";
                // Connect is looked for only in the directory of the running process's main
                // executable.
                string currpath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                Utils.GetLocalAppDataPath(log);

                if (File.Exists(Path.Combine(currpath, Globals.CONNECT_EXE_NAME)))
                {
                    connectPath = Path.Combine(currpath, Globals.CONNECT_EXE_NAME);
                    sucess = true;
                }
                else if (log != null)
                    log.Info($"Connect.exe not found in the well-known locations");

                // Perform file signature checking before launching Connect.exe 
                if (sucess && !string.IsNullOrEmpty(connectPath))
                {
                    // Connect starts only when its signature is trusted and its signer matches the
                    // running process by serial number or simple name; otherwise false is returned
                    // without launching it.
                    if (!SignatureUtils.IsSignatureMatch(connectPath))
                    {
                        sucess = false;
                        if (log != null)
                            log.Fatal($"Failed to launch connect");

                        return sucess;
                    }
                    else
                    {
                        // No shell and no window; WaitForExit blocks until Connect ends, so the
                        // caller's later cleanup runs after it.
                        using (Process connectProcess = new Process()
                        {
                            StartInfo = { UseShellExecute = false, FileName = connectPath, Arguments =  cmdLine, CreateNoWindow = true },
                            EnableRaisingEvents = true
                        })
                        {
                            sucess = connectProcess.Start();
                            connectProcess.WaitForExit();
                        }
                        if (log != null)
                            log.Trace($"Launching connect - path:{connectPath} - cmd_line:{cmdLine} - status:{sucess}");
                    }
                }
            }
            catch (Exception exc)
            {
                if (log != null)
                    log.Fatal($"Exception occurred msg:{exc.Message} - exc:{exc.ToString()} - inn_exc:{(exc.InnerException != null ? exc.InnerException.ToString() : "NULL")}");
                CErrorHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(CErrorHandler.ERRORCODE_TYPE.WIN_ERROR, exc.GetType().ToString(), exc.Message);
            }

            // True only when Connect was found, passed the signature check and started;
            // DeleteRemotesupportEntries does not look at the value.
            return sucess;
        }
    }
}
