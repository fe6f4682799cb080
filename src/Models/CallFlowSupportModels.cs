/*
 * Defines queue and call-execution contracts: queue and agent DTOs, queue list and single
 * responses, a save request for queue settings, an id request whose subclass carries the agent
 * list, and execution and step DTOs returned in a paginated list. Queue settings and agents travel
 * in separate requests, and ProtoInclude registers the agents request as a subtype of the id
 * request for protobuf-net. Execution and step timestamps are plain strings, with CompletedAt
 * nullable in both. As in the other contracts, DataMember Order values are the wire field numbers
 * and the response Error members are kept out of JSON.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using ProtoBuf;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallFlowQueueAgentDto
{
	[DataMember(Order = 1)]
	public string UserId { get; set; } = string.Empty;

	/// <summary>
	/// Plain int with 0 as its default, so agents that are not given a priority all have the same
	/// value.
	/// </summary>
	[DataMember(Order = 2)]
	public int Priority { get; set; }

	/// <summary>
	/// Required so an inactive agent stays false after a round trip instead of taking the true
	/// initializer.
	/// </summary>
	[DataMember(Order = 3, IsRequired = true)]
	public bool IsActive { get; set; } = true;
}

[DataContract]
public class CallFlowQueueDto
{
	[DataMember(Order = 1)]
	public string QueueId { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string Name { get; set; } = string.Empty;

	[DataMember(Order = 3)]
	public string? Description { get; set; }

	[DataMember(Order = 4, IsRequired = true)]
	public bool IsActive { get; set; } = true;

	/// <summary>
	/// A free string with "RING_ALL" as its default; the contract accepts any value, and the same
	/// default is repeated on the save request.
	/// </summary>
	[DataMember(Order = 5)]
	public string Strategy { get; set; } = "RING_ALL";

	/// <summary>
	/// Both limits are nullable, so a queue can leave either one unset, which is different from a
	/// limit of 0.
	/// </summary>
	[DataMember(Order = 6)]
	public int? MaxWaitingCallers { get; set; }

	[DataMember(Order = 7)]
	public int? MaxWaitSeconds { get; set; }

	[DataMember(Order = 8)]
	public string? TeamId { get; set; }

	/// <summary>
	/// These media references are plain id strings; the contract does not link them to
	/// CallFlowMediaDto.MediaId.
	/// </summary>
	[DataMember(Order = 9)]
	public string? AnnouncementMediaId { get; set; }

	[DataMember(Order = 10)]
	public string? HoldMusicMediaId { get; set; }

	[DataMember(Order = 11)]
	public CallFlowQueueAgentDto[] Agents { get; set; } = [];
}

[DataContract]
public class CallFlowQueueListResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowQueueDto[] Items { get; set; } = [];
}

[DataContract]
public class CallFlowQueueResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowQueueDto? Queue { get; set; }
}

[DataContract]
public class CallFlowQueueSaveRequest : CallFlowAdminTenantRequest
{
	[DataMember(Order = 3)]
	public string? QueueId { get; set; }

	[DataMember(Order = 4)]
	public string Name { get; set; } = string.Empty;

	[DataMember(Order = 5)]
	public string? Description { get; set; }

	/// <summary>
	/// Required for the same reason as on the DTO: a skipped false would be read back as the true
	/// initializer.
	/// </summary>
	[DataMember(Order = 6, IsRequired = true)]
	public bool IsActive { get; set; } = true;

	[DataMember(Order = 7)]
	public string Strategy { get; set; } = "RING_ALL";

	[DataMember(Order = 8)]
	public int? MaxWaitingCallers { get; set; }

	[DataMember(Order = 9)]
	public int? MaxWaitSeconds { get; set; }

	[DataMember(Order = 10)]
	public string? TeamId { get; set; }

	[DataMember(Order = 11)]
	public string? AnnouncementMediaId { get; set; }

	[DataMember(Order = 12)]
	public string? HoldMusicMediaId { get; set; }
}

[DataContract]
[ProtoInclude(100, typeof(CallFlowQueueAgentsRequest))]
public class CallFlowQueueIdRequest : CallFlowAdminTenantRequest
{
	[DataMember(Order = 3)]
	public string QueueId { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowQueueAgentsRequest : CallFlowQueueIdRequest
{
	[DataMember(Order = 4)]
	public CallFlowQueueAgentDto[] Agents { get; set; } = [];
}

[DataContract]
public class CallFlowExecutionDto
{
	[DataMember(Order = 1)]
	public string ExecutionId { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string CallLogId { get; set; } = string.Empty;

	[DataMember(Order = 3)]
	public string? CallSid { get; set; }

	[DataMember(Order = 4)]
	public string FlowId { get; set; } = string.Empty;

	[DataMember(Order = 5)]
	public string FlowVersionId { get; set; } = string.Empty;

	[DataMember(Order = 6)]
	public string? CurrentNodeKey { get; set; }

	[DataMember(Order = 7)]
	public string Status { get; set; } = string.Empty;

	[DataMember(Order = 8)]
	public string? FailureReason { get; set; }

	[DataMember(Order = 9)]
	public string? FromNumber { get; set; }

	[DataMember(Order = 10)]
	public string? ToNumber { get; set; }

	[DataMember(Order = 11)]
	public string StartedAt { get; set; } = string.Empty;

	/// <summary>
	/// Nullable, so an execution without a completion time carries null while StartedAt is always a
	/// string.
	/// </summary>
	[DataMember(Order = 12)]
	public string? CompletedAt { get; set; }
}

[DataContract]
public class CallFlowExecutionStepDto
{
	[DataMember(Order = 1)]
	public string StepId { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string NodeKey { get; set; } = string.Empty;

	[DataMember(Order = 3)]
	public string NodeType { get; set; } = string.Empty;

	[DataMember(Order = 4)]
	public string? Result { get; set; }

	[DataMember(Order = 5)]
	public string? ErrorCode { get; set; }

	/// <summary>
	/// Holds JSON as raw text; the contract does not parse or validate it, and the same applies to
	/// Twiml.
	/// </summary>
	[DataMember(Order = 6)]
	public string? MetadataJson { get; set; }

	[DataMember(Order = 7)]
	public string StartedAt { get; set; } = string.Empty;

	[DataMember(Order = 8)]
	public string? CompletedAt { get; set; }

	[DataMember(Order = 9)]
	public string? Twiml { get; set; }
}

[DataContract]
public class CallFlowExecutionListResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowExecutionDto[] Items { get; set; } = [];

	/// <summary>
	/// Travels beside Items as a separate nullable member, so a response may carry items with no
	/// pagination data.
	/// </summary>
	[DataMember(Order = 3)]
	public CallFlowPaginationDto? Pagination { get; set; }
}

[DataContract]
public class CallFlowPaginationDto
{
	[DataMember(Order = 1)]
	public int Page { get; set; }

	[DataMember(Order = 2)]
	public int Limit { get; set; }

	[DataMember(Order = 3)]
	public int Count { get; set; }
}
