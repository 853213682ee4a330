/*
 * Holds the shared status codes, network kinds, fixed file names and two lookup tables that the
 * response builders in JsonHandler read. A status code's number goes out as response_code or
 * error_code. Its text comes from ErrorDescriptions unless a caller supplies its own message, and
 * it counts as a success only if it appears in SuccessErrorCodes.
 */
namespace AdUtils
{
    public class EnumDictionary
    {
        /// <summary>
        /// Numbers start at 1 and are sent as plain integers, so renumbering a member changes what
        /// receivers see. A name ending in Success is not treated as a success unless it is also
        /// listed in SuccessErrorCodes.
        /// </summary>
        public enum ErrorCode
        {
            JsonParsingFailed = 1,
            CredentialsFailed = 2,
            UnknownFailure = 3,
            CredentialValidationSuccess = 4,
            CredentialValidationFailure = 5,
            DomainPcFetchingSuccess = 6,
            DomainPcFetchingFailure = 7,
            TargetMachineNotReachable = 8,
            WmiDeploymentSuccess = 9,
            WmiDeploymentFailure = 10,
            AssistDistributionAgentDeploymentSuccess = 11,
            AssistDistributionAgentDeploymentFailure = 12,
            GuidFindSuccess = 13,
            GuidFindFailure = 14,
            DomainDiscoverySuccess = 15,
            InvalidActionForNetworkType = 16,
            FetchLocalDomainDetailsSuccess = 17,
            FetchLocalDomainDetailsFailure = 18
        }

        /// <summary>
        /// No member has the value 0, so an int left at its default of 0 matches none of these
        /// members.
        /// </summary>
        public enum NetworkType
        {
            UnknownNetworkType = 1,
            Workgroup = 2,
            Domain = 3
        }

        public const string ZaAccessExe = "ZA_Access.exe";
        public const string EvdezaAssistAgentIss = "EvdezaAssistAgent.iss";
        public const string AssistDistributionAgentExe = "AssistDistributionAgent.exe";

        /// <summary>
        /// Every builder decides is_success with a linear Contains check against these seven codes.
        /// A new success code must be added here, or its responses report failure.
        /// </summary>
        public static readonly System.Collections.Generic.List<ErrorCode> SuccessErrorCodes = new System.Collections.Generic.List<ErrorCode>
        {
            EnumDictionary.ErrorCode.CredentialValidationSuccess, EnumDictionary.ErrorCode.DomainPcFetchingSuccess,
            EnumDictionary.ErrorCode.WmiDeploymentSuccess,
            EnumDictionary.ErrorCode.AssistDistributionAgentDeploymentSuccess,
            EnumDictionary.ErrorCode.GuidFindSuccess, EnumDictionary.ErrorCode.DomainDiscoverySuccess,
            EnumDictionary.ErrorCode.FetchLocalDomainDetailsSuccess
        };

        /// <summary>
        /// Every ErrorCode member has an entry, and the builders index this table directly. A new
        /// member without an entry, or an int cast to an undefined value, throws
        /// KeyNotFoundException when no custom message is given.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<ErrorCode, string> ErrorDescriptions =
            new System.Collections.Generic.Dictionary<ErrorCode, string>
            {
                { ErrorCode.JsonParsingFailed, "Json parsing failed" },
                { ErrorCode.CredentialsFailed, "Credential Validation failed" },
                { ErrorCode.UnknownFailure, "Unknown Error" },
                { ErrorCode.CredentialValidationSuccess, "credential validation success" },
                { ErrorCode.CredentialValidationFailure, "credential validation failed" },
                { ErrorCode.DomainPcFetchingSuccess, "domain pc fetching job success" },
                { ErrorCode.DomainPcFetchingFailure, "domain pc fetching job failed" },
                { ErrorCode.TargetMachineNotReachable, "target machine not reachable" },
                { ErrorCode.WmiDeploymentSuccess, "WMI deployment success" },
                { ErrorCode.WmiDeploymentFailure, "WMI deployment failure" },
                { ErrorCode.AssistDistributionAgentDeploymentSuccess, "AssistDistributionAgent deployment success" },
                { ErrorCode.AssistDistributionAgentDeploymentFailure, "AssistDistributionAgent deployment failure" },
                { ErrorCode.GuidFindSuccess, "machine guid found successfully" },
                { ErrorCode.GuidFindFailure, "machine guid not found " },
                { ErrorCode.DomainDiscoverySuccess, "domain discovery success " },
                { ErrorCode.InvalidActionForNetworkType, "invalid action for this type of network" },
                { ErrorCode.FetchLocalDomainDetailsSuccess, "fetch local domain details success" },
                { ErrorCode.FetchLocalDomainDetailsFailure, "fetch local domain details failure" },
            };
    }
}
