/*
 * Registers daily tasks in the root folder of the Windows Task Scheduler, and deletes them by
 * name, through the Task Scheduler library. Both public creators go through CreateTask and differ
 * only in the account and run level they pass. Each task runs exePath with its arguments once a
 * day, in exePath's own folder. The methods catch exceptions, log them and return false, and a
 * repeat registration replaces the existing task of that name.
 */
using System;
using System.IO;
using CSharpUtils.CSLogger;
using Microsoft.Win32.TaskScheduler;

namespace CSharpUtils.SchedulerUtils
{
    /// <summary>
    /// Windows Task Scheduler tasks that run a program daily with an argument. An all-users
    /// install registers the task for the SYSTEM account at the highest run level; a per-user
    /// install registers it for the installing user.
    /// </summary>
    public static class TaskScheduler
    {
        public static bool CreateSchedulerTaskForAdmin(string taskName, string description, string exePath, string arguments, TaskLogonType logonType, ILogger log)
        {
            return CreateTask(taskName, description, exePath, arguments, logonType, "SYSTEM", TaskRunLevel.Highest, log);
        }

        public static bool CreateSchedulerTaskForStdUser(string taskName, string description, string exePath, string arguments, TaskLogonType logonType, ILogger log)
        {
            // The account is the current process user, written as DOMAIN\name. LUA runs the task
            // without elevation.
            return CreateTask(taskName, description, exePath, arguments, logonType, Environment.UserDomainName + "\\" + Environment.UserName, TaskRunLevel.LUA, log);
        }

        public static bool DeleteSchedulerTask(string taskName, ILogger log)
        {
            try
            {
                using (TaskService service = new TaskService())
                {
                    // A task that does not exist counts as deleted, so this can be called
                    // unconditionally.
                    if (service.GetTask(taskName) == null)
                        return true;
                    // The false argument keeps DeleteTask from throwing if the task has vanished
                    // since the check above.
                    service.RootFolder.DeleteTask(taskName, false);
                    log?.Info($"Scheduler task deleted: {taskName}");
                    return true;
                }
            }
            catch (Exception ex)
            {
                log?.Error($"DeleteSchedulerTask {taskName} failed: {ex.Message}");
                return false;
            }
        }

        private static bool CreateTask(string taskName, string description, string exePath, string arguments, TaskLogonType logonType, string userId, TaskRunLevel runLevel, ILogger log)
        {
            try
            {
                using (TaskService service = new TaskService())
                {
                    TaskDefinition definition = service.NewTask();
                    definition.RegistrationInfo.Description = description;
                    definition.Principal.UserId = userId;
                    definition.Principal.LogonType = logonType;
                    definition.Principal.RunLevel = runLevel;
                    // A DaysInterval of 1 fires the task every day.
                    definition.Triggers.Add(new DailyTrigger { DaysInterval = 1 });
                    // The working directory is the executable's folder, so relative paths used by
                    // the program resolve next to it.
                    definition.Actions.Add(new ExecAction(exePath, arguments, Path.GetDirectoryName(exePath)));
                    // The account and logon type are given again at registration, with a null
                    // password. CreateOrUpdate replaces any task of the same name.
                    service.RootFolder.RegisterTaskDefinition(taskName, definition, TaskCreation.CreateOrUpdate, userId, null, logonType);
                    log?.Info($"Scheduler task registered: {taskName} ({userId}, {logonType})");
                    return true;
                }
            }
            catch (Exception ex)
            {
                log?.Error($"Scheduler task {taskName} failed: {ex.Message}");
                return false;
            }
        }
    }
}
