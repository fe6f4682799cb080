/*
 * Defines the data contracts for call-flow administration: a lookup request for executions, and
 * responses that carry execution steps, menu targets (teams with their hunt groups), version
 * history, and where a schedule or media item is used by flows. Each response derives from
 * GrpcResponse and redeclares Error at Order 1, so its own payload members start at Order 2. List
 * members start as empty arrays. The Order values fix member numbering in the serialized contract,
 * so changing or reusing one breaks peers built against the old numbering.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallFlowExecutionStepsResponse : GrpcResponse
{
    /// <summary>
    /// Redeclared so the error still travels in the data contract at Order 1 while System.Text.Json
    /// leaves it out of JSON output; every response type in these files repeats this pattern.
    /// </summary>
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)]
    public CallFlowExecutionDto? Execution { get; set; }

    [DataMember(Order = 3)]
    public CallFlowExecutionStepDto[] Steps { get; set; } = Array.Empty<CallFlowExecutionStepDto>();
}

[DataContract]
public class CallFlowExecutionLookupRequest : CallFlowAdminTenantRequest
{
    /// <summary>
    /// Own members begin at Order 3. Every filter is nullable, so an unset filter is distinct from
    /// an empty string, and Page and Limit stay null rather than 0 when not given.
    /// </summary>
    [DataMember(Order = 3)] public string? CallSid { get; set; }
    [DataMember(Order = 4)] public string? ExecutionId { get; set; }
    [DataMember(Order = 5)] public string? From { get; set; }
    [DataMember(Order = 6)] public string? To { get; set; }
    [DataMember(Order = 7)] public string? Status { get; set; }
    [DataMember(Order = 8)] public int? Page { get; set; }
    [DataMember(Order = 9)] public int? Limit { get; set; }
}

[DataContract]
public class CallFlowBoolResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public bool Success { get; set; }
}

[DataContract]
public class CallFlowMenuTeamDto
{
    [DataMember(Order = 1)] public string TeamId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string Name { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string Route { get; set; } = string.Empty;
    /// <summary>
    /// Each team nests its hunt groups, so one menu-target response carries the whole team and
    /// hunt-group tree.
    /// </summary>
    [DataMember(Order = 4)] public CallFlowMenuHuntGroupDto[] HuntGroups { get; set; } = Array.Empty<CallFlowMenuHuntGroupDto>();
}

[DataContract]
public class CallFlowMenuHuntGroupDto
{
    [DataMember(Order = 1)] public string HuntGroupId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string Name { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string Route { get; set; } = string.Empty;
    /// <summary>
    /// OrderIndex and MemberCount default to 0 when unset, which cannot be told apart from a real
    /// zero.
    /// </summary>
    [DataMember(Order = 4)] public int OrderIndex { get; set; }
    [DataMember(Order = 5)] public int MemberCount { get; set; }
}

[DataContract]
public class CallFlowMenuTargetListResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public CallFlowMenuTeamDto[] Teams { get; set; } = Array.Empty<CallFlowMenuTeamDto>();
}

[DataContract]
public class CallFlowEnabledRequest : CallFlowIdRequest
{
    /// <summary>
    /// Own members begin at Order 4, as in CallFlowVersionRequest below.
    /// </summary>
    [DataMember(Order = 4)] public bool Enabled { get; set; }
}

[DataContract]
public class CallFlowVersionRequest : CallFlowIdRequest
{
    [DataMember(Order = 4)] public int VersionNumber { get; set; }
}

[DataContract]
public class CallFlowVersionSummaryDto
{
    [DataMember(Order = 1)] public int VersionNumber { get; set; }
    [DataMember(Order = 2)] public string Status { get; set; } = string.Empty;
    /// <summary>
    /// Audit timestamps are nullable strings rather than DateTime values, so no date parsing
    /// happens in this contract.
    /// </summary>
    [DataMember(Order = 3)] public string? CreatedAt { get; set; }
    [DataMember(Order = 4)] public string? CreatedBy { get; set; }
    [DataMember(Order = 5)] public string? CreatedByName { get; set; }
    [DataMember(Order = 6)] public string? PublishedAt { get; set; }
    [DataMember(Order = 7)] public string? PublishedBy { get; set; }
    [DataMember(Order = 8)] public string? PublishedByName { get; set; }
}

[DataContract]
public class CallFlowVersionListResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public CallFlowVersionSummaryDto[] Items { get; set; } = Array.Empty<CallFlowVersionSummaryDto>();
}

[DataContract]
public class CallFlowUsageDto
{
    [DataMember(Order = 1)] public string FlowId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string FlowName { get; set; } = string.Empty;
    [DataMember(Order = 3)] public bool Published { get; set; }
    [DataMember(Order = 4)] public int VersionNumber { get; set; }
    /// <summary>
    /// Each usage entry pins one flow version and the label of the step within it.
    /// </summary>
    [DataMember(Order = 5)] public string StepLabel { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowScheduleUsageResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    /// <summary>
    /// IsDefault and Flows are independent fields, so Flows can be empty whatever IsDefault holds.
    /// </summary>
    [DataMember(Order = 2)] public bool IsDefault { get; set; }
    [DataMember(Order = 3)] public CallFlowUsageDto[] Flows { get; set; } = Array.Empty<CallFlowUsageDto>();
}

[DataContract]
public class CallFlowMediaUsageResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public CallFlowUsageDto[] Flows { get; set; } = Array.Empty<CallFlowUsageDto>();
}
