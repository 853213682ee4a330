/*
 * Declares IPC command categories and message types twice. The Ipc enums map each member to its
 * upper-case wire name through OriginalName, while the PelleDex enums use those names directly and
 * add a pipe role. Members sit in the same order in both, so a value converts by cast; for
 * example, VddConfig and VDD_CONFIG are both 6.
 */
using System.IO.Pipes;
using System.Collections.Concurrent;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using CSharpUtils.Logger;

namespace Ipc
{
    /// <summary>
    /// Reordering members here or in the PelleDex copy breaks that cast match.
    /// </summary>
    public enum IPCCommandCategory
    {
        [OriginalName("CATEGORY_DEFAULT")]
        CategoryDefault,
        [OriginalName("ZM_SVC_CONTROLS")]
        ZmSvcControls,
        [OriginalName("ZA_AUDIO")]
        ZaAudio,
        [OriginalName("IPC_CONTROLS")]
        IpcControls,
        [OriginalName("SESSION_AUDIT")]
        SessionAudit,
        [OriginalName("ADUTILIZER")]
        Adutilizer,
        [OriginalName("VDD_CONFIG")]
        VddConfig,
        [OriginalName("AGENT_UI")]
        AgentUi
    }

    public enum IPCMessageType
    {
        [OriginalName("DEFAULT")]
        Default,
        [OriginalName("ACK")]
        Ack,
        [OriginalName("COMMAND")]
        Command,
        [OriginalName("MESSAGE")]
        Message
    }
}

namespace PelleDex
{
    public enum IPCCommandCategory
    {
        DEFAULT,
        ZM_SVC_CONTROLS,
        ZA_AUDIO,
        IPC_CONTROLS,
        SESSION_AUDIT,
        ADUTILIZER,
        VDD_CONFIG,
        AGENT_UI
    }

    public enum IPCMessageType
    {
        DEFAULT,
        ACK,
        COMMAND,
        MESSAGE
    }

    public enum IPCPipeType
    {
        SERVER,
        CLIENT
    }
}
