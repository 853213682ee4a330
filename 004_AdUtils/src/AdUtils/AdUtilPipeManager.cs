namespace AdUtils
{
    using CSLogger = CSharpUtils.CSLogger;
    using Newtonsoft.Json;
    using System;
    using System.DirectoryServices.AccountManagement;
    using System.Linq;
    using System.Management;
    using System.Text;
    using System.Threading.Tasks;
    using PelleDex;
    using static JsonHandler;
    using static UnattendedMassDeploymentTool.Program;

    internal class AdUtilPipeManager
    {
        //identification of active pipe
        public static IPCWrapper WorkerPipe;

        //signals to main thread that work message is received - changed from WaitHandle.WaitOne() to allow the main thread to keep the application running
        private static System.Threading.ManualResetEventSlim ShutdownEvent = new System.Threading.ManualResetEventSlim(false);
        private static readonly System.Threading.ManualResetEventSlim WorkReceivedEvent = new System.Threading.ManualResetEventSlim(false);

        // if work message isn't received for this amount of time, application ends - added so that the program doesn't become a zombie
        private const int StartupWindowMs = 10_000;

        // after receiving the work message, if no more messages is received in this span, application ends - added to make sure nothing remains open after operations is complete
        private const int WorkerIdleExitMs = 15_000;

        // interval between checks for activeWorkCount - checking if messages are still being processed
        private const int ShutdownPollMs = 1_000;

        /// <summary>
        /// if no new work message is received within this time, application is stopped - added to check for duration of inactivity if all operations are complete
        /// </summary>
        private static long LastWorkReceivedTicks;

        /// <summary>
        /// if this count isn't 0, application isn't stopped - added to check if all operations are complete.
        /// </summary>
        private static int ActiveWorkCount;

        public static void OnIpcMessageReceived(Message message)
        {
            // a SHUTDOWN command asks the worker to stop because all its current operations are completed
            if (string.Equals(message.CommandValue, "SHUTDOWN", StringComparison.OrdinalIgnoreCase))
            {
                Logger.Log.Info("SHUTDOWN received; worker exiting.");
                ShutdownEvent.Set();
                return;
            }

            //updated last work received ticks before starting process - () -  added to change the last work message received time only when we begin to process a new request.
            System.Threading.Interlocked.Exchange(ref LastWorkReceivedTicks, DateTime.UtcNow.Ticks);

            //increes active work count - added to increase counter to indicate the number of active processes and prevent early stop of application (meant to check for inactivity)
            System.Threading.Interlocked.Increment(ref ActiveWorkCount);

            try
            {
                Logger.Log.Info("----------------------------------------------------------------------------");
                Logger.Log.Info(message.MessageID);
                Logger.Log.Info(message.CommandName.ToString());
                Logger.Log.Info(message.CommandValue);
                Logger.Log.Info("----------------------------------------------------------------------------");
                Logger.Log.Debug($"[OnIpcMessageReceived] raw MessageContent len={message.MessageContent?.Length ?? 0}");

                WorkReceivedEvent.Set(); // indication that the worker can exit this wait if no more messages are received in this session in ADUtilized

                if (!JsonHandler.IsValidJson(message.MessageContent))
                {
                    Logger.Log.Info("parsing for input json failed");
                    WorkerPipe?.SendAck(message, "ADUtilized rejected: invalid JSON");
                    return;
                }

                // DO_DEPLOYMENT goes through InstallBatchInputJsonTemplate (one batch for N
                // domains) instead of InputJsonTemplate. Any other command keeps using the
                // single-domain shape.
                if (string.Equals(message.CommandValue, "DO_DEPLOYMENT", StringComparison.OrdinalIgnoreCase))
                {
                    var installBatchData = JsonConvert.DeserializeObject<InstallBatchInputJsonTemplate>(message.MessageContent);
                    if (installBatchData == null || installBatchData.command_api_data == null)
                    {
                        Logger.Log.Error("OnIpcMessageReceived: deployment payload is missing command_api_data");
                        WorkerPipe?.SendAck(message, "ADUtilized rejected: invalid deployment payload");
                        return;
                    }

                    WorkerPipe?.SendAck(message, "ADUtilized accepted");

                    ProcessInstallBatch(message.MessageContent);
                }
                else
                {
                    var inputData = JsonConvert.DeserializeObject<InputJsonTemplate>(message.MessageContent);
                    if (inputData == null || inputData.command_api_data == null)
                    {
                        Logger.Log.Error("OnIpcMessageReceived: command_api_data is missing");
                        WorkerPipe?.SendAck(message, "ADUtilized rejected: command_api_data is missing");
                        return;
                    }

                    // Diagnostics: show what the received command actually carried.
                    Logger.Log.Debug($"[OnIpcMessageReceived] command_name={inputData.command_name}");
                    if (inputData.som_data != null)
                    {
                        Logger.Log.Debug($"[OnIpcMessageReceived] som_data: som_action_id={inputData.som_data.som_action_id} domain_id={inputData.som_data.domain_id}");
                    }

                    if (inputData.command_data != null)
                    {
                        Logger.Log.Debug($"[OnIpcMessageReceived] command_data received (network={inputData.command_data.network})");
                    }

                    if (inputData.command_api_data != null)
                    {
                        Logger.Log.Debug($"[OnIpcMessageReceived] command_api_data: action_type={inputData.command_api_data.action_type}");
                    }

                    WorkerPipe?.SendAck(message, "ADUtilized accepted");

                    var actionResult = ADOpManager.DoADAction(inputData.command_data, inputData.command_name, inputData.som_data);
                    Logger.Log.Debug($"[OnIpcMessageReceived] DoADAction result: {actionResult}");
                    inputData.command_api_data.action = actionResult;

                    UnattendedMassDeploymentTool.ADUtilsServerDataPostHandler.DoSOMActionAPIPost(inputData.command_api_data);
                }

                Logger.Log.Info($"AD Actions command json length : {message.MessageContent.Length}");
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occured while OnIpcMessageReceived : {ex.Message}");
            }
            finally
            {
                // decrement active work count - added to decrement count to indicate one process is complete
                System.Threading.Interlocked.Decrement(ref ActiveWorkCount);
            }
        }

        /// <summary>
        /// Multi-domain install batch. Domains are handled one after another; the computers of
        /// each domain are deployed in parallel (up to 4 at a time). Per-computer exceptions are
        /// caught and reported to the server so a single bad device never kills the whole batch.
        /// </summary>
        private static void ProcessInstallBatch(string messageContent)
        {
            Logger.Log.Debug($"[ProcessInstallBatch] raw messageContent len={messageContent?.Length ?? 0}");

            var batch = JsonConvert.DeserializeObject<InstallBatchInputJsonTemplate>(messageContent);
            if (batch == null)
            {
                Logger.Log.Error("ProcessInstallBatch: batch payload is missing");
                return;
            }

            // Diagnostics.
            if (batch.command_api_data != null)
            {
                Logger.Log.Debug($"[ProcessInstallBatch] command_api_data: web_server={batch.command_api_data.web_server}");
            }
            if (batch.installation_arguments != null)
            {
                Logger.Log.Debug($"[ProcessInstallBatch] installation_arguments: product_id={batch.installation_arguments.product_id}");
            }
            var domainIdx = 0;
            foreach (var d in batch.domains ?? Enumerable.Empty<install_domain_batch>())
            {
                if (d != null)
                {
                    Logger.Log.Debug($"[ProcessInstallBatch] domain[{domainIdx}] domain_id={d.som_data?.domain_id ?? ""} computers={d.computers?.Count ?? 0}");
                    domainIdx++;
                }
            }

            // The installer is not shipped with the worker. When the server sends a relative
            // `download_url` in installation_arguments, the worker downloads it over HTTPS
            // ("https://" + server + url) and unzips it into AssistURSInstaller\. If it is already
            // present the download is skipped, so subsequent batches reuse the cached copy.
            var downloadUrl = batch.installation_arguments?.download_url ?? "";
            var downloadServer = batch.command_api_data?.web_server ?? "";
            if (!InstallerUpgrader.EnsureInstallerAvailable(downloadUrl, downloadServer))
            {
                Logger.Log.Error("ProcessInstallBatch: installer not available, aborting batch.");
                foreach (var domain in batch.domains ?? Enumerable.Empty<install_domain_batch>())
                {
                    if (domain == null) continue;
                    var domainIdFail = domain.som_data?.domain_id ?? "";
                    foreach (var computerFail in domain.computers ?? Enumerable.Empty<install_computer_target>())
                    {
                        if (computerFail == null) continue;
                        PostFailureResponse(batch.command_api_data, domainIdFail, computerFail.name, computerFail.guid,
                            "ProcessInstallBatch: installer-unavailable failure");
                    }
                }
                return;
            }

            // Base every installer file on the worker's own folder, regardless of the working
            // directory it was launched from. BaseDirectory usually ends with '\', so it is
            // trimmed before combining.
            var baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
            var exeInstallerPath = System.IO.Path.Combine(baseDir, "AssistURSInstaller", "VelraVex.exe");
            var issFilePath = System.IO.Path.Combine(baseDir, "Resource", "Tools", EnumDictionary.EvdezaAssistAgentIss);
            var assistDistributionAgentPath = System.IO.Path.Combine(baseDir, "AssistURSInstaller", EnumDictionary.AssistDistributionAgentExe);
            var unattendedDeviceRegister = batch.installation_arguments?.unattended_device_register ?? "";
            var productId = batch.installation_arguments?.product_id ?? 0;
            var webServer = batch.command_api_data?.web_server ?? "";

            foreach (var domain in batch.domains ?? Enumerable.Empty<install_domain_batch>())
            {
                if (domain == null) continue;

                Parallel.ForEach(domain.computers ?? Enumerable.Empty<install_computer_target>(), new ParallelOptions { MaxDegreeOfParallelism = 4 }, computer =>
                {
                    try
                    {
                        if (computer == null) return;

                        var processDetails = domain.command_data == null
                            ? new process_details()
                            : (process_details)domain.command_data.Clone();
                        processDetails.remote_pc_name = computer.name;
                        processDetails.exe_installer_source_file_path = exeInstallerPath;
                        processDetails.iss_source_file_path = issFilePath;
                        processDetails.AssistDistributionAgent_binary_file_path = assistDistributionAgentPath;
                        // the full installer argument string for this machine
                        processDetails.parameterized_installation_args = BuildInstallerArgs(
                            computer.guid, unattendedDeviceRegister, webServer, productId);

                        var somData = new som_input_json_template
                        {
                            som_action_id = "INSTALL_UNINSTALL_URS",
                            domain_id = domain.som_data?.domain_id ?? "",
                            name = computer.name,
                            guid = computer.guid,
                        };

                        var result = ADOpManager.DoADAction(processDetails, "DO_DEPLOYMENT", somData);

                        var apiData = CloneApiData(batch.command_api_data);
                        apiData.action = result;
                        UnattendedMassDeploymentTool.ADUtilsServerDataPostHandler.DoSOMActionAPIPost(apiData);
                    }
                    catch (Exception perComputerEx)
                    {
                        var name = computer?.name ?? "";
                        Logger.Log.Error($"ProcessInstallBatch: exception for computer {name} - {perComputerEx.Message}");
                        var domainId = domain.som_data?.domain_id ?? "";
                        PostFailureResponse(batch.command_api_data, domainId, name, computer?.guid ?? "",
                            $"ProcessInstallBatch: failure for computer {name}");
                    }
                });
            }
        }

        private static void PostFailureResponse(common_api_data batchApiData, string domainId, string computerName, string computerGuid, string logContext)
        {
            try
            {
                var somData = new som_input_json_template
                {
                    som_action_id = "INSTALL_UNINSTALL_URS",
                    domain_id = domainId,
                    name = computerName,
                    guid = computerGuid,
                };
                var failed = JsonHandler.BuildInstallAgentResponse(EnumDictionary.ErrorCode.UnknownFailure, somData);
                var apiData = CloneApiData(batchApiData);
                apiData.action = failed;
                UnattendedMassDeploymentTool.ADUtilsServerDataPostHandler.DoSOMActionAPIPost(apiData);
            }
            catch (Exception postEx)
            {
                Logger.Log.Error($"{logContext} - {postEx.Message}");
            }
        }

        /// <summary>
        /// Composes the -param quoted string the worker hands to the installer process.
        /// Base: `-silent -src BULK_DEPLOYMENT` (+ `-unattended_device_register &lt;value&gt;` when the
        /// batch supplied one), then `-guid &lt;computerGuid&gt;`, `-wsn &lt;webServer&gt;` and
        /// `-productID &lt;productId&gt;`, with the closing quote appended.
        /// </summary>
        static string BuildInstallerArgs(string computerGuid, string unattendedDeviceRegister, string webServer, int productId)
        {
            var argBuilder = new StringBuilder();
            argBuilder.Append(" -param \"-silent");
            argBuilder.Append(" -src BULK_DEPLOYMENT ");
            if (!string.IsNullOrEmpty(unattendedDeviceRegister))
            {
                argBuilder.Append(" -unattended_device_register ");
                argBuilder.Append(unattendedDeviceRegister);
            }
            argBuilder.Append(" -guid ");
            argBuilder.Append(computerGuid);
            argBuilder.Append(" -wsn ");
            argBuilder.Append(webServer);
            argBuilder.Append(" -productID ");
            argBuilder.Append(productId);
            argBuilder.Append("\"");
            return argBuilder.ToString();
        }

        static common_api_data CloneApiData(common_api_data source)
        {
            return new common_api_data
            {
                device_id = source.device_id,
                action_type = source.action_type,
                web_server = source.web_server,
                uri = source.uri,
                auth_key = source.auth_key,
            };
        }

        public static void PrepIPCLogger()
        {
            //self.log location
            string logFilePath = Environment.UserName.Equals("SYSTEM", StringComparison.OrdinalIgnoreCase)
                ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvdezaMeeting\\log\\ADUtilizerIPC.log")
                : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvdezaMeeting\\log\\ADUtilizerIPC.log");

            //ensure that logging directory is present
            var dir = System.IO.Path.GetDirectoryName(logFilePath);
            if (!string.IsNullOrEmpty(dir))
                System.IO.Directory.CreateDirectory(dir);

            //clean up files bigger than 2MB
            var fileInfo = new System.IO.FileInfo(logFilePath);
            if (fileInfo.Exists && fileInfo.Length > 2097152)
            {
                fileInfo.Open(System.IO.FileMode.Truncate).Dispose();
            }

            // setup the logger
            CSLogger.Logger.LogToConsole = false;
            CSLogger.Logger.IgnoreDebug = true;
            CSLogger.Logger.Start(fileInfo);
        }

        public static void InitiateAdUtil(string pipeName)
        {
            PrepIPCLogger();

            Logger.Log.Info($"pipe_name : {pipeName}");

            //create a new instance as ADUtilizer worker is yetto reserve its named pipe
            WorkerPipe = new IPCWrapper();

            // configure pipe as client to make sure it connects to the parent created named pipe instead of creating one for itself
            WorkerPipe.ConfigurePipe(IPCPipeType.CLIENT, pipeName, StartupWindowMs, 0x20000, 300);

            // we only receive ADUtilizer communications
            WorkerPipe.AddCallback(IPCCommandCategory.ADUTILIZER, OnIpcMessageReceived);

            //informing for debug purpose
            Logger.Log.Info("-----------------------------------------------------------------------------------------------------------------------------------------------");

            //run the IPC instance
            WorkerPipe.Run();

            Logger.Log.Info($"Worker running - waiting for work message (startup window: {StartupWindowMs / 1000}s).");

            //wait for a message, but stop if nothing arrives within the startup window
            if (WorkReceivedEvent.Wait(StartupWindowMs))
            {
                Logger.Log.Info("Work message received - waiting for SHUTDOWN or idle exit.");

                bool shutdownRequested = false;

                //after new messages stop arriving, wait a bit, then check again
                while (true)
                {
                    // check for a SHUTDOWN signal least every 1s
                    if (ShutdownEvent.Wait(ShutdownPollMs))
                    {
                        Logger.Log.Info("SHUTDOWN received; worker exiting.");
                        shutdownRequested = true;
                        break;
                    }

                    // get the last work message receive time
                    long lastTicks = System.Threading.Interlocked.Read(ref LastWorkReceivedTicks);
                    if (lastTicks > 0)
                    {
                        // compare current time with last work message received time
                        long idleMs = (DateTime.UtcNow.Ticks - lastTicks) / TimeSpan.TicksPerMillisecond;

                        //if no messages are currently being processed and last job was processed a "WorkerIdleExitMs" ago - end application
                        if (System.Threading.Volatile.Read(ref ActiveWorkCount) == 0 && idleMs >= WorkerIdleExitMs)
                        {
                            break;
                        }
                    }
                }

                if (!shutdownRequested)
                {
                    Logger.Log.Info($"No new work for {WorkerIdleExitMs} ms and no active tasks; worker exiting.");
                }
            }
            else
            {
                Logger.Log.Info($"No work message received in {StartupWindowMs / 1000}s startup window; worker exiting.");
            }

            Logger.Log.Info("-----------------------------------------------------------------------------------------------------------------------------------------------");

            //stop the client pipe
            WorkerPipe?.Stop();
        }
    }
}
