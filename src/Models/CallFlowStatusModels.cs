/*
 * Defines the agent-status contracts: a status DTO with display, selection and availability flags,
 * a list response, and a save request that sends the whole set of statuses as one array. Members
 * use DataMember Order as field numbers, and the response hides its Error from JSON.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallFlowStatusDto
{
	[DataMember(Order = 1)]
	public string Id { get; set; } = string.Empty;

	[DataMember(Order = 3)]
	public string Name { get; set; } = string.Empty;

	/// <summary>
	/// Defaults to a hex colour string; the contract does not validate other values.
	/// </summary>
	[DataMember(Order = 4)]
	public string Colour { get; set; } = "#4caf50";

	[DataMember(Order = 5)]
	public bool Archived { get; set; }

	/// <summary>
	/// Required so that false is always sent instead of being replaced by the true initializer on
	/// read.
	/// </summary>
	[DataMember(Order = 6, IsRequired = true)]
	public bool IsSelectable { get; set; } = true;

	[DataMember(Order = 7)]
	public bool IsSystem { get; set; }

	[DataMember(Order = 8)]
	public bool IsAvailable { get; set; }

	[DataMember(Order = 9)]
	public bool IsAwayFromDesk { get; set; }

	/// <summary>
	/// Plain int with 0 as its default, so statuses that are not given a value all share the same
	/// sort position.
	/// </summary>
	[DataMember(Order = 10)]
	public int SortOrder { get; set; }
}

[DataContract]
public class CallFlowStatusListResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowStatusDto[] Items { get; set; } = [];
}

[DataContract]
public class CallFlowStatusesSaveRequest : CallFlowAdminTenantRequest
{
	[DataMember(Order = 3)]
	public CallFlowStatusDto[] Items { get; set; } = [];
}
