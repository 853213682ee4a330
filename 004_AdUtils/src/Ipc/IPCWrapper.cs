/*
 * Carries Message objects both ways over one named pipe as length-delimited Ipc.IPCMessage
 * protobufs. ConfigurePipe must come before Run, which opens the pipe and starts a reader thread
 * and a writer thread. Send and SendAck only queue a converted message, and the writer drains that
 * queue once the connected event is set. The reader turns each incoming protobuf back into a
 * Message and runs the callback registered for its category. Stop closes the queue, gives the
 * writer up to the timeout, then disposes the pipe.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using static UnattendedMassDeploymentTool.Program;

namespace PelleDex
{
    /// <summary>
    /// One message on the pipe, carried as an Ipc.IPCMessage. For an ACK, MessageID is the id of
    /// the acknowledged message and MessageContent the acknowledgement text.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Each new Message gets a fresh GUID. An ACK carries its own new id on the wire, but the
        /// reader reports AckForMsgId instead, so handlers see the id of the acknowledged message.
        /// </summary>
        public string MessageID { get; set; } = Guid.NewGuid().ToString();
        public IPCCommandCategory CommandName { get; set; }
        public string CommandValue { get; set; } = "";
        public string MessageContent { get; set; } = "";
        public IPCMessageType MessageType { get; set; } = IPCMessageType.COMMAND;
    }

    /// <summary>
    /// A named pipe end, server or client, that writes queued messages as length-delimited
    /// Ipc.IPCMessage protobufs and hands each message read to the callback of its category.
    /// </summary>
    public class IPCWrapper
    {
        private IPCPipeType pipeType;
        private string pipeName;
        private int timeoutMs;
        private int bufferSize;
        private PipeStream pipe;
        /// <summary>
        /// Bounded by maxQueuedMessages: Send blocks while that many messages wait unsent, and it
        /// throws once Stop has called CompleteAdding.
        /// </summary>
        private BlockingCollection<Ipc.IPCMessage> outgoing;
        private readonly ConcurrentDictionary<IPCCommandCategory, Action<Message>> callbacks = new ConcurrentDictionary<IPCCommandCategory, Action<Message>>();
        /// <summary>
        /// Stop joins the writer only when this is set. Before a connection the writer is still
        /// blocked on Wait, so a join would only use up the timeout.
        /// </summary>
        private readonly ManualResetEventSlim connected = new ManualResetEventSlim(false);
        private Thread writer;

        public void ConfigurePipe(IPCPipeType type, string name, int timeoutMs, int bufferSize, int maxQueuedMessages)
        {
            pipeType = type;
            pipeName = name;
            this.timeoutMs = timeoutMs;
            this.bufferSize = bufferSize;
            outgoing = new BlockingCollection<Ipc.IPCMessage>(maxQueuedMessages);
        }

        public void AddCallback(IPCCommandCategory category, Action<Message> callback)
        {
            // There is one callback per category, and adding again for the same category replaces
            // the earlier one.
            callbacks[category] = callback;
        }

        /// <summary>
        /// Creates (server) or opens (client) the pipe and starts the reader and writer threads.
        /// The server waits for its client in the background; the client connects within the
        /// configured timeout.
        /// </summary>
        public void Run()
        {
            if (pipeType == IPCPipeType.SERVER)
            {
                // Allows a single server instance, so only one client can use this pipe name.
                var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, bufferSize, bufferSize);
                pipe = server;
                // WaitForConnection blocks, so it runs on its own thread and Run returns at once.
                // If it fails, the event is never set and the writer never leaves its wait.
                new Thread(() =>
                {
                    try { server.WaitForConnection(); }
                    catch (Exception ex) { Logger.Log.Error($"IPC: wait for connection failed: {ex.Message}"); return; }
                    connected.Set();
                    ReadLoop();
                }) { IsBackground = true }.Start();
            }
            else
            {
                var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                // Throws TimeoutException if no server answers within timeoutMs, before any thread
                // has been started.
                client.Connect(timeoutMs);
                pipe = client;
                connected.Set();
                new Thread(ReadLoop) { IsBackground = true }.Start();
            }
            writer = new Thread(WriteLoop) { IsBackground = true };
            writer.Start();
        }

        public void Send(Message message)
        {
            outgoing.Add(ToIpcMessage(message));
        }

        public void SendAck(Message message, string text)
        {
            // Repeating the original category makes the receiver route the ACK to that same
            // category's callback.
            var ack = ToIpcMessage(new Message { CommandName = message.CommandName, CommandValue = message.CommandValue, MessageContent = text, MessageType = IPCMessageType.ACK });
            ack.Ack = true;
            ack.AckForEvent = message.CommandValue ?? "";
            ack.AckForMsgId = message.MessageID ?? "";
            outgoing.Add(ack);
        }

        /// <summary>
        /// Enums are cast by number, so the local and protobuf enum members must keep matching
        /// values. Null text becomes empty bytes.
        /// </summary>
        private static Ipc.IPCMessage ToIpcMessage(Message message)
        {
            return new Ipc.IPCMessage
            {
                MessageId = message.MessageID,
                MessageContent = ByteString.CopyFrom(message.MessageContent ?? "", Encoding.UTF8),
                MessageType = (Ipc.IPCMessageType)message.MessageType,
                Cmd = new Ipc.IPCCommand { CommandCategory = (Ipc.IPCCommandCategory)message.CommandName, CommandVal = message.CommandValue ?? "" },
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
        }

        /// <summary>
        /// Sends what is still queued, then closes the pipe.
        /// </summary>
        public void Stop()
        {
            outgoing?.CompleteAdding();
            if (connected.IsSet)
                writer?.Join(timeoutMs);
            pipe?.Dispose();
        }

        private void WriteLoop()
        {
            try
            {
                connected.Wait();
                // Blocks while the queue is empty and ends only after CompleteAdding, once every
                // queued message has been written.
                foreach (var message in outgoing.GetConsumingEnumerable())
                {
                    // The length prefix lets ParseDelimitedFrom on the other end find where each
                    // message stops, and Flush sends it at once.
                    message.WriteDelimitedTo(pipe);
                    pipe.Flush();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"IPC: write failed: {ex.Message}");
            }
        }

        private void ReadLoop()
        {
            try
            {
                while (pipe.IsConnected)
                {
                    var received = Ipc.IPCMessage.Parser.ParseDelimitedFrom(pipe);
                    var message = new Message
                    {
                        MessageID = received.Ack ? received.AckForMsgId : received.MessageId,
                        CommandName = (IPCCommandCategory)(received.Cmd?.CommandCategory ?? Ipc.IPCCommandCategory.CategoryDefault),
                        CommandValue = received.Cmd?.CommandVal ?? "",
                        MessageContent = received.MessageContent.ToStringUtf8(),
                        MessageType = (IPCMessageType)received.MessageType
                    };
                    // Callbacks run on the thread pool, so reading continues and messages may be
                    // handled concurrently and out of order.
                    if (callbacks.TryGetValue(message.CommandName, out var callback))
                        Task.Run(() => callback(message));
                    else
                        Logger.Log.Info($"IPC: no callback for category {message.CommandName}");
                }
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidProtocolBufferException || ex is ObjectDisposedException)
            {
                Logger.Log.Info($"IPC: pipe closed: {ex.Message}");
            }
        }
    }
}
