/*
 * Supplies static helpers that check credentials and reachability of remote Windows machines, list
 * domain computers and forest domains over LDAP, copy a file to a remote share and start an
 * installer there, plus a small file logger. Credentials and target names arrive in a
 * JsonHandler.process_details object. Domain checks go through PrincipalContext, while workgroup
 * checks and file copies map a UNC share with WNetAddConnection2. Both installer launchers build a
 * command line pointing at files under \\<remote_pc_name>\ADMIN$, so those files must be copied
 * there first, for example with RemoteConnectAndCopyFile. Most methods log and swallow exceptions
 * and report failure as false, null or UnknownNetworkType.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using Newtonsoft.Json;
using System.Management;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.DirectoryServices.ActiveDirectory;
using System.Collections.Generic;
using System.Text;
using static AdUtils.EnumDictionary;
using System.Security.Policy;
using static UnattendedMassDeploymentTool.Program;


namespace AdUtils
{
    /// <summary>
    /// Every public member is static. The only shared items are the P/Invoke declarations, the flag
    /// constants and the NetResource layout used by the share-mapping methods.
    /// </summary>
    public class ADActionUtil
    {
        /// <summary>
        /// Win32 call that maps the network resource described by NetResource with the given
        /// password and user name. It returns 0 on success or a system error code, which callers
        /// compare or log; it does not throw.
        /// </summary>
        [DllImport("mpr.dll", EntryPoint = "WNetAddConnection2")]
        private static extern int WNetAddConnection2(ref NetResource netResource, string password, string username, int flags);

        /// <summary>
        /// Removes a mapping by its remote name. Callers pass force true so the connection is
        /// dropped even if files are open, and they ignore the return value.
        /// </summary>
        [DllImport("mpr.dll", EntryPoint = "WNetCancelConnection2")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        // Constants for flags
        const int ConnectUpdateProfile = 0x1;
        /// <summary>
        /// Flags are combined with bitwise OR. AuthenticateWorkGroupCredential passes both (0x1 |
        /// 0x8 = 0x9), while RemoteConnectAndCopyFile passes only ConnectUpdateProfile.
        /// </summary>
        const int ConnectInteractive = 0x8;

        /// <summary>
        /// Return value of WNetAddConnection2 that means the mapping succeeded.
        /// </summary>
        const int NoError = 0;

        /// <summary>
        /// Managed mirror of the Win32 NETRESOURCE structure, passed by ref to WNetAddConnection2.
        /// A struct is laid out sequentially, so the field order must match the native layout:
        /// fields must not be reordered, inserted or removed.
        /// </summary>
        private struct NetResource
        {
            /// <summary>
            /// Both callers leave dwScope, dwDisplayType and dwUsage at 0; only dwType and
            /// lpRemoteName carry real values.
            /// </summary>
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// Probes whether a WMI connection to root\cimv2 on remote_pc_name opens with the given
        /// username and password. Returns true only when ManagementScope.Connect succeeds. The
        /// scope is discarded afterwards, and WMIConnectAndInvokeInstaller opens its own
        /// connection.
        /// </summary>
        public static bool EstablishWMIConnection(JsonHandler.process_details processDetails)
        {
            try {
                string serverName = processDetails.remote_pc_name;
                // For remote_pc_name PC01 this builds \\PC01\root\cimv2, the namespace path form
                // that ManagementScope expects.
                string serverString = "\\\\" + serverName + "\\" + "root\\cimv2";
                Logger.Log.Info($"serverString : {serverString}");
                Logger.Log.Info($"processDetails.username : {processDetails.username}");
                // Only Username and Password are set and no Authority, so any domain qualification
                // has to be part of username itself.
                ConnectionOptions connectionOptions = new ConnectionOptions
                {
                    Username = processDetails.username,
                    Password = processDetails.password,
                };

                var managementScope = new ManagementScope(serverString, connectionOptions);

                try
                {
                    // Authentication and network failures surface at Connect. Each exception type
                    // is caught separately only to log a distinct message, and all of them fall
                    // through to return false.
                    managementScope.Connect();
                    Logger.Log.Info("Connection successful.");
                    return true;
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.Log.Info("Connection failed: Unauthorized Access.");
                    Logger.Log.Info(ex.Message);
                }
                catch (ManagementException ex)
                {
                    Logger.Log.Info("Connection failed: Management Exception.");
                    Logger.Log.Info(ex.Message);
                }
                catch (COMException ex)
                {
                    Logger.Log.Info("Connection failed: COM Exception.");
                    Logger.Log.Info(ex.Message);
                }
                catch (Exception ex)
                {
                    Logger.Log.Info("Connection failed: General Exception.");
                    Logger.Log.Info(ex.Message);
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("An error occurred: " + e.Message);
            }
            // Reached after any caught failure; a successful Connect returns inside the inner try.
            return false;
        }

        /// <summary>
        /// Validates username and password against the domain named by domain_net_bios_name. A
        /// rejected password returns false. An unreachable domain or any other exception is logged
        /// and also gives false, so callers cannot tell the two cases apart from the result.
        /// </summary>
        public static bool AuthenticateDomainCredentialWithNETBIOS(JsonHandler.process_details processDetails)
        {
            try
            {
                // The context binds to the domain when it is built, so an unknown or unreachable
                // name throws here and lands in the catch below. The using block disposes the
                // context on every path.
                using (var context = new PrincipalContext(ContextType.Domain, processDetails.domain_net_bios_name))
                {
                    if (context.ValidateCredentials(processDetails.username, processDetails.password))
                    {
                        Logger.Log.Info($"Password is valid with AuthenticateDomainCredentialWithNETBIOS");
                        return true;
                    }
                    else
                    {
                        Logger.Log.Info($"Invalid username or password with AuthenticateDomainCredentialWithNETBIOS");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred: {ex.Message} with AuthenticateDomainCredentialWithNETBIOS");
            }
            return false;
        }

        /// <summary>
        /// Same check and same result rules as the NetBIOS variant, but the domain is located
        /// through the FQDN field.
        /// </summary>
        public static bool AuthenticateDomainCredentialWithFQDN(JsonHandler.process_details processDetails)
        {
            try
            {
                using (var context = new PrincipalContext(ContextType.Domain, processDetails.FQDN))
                {
                    if (context.ValidateCredentials(processDetails.username, processDetails.password))
                    {
                        Logger.Log.Info($"Password is valid with AuthenticateDomainCredentialWithFQDN");
                        return true;
                    }
                    else
                    {
                        Logger.Log.Info($"Invalid username or password with AuthenticateDomainCredentialWithFQDN");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred: {ex.Message} with AuthenticateDomainCredentialWithFQDN");
            }
            return false;
        }

        /// <summary>
        /// Same check again, this time addressing the controller named by domain_controller_name.
        /// Unlike the other two, its exception log line does not name the method.
        /// </summary>
        public static bool AuthenticateDomainCredentialWithServerName(JsonHandler.process_details processDetails)
        {
            try
            {
                using (var context = new PrincipalContext(ContextType.Domain, processDetails.domain_controller_name
                    ))
                {
                    if (context.ValidateCredentials(processDetails.username, processDetails.password))
                    {
                        Logger.Log.Info($"Password is valid with AuthenticateDomainCredentialWithServerName");
                        return true;
                    }
                    else
                    {
                        Logger.Log.Info($"Invalid username or password AuthenticateDomainCredentialWithServerName");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Checks workgroup credentials by trying to map \\&lt;remote_pc_name&gt;\ADMIN$ as
        /// WORKGROUP\&lt;username&gt;. A successful mapping means the target accepted the account.
        /// The mapping is cancelled straight away, so nothing stays connected after the check.
        /// </summary>
        public static bool AuthenticateWorkGroupCredential(JsonHandler.process_details processDetails)
        {
            try
            {
                // A null lpLocalName means no drive letter is assigned; the connection is made to
                // the UNC path only.
                var netResource = new NetResource
                {
                    dwScope = 0,
                    dwType = 1,
                    dwDisplayType = 0,
                    dwUsage = 0,
                    lpLocalName = null,
                    lpRemoteName = "\\\\" + processDetails.remote_pc_name + "\\ADMIN$",
                    lpComment = null,
                    lpProvider = null
                };

                // dwType 1 requests a disk resource.
                int result = WNetAddConnection2(ref netResource, processDetails.password, "WORKGROUP" + @"\" + processDetails.username, ConnectUpdateProfile | ConnectInteractive);

                // Clean up
                WNetCancelConnection2(@"\\" + processDetails.remote_pc_name + "\\ADMIN$", ConnectUpdateProfile, true);

                // The cancel call above runs before the result is inspected, so the share is
                // released whether or not mapping succeeded. Only 0 counts as valid. Codes 67 and
                // 1219 get their own log text, any other code is logged raw, and all of them
                // return false.
                if (result == NoError)
                {
                    Logger.Log.Info($"valid credential");
                    return true;
                }
                else if (result == 67)
                {
                    Logger.Log.Info("invalid credentials");
                    return false;
                }
                else if (result == 1219)
                {
                    Logger.Log.Info($"access denied or invalid credentials");
                    return false;
                }
                else
                {
                    Logger.Log.Info($"WNetAddConnection2 : error code -> {result}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"An error occurred: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Appends one entry per computer object found by an LDAP search of the domain, bound with
        /// the given username and password. Existing items in the list are kept. If an exception
        /// occurs partway through, the entries added before it stay in the list and the method
        /// returns false.
        /// </summary>
        public static bool FetchDomainMahcineList(JsonHandler.process_details processDetails, ref List<JsonHandler.DomainDeviceDetail> list)
        {
            string ldapPath = processDetails.FQDN.Length > 0 ? $"LDAP://{processDetails.FQDN}" : $"LDAP://{processDetails.domain_net_bios_name}";
                
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(ldapPath, processDetails.username, processDetails.password))
                {
                    using (DirectorySearcher searcher = new DirectorySearcher(entry))
                    {
                        // Set filter to retrieve all computer objects
                        searcher.Filter = "(objectClass=computer)";

                        // A nonzero PageSize switches FindAll to a paged search, so results are
                        // fetched from the server in pages rather than in one reply.
                        searcher.SizeLimit = Int32.MaxValue;
                        searcher.PageSize = Int32.MaxValue;

                        // Sort ascending order
                        searcher.Sort.Direction = System.DirectoryServices.SortDirection.Ascending;

                        // Add properties to load
                        searcher.PropertiesToLoad.Add("name");
                        searcher.PropertiesToLoad.Add("objectGUID");
                        searcher.PropertiesToLoad.Add("OperatingSystem");

                        // Retrieve and display each computer
                        using (SearchResultCollection results = searcher.FindAll())
                        {
                            Logger.Log.Info("List of domain computers with their GUIDs:");
                            foreach (SearchResult result in results)
                            {
                                // Any of these attributes may be absent on an object. The Count
                                // checks take the first value when it is present and a fixed
                                // placeholder text otherwise, so every entry gets non-empty
                                // strings.
                                string machine_name_fetch = result.Properties["name"].Count > 0 ? result.Properties["name"][0].ToString() : "Unknown Computer Name";
                                string machine_os = result.Properties["OperatingSystem"].Count > 0 ? result.Properties["OperatingSystem"][0].ToString() : "Unknown machine Os";
                                // objectGUID arrives as a raw byte array. ConvertGuidToString
                                // turns it into text, or into "Invalid GUID" when it is not 16
                                // bytes.
                                string machine_GUID = result.Properties["objectGUID"].Count > 0 ?ConvertGuidToString((byte[])result.Properties["objectGUID"][0]) : "Unknown machine GUID";

                                Logger.Log.Info($"Name: {machine_name_fetch}, GUID: {machine_GUID}");

                                machine_name_fetch = machine_name_fetch != null ? machine_name_fetch : "";
                                machine_os = machine_os != null ? machine_os : "";
                                machine_GUID = machine_GUID != null ? machine_GUID : "";

                                list.Add(new JsonHandler.DomainDeviceDetail
                                {
                                    machine_name = machine_name_fetch,
                                    machine_GUID = machine_GUID,
                                    machine_OS = machine_os
                                });
                            }
                        }
                    }
                    // Returned once all results are read, including when the search found no
                    // computers and the list gained nothing.
                    return true;
                    
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error($"An error occurred: {e.Message}");
            }

            return false;
        }

        /// <summary>
        /// Turns a binary objectGUID into the standard 36-character text form: 32 hex digits in
        /// 8-4-4-4-12 groups separated by hyphens.
        /// </summary>
        private static string ConvertGuidToString(byte[] guidBytes)
        {
            // Null or any length other than 16 yields the placeholder, instead of letting the Guid
            // constructor throw.
            if (guidBytes == null || guidBytes.Length != 16)  // A GUID is always 16 bytes
            {
                return "Invalid GUID";
            }

            // Guid(byte[]) reads the first three fields little-endian, which is how directory
            // objectGUID bytes are stored, so the text matches the GUID the directory reports.
            Guid guid = new Guid(guidBytes);
            return guid.ToString();
        }

        /// <summary>
        /// Sends one ICMP echo to the given name or address and returns true only for
        /// IPStatus.Success. Timeouts and unreachable statuses return false with the status logged.
        /// A name that cannot be resolved makes Send throw; that is caught and also gives false.
        /// </summary>
        public static bool PingMachine(string pingMachineName)
        {
            Logger.Log.Info($"Trying to ping machine {pingMachineName}");
            Ping pingMachine = new Ping();

            try
            {
                // Send blocks until a reply arrives or the default timeout expires.
                PingReply pingOutput = pingMachine.Send(pingMachineName);
                if (pingOutput.Status == IPStatus.Success)
                {
                    Logger.Log.Info($"machine -> {pingMachineName} is reachable.");
                    return true;
                }
                else
                {
                    Logger.Log.Info($"machine -> {pingMachineName} is not reachable. Status: {pingOutput.Status}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred: {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Appends one DomainDetails entry per domain in the current forest, filled from the domain
        /// itself, its PDC role owner and an LDAP lookup. Any exception stops the loop and returns
        /// false, leaving the entries already added in the list.
        /// </summary>
        public static bool GetDomainsInForest(ref List<JsonHandler.DomainDetails> domainList)
        {
            try
            {
                // Get the current forest
                Forest currentForest = Forest.GetCurrentForest();

                // Retrieve all domains in the forest
                foreach (Domain domain in currentForest.Domains)
                {
                    // not required to fetch list of DC's associated to a domain
                    DomainControllerCollection domainControllers = domain.DomainControllers;

                    // Retrieve the PDC role owner of the domain
                    DomainController PDC = domain.PdcRoleOwner;

                    // The constructor arguments are placeholders; every field this method relies
                    // on is assigned below.
                    JsonHandler.DomainDetails obj = new JsonHandler.DomainDetails("", "WORKGROUP", "", "", false);

                    obj.DC_name = PDC.Name.ToString();
                    // GetGUIDOfAMachine throws on failure rather than returning null, so a single
                    // domain whose PDC cannot be read ends the whole listing through the catch at
                    // the end.
                    obj.domain_guid = GetGUIDOfAMachine(PDC.Name.ToString()); 
                    obj.AD_domain_name = domain.Name.ToString();
                    // GetUpnSuffix returns null on error and "" when nothing is found. The null
                    // case becomes "" just below.
                    obj.name = GetUpnSuffix(domain);
                    
                    obj.is_domain = true;

                    // These fallbacks keep null strings out of the list.
                    obj.DC_name = obj.DC_name != null ? obj.DC_name : "";
                    obj.domain_guid = obj.domain_guid != null ? obj.domain_guid : "";
                    obj.AD_domain_name = obj.AD_domain_name != null ? obj.AD_domain_name : "";
                    obj.name = obj.name != null ? obj.name : "";

                    Logger.Log.Info($"Current Domain Name: {obj.AD_domain_name}");
                    Logger.Log.Info($"domainControllers Name: {obj.DC_name}");
                    Logger.Log.Info($"PDC GUID: {obj.domain_guid}");
                    Logger.Log.Info($"PNU name : {obj.name}");
                    domainList.Add(obj);
                }
                // Reached only after every domain was processed. A forest with no domains also
                // returns true, with nothing added.
                return true;
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                Logger.Log.Error($"Active Directory is not available or not reachable.");
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred while fetching domains: {ex.Message}");
            }
            return false;
        }


        public static string GetUpnSuffix(Domain domain)
        {
            string upnSuffix = "";

            try
            {
                // Get the upnSuffix property from the domain's DN entry
                using (DirectoryEntry root = new DirectoryEntry($"LDAP://{domain.Name}"))
                using (DirectorySearcher searcher = new DirectorySearcher(root))
                {
                    searcher.Filter = "(objectClass=domainDNS)";
                    searcher.PropertiesToLoad.Add("dnsHostName");

                    SearchResult result = searcher.FindOne();

                    if (result != null)
                    {
                        // Indexing [0] throws when the attribute has no values; the catch turns
                        // that into a null return.
                        upnSuffix = result.Properties["dnsHostName"][0].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"An error occurred while retrieving UPN suffix: {ex.Message}");
                return null;
            }
            return upnSuffix;
        }

        public static string GetGUIDOfAMachine(String pdc)
        {
            try
            {
                // Create a DirectoryEntry for the PDC
                using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + pdc))
                {
                    // Retrieve the GUID of the PDC
                    Guid pdcGuid = new Guid((byte[])entry.Properties["objectGUID"].Value);
                    return pdcGuid.ToString();
                }
            }
            catch (Exception ex)
            {
                // Only the message is carried over; the original exception is not attached as
                // InnerException.
                throw new Exception("Failed to get the PDC GUID: " + ex.Message);
            }
        }

        public static bool RemoteConnectAndCopyFile(JsonHandler.process_details processDetails, string networkPath, string sourceFilePath, string destinationFileName)
        {
            // Network resource structure to pass to WNetAddConnection2
            try
            {
                NetResource netResource = new NetResource
                {
                    dwType = 1, // Disk resource
                    lpRemoteName = networkPath,
                };

                // Add connection with credentials
                Logger.Log.Info($"sourceFilePath: {sourceFilePath}");
                // A nonzero code returns before any copy is tried. Because nothing was mapped, the
                // finally below is never entered on that path.
                int result = WNetAddConnection2(ref netResource, processDetails.password, processDetails.domain_net_bios_name + @"\" + processDetails.username, ConnectUpdateProfile);

                if (result != NoError)
                {
                    Logger.Log.Error(@"Error connecting to network share: " + result);
                    return false;
                }

                try
                {
                    // A missing source is logged and falls through to return false; the mapping is
                    // still removed by the finally block.
                    if (File.Exists(sourceFilePath))
                    {
                        File.Copy(sourceFilePath, networkPath + @"\" + destinationFileName, true);
                        Logger.Log.Info("File copied successfully.");
                        return true;
                    }
                    else
                    {
                        Logger.Log.Info($"source file not exists : {sourceFilePath}");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error($"An error occurred: {ex.Message}");
                }
                finally
                {
                    // Runs after a completed copy, a missing source or a copy exception, so an
                    // established share connection is always released.
                    WNetCancelConnection2(networkPath, ConnectUpdateProfile, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Starts the installer on remote_pc_name through WMI Win32_Process.Create, authenticating
        /// with username and password. Returns true as soon as the remote process has been created.
        /// It does not wait for the installer to finish or read its exit code.
        /// </summary>
        public static bool WMIConnectAndInvokeInstaller(JsonHandler.process_details processDetails)
        {
            try
            {
                // The name is concatenated into a WMI path and a command line, so anything that is
                // not a plain host name or IP address is refused before connecting.
                if (!IsValidRemoteHostName(processDetails.remote_pc_name))
                {
                    Logger.Log.Error($"Invalid remote machine name : {processDetails.remote_pc_name}");
                    return false;
                }

                ConnectionOptions options = new ConnectionOptions
                {
                    Username = processDetails.username,
                    Password = processDetails.password
                };

                string serverPath = $@"\\{processDetails.remote_pc_name}\root\cimv2";
                ManagementScope scope = new ManagementScope(serverPath, options);

                try
                {
                    scope.Connect();

                    // Get the Win32_Process class to create a new process
                    var processClass = new ManagementClass(scope, new ManagementPath("Win32_Process"), new ObjectGetOptions());
                    // Only CommandLine is filled in this parameter object; the other Create inputs
                    // stay unset.
                    ManagementBaseObject inParams = processClass.GetMethodParameters("Create");

                    // Only exactly "" selects the shorter command. A null value takes this branch
                    // and concatenates as empty, leaving two spaces before -qn.
                    if (processDetails.parameterized_installation_args != "")
                    {
                        // With remote_pc_name "PC01" and no extra arguments, the command is
                        // "\\PC01\ADMIN$\ZA_Access.exe" -qn -s
                        // -f1"\\PC01\ADMIN$\EvdezaAssistAgent.iss". Extra arguments go between
                        // the quoted path and -qn.
                        inParams["CommandLine"] = @"""\\" + processDetails.remote_pc_name + @"\ADMIN$\ZA_Access.exe"" " + processDetails.parameterized_installation_args + @" -qn -s -f1""\\" + processDetails.remote_pc_name + @"\ADMIN$\EvdezaAssistAgent.iss""";
                    }
                    else
                    {
                        inParams["CommandLine"] = @"""\\" + processDetails.remote_pc_name + @"\ADMIN$\ZA_Access.exe"" -qn -s -f1""\\" + processDetails.remote_pc_name + @"\ADMIN$\EvdezaAssistAgent.iss""";
                    }


                    Logger.Log.Info($"CommandLine : {inParams["CommandLine"]}");

                    ManagementBaseObject outParams = processClass.InvokeMethod("Create", inParams, null);
                    // Create reports failure through ReturnValue rather than an exception; 0 means
                    // the process was created.
                    UInt32 returnValue = (UInt32)outParams["ReturnValue"];

                    if (returnValue != 0)
                    {
                        Logger.Log.Error($"WMI Win32_Process.Create failed with ReturnValue={returnValue}");
                        return false;
                    }

                    // ProcessId is the id on the remote machine and is only logged.
                    UInt32 processId = (UInt32)outParams["ProcessId"];
                    Logger.Log.Info($"Process created with ID: {processId}");
                    return true;
                }
                catch (ManagementException ex)
                {
                    Logger.Log.Error($"ManagementException: {ex.Message}");
                    Logger.Log.Error($"ErrorCode: {ex.ErrorCode}");
                    Logger.Log.Error($"Source: {ex.Source}");
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.Log.Error($"UnauthorizedAccessException: {ex.Message}");
                }
                catch (Exception ex)
                {
                    Logger.Log.Error($"Exception: {ex.Message}");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Classifies the local machine by the ConnectedServer of a machine-scoped
        /// PrincipalContext: null or empty means Workgroup, anything else means Domain. If creating
        /// or reading the context throws, the method returns UnknownNetworkType.
        /// </summary>
        public static  EnumDictionary.NetworkType CheckIfMachineIsWorkGroupOrDomain()
        {
            try
            {
                using (var context = new PrincipalContext(ContextType.Machine))
                {
                    string connectedServer = context.ConnectedServer;

                    if (string.IsNullOrEmpty(connectedServer))
                    {
                        Logger.Log.Info("The computer is in a workgroup.");
                        return EnumDictionary.NetworkType.Workgroup;
                    }
                    else
                    {
                        Logger.Log.Info($"The computer is part of the domain: {connectedServer}");
                        return EnumDictionary.NetworkType.Domain;
                    }
                }
            }catch(Exception ex)
            {
                Logger.Log.Error($"CheckIfMachineIsWorkGroupOrDomain : Unknown network type : {ex}");
            }
            return EnumDictionary.NetworkType.UnknownNetworkType;
        }

        public static bool AssistDistributionAgentRemoteInvokeInstaller(JsonHandler.process_details processDetails)
        {
            try
            {
                // Same host-name check as the WMI path, because the name goes unescaped into the
                // arguments.
                if (!IsValidRemoteHostName(processDetails.remote_pc_name))
                {
                    Logger.Log.Error($"Invalid remote machine name : {processDetails.remote_pc_name}");
                    return false;
                }

                // Builds the same installer command as WMIConnectAndInvokeInstaller. Extra
                // arguments go between the quoted path and -qn when
                // parameterized_installation_args is not "".
                string innerCommand = "";
                if (processDetails.parameterized_installation_args != "")
                {
                    innerCommand = @"""\\" + processDetails.remote_pc_name + @"\ADMIN$\ZA_Access.exe"" " + processDetails.parameterized_installation_args + @" -qn -s -f1""\\" + processDetails.remote_pc_name + @"\ADMIN$\EvdezaAssistAgent.iss""";
                }
                else
                {
                    innerCommand = @"""\\" + processDetails.remote_pc_name + @"\ADMIN$\ZA_Access.exe"" -qn -s -f1""\\" + processDetails.remote_pc_name + @"\ADMIN$\EvdezaAssistAgent.iss""";
                }
                // Only the user and the password pass through EscapeQuotedArgument, because they
                // sit inside double quotes. PC01, CORP and admin give \\PC01 -u "CORP\admin" -p
                // "<escaped password>" -s cmd.exe /c "<innerCommand>". The quotes inside
                // innerCommand are left as they are.
                string arguments = @"\\" + processDetails.remote_pc_name + @" -u """ + EscapeQuotedArgument(processDetails.domain_net_bios_name + @"\" + processDetails.username) + @""" -p """ + EscapeQuotedArgument(processDetails.password) + @""" -s cmd.exe /c """ + innerCommand + @"""";

                Logger.Log.Info($"processDetails.AssistDistributionAgent_binary_file_path : {processDetails.AssistDistributionAgent_binary_file_path}");

                // UseShellExecute false makes Start run the file directly, which is also what lets
                // CreateNoWindow take effect. Output is not redirected, so nothing has to be read
                // from the process.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = processDetails.AssistDistributionAgent_binary_file_path,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    CreateNoWindow = true
                };

                Process process = new Process
                {
                    StartInfo = startInfo
                };

                using (process)
                {
                    process.Start();
                    Logger.Log.Info($"AssistDistributionAgent process to invoke remote cmdlet is initiated.");
                    // Waits with no timeout, so this call lasts as long as the local tool runs.
                    process.WaitForExit();
                    Logger.Log.Info($"Deployment init : error code : {process.ExitCode}");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred: {ex.Message}");
            }
            return false;
        }

        // Accepts only host names and IP addresses as remote machine names on a command line
        private static bool IsValidRemoteHostName(string name)
        {
            // Null or empty is rejected first. Uri.CheckHostName returns Unknown for anything that
            // is neither a valid DNS-style name nor an IPv4 or IPv6 address.
            return !string.IsNullOrEmpty(name) && Uri.CheckHostName(name) != UriHostNameType.Unknown;
        }

        // Escapes a value that is placed between double quotes on a command line
        private static string EscapeQuotedArgument(string value)
        {
            // Null becomes "" and "" comes back unchanged, so callers always get a non-null
            // string.
            if (string.IsNullOrEmpty(value))
            {
                return value ?? "";
            }

            var escaped = new StringBuilder();
            // Counts a run of backslashes without writing them yet, because how many to write
            // depends on the character that follows the run.
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Follows Windows command-line parsing. Backslashes before a quote are doubled,
                // plus one more to escape the quote; backslashes before any other character are
                // written as they are. For example, p\"w becomes p\\\"w, while CORP\admin stays
                // CORP\admin.
                escaped.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                escaped.Append(c);
                backslashes = 0;
            }
            // A trailing run is doubled so it cannot escape the closing quote the caller appends:
            // dir\ becomes dir\\, which parses back to dir\.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Finds machineName in domainName with ComputerPrincipal.FindByIdentity, then binds to its
        /// distinguished name over LDAP to read objectGUID. On success it writes the text form to
        /// guid and returns true. When the machine is not found or an exception occurs, guid is
        /// left unchanged and the method returns false.
        /// </summary>
        public static bool GetGUIDOfAMachineinDomain(string domainName, string machineName, ref string guid)
        {
            try
            {
                using (var context = new PrincipalContext(ContextType.Domain, domainName))
                using (ComputerPrincipal computer = ComputerPrincipal.FindByIdentity(context, machineName))
                {
                    if (computer != null)
                    {
                        string distinguishedName = computer.DistinguishedName;
                        using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + distinguishedName))
                        {
                            // This bind passes no credentials, so it runs as the current process.
                            // A missing objectGUID makes the cast or the Guid constructor throw,
                            // which is caught below.
                            byte[] objectGuid = (byte[])entry.Properties["objectGUID"].Value;
                            Guid guidValue = new Guid(objectGuid);
                            guid =  guidValue.ToString();
                            Logger.Log.Info($"{machineName} GUID: {guidValue}");
                            return true;
                        }
                    }
                    else
                    {
                        Logger.Log.Info("Machine not found.");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Exception occurred : {ex.Message}");
                return false;
            }
        }
    }

    /// <summary>
    /// Plain-text logger writing to CommonApplicationData\EvdezaMeeting\log\&lt;name&gt;.log.
    /// Every write appends and reopens the file, so the log grows across runs.
    /// </summary>
    public class ADUtilLogger
    {
        /// <summary>
        /// Every level is always written; the value only selects the tag in WriteFormattedLog.
        /// </summary>
        private enum LogLevel { TRACE = 0, INFO = 1, DEBUG = 2, WARNING = 3, ERROR = 4, FATAL = 5 };

        /// <summary>
        /// Set once in the constructor from loggerFileName and fixed for the object's lifetime.
        /// </summary>
        private readonly string _logFilePath;

        private const string FileExtension = ".log";
        private const string DateTimeFormat = "dd/MM/yyyy";

        /// <summary>
        /// Serialises writes from threads that share this instance. Separate instances or processes
        /// writing the same file are not coordinated by it.
        /// </summary>
        readonly object _fileLock = new object();

        private Dictionary<string, string> _globalDiagnosticsContext;

        /// <summary>
        /// Builds the diagnostics dictionary, sets the log path under CommonApplicationData,
        /// creates the folder and writes a header, in that order. The header needs both the
        /// dictionary and the folder. The default name ADUtilizer gives ADUtilizer.log.
        /// </summary>
        public ADUtilLogger(string loggerFileName = "ADUtilizer", bool append = false)
        {
            InitGlobalParamsForLog();

            _logFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\EvdezaMeeting\log\" + loggerFileName + FileExtension;

            // CreateDirectory does nothing when the folder already exists. It must run before
            // InitLogHeader opens the file, because StreamWriter does not create missing folders.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\EvdezaMeeting\log");

            InitLogHeader();
        }

        /// <summary>
        /// Collects the application name, version, machine name, executable path, OS description
        /// and the assembly file's creation time for the header. There is no try here, so any
        /// exception escapes the constructor.
        /// </summary>
        private void InitGlobalParamsForLog()
        {
            _globalDiagnosticsContext = new Dictionary<string, string>();

            _globalDiagnosticsContext.Add("Application", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
            _globalDiagnosticsContext.Add("Version", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            _globalDiagnosticsContext.Add("MachineName", Environment.MachineName.ToString());
            _globalDiagnosticsContext.Add("ProcessFullpath", Process.GetCurrentProcess().MainModule.FileName);
            OperatingSystem osInfo = Environment.OSVersion;
            var osDetails = $"Version:{osInfo.VersionString} - Name:{osInfo.ToString()}";
            _globalDiagnosticsContext.Add("OsName", osDetails);
            // The stamp is the file-system creation time of the assembly file, not a value stored
            // inside the assembly.
            DateTime buildDateTime = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).CreationTime;
            _globalDiagnosticsContext.Add("BuildTimestamp", buildDateTime.ToString());
        }

        /// <summary>
        /// Writes a star separator, the header block and a closing separator, each as its own
        /// appended write.
        /// </summary>
        private void InitLogHeader()
        {
            WriteLine("\n\n\n***************************************************************************************************************************\n", true);

            // InitGlobalParamsForLog always adds these keys, so the header is written whenever
            // construction reaches this point.
            if (
                _globalDiagnosticsContext.ContainsKey("Application") &&
                _globalDiagnosticsContext.ContainsKey("Version") &&
                _globalDiagnosticsContext.ContainsKey("ProcessFullpath") &&
                _globalDiagnosticsContext.ContainsKey("BuildTimestamp") &&
                _globalDiagnosticsContext.ContainsKey("OsName") &&
                _globalDiagnosticsContext.ContainsKey("MachineName")
                )
            {
                var header = $" Logging started from: [{DateTime.Today.ToString(DateTimeFormat)}] \n Product Name: Evdeza Assist  \n Application: {_globalDiagnosticsContext["Application"]} \n {_globalDiagnosticsContext["Version"]} \n Process path: {_globalDiagnosticsContext["ProcessFullpath"]} \n BuildTimestamp: {_globalDiagnosticsContext["BuildTimestamp"]} \n Os Details: {_globalDiagnosticsContext["OsName"]} \n Machine Name: {_globalDiagnosticsContext["MachineName"]}";
                WriteLine(header);
            }

            WriteLine("****************************************************************************************************************************\n", true);
        }

        /// <summary>
        /// Opens the file, writes the text and a newline as UTF-8, and closes it again on every
        /// call. Passing append false would truncate the file first. Null or empty text writes
        /// nothing.
        /// </summary>
        private void WriteLine(string text, bool append = true)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // The lock covers open, write and close together, so two threads using this instance
            // cannot interleave their lines.
            lock (_fileLock)
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(_logFilePath, append, System.Text.Encoding.UTF8);
                sw.WriteLine(text);
                sw.Close();
            }
        }

        private string GetMethodName()
        {
            var methodName = "unknown fucntion";

            try
            {
                var m = (new StackTrace(3)).GetFrame(0).GetMethod();
                var functionName = m.Name;
                methodName = " " + functionName + "()   ";
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                WriteLine("--------------->Logger error: function call stack tracing error  ->" + ex.ToString());
            }

            return methodName;
        }

        /// <summary>
        /// Prefixes the text with a dd/MM/yyyy date, an HH:mm:ss:ffff time, the process id between
        /// bars and a level tag padded to ten characters, so messages line up, then writes it as
        /// one line.
        /// </summary>
        private void WriteFormattedLog(LogLevel level, string text)
        {
            var cur_date = DateTime.Now.ToString(DateTimeFormat);
            var cur_time = DateTime.Now.ToString("HH:mm:ss:ffff");
            var pid = Process.GetCurrentProcess().Id.ToString();

            string pretext;

            switch (level)
            {
                case LogLevel.TRACE:
                    pretext = cur_date + " " + cur_time + " |" + pid + "| [TRACE]   ";
                    break;

                case LogLevel.INFO:
                    pretext = cur_date + " " + cur_time + " |" + pid + "| [INFO]    ";
                    break;

                case LogLevel.DEBUG:
                    pretext = cur_date + " " + cur_time + " |" + pid + "| [DEBUG]   ";
                    break;

                case LogLevel.WARNING:
                    pretext = cur_date + " " + cur_time + " |" + pid + "| [WARNING] ";
                    break;

                case LogLevel.ERROR:
                    pretext = cur_date + " " + cur_time + " |" + pid + "| [ERROR]   ";
                    break;

                case LogLevel.FATAL:
                    pretext = cur_date + " " + cur_time + " |" + pid + "| [FATAL]   ";
                    break;

                // Not reached with the six defined levels; it would write the date and time
                // without a pid or tag.
                default:
                    pretext = cur_date + " " + cur_time;
                    break;
            }

            WriteLine(pretext + text);
        }

        // ********************************* private functions - end *********************************

        public void Debug(string text)
        {
            // Each public method only picks the level; all of them share the same formatting and
            // file write.
            WriteFormattedLog(LogLevel.DEBUG, text);
        }

        public void Error(string text)
        {
            WriteFormattedLog(LogLevel.ERROR, text);
        }

        public void Fatal(string text)
        {
            WriteFormattedLog(LogLevel.FATAL, text);
        }

        public void Info(string text)
        {
            WriteFormattedLog(LogLevel.INFO, text);
        }

        public void Trace(string text)
        {
            WriteFormattedLog(LogLevel.TRACE, text);
        }

        public void Warning(string text)
        {
            WriteFormattedLog(LogLevel.WARNING, text);
        }
    }

}
