/*
 * Runs as the installer's custom actions for QuickSupport. Install, Commit and Uninstall each call
 * DetectInstallMode, which sets _installForAllUsers from whether targetdir lies under a Program
 * Files folder; that flag then picks the log folder, the registry root and path, the desktop used
 * for the shortcut and the account for the scheduled task. Install aborts when the registry key of
 * the opposite install mode already exists. Commit, only when the QuickSupport executable is
 * present in targetdir, copies selected values out of a JSON registry value into separate registry
 * values, creates the shortcut and an update task, and can launch the program. Uninstall deletes
 * both registry trees and hands file, task and shortcut removal to UninstallQuickSupport.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using CSharpUtils.AdminUtils;
using CSharpUtils.CommonUtils;
using CSharpUtils.CSLogger;
using CSharpUtils.ErrorHandler;
using CSharpUtils.Globals;
using CSharpUtils.RegUtils;
using CSharpUtils.SchedulerUtils;
using InstallerCustomActions.Sources;
using Microsoft.Win32.TaskScheduler;

#region QuickSupport custom action

namespace InstallerCustomActions
{
    [RunInstaller(true)]
    public class InstallerCustomActions : Installer
    {
        /// <summary>
        /// Static, so every instance shares it; InitLogger points it at a file in the folder chosen
        /// by install mode, and Uninstall passes it on to UninstallQuickSupport.
        /// </summary>
        public static ILogger log = new Logger();
        /// <summary>
        /// Set by InitLogger to the folder holding the installer log; empty until then.
        /// </summary>
        public static string logFileDirectoryPath = string.Empty;

        /// <summary>
        /// Set in Install from UILevel equal to "2"; when true the already-installed message box is
        /// not shown.
        /// </summary>
        private bool isSilentInstallation = false;
        /// <summary>
        /// True when Install saw a non-empty REINSTALL parameter; Commit then skips the auto
        /// launch.
        /// </summary>
        private bool isReinstall = false;
        /// <summary>
        /// Stays false until DetectInstallMode finds targetdir under Program Files, and is forced
        /// back to false if detection throws.
        /// </summary>
        private bool _installForAllUsers = false;

        /// <summary>
        /// Each of these names serves both as the JSON key read from InstallationDetailsAsJson and
        /// as the registry value name written.
        /// </summary>
        private const string REG_QUICK_SUPPORT_TOKEN = "QuickSupportToken";
        private const string REG_WEB_SERVER = "WebServer";
        private const string REG_DC = "DC";
        private const string REG_PATH_FOR_QUICK_SUPPORT = "pathForQuickSupport";

        private IContainer components;

        public InstallerCustomActions()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            // Mode must be known before InitLogger, which chooses common or per-user application
            // data from it, and before the duplicate check, which looks at the opposite mode's
            // registry path.
            DetectInstallMode();

            try
            {
                // Read before the duplicate check so that a silent install gets no message box;
                // any other UILevel, or a missing context, counts as interactive.
                isSilentInstallation = (Context != null && Context.Parameters["UILevel"] == "2");
                isReinstall = (Context != null && !string.IsNullOrEmpty(Context.Parameters["REINSTALL"]));
                log?.Info($"Installation parameters - Silent: {isSilentInstallation}, Reinstall: {isReinstall}");
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in Install parameters check msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
            }

            InitLogger();

            log?.Info($"Install started. InstallForAllUsers = {_installForAllUsers}");

            // Throwing InstallException here stops the install before base.Install runs.
            if (CheckIfQuicksupportIsAlreadyInstalled())
            {
                log?.Info("Installation aborted: QuickSupport is already installed");
                throw new InstallException("Evdeza Assist QuickSupport is already installed. Please uninstall the existing installation before proceeding.");
            }
            base.Install(stateSaver);
        }

        public override void Commit(IDictionary stateSaver)
        {
            log?.Info("Commit method started");

            // With no QuickSupport executable in targetdir, none of the registry, shortcut, task
            // or launch steps run.
            string quickSupportExePath = GetQuickSupportExePath();
            if (quickSupportExePath == null)
            {
                log?.Info("QuickSupport not found. Skipping scheduler + auto launch.");
                base.Commit(stateSaver);
                return;
            }

            // Recomputed here so Commit does not rely on Install having set the flag on this same
            // instance.
            DetectInstallMode();
            ReadAndStoreInstallationDetails();
            CreateShortcut();
            CreateQuickSupportSchedulerTask(quickSupportExePath);

            try
            {
                // Launches only when this is not a reinstall and AUTO_LAUNCH is exactly "1";
                // isReinstall is assigned only in Install, so it is false on an instance where
                // Install did not run.
                if (!isReinstall && Context != null && Context.Parameters["AUTO_LAUNCH"] == "1")
                {
                    log?.Info("Launching QuickSupport: {0}", quickSupportExePath);

                    var process = System.Diagnostics.Process.Start(new ProcessStartInfo
                    {
                        FileName = quickSupportExePath,
                        UseShellExecute = true,
                        WindowStyle = ProcessWindowStyle.Normal
                    });

                    // Process.Start returns null when no new process is started, which is logged
                    // as PID 0.
                    log?.Info($"Process started - PID: {process?.Id ?? 0}");
                }
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in auto-launch msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
            }

            base.Commit(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {
            DetectInstallMode();
            InitLogger();
            log?.Info("Uninstall started");

            log?.Info(string.Format("Deleting registry entries{0} {1}", GetTargetRegistryPath(false), GetTargetRegistryPath(true)));

            // Both the per-user and the machine-wide keys are deleted whatever mode was detected;
            // the per-user path is null when the SID cannot be read.
            CRegUtils.RegDelSubKeyTree(HKMODE.HKCU, GetTargetRegistryPath(false), log);
            CRegUtils.RegDelSubKeyTree(HKMODE.HKLM, GetTargetRegistryPath(true), log);

            UninstallQuickSupport.UnInstallApplication(Context?.Parameters["targetdir"], _installForAllUsers, log);

            base.Uninstall(savedState);
        }

        private void InitLogger()
        {
            try
            {
                // Logs go to common application data for all-users installs and to the running
                // account's local application data otherwise.
                string app_data_dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                if (!_installForAllUsers)
                {
                    app_data_dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                logFileDirectoryPath = Path.Combine(app_data_dir, "EvdezaAssist", "QuickSupportLogs");
                log.SetFileName("QuickSupportInstaller", logFileDirectoryPath, true);
                log?.Info($"Logger initialized. InstallForAllUsers = {_installForAllUsers}, LogPath = {logFileDirectoryPath}");
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in InitLogger msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
            }
        }

        private void DetectInstallMode()
        {
            try
            {
                string targetDir = Context?.Parameters["targetdir"];
                // An empty or missing targetdir leaves _installForAllUsers at its previous value.
                if (string.IsNullOrEmpty(targetDir)) return;

                // Lower-casing both sides makes the prefix test case-insensitive: C:\PROGRAM
                // FILES\App matches a Program Files folder of C:\Program Files, while a folder
                // under AppData does not.
                string normalizedPath = targetDir.Trim().ToLowerInvariant();
                string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).ToLowerInvariant();
                string programFilesX86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).ToLowerInvariant();

                _installForAllUsers = normalizedPath.StartsWith(programFilesPath) ||
                                      normalizedPath.StartsWith(programFilesX86Path);

                log?.Info($"Install mode detected: InstallForAllUsers={_installForAllUsers}, Path={normalizedPath}");
            }
            catch (Exception ex)
            {
                _installForAllUsers = false;
                log?.Fatal($"Exception in DetectInstallMode msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
            }
        }

        /// <summary>
        /// Returns a path relative to HKEY_LOCAL_MACHINE for all users, or one prefixed with the
        /// current user's SID, which ReadAndStoreInstallationDetails opens under HKEY_USERS; null
        /// when no SID is available.
        /// </summary>
        private string GetTargetRegistryPath(bool installForAllUsers)
        {
            if (installForAllUsers)
            {
                return @"SOFTWARE\EvdezaAssist\Quicksupport";
            }

            string sid = Utils.GetCurrentSID(log);
            if (string.IsNullOrEmpty(sid)) return null;

            return sid + @"\Software\EvdezaAssist\Quicksupport";
        }

        private void ReadAndStoreInstallationDetails()
        {
            try
            {
                string registryPath = GetTargetRegistryPath(_installForAllUsers);
                if (string.IsNullOrEmpty(registryPath)) return;

                RegistryKey root = _installForAllUsers ? Registry.LocalMachine : Registry.Users;

                using (RegistryKey key = root.OpenSubKey(registryPath))
                {
                    if (key == null)
                    {
                        log?.Debug($"Registry key not found: {registryPath}");
                        return;
                    }

                    // A missing or non-string value makes "as string" give null and ends this step
                    // without writing.
                    string rawJson = key.GetValue("InstallationDetailsAsJson") as string;
                    if (string.IsNullOrEmpty(rawJson)) return;

                    log?.Info("Reading installation details from registry");
                    ParseAndWriteRegistry(rawJson, registryPath);
                }
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in ReadAndStoreInstallationDetails: {ex}");
            }
        }

        private void ParseAndWriteRegistry(string rawJson, string registryPath)
        {
            try
            {
                // Every dollar sign is removed before parsing, including any inside values; for
                // example {"$DC":"x"} becomes {"DC":"x"} and is then found under REG_DC.
                string cleanJson = rawJson.Replace("$", string.Empty);

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                var parsedData = serializer.Deserialize<Dictionary<string, object>>(cleanJson);

                RegistryKey root = _installForAllUsers ? Registry.LocalMachine : Registry.Users;

                // Opens the same root and path the JSON was read from, this time writable, so the
                // values land beside InstallationDetailsAsJson.
                using (RegistryKey key = root.CreateSubKey(registryPath))
                {
                    if (key == null)
                    {
                        log?.Error("Failed to create/open registry key.");
                        return;
                    }

                    WriteIfPresent(key, parsedData, REG_QUICK_SUPPORT_TOKEN, REG_QUICK_SUPPORT_TOKEN);
                    WriteIfPresent(key, parsedData, REG_WEB_SERVER, REG_WEB_SERVER);
                    WriteIfPresent(key, parsedData, REG_DC, REG_DC);
                    WriteIfPresent(key, parsedData, REG_PATH_FOR_QUICK_SUPPORT, REG_PATH_FOR_QUICK_SUPPORT);

                    log?.Info("Installation details written to registry");
                }
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in ParseAndWriteRegistry: {ex}");
            }
        }

        private string GetQuickSupportExePath()
        {
            try
            {
                string targetDir = Context?.Parameters["targetdir"];
                if (string.IsNullOrEmpty(targetDir)) return null;

                // Only the fixed executable name directly inside targetdir is looked for; null
                // means not found, no targetdir, or an exception.
                string exePath = Path.Combine(targetDir, Globals.QUICKSUPPORT_EXE_NAME);

                if (File.Exists(exePath))
                {
                    log?.Debug($"QuickSupport EXE found at: {exePath}");
                    return exePath;
                }

                return null;
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in GetQuickSupportExePath msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
                return null;
            }
        }

        private void CreateShortcut()
        {
            try
            {
                string targetDir = Context?.Parameters["targetdir"];
                if (string.IsNullOrEmpty(targetDir))
                {
                    log?.Error("Target directory not found. Cannot create shortcut.");
                    return;
                }

                string desktopPath;

                if (_installForAllUsers)
                {
                    desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                    log?.Debug($"Creating shortcut for all users. Desktop path: {desktopPath}");
                }
                else
                {
                    // For a per-user install the desktop comes from the user's Shell Folders entry
                    // read through the SID-prefixed path, falling back to the desktop of the
                    // account running the installer when that read returns nothing.
                    string shellFoldersPath = Utils.GetCurrentSID(log) + @"\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
                    desktopPath = CRegUtils.RegReadKey(HKMODE.HKCU, shellFoldersPath, "Desktop", log);
                    if (string.IsNullOrEmpty(desktopPath))
                        desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

                    log?.Debug($"Creating shortcut for current user. Desktop path: {desktopPath}");
                }

                bool shortcutCreated = AdminUtils.CreateShortcut(
                    Globals.QUICKSUPPORT_SHORTCUT,
                    desktopPath,
                    targetDir,
                    Globals.QUICKSUPPORT_EXE_NAME,
                    false, // Quicksupport shortcut is not marked as run as administrator
                    log
                );

                // The result is only logged; a failed shortcut does not stop Commit.
                log?.Info($"Shortcut creation result: {shortcutCreated}");
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in CreateShortcut msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
            }
        }

        private bool CreateQuickSupportSchedulerTask(string exePath)
        {
            bool isCreated = false;
            try
            {
                string taskDescription = "Task to update QuickSupport application";
                string arguments = "--update";

                log?.Debug($"Creating scheduler task. Mode: {(_installForAllUsers ? "Admin" : "Standard User")}");

                // All-users installs register the --update task under a service account, per-user
                // installs under the interactive user's token.
                if (_installForAllUsers)
                {
                    // Admin install
                    isCreated = TaskScheduler.CreateSchedulerTaskForAdmin(
                        Globals.QUICKSUPPORT_SCHEDULER_NAME,
                        taskDescription,
                        exePath,
                        arguments,
                        TaskLogonType.ServiceAccount,
                        log
                    );
                }
                else
                {
                    // Standard Install
                    isCreated = TaskScheduler.CreateSchedulerTaskForStdUser(
                        Globals.QUICKSUPPORT_SCHEDULER_NAME,
                        taskDescription,
                        exePath,
                        arguments,
                        TaskLogonType.InteractiveToken,
                        log
                    );
                }

                log?.Info($"Scheduler task creation result: {isCreated}");
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in CreateQuickSupportSchedulerTask msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
            }
            // False when creation failed or threw; Commit ignores the value.
            return isCreated;
        }

        private void WriteIfPresent(
                    RegistryKey registryKey,
                    Dictionary<string, object> jsonData,
                    string jsonKey,
                    string registryValueName)
        {
            // A key missing from the JSON leaves any existing registry value untouched; a JSON
            // null is written as an empty string and other values as their ToString text, e.g. the
            // number 5 as "5".
            if (!jsonData.TryGetValue(jsonKey, out object value))
                return;

            string converted = value?.ToString() ?? string.Empty;

            registryKey.SetValue(registryValueName, converted, RegistryValueKind.String);
        }

        public bool CheckIfQuicksupportIsAlreadyInstalled()
        {
            bool isQuicksuppportIsAlreadyInstalled = false;
            try
            {
                // Only the opposite mode's registry path is checked: an all-users install is
                // blocked by an existing per-user key, a per-user install by an existing
                // machine-wide key.
                isQuicksuppportIsAlreadyInstalled = CheckIfQuicksupportInstalledInMode(!_installForAllUsers);

                if (isQuicksuppportIsAlreadyInstalled)
                {
                    string installType = _installForAllUsers ? "all users" : "current user";
                    log?.Info($"QuickSupport is already installed for {installType}. Installation will be aborted. checkCurrentMode: {_installForAllUsers} checkOppositeMode: {!_installForAllUsers}  ");
                    if (!isSilentInstallation)
                    {
                        MessageBox.Show(Strings.STR14, "Evdeza Assist - QuickSupport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    log?.Info("No existing QuickSupport installation found. Proceeding with installation.");
                }
            }
            catch (Exception ex)
            {
                log?.Fatal($"Exception in CheckIfQuicksupportIsAlreadyInstalled msg:{ex.Message} - exc:{ex.ToString()} - inn_exc:{(ex.InnerException != null ? ex.InnerException.ToString() : "NULL")}");
            }
            // Exceptions are logged and treated as not installed, letting the install continue.
            return isQuicksuppportIsAlreadyInstalled;
        }

        private bool CheckIfQuicksupportInstalledInMode(bool installForAllUsers)
        {
            try
            {
                string registryPath = GetTargetRegistryPath(installForAllUsers);
                // A per-user check with no readable SID reports not installed.
                if (string.IsNullOrEmpty(registryPath))
                    return false;

                bool exists = CRegUtils.RegCheckPathExists(
                    installForAllUsers ? HKMODE.HKLM : HKMODE.HKCU,
                    registryPath,
                    log
                );

                log?.Debug($"Registry check for {(installForAllUsers ? "all users" : "current user")}: {registryPath} - Exists: {exists}");
                return exists;
            }
            catch (Exception ex)
            {
                log?.Error($"Exception checking installation mode: {ex.Message}");
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
#endregion
