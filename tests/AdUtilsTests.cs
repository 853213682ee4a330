/*
 * Exercises parts of the deployment tool that need no domain: reading settings appended to a
 * file's tail, building responses from error codes, validating JSON, refusing AD actions on a
 * workgroup network, and the server-side list of computers with their deployment statuses. Each
 * test builds its own inputs, so the tests share nothing. Within the last test the order of calls
 * matters, because the same availability query gives different answers on two consecutive calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text;
using AdUtils;
using UnattendedMassDeploymentTool;
using Xunit;

namespace Tests
{
    public class AdUtilsTests
    {
        [Fact]
        public void ConfDetailExtractorReadsTheSettingsAppendedToTheFileTail()
        {
            string path = Path.GetTempFileName();
            string settings = "unattended_device_register:REG-1\nWebServer:localhost:8443\nsrc:BULK\nBytesToRead:";
            byte[] body = Encoding.ASCII.GetBytes(new string('x', 500) + "\n");
            // The count covers the settings block including its own last line.
            string tail = settings + (settings.Length + 3);
            File.WriteAllBytes(path, body);
            File.AppendAllText(path, tail);

            var extractor = new ConfDetailExtractor(path);
            Assert.True(extractor.startConfDetailExtraction());
            Assert.Equal("REG-1", extractor.cxUDR);
            Assert.Equal("localhost:8443", extractor.cxWebServer);
            Assert.Equal("BULK", extractor.cxSrc);

            // Overwriting the file with text that has no settings tail must make extraction report
            // false, not fail.
            File.WriteAllText(path, "no settings here\n");
            Assert.False(new ConfDetailExtractor(path).startConfDetailExtraction());
        }
    
        [Fact]
        public void ResponsesTakeTheTableTextAndSuccessFromTheErrorCode()
        {
            // The code is 13 and the message comes from the table when no message is passed. A
            // second argument replaces the table text, while is_success still follows the error
            // code.
            var ok = JsonHandler.BuildResponse(EnumDictionary.ErrorCode.GuidFindSuccess);
            Assert.True(ok.is_success);
            Assert.Equal(13, ok.response_code);
            Assert.Equal("machine guid found successfully", ok.response_message);
            var custom = JsonHandler.BuildResponse(EnumDictionary.ErrorCode.GuidFindFailure, "no such machine");
            Assert.False(custom.is_success);
            Assert.Equal("no such machine", custom.response_message);

            var som = new JsonHandler.som_input_json_template { som_action_id = "a", name = "PC01", guid = "g" };
            // installation_status is 1 for the deployment success code and 0 for the failure code.
            // error_code carries the numeric code (9 here), and identifying fields such as name
            // are copied from the som input.
            var installed = JsonHandler.BuildInstallAgentResponse(EnumDictionary.ErrorCode.WmiDeploymentSuccess, som);
            Assert.Equal(1, installed.installation_status);
            Assert.Equal(9, installed.error_code);
            var failed = JsonHandler.BuildInstallAgentResponse(EnumDictionary.ErrorCode.WmiDeploymentFailure, som, "custom");
            Assert.Equal(0, failed.installation_status);
            Assert.Equal("custom", failed.error_message);
            Assert.Equal("PC01", failed.name);
        }

        [Fact]
        public void JsonIsValidatedBeforeUse()
        {
            // Whitespace and truncated JSON are refused. A bare number is accepted, so any JSON
            // value passes, not only objects.
            Assert.False(JsonHandler.IsValidJson("  "));
            Assert.False(JsonHandler.IsValidJson("{ \"a\": "));
            Assert.True(JsonHandler.IsValidJson("42"));
            Assert.True(JsonHandler.IsValidJson("{ \"a\": [1] }"));
        }

        [Fact]
        public void ActionsOutsideADomainNetworkAndUnknownCommandsAreRefused()
        {
            var som = new JsonHandler.som_input_json_template { som_action_id = "a", domain_id = "d" };
            // A workgroup network makes every AD action fail. Each command returns its own
            // response type, which the casts rely on. An unknown command still yields a
            // credential-validation response whose message names the command.
            var workgroup = new JsonHandler.process_details { network = (int)EnumDictionary.NetworkType.Workgroup };
            var deploy = (JsonHandler.install_agent_json_response_template)ADOpManager.DoADAction(workgroup, "DO_DEPLOYMENT", som);
            Assert.Equal((int)EnumDictionary.ErrorCode.InvalidActionForNetworkType, deploy.error_code);
            var list = (JsonHandler.fetch_machine_details_json_response_temple)ADOpManager.DoADAction(workgroup, "GET_DOMAIN_COMPUTER_LIST", som);
            Assert.Equal("invalid action for this type of network", list.error_message);
            Assert.Equal((int)EnumDictionary.ErrorCode.InvalidActionForNetworkType, list.error_code);
            var credentials = (JsonHandler.credential_validation_json_response_template)ADOpManager.DoADAction(workgroup, "CREDENTIAL_VALIDATION", som);
            Assert.False(credentials.is_success);
            var unknown = (JsonHandler.credential_validation_json_response_template)ADOpManager.DoADAction(workgroup, "REBOOT", som);
            Assert.Equal("Unknown command name: REBOOT", unknown.error_message);
        }
    
        [Fact]
        public void ComputerAvailabilityDependsOnTheStoredStatusAndTheFormat()
        {
            var server = new app_server_interface();
            var stored = new List<computer> { new computer("A", "D"), new computer("B", "D"), new computer("C", "E"), new computer("F", "D") };
            stored[0].set_deployment_status("Yet to deploy", "");
            stored[1].set_deployment_status("Deployment Failed", "x");
            stored[2].set_deployment_status("Deployment Success", "");
            stored[3].set_deployment_status("Failed to reach", "");
            server.add_computer_wishlist(stored);

            // Z is not in the stored list and is offered as checked. C, already deployed
            // successfully, is unchecked for "deploy". A, yet to deploy, is first indeterminate
            // and then checked on an identical call, so the result depends on earlier calls.
            Assert.Equal(CheckState.Checked, server.is_computer_available("Z", "deploy"));
            Assert.Equal(CheckState.Unchecked, server.is_computer_available("C", "deploy"));
            Assert.Equal(CheckState.Indeterminate, server.is_computer_available("A", "deploy"));
            Assert.Equal(CheckState.Checked, server.is_computer_available("A", "deploy"));
            // With the "Yet to deploy" format, the failed B is unchecked and F, which could not be
            // reached, is indeterminate.
            Assert.Equal(CheckState.Unchecked, server.is_computer_available("B", "Yet to deploy"));
            Assert.Equal(CheckState.Indeterminate, server.is_computer_available("F", "Yet to deploy"));

            // Statuses are keyed by both name and domain, so B in domain E has no status and gives
            // "". Removing domain D drops A, B and F, leaving only C.
            server.update_deployment_status("B", "D", "Deployment Success", "ok");
            Assert.Equal("Deployment Success", server.get_previous_deployment_status("B", "D"));
            Assert.Equal("", server.get_previous_deployment_status("B", "E"));
            server.remove_computers_of_domain("D");
            Assert.Equal(1, server.get_computers_count());
        }
    }
}
