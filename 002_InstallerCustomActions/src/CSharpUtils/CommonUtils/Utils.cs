/*
 * Cleanup helpers for the installer. They stop processes and services, delete files, folders and
 * folder contents, and read the user SID, the local app data path and an install marker. Most of
 * them catch exceptions and report them to the optional logger instead of throwing, so one failing
 * step does not stop the caller. Methods that return a value give null or false on failure.
 * DeleteDirectoryFiles sends each entry to DeleteDirectory or DeleteFiles, so the same logging
 * applies to each removal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using CSharpUtils.CSLogger;
using Microsoft.Win32;

namespace CSharpUtils.CommonUtils
{
    public static class Utils
    {
        /// <summary>
        /// Only the presence of this key is tested, by IsRemoteSupportInstalled; no values under it
        /// are read.
        /// </summary>
        private const string RS_UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EvdezaMeetingRemoteSupport";

        /// <summary>
        /// Kills every process of that executable name (".exe" may be given or not).
        /// </summary>
        public static void KillProcess(string exeName, ILogger log)
        {
            // GetProcessesByName wants the name without an extension, so "Connect.exe" and
            // "Connect" match the same processes.
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)))
            {
                try
                {
                    process.Kill();
                    // Waits at most 5 seconds for the process to end before logging it.
                    process.WaitForExit(5000);
                    log?.Info($"Process killed: {exeName} ({process.Id})");
                }
                catch (Exception ex)
                {
                    // A failure on one process is logged, and the loop goes on to the next.
                    log?.Error($"KillProcess {exeName} ({process.Id}) failed: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Kills the processes of that name together with the processes they started.
        /// </summary>
        public static void KillProcessTree(string name, ILogger log)
        {
            try
            {
                // Unlike KillProcess, name must be given without ".exe", because the suffix is
                // appended here. /T extends the kill to child processes, and /F forces it.
                using (Process taskkill = Process.Start(new ProcessStartInfo("taskkill", $"/F /T /IM \"{name}.exe\"") { UseShellExecute = false, CreateNoWindow = true }))
                {
                    taskkill.WaitForExit();
                    // The exit code is only logged; the method returns nothing either way.
                    log?.Info($"KillProcessTree {name}: exit code {taskkill.ExitCode}");
                }
            }
            catch (Exception ex)
            {
                log?.Error($"KillProcessTree {name} failed: {ex.Message}");
            }
        }

        public static void DeleteFiles(string path, ILogger log)
        {
            try
            {
                // A missing file is skipped, so calling this twice has no further effect.
                if (File.Exists(path))
                {
                    File.Delete(path);
                    log?.Info($"File deleted: {path}");
                }
            }
            catch (Exception ex)
            {
                log?.Error($"DeleteFiles {path} failed: {ex.Message}");
            }
        }

        public static void DeleteDirectory(string path, ILogger log)
        {
            try
            {
                // A null, empty or missing path does nothing. Passing true to Delete removes the
                // contents recursively.
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    log?.Info($"Directory deleted: {path}");
                }
            }
            catch (Exception ex)
            {
                log?.Error($"DeleteDirectory {path} failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Deletes the files and folders inside path, but keeps those whose name contains one of
        /// the exceptional keywords (case-insensitive).
        /// </summary>
        public static void DeleteDirectoryFiles(string path, List<string> exceptionalFiles, ILogger log)
        {
            // A missing directory returns before any listing is attempted.
            if (!Directory.Exists(path))
                return;
            foreach (string entry in Directory.GetFileSystemEntries(path))
            {
                string name = Path.GetFileName(entry);
                // A keyword matches anywhere in the name. For example, "log" keeps both "log" and
                // "Setup.LOG.txt". An empty keyword matches every name, so everything is kept.
                if (exceptionalFiles.Any(keyword => name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    log?.Debug($"Kept: {entry}");
                    continue;
                }
                // A subfolder whose own name matches no keyword is removed whole, including any
                // matching names inside it.
                if (Directory.Exists(entry))
                    DeleteDirectory(entry, log);
                else
                    DeleteFiles(entry, log);
            }
        }

        /// <summary>
        /// Stops and deletes the Windows service whose image is directory\exeName.
        /// </summary>
        public static void DeleteService(string exeName, string directory, ILogger log)
        {
            // Services are matched by their registered ImagePath, not by service name.
            string image = Path.Combine(directory, exeName);
            ServiceController[] services;
            try
            {
                // If the services cannot be listed, nothing can be matched, so the method logs and
                // returns.
                services = ServiceController.GetServices();
            }
            catch (Exception ex)
            {
                log?.Error($"DeleteService {exeName}: services cannot be listed: {ex.Message}");
                return;
            }
            foreach (ServiceController service in services)
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + service.ServiceName))
                    {
                        string imagePath = key?.GetValue("ImagePath") as string;
                        // A substring match allows quotes and arguments around the path. For
                        // example, "\"C:\\App\\svc.exe\" -run" contains C:\App\svc.exe.
                        if (imagePath == null || imagePath.IndexOf(image, StringComparison.OrdinalIgnoreCase) < 0)
                            continue;
                    }
                    // A running service is stopped and given up to 30 seconds. A timeout throws,
                    // so that service is logged as failed and not deleted.
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                    // Deletion goes through sc.exe, and the method waits for it to finish before
                    // logging.
                    using (Process sc = Process.Start(new ProcessStartInfo("sc.exe", $"delete \"{service.ServiceName}\"") { UseShellExecute = false, CreateNoWindow = true }))
                    {
                        sc.WaitForExit();
                    }
                    log?.Info($"Service deleted: {service.ServiceName}");
                }
                catch (Exception ex)
                {
                    log?.Error($"DeleteService {service.ServiceName} failed: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// The SID of the user running the installer, or null when it cannot be read. Under Mono,
        /// which has no Windows SIDs, a Unix user gets the "Unix user" SID S-1-22-1-&lt;uid&gt;
        /// (its token is the uid).
        /// </summary>
        public static string GetCurrentSID(ILogger log)
        {
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                // Type.GetType("Mono.Runtime") is non-null only under Mono. Elsewhere the SID
                // string comes from the identity's User, and a failure to read it gives null
                // through the catch.
                return Type.GetType("Mono.Runtime") == null ? identity.User.Value : "S-1-22-1-" + identity.Token;
            }
            catch (Exception ex)
            {
                log?.Error($"GetCurrentSID failed: {ex.Message}");
                return null;
            }
        }

        public static string GetLocalAppDataPath(ILogger log)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            log?.Debug($"Local app data path: {path}");
            return path;
        }

        /// <summary>
        /// True when the remote support product is installed on its own (it has an uninstall entry).
        /// </summary>
        public static bool IsRemoteSupportInstalled(ILogger log)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RS_UNINSTALL_KEY))
                {
                    // Only the key's existence counts. Both a missing key and a read error give
                    // false.
                    return key != null;
                }
            }
            catch (Exception ex)
            {
                log?.Error($"IsRemoteSupportInstalled failed: {ex.Message}");
                return false;
            }
        }
    }
}
