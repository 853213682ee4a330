/*
 * Exercises the installer custom actions against a temporary target folder the way the installer
 * host would, then checks the log, registry values, desktop shortcut and scheduled-task XML they
 * leave behind. Each test builds the actions through Actions, which gives each call a fresh
 * instance and InstallContext, and then calls Install, Commit or Uninstall. The constructor
 * creates the target folder holding a QuickSupport.exe file and makes the desktop folder the
 * working directory. Dispose restores the working directory and deletes both registry keys, so the
 * next test does not find an existing install. The task XML sits in one machine-wide folder shared
 * by every test, so a test that reads it relies on its own Commit having just written it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using CSharpUtils.CommonUtils;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the custom actions as the installer host does: a Context with the /name=value
    /// parameters, then Install, Commit or Uninstall. Under Mono every target folder counts as an
    /// all-users install (ProgramFiles is empty there).
    /// </summary>
    public class InstallerCustomActionsTests : IDisposable
    {
        private const string MachineKey = @"SOFTWARE\EvdezaAssist\Quicksupport";
        /// <summary>
        /// Key under HKEY_USERS for the current user's SID. Install treats its existence as an
        /// existing install and throws.
        /// </summary>
        private readonly string userKey = Utils.GetCurrentSID(null) + @"\Software\EvdezaAssist\Quicksupport";
        /// <summary>
        /// A new GUID per test class instance, and xUnit builds one instance per test, so tests
        /// never share a folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string target;
        private readonly string desktop;
        /// <summary>
        /// Captured during field initialisation, which runs before the constructor changes the
        /// working directory.
        /// </summary>
        private readonly string savedDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// Commit and the scheduler-task method write the task definition here. The test reads the
        /// file instead of asking the task scheduler.
        /// </summary>
        private static readonly string TaskFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TaskScheduler", "EvdezaAssistQuickSupportUpdate.xml");

        public InstallerCustomActionsTests()
        {
            target = Path.Combine(root, "target");
            desktop = Path.Combine(root, "desktop");
            Directory.CreateDirectory(target);
            Directory.CreateDirectory(desktop);
            // Commit creates the scheduler task only while this exe exists, as the second Commit
            // in the commit test shows.
            File.WriteAllText(Path.Combine(target, "QuickSupport.exe"), "placeholder");
            // The all-users desktop folder is empty under Mono, so the shortcut lands in the working folder.
            Environment.CurrentDirectory = desktop;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = savedDirectory;
            // With false as the second argument, a key that was never created is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(MachineKey, false);
            Registry.Users.DeleteSubKeyTree(userKey, false);
        }

        /// <summary>
        /// Every call returns a new instance, so no state carries over between Install, Commit and
        /// Uninstall. The extra parameters are added after the three defaults, and targetdir always
        /// points at this test's folder.
        /// </summary>
        private InstallerCustomActions.InstallerCustomActions Actions(params string[] extra)
        {
            var parameters = new List<string> { "targetdir=" + target, "UILevel=2", "AUTO_LAUNCH=0" };
            parameters.AddRange(extra);
            return new InstallerCustomActions.InstallerCustomActions { Context = new InstallContext(null, parameters.ToArray()) };
        }

        [Fact]
        public void InstallLogsAndRefusesWhenAlreadyInstalled()
        {
            // No registry key exists yet, so Install only logs. The log file is shared across
            // runs, so the check looks for the line with Contains.
            Actions().Install(new Hashtable());
            string log = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvdezaAssist", "QuickSupportLogs", "QuickSupportInstaller.log"));
            Assert.Contains("Install started. InstallForAllUsers = True", log);

            // Once the per-user key exists, a second Install must refuse with an InstallException.
            Registry.Users.CreateSubKey(userKey).Dispose();
            var ex = Assert.Throws<InstallException>(() => Actions().Install(new Hashtable()));
            Assert.Contains("already installed", ex.Message);
        }

        [Fact]
        public void CommitWritesRegistryShortcutAndAdminTaskAndSkipsWithoutTheExe()
        {
            // Seeds the JSON that Commit splits into separate registry values. The token contains
            // a "$", and the assertion below expects it stored as "tok".
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MachineKey))
                key.SetValue("InstallationDetailsAsJson", "{\"QuickSupportToken\":\"t$ok\",\"WebServer\":\"localhost:8443\",\"DC\":\"us\",\"other\":\"x\"}");

            Actions().Commit(new Hashtable());

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(MachineKey))
            {
                Assert.Equal("tok", key.GetValue("QuickSupportToken"));
                Assert.Equal("localhost:8443", key.GetValue("WebServer"));
                Assert.Equal("us", key.GetValue("DC"));
                // Commit is not expected to write this value in this setup.
                Assert.Null(key.GetValue("pathForQuickSupport"));
            }
            // The shortcut appears under desktop only because the constructor made it the working
            // directory.
            Assert.True(File.Exists(Path.Combine(desktop, "Evdeza Assist QuickSupport.lnk")));
            string task = File.ReadAllText(TaskFile);
            // Under Mono, installs count as all-users, so the task is expected to run as a service
            // account with the exe path and --update.
            Assert.Contains("<LogonType>ServiceAccount</LogonType>", task);
            Assert.Contains("<Command>" + Path.Combine(target, "QuickSupport.exe") + "</Command>", task);
            Assert.Contains("<Arguments>--update</Arguments>", task);

            // Removing the task file and the exe, then committing again, shows that Commit skips
            // the task when the exe is missing.
            File.Delete(TaskFile);
            File.Delete(Path.Combine(target, "QuickSupport.exe"));
            Actions().Commit(new Hashtable());
            Assert.False(File.Exists(TaskFile));
        }

        [Fact]
        public void UninstallRemovesTaskShortcutFilesAndRegistryKeys()
        {
            // Commit creates the task file, and the machine key is created so that Uninstall has a
            // key to remove.
            Actions().Commit(new Hashtable());
            Registry.LocalMachine.CreateSubKey(MachineKey).Dispose();
            Assert.True(File.Exists(TaskFile));

            Actions().Uninstall(new Hashtable());

            Assert.False(File.Exists(TaskFile));
            // Uninstall removes the whole target folder, the exe included.
            Assert.False(Directory.Exists(target));
            Assert.Null(Registry.LocalMachine.OpenSubKey(MachineKey));
        }

        [Fact]
        public void PerUserInstallRegistersTheTaskForTheUserWithAnInteractiveToken()
        {
            var actions = Actions();
            // Mono always takes the all-users path, so reflection clears the private flag and
            // calls the private task method directly with the exe path to reach the per-user
            // branch.
            typeof(InstallerCustomActions.InstallerCustomActions).GetField("_installForAllUsers", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(actions, false);
            typeof(InstallerCustomActions.InstallerCustomActions).GetMethod("CreateQuickSupportSchedulerTask", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(actions, new object[] { Path.Combine(target, "QuickSupport.exe") });
            string task = File.ReadAllText(TaskFile);
            Assert.Contains("<LogonType>InteractiveToken</LogonType>", task);
            Assert.Contains("<RunLevel>LUA</RunLevel>", task);
            Assert.Contains("<UserId>" + Environment.UserDomainName + "\\" + Environment.UserName + "</UserId>", task);
        }

        [Fact]
        public void DeleteDirectoryFilesKeepsTheExceptionalEntries()
        {
            Directory.CreateDirectory(Path.Combine(root, "data", "UnAttendedConfig"));
            File.WriteAllText(Path.Combine(root, "data", "session.log"), "");
            File.WriteAllText(Path.Combine(root, "data", "cache.bin"), "");
            Directory.CreateDirectory(Path.Combine(root, "data", "temp"));
            // Entries whose names match the exception list survive. Here UnAttendedConfig and
            // session.log stay, while cache.bin and the temp folder are removed.
            Utils.DeleteDirectoryFiles(Path.Combine(root, "data"), new List<string> { "UnAttended", "log" }, null);
            string[] left = Array.ConvertAll(Directory.GetFileSystemEntries(Path.Combine(root, "data")), Path.GetFileName);
            // The enumeration order is not fixed, so an ordinal sort makes the array comparison
            // deterministic.
            Array.Sort(left, StringComparer.Ordinal);
            Assert.Equal(new[] { "UnAttendedConfig", "session.log" }, left);
        }
    }
}
