/*
 * Defines the runtime contracts for call flows. Requests start a flow for an inbound call, resume
 * or advance an execution, connect an agent to a call or to the next waiting one, list waiting
 * calls, read live counters, and publish a flow as a graph of nodes. Inbound requests carry the
 * call's identity, while resume, queue-event and agent-connect requests name an existing execution
 * by ExecutionId. Published nodes link to each other by key, and EntryNodeKey names the start
 * node.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallFlowInboundRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string CallSid { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string From { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string To { get; set; } = string.Empty;
    /// <summary>
    /// BaseUrl is a required string here but nullable on CallFlowAgentConnectRequest.
    /// </summary>
    [DataMember(Order = 5)] public string BaseUrl { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowResumeRequest
{
    [DataMember(Order = 1)] public string ExecutionId { get; set; } = string.Empty;
    /// <summary>
    /// NodeKey and Outcome are optional. In CallFlowQueueEventRequest, by contrast, Outcome is a
    /// non-null string.
    /// </summary>
    [DataMember(Order = 2)] public string? NodeKey { get; set; }
    [DataMember(Order = 3)] public string? Outcome { get; set; }
    [DataMember(Order = 4)] public string BaseUrl { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowQueueEventRequest
{
    [DataMember(Order = 1)] public string ExecutionId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string Outcome { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string BaseUrl { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowAgentConnectRequest
{
    [DataMember(Order = 1)] public string ExecutionId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string UserId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string? BaseUrl { get; set; }
}

[DataContract]
public class CallFlowConnectNextRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string UserId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string BaseUrl { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowWaitingRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string UserId { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowLiveRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowNodeModel
{
    [DataMember(Order = 1)] public string NodeKey { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string NodeType { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to an empty JSON object, so a node without settings still holds parseable JSON
    /// rather than an empty string.
    /// </summary>
    [DataMember(Order = 3)] public string ConfigJson { get; set; } = "{}";
    /// <summary>
    /// Edges point to other nodes by their NodeKey within the same publish request; a null key
    /// means that branch has no target.
    /// </summary>
    [DataMember(Order = 4)] public string? NextNodeKey { get; set; }
    [DataMember(Order = 5)] public string? TrueNodeKey { get; set; }
    [DataMember(Order = 6)] public string? FalseNodeKey { get; set; }
    [DataMember(Order = 7)] public string? HolidayNodeKey { get; set; }
}

[DataContract]
public class CallFlowPublishRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string? UserId { get; set; }
    /// <summary>
    /// Name and ScopeType fall back to these literals when the caller leaves them unset; ScopeId
    /// stays null.
    /// </summary>
    [DataMember(Order = 3)] public string Name { get; set; } = "Inbound";
    [DataMember(Order = 4)] public string ScopeType { get; set; } = "ORG";
    [DataMember(Order = 5)] public string? ScopeId { get; set; }
    /// <summary>
    /// Names the starting node by its NodeKey among Nodes. It is empty by default, so callers have
    /// to set it.
    /// </summary>
    [DataMember(Order = 6)] public string EntryNodeKey { get; set; } = string.Empty;
    [DataMember(Order = 7)] public CallFlowNodeModel[] Nodes { get; set; } = Array.Empty<CallFlowNodeModel>();
}

[DataContract]
public class CallFlowConnectResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    /// <summary>
    /// Connected reports the outcome. CallLogId and QueueId are nullable, so a response where
    /// nothing connected can leave them unset.
    /// </summary>
    [DataMember(Order = 2)] public bool Connected { get; set; }
    [DataMember(Order = 3)] public string? CallLogId { get; set; }
    [DataMember(Order = 4)] public string? QueueId { get; set; }
}

[DataContract]
public class CallFlowWaitingItem
{
    [DataMember(Order = 1)] public string QueueEntryId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string CallLogId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string QueueId { get; set; } = string.Empty;
    /// <summary>
    /// Whole seconds the call has waited; defaults to 0.
    /// </summary>
    [DataMember(Order = 4)] public int WaitSeconds { get; set; }
}

[DataContract]
public class CallFlowWaitingResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public CallFlowWaitingItem[] Items { get; set; } = Array.Empty<CallFlowWaitingItem>();
}

[DataContract]
public class CallFlowLiveResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    /// <summary>
    /// The counters are plain ints that default to 0, so a counter that was never set reads as
    /// zero.
    /// </summary>
    [DataMember(Order = 2)] public int Running { get; set; }
    [DataMember(Order = 3)] public int Queued { get; set; }
    [DataMember(Order = 4)] public int Offered { get; set; }
    [DataMember(Order = 5)] public int MadeInbound { get; set; }
    [DataMember(Order = 6)] public int MadeOutbound { get; set; }
    [DataMember(Order = 7)] public int InboundAnswered { get; set; }
    [DataMember(Order = 8)] public int InboundMissed { get; set; }
    [DataMember(Order = 9)] public int AgentsAvailable { get; set; }
    /// <summary>
    /// Uses the same CallFlowWaitingItem shape that CallFlowWaitingResponse returns.
    /// </summary>
    [DataMember(Order = 10)] public CallFlowWaitingItem[] QueuedCalls { get; set; } = Array.Empty<CallFlowWaitingItem>();
}

[DataContract]
public class CallFlowPublishResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    /// <summary>
    /// Identifier of the published flow; empty by default.
    /// </summary>
    [DataMember(Order = 2)] public string FlowId { get; set; } = string.Empty;
}
