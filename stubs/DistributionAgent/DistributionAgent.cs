// STAND-IN for the distribution agent that runs a command on a remote PC
// (agent \\host -u user -p password -s cmd.exe /c "command"). The remote PCs are not here: it
// records the command line it was given, one line per call, in agent-commands.log beside itself,
// and exits 0.
using System;
using System.IO;

internal static class DistributionAgent
{
    private static int Main()
    {
        string commandLine = Environment.CommandLine;
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "agent-commands.log");
        // Several agents may run at once (one per computer), so the log is shared for writing.
        using (var stream = new FileStream(log, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
        using (var writer = new StreamWriter(stream))
            writer.WriteLine(DateTime.Now.ToString("s") + " " + commandLine);
        Console.WriteLine("agent stand-in: " + commandLine);
        return 0;
    }
}
