/*
 * Tests the AdUtils worker process through the named-pipe protocol its parent uses. Parent opens a
 * SERVER pipe under a unique name, queues every ADUTILIZER message it receives in Acks, and starts
 * AdUtils.exe with -pipe and that name. Send posts one job and waits up to 30 seconds for the
 * reply carrying the same MessageID, whose content only says whether the payload was accepted.
 * Accepted jobs report their results over HTTP to the web server named in command_api_data, which
 * records each request in posts.jsonl. Posted reads those records back by device_id, so every test
 * uses fresh GUIDs. Dispose kills the worker if it is still running and stops the pipe.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AdUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelleDex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The worker mode as its parent drives it: a SERVER pipe, the worker started with -pipe, one
    /// message per job. Needs the directory and web-server stand-ins (stubs/directory,
    /// stubs/web) running, as .ci/run starts them.
    /// </summary>
    [Collection("stand-ins")]
    public class WorkerTests
    {
        /// <summary>
        /// Folder of the local web server: posts.jsonl and the installer zip are read from here.
        /// </summary>
        private static readonly string WebData = Environment.GetEnvironmentVariable("WEB_STANDIN_DATA") ?? "/tmp/web-standin";
        private static readonly string WebServer = "localhost:" + (Environment.GetEnvironmentVariable("WEB_STANDIN_PORT") ?? "8443");
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        private sealed class Parent : IDisposable
        {
            public readonly IPCWrapper Pipe = new IPCWrapper();
            public readonly BlockingCollection<Message> Acks = new BlockingCollection<Message>();
            public readonly Process Worker;

            public Parent()
            {
                string name = "ADUtilizerTest_" + Guid.NewGuid().ToString("N");
                Pipe.ConfigurePipe(IPCPipeType.SERVER, name, 30000, 0x20000, 300);
                // Every ADUTILIZER message from the worker goes to Acks, so Send can take the
                // reply from any thread.
                Pipe.AddCallback(IPCCommandCategory.ADUTILIZER, Acks.Add);
                Pipe.Run();
                // Started only after Run, so the server pipe already exists when the worker
                // connects by name.
                Worker = Process.Start(new ProcessStartInfo(Path.Combine(BaseDir, "AdUtils.exe"), "-pipe " + name) { UseShellExecute = false });
            }

            public string Send(string command, string content)
            {
                var message = new Message { CommandName = IPCCommandCategory.ADUTILIZER, CommandValue = command, MessageContent = content };
                Pipe.Send(message);
                Message ack;
                Assert.True(Acks.TryTake(out ack, 30000), "no ACK for " + command);
                // Checks that the reply belongs to this request, not to an earlier one still in
                // the queue.
                Assert.Equal(message.MessageID, ack.MessageID);
                return ack.MessageContent;
            }

            public void Dispose()
            {
                if (!Worker.HasExited)
                    Worker.Kill();
                Pipe.Stop();
            }
        }

        /// <summary>
        /// The domain credentials block of a job. Only the password differs between jobs.
        /// </summary>
        private static JObject CommandData(string password)
        {
            return JObject.FromObject(new JsonHandler.process_details
            {
                domain_net_bios_name = "CORP", FQDN = "corp.local", domain_controller_name = "dc01.corp.local",
                username = "cn=Administrator,cn=Users,dc=corp,dc=local", password = password, network = (int)EnumDictionary.NetworkType.Domain
            });
        }

        private static JObject ApiData(string deviceId)
        {
            // Tells the worker where to post results. The device_id set here is the key that
            // Posted filters on.
            return JObject.FromObject(new JsonHandler.common_api_data { device_id = deviceId, action_type = "AD_ACTION", web_server = WebServer, uri = "/api/som/action", auth_key = "key" });
        }

        private static string Work(string command, string password, string deviceId)
        {
            // One complete job: command, credentials, where to report, and som_data with the
            // action and domain ids.
            return new JObject { ["command_name"] = command, ["command_data"] = CommandData(password), ["command_api_data"] = ApiData(deviceId), ["som_data"] = new JObject { ["som_action_id"] = command, ["domain_id"] = "domain-1" } }.ToString();
        }

        /// <summary>The actions the web-server stand-in received for this device, waiting for count of them.</summary>
        private static List<JObject> Posted(string deviceId, int count)
        {
            string posts = Path.Combine(WebData, "posts.jsonl");
            for (int i = 0; i < 600; i++)
            {
                // Each line is a record whose "body" is itself a JSON string, so it is parsed
                // twice. The "action" object of each matching body is returned.
                var found = (File.Exists(posts) ? File.ReadAllLines(posts) : new string[0])
                    .Select(line => JObject.Parse((string)JObject.Parse(line)["body"]))
                    .Where(body => (string)body["device_id"] == deviceId).Select(body => (JObject)body["action"]).ToList();
                // Polls up to 60 seconds and returns as soon as at least count results for the
                // device have arrived.
                if (found.Count >= count)
                    return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException("the web-server stand-in did not receive the results for " + deviceId);
        }

        [Fact]
        public void CredentialValidationAndComputerListArePostedAndShutdownEndsTheWorker()
        {
            string device = Guid.NewGuid().ToString();
            using (var parent = new Parent())
            {
                // "accepted" means only that the payload was queued. The credential outcome
                // arrives later through Posted.
                Assert.Equal("ADUtilized accepted", parent.Send("CREDENTIAL_VALIDATION", Work("CREDENTIAL_VALIDATION", "Passw0rd!", device + "-good")));
                Assert.Equal("ADUtilized accepted", parent.Send("CREDENTIAL_VALIDATION", Work("CREDENTIAL_VALIDATION", "wrong", device + "-bad")));
                Assert.Equal("ADUtilized accepted", parent.Send("GET_DOMAIN_COMPUTER_LIST", Work("GET_DOMAIN_COMPUTER_LIST", "Passw0rd!", device + "-list")));

                Assert.True((bool)Posted(device + "-good", 1)[0]["is_success"]);
                JObject bad = Posted(device + "-bad", 1)[0];
                Assert.False((bool)bad["is_success"]);
                Assert.Equal("credential validation failed", (string)bad["error_message"]);
                Assert.Equal((int)EnumDictionary.ErrorCode.CredentialValidationFailure, (int)bad["error_code"]);
                JObject list = Posted(device + "-list", 1)[0];
                Assert.True((bool)list["is_success"]);
                // The reported count must equal the number of computers actually listed.
                Assert.Equal(list["computers"].Count(), (int)list["computers_count"]);
                JToken pc01 = list["computers"].Single(c => (string)c["name"] == "PC01");
                Assert.True(Guid.TryParse((string)pc01["guid"], out _));
                Assert.Equal("Windows 11 Pro", (string)pc01["operating_system"]);

                // SHUTDOWN is sent without waiting for a reply, and the worker must exit within 10
                // seconds.
                parent.Pipe.Send(new Message { CommandName = IPCCommandCategory.ADUTILIZER, CommandValue = "SHUTDOWN" });
                Assert.True(parent.Worker.WaitForExit(10000));
            }
        }

        [Fact]
        public void DeploymentDownloadsTheInstallerAndDeploysEachComputerThroughTheAgent()
        {
            // Removing the extracted installer forces the worker to download it again. The
            // download is checked in the HTTP log below.
            if (Directory.Exists(Path.Combine(BaseDir, "AssistURSInstaller")))
                Directory.Delete(Path.Combine(BaseDir, "AssistURSInstaller"), true);
            File.Delete("/PC01/ADMIN$/ZA_Access.exe");
            string device = Guid.NewGuid().ToString();
            string batch = new JObject
            {
                ["command_name"] = "DO_DEPLOYMENT",
                ["domains"] = new JArray(new JObject
                {
                    ["command_data"] = CommandData("Passw0rd!"),
                    ["som_data"] = new JObject { ["domain_id"] = "domain-1" },
                    ["computers"] = new JArray(new JObject { ["name"] = "PC01", ["guid"] = "{g1}" }, new JObject { ["name"] = "PC02", ["guid"] = "g2" })
                }),
                ["installation_arguments"] = new JObject { ["product_id"] = 7, ["download_url"] = "/installer/AssistURSInstaller.zip" },
                ["command_api_data"] = ApiData(device)
            }.ToString();
            string httpLog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvdezaMeeting", "log", "SOMActionHttp.log");
            // The log's current length is remembered, so only lines written by this run are
            // searched.
            long httpLogStart = File.Exists(httpLog) ? new FileInfo(httpLog).Length : 0;
            using (var parent = new Parent())
            {
                Assert.Equal("ADUtilized accepted", parent.Send("DO_DEPLOYMENT", batch));
                List<JObject> results = Posted(device, 2);
                // Ordinal order puts "g2" before "{g1}", because 'g' sorts before '{'.
                Assert.Equal(new[] { "g2", "{g1}" }, results.Select(r => (string)r["guid"]).OrderBy(g => g, StringComparer.Ordinal));
                Assert.All(results, r => Assert.Equal((int)EnumDictionary.ErrorCode.AssistDistributionAgentDeploymentSuccess, (int)r["error_code"]));
            }
            Assert.True(File.Exists(Path.Combine(BaseDir, "AssistURSInstaller", "VelraVex.exe")));
            Assert.True(File.Exists("/PC01/ADMIN$/ZA_Access.exe"));
            Assert.True(File.Exists("/PC01/ADMIN$/EvdezaAssistAgent.iss"));
            string commands = File.ReadAllText(Path.Combine(BaseDir, "AssistURSInstaller", "agent-commands.log"));
            Assert.Contains(@"\PC02 -u CORP\cn=Administrator", commands);
            // The braced GUID reaches the agent command line unchanged, followed by the web
            // server.
            Assert.Contains("-guid {g1} -wsn " + WebServer + " -productID", commands);
            // Opened with ReadWrite sharing, so it can be read while another writer still holds
            // the log open.
            using (var log = new FileStream(httpLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                log.Seek(httpLogStart, SeekOrigin.Begin);
                Assert.Contains("File Downloaded Successfully | Path : " + Path.Combine(BaseDir, "AssistURSInstaller.zip") + ", StatusCode : OK", new StreamReader(log).ReadToEnd());
            }
        }

        [Fact]
        public void BadPayloadsAreRejectedAndTheWorkerEndsWhenIdleOrGivenNoWork()
        {
            // The idle worker receives no messages, while the other one gets only rejected
            // payloads. Both must exit on their own within the timeouts below.
            using (var idle = new Parent())
            using (var parent = new Parent())
            {
                // Truncated JSON, a null command_api_data and a deployment with no domains are
                // each rejected with their own reason.
                Assert.Equal("ADUtilized rejected: invalid JSON", parent.Send("CREDENTIAL_VALIDATION", "{ \"command_name\": "));
                Assert.Equal("ADUtilized rejected: command_api_data is missing", parent.Send("CREDENTIAL_VALIDATION", "{ \"command_name\": \"CREDENTIAL_VALIDATION\", \"command_api_data\": null }"));
                Assert.Equal("ADUtilized rejected: invalid deployment payload", parent.Send("DO_DEPLOYMENT", "{ \"command_name\": \"DO_DEPLOYMENT\", \"command_api_data\": null }"));

                Assert.True(idle.Worker.WaitForExit(20000), "no work in the startup window");
                Assert.True(parent.Worker.WaitForExit(25000), "idle after work");
            }
        }
    }
}
