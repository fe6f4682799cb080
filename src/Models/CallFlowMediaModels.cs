/*
 * Defines the wire contracts for call-flow media: a media DTO, list and single-item responses,
 * requests to save, filter, look up by purpose and look up by id, and a policy DTO with its list
 * response. Each type is a DataContract whose DataMember Order values act as field numbers for
 * ordered serializers, so renumbering or reusing an Order breaks readers built against the old
 * numbers. Responses re-declare the inherited Error at Order 1 and mark it JsonIgnore, so it stays
 * in the contract but is left out of System.Text.Json output. Request types extend
 * CallFlowAdminTenantRequest and number their own members from 3 upward.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallFlowMediaDto
{
	[DataMember(Order = 1)]
	public string MediaId { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string OwnerType { get; set; } = string.Empty;

	[DataMember(Order = 3)]
	public string OwnerId { get; set; } = string.Empty;

	[DataMember(Order = 4)]
	public string Purpose { get; set; } = string.Empty;

	[DataMember(Order = 5)]
	public string PlaybackMode { get; set; } = string.Empty;

	[DataMember(Order = 6)]
	public string? AudioUrl { get; set; }

	[DataMember(Order = 7)]
	public int DurationInSeconds { get; set; }

	[DataMember(Order = 8)]
	public bool IsActive { get; set; }

	[DataMember(Order = 9)]
	public string? Message { get; set; }

	[DataMember(Order = 10)]
	public string? Voice { get; set; }

	[DataMember(Order = 11)]
	public string? Accent { get; set; }

	[DataMember(Order = 12)]
	public string? PlaybackUrl { get; set; }

	[DataMember(Order = 13)]
	public string? OwnerName { get; set; }

	[DataMember(Order = 14)]
	public string Name { get; set; } = string.Empty;

	[DataMember(Order = 15)]
	public bool IsDefault { get; set; }
}

[DataContract]
public class CallFlowMediaListResponse : GrpcResponse
{
	/// <summary>
	/// Re-declared as an auto-property so it can take Order 1 in this contract, while JsonIgnore
	/// keeps it out of JSON bodies.
	/// </summary>
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	/// <summary>
	/// Starts as an empty array, so code reading a newly constructed response can iterate it
	/// without a null check.
	/// </summary>
	[DataMember(Order = 2)]
	public CallFlowMediaDto[] Items { get; set; } = [];
}

[DataContract]
public class CallFlowMediaResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowMediaDto? Media { get; set; }

	[DataMember(Order = 3)]
	public string? Notice { get; set; }

}

[DataContract]
public class CallFlowMediaSaveRequest : CallFlowAdminTenantRequest
{
	/// <summary>
	/// Nullable here, whereas CallFlowMediaIdRequest carries MediaId as a non-null string.
	/// </summary>
	[DataMember(Order = 3)]
	public string? MediaId { get; set; }

	/// <summary>
	/// Defaults to "Tenant" in this casing, while the schedule contracts default their owner type
	/// to "TENANT", so the two defaults are not equal under ordinal comparison.
	/// </summary>
	[DataMember(Order = 4)]
	public string OwnerType { get; set; } = "Tenant";

	[DataMember(Order = 5)]
	public string OwnerId { get; set; } = string.Empty;

	[DataMember(Order = 6)]
	public string Purpose { get; set; } = "Welcome";

	[DataMember(Order = 7)]
	public string PlaybackMode { get; set; } = "Tts";

	[DataMember(Order = 8)]
	public string? AudioUrl { get; set; }

	[DataMember(Order = 9)]
	public int DurationInSeconds { get; set; }

	/// <summary>
	/// Marked required so a false value is always written; a serializer that skips default values
	/// would otherwise drop false, and the reader would keep the true initializer.
	/// </summary>
	[DataMember(Order = 10, IsRequired = true)]
	public bool IsActive { get; set; } = true;

	[DataMember(Order = 11)]
	public string? Message { get; set; }

	[DataMember(Order = 12)]
	public string? Voice { get; set; }

	[DataMember(Order = 13)]
	public string? Accent { get; set; }

	[DataMember(Order = 14)]
	public string? FileName { get; set; }

	/// <summary>
	/// The raw file bytes travel inline in the message, so the message grows with the upload; null
	/// leaves the member out.
	/// </summary>
	[DataMember(Order = 15)]
	public byte[]? FileContent { get; set; }

	[DataMember(Order = 16)]
	public string? Name { get; set; }

	[DataMember(Order = 17)]
	public bool IsDefault { get; set; }
}

[DataContract]
public class CallFlowMediaListRequest : CallFlowAdminTenantRequest
{
	[DataMember(Order = 3)]
	public string? Purpose { get; set; }

	[DataMember(Order = 4)]
	public string? OwnerType { get; set; }

	[DataMember(Order = 5)]
	public string? OwnerId { get; set; }

	[DataMember(Order = 6)]
	public string? PlaybackMode { get; set; }

	/// <summary>
	/// Nullable so a caller can leave this filter unset, which is different from asking for false.
	/// </summary>
	[DataMember(Order = 7)]
	public bool? IsActive { get; set; }
}

[DataContract]
public class CallFlowMediaByPurposeRequest : CallFlowAdminTenantRequest
{
	/// <summary>
	/// Non-nullable with an empty default here, unlike the optional Purpose filter on
	/// CallFlowMediaListRequest.
	/// </summary>
	[DataMember(Order = 3)]
	public string Purpose { get; set; } = string.Empty;

	[DataMember(Order = 4)]
	public string? OwnerType { get; set; }

	[DataMember(Order = 5)]
	public string? OwnerId { get; set; }
}

[DataContract]
public class CallFlowMediaPolicyDto
{
	[DataMember(Order = 1)]
	public string Key { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string[] Formats { get; set; } = [];

	/// <summary>
	/// Each limit is a nullable int, so a policy can leave a limit unset, which is different from a
	/// limit of 0.
	/// </summary>
	[DataMember(Order = 3)]
	public int? MaxSizeKB { get; set; }

	[DataMember(Order = 4)]
	public int? MaxDurationSeconds { get; set; }

	[DataMember(Order = 5)]
	public int? MaxPerTenant { get; set; }

	[DataMember(Order = 6)]
	public string[] Purposes { get; set; } = [];
}

[DataContract]
public class CallFlowMediaPolicyListResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowMediaPolicyDto[] Items { get; set; } = [];
}

[DataContract]
public class CallFlowMediaIdRequest : CallFlowAdminTenantRequest
{
	[DataMember(Order = 3)]
	public string MediaId { get; set; } = string.Empty;
}
