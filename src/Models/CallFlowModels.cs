/*
 * Defines the call-flow contracts: a detail DTO with scope, enabled state, draft and published
 * versions, assignments and owners, list and detail responses, and requests to save a draft and to
 * assign a flow to a scope. DataMember Order values act as the field numbers, and each response
 * re-declares Error with JsonIgnore so it stays out of JSON. The two request types number their
 * members after those of their base classes, starting at 3 and 4 respectively.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallFlowDetailDto
{
	[DataMember(Order = 1)]
	public string FlowId { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string Name { get; set; } = string.Empty;

	[DataMember(Order = 3)]
	public string ScopeType { get; set; } = "ORG";

	[DataMember(Order = 4)]
	public string? ScopeId { get; set; }

	[DataMember(Order = 5)]
	public bool Enabled { get; set; }

	/// <summary>
	/// Both version numbers are nullable, so a flow with no draft or no published version shows
	/// null rather than 0; the version contents themselves are in Draft and Published.
	/// </summary>
	[DataMember(Order = 6)]
	public int? DraftVersion { get; set; }

	[DataMember(Order = 7)]
	public int? PublishedVersion { get; set; }

	[DataMember(Order = 8)]
	public CallFlowVersionDto? Draft { get; set; }

	[DataMember(Order = 9)]
	public CallFlowVersionDto? Published { get; set; }

	[DataMember(Order = 10)]
	public CallFlowAssignmentDto[] Assignments { get; set; } = [];

	[DataMember(Order = 11)]
	public string? ScopeName { get; set; }

	[DataMember(Order = 12)]
	public CallFlowOwnerNameDto[] Owners { get; set; } = [];
}

[DataContract]
public class CallFlowListResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowDetailDto[] Items { get; set; } = [];
}

[DataContract]
public class CallFlowDetailResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowDetailDto? Flow { get; set; }
}

[DataContract]
public class CallFlowDraftRequest : CallFlowAdminTenantRequest 
{
	[DataMember(Order = 3)]
	public string? FlowId { get; set; }

	[DataMember(Order = 4)]
	public string Name { get; set; } = "Inbound";

	[DataMember(Order = 5)]
	public string ScopeType { get; set; } = "ORG";

	[DataMember(Order = 6)]
	public string? ScopeId { get; set; }

	/// <summary>
	/// A plain string key, so nothing in the contract ties it to one of the entries in Nodes.
	/// </summary>
	[DataMember(Order = 7)]
	public string EntryNodeKey { get; set; } = string.Empty;

	[DataMember(Order = 8)]
	public CallFlowNodeDto[] Nodes { get; set; } = [];
}

[DataContract]
public class CallFlowAssignRequest : CallFlowIdRequest
{
	/// <summary>
	/// Defaults to "TEAM", while a draft defaults its ScopeType to "ORG", so requests built with
	/// defaults target different scope types.
	/// </summary>
	[DataMember(Order = 4)]
	public string ScopeType { get; set; } = "TEAM";

	[DataMember(Order = 5)]
	public string ScopeId { get; set; } = string.Empty;

	/// <summary>
	/// Required so that false is always sent; if it were omitted as a default value, the true
	/// initializer would win on the receiving side.
	/// </summary>
	[DataMember(Order = 6, IsRequired = true)]
	public bool Enabled { get; set; } = true;
}
