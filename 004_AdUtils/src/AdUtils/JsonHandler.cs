/*
 * Checks text for JSON well-formedness and defines the classes that incoming commands are
 * deserialized into and that outgoing results are serialized from. A request arrives as
 * InputJsonTemplate or InstallBatchInputJsonTemplate, and its som_data carries the identifiers
 * that the Build methods copy back into a response. Each builder derives is_success from
 * EnumDictionary.SuccessErrorCodes and takes its text from EnumDictionary.ErrorDescriptions unless
 * a non-empty custom message is passed. The builders hold no state of their own and share only
 * those static tables and the program logger.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AdUtils
{
    public class JsonHandler
    {
        public static bool IsValidJson(string jsonString)
        {
            // Null, empty or whitespace-only input is rejected before any parsing and without a
            // log entry.
            if (string.IsNullOrWhiteSpace(jsonString))
            {
                return false;
            }

            // Any single JSON token counts as valid, so a bare number or quoted string passes as
            // well as an object or array; the parsed result is discarded.
            try
            {
                JToken.Parse(jsonString);
                return true;
            }
            catch (JsonReaderException ex)
            {
                // JsonReaderException derives from JsonException, so it has to be caught first.
                // Syntax errors are logged here at Info level with the line and position where
                // reading stopped.
                UnattendedMassDeploymentTool.Program.Logger.Log.Info($"JSON parsing error: {ex.Message}");
                UnattendedMassDeploymentTool.Program.Logger.Log.Info($"Line number: {ex.LineNumber}");
                UnattendedMassDeploymentTool.Program.Logger.Log.Info($"Line position: {ex.LinePosition}");
                UnattendedMassDeploymentTool.Program.Logger.Log.Info($"Stack Trace: {ex.StackTrace}");
                return false;
            }
            catch (JsonException ex)
            {
                // Other Json.NET exceptions are logged at Error level. Exceptions outside
                // JsonException are not caught and reach the caller.
                UnattendedMassDeploymentTool.Program.Logger.Log.Error($"JSON parsing error: {ex.Message}");
                UnattendedMassDeploymentTool.Program.Logger.Log.Error($"Stack Trace: {ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// Carries the per-domain or per-machine identifiers of a request, which the builders copy
        /// into responses. The initializers keep string fields non-null when the JSON omits them.
        /// </summary>
        public class som_input_json_template
        {
            public string som_action_id { get; set; } = "";
            public string domain_id { get; set; } = "";
            public bool is_success { get; set; }
            public int error_code { get; set; }
            public string error_message { get; set; } = "";
            public string domain_guid { get; set; } = "";
            public string domain_name { get; set; } = "";

            public int computers_count { get; set; }

            public List<DomainDeviceDetail> computers { get; set; } = new List<DomainDeviceDetail>();

            public string name { get; set; } = "";
            public string guid { get; set; } = "";

            public int installation_status { get; set; }
        }

        public class credential_validation_json_response_template
        {
            public bool is_success { get; set; }
            public int error_code { get; set; }
            public string som_action_id { get; set; } = "";
            public string domain_id { get; set; } = "";
            public string error_message { get; set; } = "";
            public string domain_guid { get; set; } = "";
        }

        public class fetch_machine_details_json_response_temple
        {
            public bool is_success { get; set; }
            public int error_code { get; set; }
            public string som_action_id { get; set; } = "";
            public string domain_id { get; set; } = "";
            public string error_message { get; set; } = "";
            public string domain_guid { get; set; } = "";
            public string domain_name { get; set; } = "";
            public int computers_count { get; set; }
            /// <summary>
            /// Unlike the other list properties, this one has no initializer, so it stays null
            /// unless set, as BuildFetchComputersResponse does from the request.
            /// </summary>
            public List<DomainDeviceDetail> computers { get; set; }
        }

        public class install_agent_json_response_template
        {
            public bool is_success { get; set; }
            public int error_code { get; set; }
            public string som_action_id { get; set; } = "";
            public string error_message { get; set; } = "";

            public string name { get; set; } = "";
            public string guid { get; set; } = "";

            public int installation_status { get; set; }
        }

        /// <summary>
        /// Because action is typed object, Json.NET fills it with whatever token the input holds,
        /// such as a JObject or a plain value.
        /// </summary>
        public class common_api_data
        {
            public object action { get; set; }
            public string device_id { get; set; } = "";
            public string action_type { get; set; } = "";
            public string web_server { get; set; } = "";
            public string uri { get; set; } = "";
            public string auth_key { get; set; } = "";
        }

        /// <summary>
        /// The nested parts are created up front, so a request that leaves out command_data,
        /// command_api_data or som_data still yields non-null objects. An explicit null in the JSON
        /// replaces them with null.
        /// </summary>
        public class InputJsonTemplate
        {
            public string command_name { get; set; } = "";
            public process_details command_data { get; set; } = new process_details();
            public common_api_data command_api_data { get; set; } = new common_api_data();
            public som_input_json_template som_data { get; set; } = new som_input_json_template();
        }

        public class install_computer_target
        {
            public string name { get; set; } = "";
            public string guid { get; set; } = "";
        }

        public class install_domain_batch
        {
            public process_details command_data { get; set; } = new process_details();
            public som_input_json_template som_data { get; set; } = new som_input_json_template();
            public List<install_computer_target> computers { get; set; } = new List<install_computer_target>();
        }

        public class installation_arguments_template
        {
            public int product_id { get; set; }
            public string za_access_version { get; set; } = "";
            public string download_url { get; set; } = "";
            public string download_url_7z { get; set; } = "";
            public string unattended_device_register { get; set; } = "";
        }

        /// <summary>
        /// In the batch form, each entry in domains brings its own credentials, identifiers and
        /// target computers, while installation_arguments and command_api_data are given once for
        /// the whole batch.
        /// </summary>
        public class InstallBatchInputJsonTemplate
        {
            public string command_name { get; set; } = "";
            public List<install_domain_batch> domains { get; set; } = new List<install_domain_batch>();
            public installation_arguments_template installation_arguments { get; set; } = new installation_arguments_template();
            public common_api_data command_api_data { get; set; } = new common_api_data();
        }

        public class Command_Json_Template
        {
            public int commandCategory { get; set; }
            public string commandVal { get; set; } = "";
        }

        public class Message_Json_Template
        {
            public int messageLength { get; set; }
            public string messageID { get; set; } = "";
            public int messageType { get; set; }
            public string messageContent { get; set; } = "";
            /// <summary>
            /// cmd has no initializer and stays null when the message omits it.
            /// </summary>
            public Command_Json_Template cmd { get; set; }
            public string ackForEvent { get; set; } = "";
            public bool ack { get; set; }
            public long timestamp { get; set; }
        }

        public class ResponseJson
        {
            public int response_code { get; set; }
            public bool is_success { get; set; }
            public string response_message { get; set; } = "";
        }

        public static ResponseJson BuildResponse(EnumDictionary.ErrorCode errorCode, string response = "")
        {
            ResponseJson responseJson;
            // An empty string selects the stock description, and any other text, even whitespace,
            // is sent as is; a null argument is not empty and becomes a null message. Example:
            // BuildResponse(ErrorCode.JsonParsingFailed) gives response_code 1, message "Json
            // parsing failed" and is_success false.
            if (response == "")
            {
                responseJson = new ResponseJson
                {
                    response_code = (int)errorCode,
                    response_message = EnumDictionary.ErrorDescriptions[errorCode],
                    is_success = EnumDictionary.SuccessErrorCodes.Contains(errorCode)
                };
            }
            else
            {
                responseJson = new ResponseJson
                {
                    response_code = (int)errorCode,
                    response_message = response,
                    is_success = EnumDictionary.SuccessErrorCodes.Contains(errorCode)
                };
            }

            UnattendedMassDeploymentTool.Program.Logger.Log.Info(
                $"reponse ready : is_success={responseJson.is_success}, response_code={responseJson.response_code}");
            return responseJson;
        }

        public static credential_validation_json_response_template BuildCredentialValidationResponse(
            EnumDictionary.ErrorCode errorCode, som_input_json_template somData, string customErrorMessage = "")
        {
            credential_validation_json_response_template responseJson = new credential_validation_json_response_template();
            // somData must be non-null because its fields are read directly. Only the action and
            // domain identifiers are copied, not names or computers.
            responseJson.som_action_id = somData.som_action_id;
            responseJson.domain_id = somData.domain_id;
            responseJson.is_success = EnumDictionary.SuccessErrorCodes.Contains(errorCode);
            responseJson.error_code = (int)errorCode;
            // domain_guid is set to empty here whatever the request holds.
            responseJson.domain_guid = "";

            if (customErrorMessage == "")
            {
                responseJson.error_message = EnumDictionary.ErrorDescriptions[errorCode];
            }
            else
            {
                responseJson.error_message = customErrorMessage;
            }

            UnattendedMassDeploymentTool.Program.Logger.Log.Info(
                $"reponse ready : is_success={responseJson.is_success}, domain_id={responseJson.domain_id}");
            return responseJson;
        }

        public static fetch_machine_details_json_response_temple BuildFetchComputersResponse(
            EnumDictionary.ErrorCode errorCode, som_input_json_template somData, string customErrorMessage = "")
        {
            fetch_machine_details_json_response_temple responseJson =
                new fetch_machine_details_json_response_temple();
            responseJson.som_action_id = somData.som_action_id;
            responseJson.domain_id = somData.domain_id;
            // A null domain name or GUID becomes an empty string. computers, however, is assigned
            // by reference, so the response shares the request's list object and is null if that
            // is null.
            responseJson.domain_name = somData.domain_name ?? "";
            responseJson.computers_count = somData.computers_count;
            responseJson.is_success = EnumDictionary.SuccessErrorCodes.Contains(errorCode);
            responseJson.error_code = (int)errorCode;
            responseJson.domain_guid = somData.domain_guid ?? "";
            responseJson.computers = somData.computers;

            if (customErrorMessage == "")
            {
                responseJson.error_message = EnumDictionary.ErrorDescriptions[errorCode];
            }
            else
            {
                responseJson.error_message = customErrorMessage;
            }

            // Returns without writing a log line, unlike the other builders.
            return responseJson;
        }

        public static install_agent_json_response_template BuildInstallAgentResponse(
            EnumDictionary.ErrorCode errorCode, som_input_json_template somData, string customErrorMessage = "")
        {
            install_agent_json_response_template responseJson = new install_agent_json_response_template();
            responseJson.som_action_id = somData.som_action_id;
            // name and guid are copied without null checks, so a null in the request stays null in
            // the response.
            responseJson.name = somData.name;
            responseJson.guid = somData.guid;
            responseJson.is_success = EnumDictionary.SuccessErrorCodes.Contains(errorCode);
            // installation_status mirrors success as 1 or 0. For example,
            // AssistDistributionAgentDeploymentSuccess (11) gives 1 and
            // AssistDistributionAgentDeploymentFailure (12) gives 0.
            responseJson.installation_status = responseJson.is_success ? 1 : 0;
            responseJson.error_code = (int)errorCode;

            if (customErrorMessage == "")
            {
                responseJson.error_message = EnumDictionary.ErrorDescriptions[errorCode];
            }
            else
            {
                responseJson.error_message = customErrorMessage;
            }

            UnattendedMassDeploymentTool.Program.Logger.Log.Info(
                $"reponse ready : is_success={responseJson.is_success}, name={responseJson.name}");
            return responseJson;
        }

        /// <summary>
        /// Per-request connection and installer settings; network is a plain int here, not a
        /// NetworkType value.
        /// </summary>
        public class process_details
        {
            public string domain_net_bios_name { get; set; } = "";
            public string machine_name { get; set; } = "";
            public string username { get; set; } = "";
            public string password { get; set; } = "";
            public string FQDN { get; set; } = "";
            public string domain_controller_name { get; set; } = "";
            public string remote_pc_name { get; set; } = "";
            public int network { get; set; }
            public string exe_installer_source_file_path { get; set; } = "";
            public string iss_source_file_path { get; set; } = "";
            public string AssistDistributionAgent_binary_file_path { get; set; } = "";
            public string parameterized_installation_args { get; set; } = "";

            /// <summary>
            /// Copies all twelve properties into a new instance, and since each is a string or an
            /// int, the copy shares no mutable state with the original. The return type is object,
            /// so callers must cast the result back to process_details.
            /// </summary>
            public object Clone()
            {
                process_details clonedDetails = new process_details
                {
                    domain_controller_name = this.domain_controller_name,
                    domain_net_bios_name = this.domain_net_bios_name,
                    machine_name = this.machine_name,
                    username = this.username,
                    password = this.password,
                    FQDN = this.FQDN,
                    remote_pc_name = this.remote_pc_name,
                    network = this.network,
                    exe_installer_source_file_path = this.exe_installer_source_file_path,
                    iss_source_file_path = this.iss_source_file_path,
                    AssistDistributionAgent_binary_file_path = this.AssistDistributionAgent_binary_file_path,
                    parameterized_installation_args = this.parameterized_installation_args
                };

                return clonedDetails;
            }
        }


        public class DomainDeviceDetail
        {
            /// <summary>
            /// JsonProperty maps these properties to the keys name, guid and operating_system, so
            /// the C# property names never appear in the JSON.
            /// </summary>
            [JsonProperty("name")] public string machine_name { get; set; } = "";

            [JsonProperty("guid")] public string machine_GUID { get; set; } = "";

            [JsonProperty("operating_system")] public string machine_OS { get; set; } = "";
        }

        public class DomainDetails
        {
            public bool is_domain { get; set; }
            public string name { get; set; } = "";
            public string AD_domain_name { get; set; } = "";
            public string DC_name { get; set; } = "";
            public string domain_guid { get; set; } = "";

            /// <summary>
            /// With no arguments, the instance describes a non-domain machine: AD_domain_name is
            /// WORKGROUP and is_domain is false.
            /// </summary>
            public DomainDetails(string name = "", string adDomainName = "WORKGROUP", string dcName = "",
                string domainGuid = "", bool isDomain = false)
            {
                this.name = name;
                this.AD_domain_name = adDomainName;
                this.DC_name = dcName;
                this.domain_guid = domainGuid;
                this.is_domain = isDomain;
            }
        }
    }
}
