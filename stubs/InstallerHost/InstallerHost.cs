// STAND-IN for the Windows Installer as the host of installer custom actions: it loads the
// assembly, and for each [RunInstaller(true)] class runs Install then Commit (or Uninstall with
// /u), handing on "/name=value" arguments as the Context parameters the way the installer does.
// Usage: InstallerHost.exe [/u] [/name=value ...] <assembly> (the assembly comes last)
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

internal static class InstallerHost
{
    private static int Main(string[] args)
    {
        bool uninstall = args.Any(a => a == "/u" || a == "/uninstall");
        // Mono's InstallContext keeps a leading "/" in the parameter names, so it is taken off here.
        string[] parameters = args.Where(a => a.StartsWith("/") && a.Contains("=")).Select(a => a.Substring(1)).ToArray();
        string path = args.LastOrDefault();
        if (path == null || path == "/u" || path.Contains("="))
        {
            Console.WriteLine("usage: InstallerHost.exe [/u] [/name=value ...] <assembly>");
            return 2;
        }
        var context = new InstallContext(null, parameters);
        // Mono's InstallContext lower-cases the values too; the Windows Installer hands them on as given.
        foreach (string parameter in parameters)
            context.Parameters[parameter.Substring(0, parameter.IndexOf('='))] = parameter.Substring(parameter.IndexOf('=') + 1);
        foreach (Type type in Assembly.LoadFrom(path).GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t)
            && t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(r => r.RunInstaller)))
        {
            var installer = (Installer)Activator.CreateInstance(type);
            installer.Context = context;
            var state = new Hashtable();
            try
            {
                if (uninstall)
                {
                    installer.Uninstall(state);
                    Console.WriteLine("{0}: Uninstall done", type.FullName);
                }
                else
                {
                    installer.Install(state);
                    installer.Commit(state);
                    Console.WriteLine("{0}: Install and Commit done", type.FullName);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}: {1}: {2}", type.FullName, ex.GetType().Name, ex.Message);
                return 1;
            }
        }
        return 0;
    }
}
