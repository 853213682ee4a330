// STAND-IN for the parent application of the deployment worker: it opens the SERVER end of a
// named pipe with the same PelleDex.IPCWrapper, starts the worker with "-pipe <name>", sends one
// ADUTILIZER message per "<command value>:<json file>" argument, prints each ACK, waits the given
// seconds for the work to finish, then sends SHUTDOWN and waits for the worker to end.
// Usage: ParentHost.exe [-wait <seconds>] <worker exe> <COMMAND:file.json>...
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PelleDex;

internal static class ParentHost
{
    private static int Main(string[] args)
    {
        int waitSeconds = 10;
        if (args.Length > 1 && args[0] == "-wait")
        {
            waitSeconds = int.Parse(args[1]);
            args = args.Skip(2).ToArray();
        }
        if (args.Length < 1)
        {
            Console.WriteLine("usage: ParentHost.exe [-wait <seconds>] <worker exe> <COMMAND:file.json>...");
            return 2;
        }
        string pipeName = "ADUtilizer_" + Guid.NewGuid().ToString("N");
        var acks = new CountdownEvent(args.Length - 1);
        var pipe = new IPCWrapper();
        pipe.ConfigurePipe(IPCPipeType.SERVER, pipeName, 30000, 0x20000, 300);
        pipe.AddCallback(IPCCommandCategory.ADUTILIZER, message =>
        {
            Console.WriteLine("ACK for {0} ({1}): {2}", message.MessageID, message.CommandValue, message.MessageContent);
            acks.Signal();
        });
        pipe.Run();

        Process worker = Process.Start(new ProcessStartInfo(Path.GetFullPath(args[0]), "-pipe " + pipeName) { UseShellExecute = false });
        foreach (string work in args.Skip(1))
        {
            int colon = work.IndexOf(':');
            var message = new Message
            {
                CommandName = IPCCommandCategory.ADUTILIZER,
                CommandValue = work.Substring(0, colon),
                MessageContent = File.ReadAllText(work.Substring(colon + 1))
            };
            pipe.Send(message);
            Console.WriteLine("Sent {0} ({1})", message.MessageID, message.CommandValue);
        }
        if (!acks.Wait(TimeSpan.FromSeconds(30)))
            Console.WriteLine("Not every message was acknowledged.");

        if (!worker.WaitForExit(waitSeconds * 1000))
        {
            pipe.Send(new Message { CommandName = IPCCommandCategory.ADUTILIZER, CommandValue = "SHUTDOWN" });
            Console.WriteLine("Sent SHUTDOWN");
            worker.WaitForExit();
        }
        Console.WriteLine("Worker exited with code {0}", worker.ExitCode);
        pipe.Stop();
        return worker.ExitCode;
    }
}
