/*
 * Performs the domain operations behind each command: credential checks, listing domain computers,
 * remote installer deployment by WMI or by the distribution agent, and lookups of the local domain
 * and of a machine GUID. Most methods first ping the domain controller, and deployments also ping
 * the target PC, so an unreachable host becomes TargetMachineNotReachable. The work is delegated
 * to ADActionUtil as short-circuited steps in a fixed order. The resulting ErrorCode is wrapped by
 * JsonHandler into the response shape the caller returns.
 */
using AdUtils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Management;
using static AdUtils.EnumDictionary;
using static AdUtils.JsonHandler;
using static UnattendedMassDeploymentTool.Program;

namespace AdUtils
{
    internal class DllGateInterOp
    {
        /// <summary>
        /// This is the fallback path: the installer and its .iss file are copied to the target's
        /// ADMIN$ share, then the distribution agent is asked to run the installer. The out
        /// response is assigned on every path, and the method returns true only when the final code
        /// appears in SuccessErrorCodes.
        /// </summary>
        public static bool InterOpAssistDistributionAgentRemoteDeployment(process_details processDetails, som_input_json_template somData, out install_agent_json_response_template installationResponse)
        {
            ErrorCode installationRetFlag = ErrorCode.UnknownFailure;

            if (ADActionUtil.PingMachine(processDetails.domain_controller_name) && ADActionUtil.PingMachine(processDetails.remote_pc_name))
            {
                // the distribution agent receives the password encrypted with the master key (first 32 bytes key, next 16 bytes IV)
                ulong[,] masterKey = Crypto.MasterKeyData.Masterkey;
                // The two-dimensional key array is flattened into bytes in element order; the
                // first 32 bytes form the AES-256 key and the next 16 the CBC IV, so 48 bytes are
                // consumed in all.
                byte[] keyBytes = masterKey.Cast<ulong>().SelectMany(value => BitConverter.GetBytes(value)).Take(32).ToArray();
                byte[] ivBytes = masterKey.Cast<ulong>().SelectMany(value => BitConverter.GetBytes(value)).Skip(32).Take(16).ToArray();
                string encryptedPassword = Convert.ToBase64String(UnattendedMassDeploymentTool.crypto_handler.Aes256CbcEncrypt(processDetails.password, keyBytes, ivBytes));

                // Only this copy carries the encrypted password; the two file copies below still
                // receive the original details with the plain password.
                var processDetailsFrozen =(process_details) processDetails.Clone();
                processDetailsFrozen.password = encryptedPassword;
                
                // The && chain stops at the first failing step, so the installer is never invoked
                // unless both files were copied, and any failed step maps to
                // AssistDistributionAgentDeploymentFailure.
                if (ADActionUtil.RemoteConnectAndCopyFile(processDetails, $"\\\\{processDetails.remote_pc_name}\\ADMIN$", processDetails.exe_installer_source_file_path, ZaAccessExe)
                    && ADActionUtil.RemoteConnectAndCopyFile(processDetails, $"\\\\{processDetails.remote_pc_name}\\ADMIN$", processDetails.iss_source_file_path, EvdezaAssistAgentIss)
                    && ADActionUtil.AssistDistributionAgentRemoteInvokeInstaller(processDetailsFrozen))
                {
                    installationRetFlag = ErrorCode.AssistDistributionAgentDeploymentSuccess;

                }
                else
                {
                    installationRetFlag = ErrorCode.AssistDistributionAgentDeploymentFailure;
                }
            }
            else
            {
                installationRetFlag = ErrorCode.TargetMachineNotReachable;
            }

            installationResponse = JsonHandler.BuildInstallAgentResponse(installationRetFlag, somData);
            return SuccessErrorCodes.Contains(installationRetFlag);
        }

        /// <summary>
        /// This is the first deployment attempt. A WMI connection is opened before any file is
        /// copied, so a host that refuses WMI fails without anything being written to its ADMIN$
        /// share. The response is set on every path, and the boolean mirrors membership in
        /// SuccessErrorCodes.
        /// </summary>
        public static bool InterOpWMIRemoteDeployment(process_details processDetails, som_input_json_template somData, out install_agent_json_response_template installationResponse)
        {
            ErrorCode installationRetFlag = ErrorCode.UnknownFailure;

            if (ADActionUtil.PingMachine(processDetails.domain_controller_name) && ADActionUtil.PingMachine(processDetails.remote_pc_name))
            {
                if (ADActionUtil.EstablishWMIConnection(processDetails)
                    && ADActionUtil.RemoteConnectAndCopyFile(processDetails, $"\\\\{processDetails.remote_pc_name}\\ADMIN$", processDetails.exe_installer_source_file_path, ZaAccessExe)
                    && ADActionUtil.RemoteConnectAndCopyFile(processDetails, $"\\\\{processDetails.remote_pc_name}\\ADMIN$", processDetails.iss_source_file_path, EvdezaAssistAgentIss)
                    && ADActionUtil.WMIConnectAndInvokeInstaller(processDetails))
                {
                    installationRetFlag = ErrorCode.WmiDeploymentSuccess;
                }
                else
                {
                    installationRetFlag = ErrorCode.WmiDeploymentFailure;
                }

            }
            else
            {
                installationRetFlag = ErrorCode.TargetMachineNotReachable;
            }


            installationResponse = JsonHandler.BuildInstallAgentResponse(installationRetFlag, somData);

            return SuccessErrorCodes.Contains(installationRetFlag);
        }

        /// <summary>
        /// Credentials count as valid if any of three authentication forms succeeds. They are tried
        /// in the order FQDN, NetBIOS, then server name, and the || stops at the first success.
        /// </summary>
        public static credential_validation_json_response_template CredentialAuthentication(process_details processDetails, som_input_json_template somData)
        {
            ErrorCode loginResult;

            if (ADActionUtil.PingMachine(processDetails.domain_controller_name))
            {
                if (ADActionUtil.AuthenticateDomainCredentialWithFQDN(processDetails)
                    || ADActionUtil.AuthenticateDomainCredentialWithNETBIOS(processDetails)
                    || ADActionUtil.AuthenticateDomainCredentialWithServerName(processDetails))
                {
                    loginResult = ErrorCode.CredentialValidationSuccess;
                }
                else
                {
                    loginResult = ErrorCode.CredentialValidationFailure;
                }
            }
            else
            {
                loginResult = ErrorCode.TargetMachineNotReachable;
            }

            return JsonHandler.BuildCredentialValidationResponse(loginResult, somData);
        }

        /// <summary>
        /// On success, the fetched list and its count are written into the caller's somData, which
        /// is then serialised into the response. On failure, somData is left unchanged.
        /// </summary>
        public static fetch_machine_details_json_response_temple FetchDomainPcs(process_details processDetails, som_input_json_template somData)
        {
            ErrorCode fetchPcResult;
            if (ADActionUtil.PingMachine(processDetails.domain_controller_name))
            {
                List<DomainDeviceDetail> domainComputerList = new List<DomainDeviceDetail>();
                if (ADActionUtil.FetchDomainMahcineList(processDetails, ref domainComputerList))
                {
                    somData.computers = domainComputerList;
                    somData.computers_count = domainComputerList.Count;

                    fetchPcResult = ErrorCode.DomainPcFetchingSuccess;
                }
                else
                {
                    Logger.Log.Info("Fetch Domain Mahcines list failed ");
                    fetchPcResult = ErrorCode.DomainPcFetchingFailure;
                }
            }
            else
            {
                fetchPcResult = ErrorCode.TargetMachineNotReachable;
            }

            return JsonHandler.BuildFetchComputersResponse(fetchPcResult, somData);
        }

        /// <summary>
        /// Reports whether this machine belongs to a domain. The details start as a non-domain
        /// WORKGROUP record and are filled from the current domain and its PDC role owner when the
        /// lookup succeeds.
        /// </summary>
        public static ResponseJson FetchLocalDomainInfo()
        {
            DomainDetails domainDetails = new DomainDetails("", "WORKGROUP", "", "", false);

            try
            {
                System.DirectoryServices.ActiveDirectory.Domain domain = System.DirectoryServices.ActiveDirectory.Domain.GetCurrentDomain();
                System.DirectoryServices.ActiveDirectory.DomainControllerCollection controllers = domain.DomainControllers;
                System.DirectoryServices.ActiveDirectory.DomainController server = domain.PdcRoleOwner;

                domainDetails.DC_name = server.Name.ToString();

                domainDetails.domain_guid = ADActionUtil.GetGUIDOfAMachine(server.Name.ToString());
                domainDetails.AD_domain_name = domain.Name.ToString();
                domainDetails.name = ADActionUtil.GetUpnSuffix(domain);
                // is_domain is set to true as soon as GetCurrentDomain() succeeds.
                domainDetails.is_domain = true;

                // Ensure json null cases are avoided
                domainDetails.DC_name = domainDetails.DC_name != null ? domainDetails.DC_name : "";
                domainDetails.domain_guid = domainDetails.domain_guid != null ? domainDetails.domain_guid : "";
                domainDetails.AD_domain_name = domainDetails.AD_domain_name != null ? domainDetails.AD_domain_name : "";
                domainDetails.name = domainDetails.name != null ? domainDetails.name : "";

                Logger.Log.Info($"Current Domain Name: {domainDetails.AD_domain_name}");
                Logger.Log.Info($"domainControllers Name: {domainDetails.DC_name}");
                Logger.Log.Info($"PDC GUID: {domainDetails.domain_guid}");
                Logger.Log.Info($"PNU name : {domainDetails.name}");

                return JsonHandler.BuildResponse(ErrorCode.FetchLocalDomainDetailsSuccess, JsonConvert.SerializeObject(domainDetails, Formatting.Indented));
            }
            catch (System.DirectoryServices.ActiveDirectory.ActiveDirectoryObjectNotFoundException)
            {
                // Not being in a domain is treated as success: the WORKGROUP defaults are returned
                // with FetchLocalDomainDetailsSuccess. Any other exception returns failure with an
                // empty payload.
                Console.WriteLine("This machine is part of a workgroup.");
                return JsonHandler.BuildResponse(ErrorCode.FetchLocalDomainDetailsSuccess, JsonConvert.SerializeObject(domainDetails, Formatting.Indented));
            }
            catch (Exception ex)
            {
                Logger.Log.Info($"error happended : {ex.Message}");
                return JsonHandler.BuildResponse(ErrorCode.FetchLocalDomainDetailsFailure, "");
            }
        }

        /// <summary>
        /// Looks up a machine's GUID within the domain identified by its NetBIOS name, after
        /// confirming that the domain controller answers a ping.
        /// </summary>
        public static ResponseJson GetMachineGUID(process_details processDetails)
        {
            if (ADActionUtil.PingMachine(processDetails.domain_controller_name))
            {
                string machineGuid = "";
                var machineName = processDetails.machine_name;
                // Computer names are limited to 15 characters. Longer values break the PrincipalContext-based lookup.
                if (processDetails.machine_name.Length > 15)
                {
                    // For example, a 17-character name ABCDEFGHIJKLMNOPQ is looked up as
                    // ABCDEFGHIJKLMNO; names of 15 characters or fewer pass through unchanged.
                    machineName = processDetails.machine_name.Substring(0, 15);
                }

                if (ADActionUtil.GetGUIDOfAMachineinDomain(processDetails.domain_net_bios_name, machineName, ref machineGuid))
                {
                    return JsonHandler.BuildResponse(ErrorCode.GuidFindSuccess, machineGuid);
                }
                else
                {
                    return JsonHandler.BuildResponse(ErrorCode.GuidFindFailure, "");
                }

            }
            else
            {
                return JsonHandler.BuildResponse(ErrorCode.TargetMachineNotReachable, "");
            }
        }
    }
}
