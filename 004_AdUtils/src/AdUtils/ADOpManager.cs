/*
 * Routes one named Active Directory command to the matching DllGateInterOp operation and returns
 * its response object, which the pipe handler attaches as the action of the API data it posts back
 * to the server. Each command runs only when the process details describe a domain network.
 * Otherwise a response carrying InvalidActionForNetworkType is built. Deployment tries WMI first
 * and falls back to the distribution agent, so the returned response describes the last attempt
 * made.
 */
namespace AdUtils
{
    using CSharpUtils;
    using Newtonsoft.Json;
    using System.DirectoryServices;
    using System.DirectoryServices.AccountManagement;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.Web;
    using System.Web.Util;
    using static EnumDictionary;
    using static JsonHandler;
    using static UnattendedMassDeploymentTool.Program;

    public class ADOpManager
    {
        /// <summary>
        /// The return type is object because each command yields a different response template.
        /// commandName is matched case-sensitively, so "do_deployment" falls to the default branch.
        /// </summary>
        public static object DoADAction(process_details commandData, string commandName, som_input_json_template somData)
        {
            // the process details containd necessary data op operation.

            switch (commandName)
            {
                case "CREDENTIAL_VALIDATION":
                    {
                        Logger.Log.Info("CREDENTIAL_VALIDATION");

                        if (commandData.network == (int)NetworkType.Domain)
                        {
                            return DllGateInterOp.CredentialAuthentication(commandData, somData);
                        }
                        // Breaking out of the switch here is the only way to reach the closing
                        // return, which reports InvalidActionForNetworkType for a credential check
                        // on a non-domain network.
                        break;
                    }

                case "DO_DEPLOYMENT":
                    {
                        Logger.Log.Info("DO_DEPLOYMENT");
                        if (commandData.network == (int)NetworkType.Domain)
                        {
                            install_agent_json_response_template networkPCInstallationResonse;
                            // Both interop calls always assign the out response. When WMI fails,
                            // the fallback overwrites it, so the value returned below reflects the
                            // distribution agent attempt, whether it succeeded or failed.
                            if (DllGateInterOp.InterOpWMIRemoteDeployment(commandData, somData, out networkPCInstallationResonse))
                            {
                                Logger.Log.Info("Deployment success via WMI");
                            }
                            else
                            {
                                //if WMI install fails try installation using the AssistDistributionAgent
                                Logger.Log.Info("WMI Deployment failed");
                                if (DllGateInterOp.InterOpAssistDistributionAgentRemoteDeployment(commandData, somData, out networkPCInstallationResonse))
                                {
                                    Logger.Log.Info("Deployment success via AssistDistributionAgent");
                                }
                                else
                                {
                                    Logger.Log.Info("AssistDistributionAgent Deployment failed");
                                }

                            }
                            return networkPCInstallationResonse;
                        }
                        else
                            //deployment is not supported on non-network machines
                            return JsonHandler.BuildInstallAgentResponse(ErrorCode.InvalidActionForNetworkType, somData);

                    }

                case "GET_DOMAIN_COMPUTER_LIST":
                    {
                        Logger.Log.Info("GET_DOMAIN_COMPUTER_LIST");

                        if (commandData.network == (int)NetworkType.Domain)
                        {
                            // The domain controller is checked up front, so an unreachable
                            // controller yields TargetMachineNotReachable in the fetch-computers
                            // shape without calling into the interop layer.
                            if (ADActionUtil.PingMachine(commandData.domain_controller_name))
                            {
                                return DllGateInterOp.FetchDomainPcs(commandData, somData);
                            }
                            else
                            {
                                return JsonHandler.BuildFetchComputersResponse(ErrorCode.TargetMachineNotReachable, somData);
                            }

                        }
                        else
                        {
                            return JsonHandler.BuildFetchComputersResponse(ErrorCode.InvalidActionForNetworkType, somData);
                        }
                    }

                default:
                    Logger.Log.Info($"Unknown command name : {commandName}");
                    // An unrecognised command is answered with a credential-validation-shaped
                    // response that carries UnknownFailure and the offending command name in its
                    // message.
                    return JsonHandler.BuildCredentialValidationResponse(ErrorCode.UnknownFailure, somData, $"Unknown command name: {commandName}");
            }

            return JsonHandler.BuildCredentialValidationResponse(ErrorCode.InvalidActionForNetworkType, somData);
        }
    }
}
