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
        // Several agents may run at once (one per computer): one that finds the log locked waits its turn,
        // and each writes at the end as it finds it once it holds the lock.
        byte[] line = System.Text.Encoding.UTF8.GetBytes(DateTime.Now.ToString("s") + " " + commandLine + Environment.NewLine);
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                using (var stream = new FileStream(log, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                    stream.Lock(0, 1);
                    stream.Seek(0, SeekOrigin.End);
                    stream.Write(line, 0, line.Length);
                    stream.Flush();
                    stream.Unlock(0, 1);
                }
                break;
            }
            catch (IOException) when (attempt < 100)
            {
                System.Threading.Thread.Sleep(20);
            }
        }
        Console.WriteLine("agent stand-in: " + commandLine);
        return 0;
    }
}
