/*
 * Builds the protobuf file descriptor for the Ipc messages once, in a static constructor, and
 * exposes it through a read-only property. The constructor decodes an embedded serialized
 * descriptor and registers it with Google.Protobuf together with the CLR types it describes: two
 * enums and the IPCCommand and IPCMessage classes, each with its parser and property names. Any
 * read of Descriptor runs the static constructor first, so the property never returns an unset
 * value.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ipc {

  /// <summary>Holder for reflection information generated from ipc_message.proto</summary>
  public static class IpcMessageReflection {

    #region Descriptor
    /// <summary>
    /// Assigned only by the static constructor and shared by every caller afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    static IpcMessageReflection() {
      // If the joined base64 text is malformed, decoding throws here, and type initialization
      // fails for every later access.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFpcGNfbWVzc2FnZS5wcm90bxIDaXBjIlQKCklQQ0NvbW1hbmQSMQoQY29t",
            "bWFuZF9jYXRlZ29yeRgBIAEoDjIXLmlwYy5JUENDb21tYW5kQ2F0ZWdvcnkS",
            "EwoLY29tbWFuZF92YWwYAiABKAki0QEKCklQQ01lc3NhZ2USEgoKbWVzc2Fn",
            "ZV9pZBgBIAEoCRIXCg9tZXNzYWdlX2NvbnRlbnQYAiABKAwSKQoMbWVzc2Fn",
            "ZV90eXBlGAMgASgOMhMuaXBjLklQQ01lc3NhZ2VUeXBlEhwKA2NtZBgEIAEo",
            "CzIPLmlwYy5JUENDb21tYW5kEgsKA2FjaxgFIAEoCBIVCg1hY2tfZm9yX2V2",
            "ZW50GAYgASgJEhYKDmFja19mb3JfbXNnX2lkGAcgASgJEhEKCXRpbWVzdGFt",
            "cBgIIAEoAypACg5JUENNZXNzYWdlVHlwZRILCgdERUZBVUxUEAASBwoDQUNL",
            "EAESCwoHQ09NTUFORBACEgsKB01FU1NBR0UQAyqgAQoSSVBDQ29tbWFuZENh",
            "dGVnb3J5EhQKEENBVEVHT1JZX0RFRkFVTFQQABITCg9aTV9TVkNfQ09OVFJP",
            "TFMQARIMCghaQV9BVURJTxACEhAKDElQQ19DT05UUk9MUxADEhEKDVNFU1NJ",
            "T05fQVVESVQQBBIOCgpBRFVUSUxJWkVSEAUSDgoKVkREX0NPTkZJRxAGEgwK",
            "CEFHRU5UX1VJEAdiBnByb3RvMw=="));
      // Passes no dependency descriptors and no extensions (null). The property-name arrays are
      // matched against each message's fields in order, so they must list the fields in their
      // declared order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Ipc.IPCMessageType), typeof(global::Ipc.IPCCommandCategory), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Ipc.IPCCommand), global::Ipc.IPCCommand.Parser, new[]{ "CommandCategory", "CommandVal" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ipc.IPCMessage), global::Ipc.IPCMessage.Parser, new[]{ "MessageId", "MessageContent", "MessageType", "Cmd", "Ack", "AckForEvent", "AckForMsgId", "Timestamp" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
