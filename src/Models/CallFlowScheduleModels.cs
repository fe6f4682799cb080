/*
 * Defines schedule contracts: weekly periods, holidays, a schedule DTO holding both lists, list
 * and single responses, a save request for the schedule header, and id-based requests whose
 * subclasses carry periods or holidays. The header is saved through CallFlowScheduleSaveRequest,
 * while periods and holidays travel in separate requests derived from CallFlowScheduleIdRequest.
 * Days, times and dates are plain strings, so the contract does not check their format.
 * ProtoInclude registers both subclasses so protobuf-net can send them wherever the base request
 * type is declared.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using ProtoBuf;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallFlowSchedulePeriodDto
{
	[DataMember(Order = 1)]
	public string DayOfWeek { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string StartTime { get; set; } = string.Empty;

	[DataMember(Order = 3)]
	public string EndTime { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowScheduleHolidayDto
{
	[DataMember(Order = 1)]
	public string HolidayDate { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string Name { get; set; } = string.Empty;

	/// <summary>
	/// Required so a false value is always written; otherwise a skipped false would deserialize as
	/// the true initializer.
	/// </summary>
	[DataMember(Order = 3, IsRequired = true)]
	public bool IsClosed { get; set; } = true;

	/// <summary>
	/// Nullable, unlike the period times, so a holiday can leave its hours unset.
	/// </summary>
	[DataMember(Order = 4)]
	public string? StartTime { get; set; }

	[DataMember(Order = 5)]
	public string? EndTime { get; set; }
}

[DataContract]
public class CallFlowScheduleDto
{
	[DataMember(Order = 1)]
	public string ScheduleId { get; set; } = string.Empty;

	[DataMember(Order = 2)]
	public string OwnerType { get; set; } = "TENANT";

	[DataMember(Order = 3)]
	public string OwnerId { get; set; } = string.Empty;

	[DataMember(Order = 4)]
	public string Name { get; set; } = string.Empty;

	/// <summary>
	/// The same default zone is repeated on the save request, so the two initializers have to be
	/// changed together to keep new and saved schedules alike.
	/// </summary>
	[DataMember(Order = 5)]
	public string TimeZone { get; set; } = "Europe/London";

	[DataMember(Order = 6)]
	public bool IsDefault { get; set; }

	/// <summary>
	/// Required so that an inactive schedule keeps false instead of reverting to the true
	/// initializer.
	/// </summary>
	[DataMember(Order = 7, IsRequired = true)]
	public bool IsActive { get; set; } = true;

	[DataMember(Order = 8)]
	public CallFlowSchedulePeriodDto[] Periods { get; set; } = [];

	[DataMember(Order = 9)]
	public CallFlowScheduleHolidayDto[] Holidays { get; set; } = [];
}

[DataContract]
public class CallFlowScheduleListResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowScheduleDto[] Items { get; set; } = [];
}

[DataContract]
public class CallFlowScheduleResponse : GrpcResponse
{
	[DataMember(Order = 1), JsonIgnore]
	public override GrpcError? Error { get; set; }

	[DataMember(Order = 2)]
	public CallFlowScheduleDto? Schedule { get; set; }
}

[DataContract]
public class CallFlowScheduleSaveRequest : CallFlowAdminTenantRequest
{
	/// <summary>
	/// Nullable on save, while CallFlowScheduleIdRequest carries ScheduleId as a non-null string.
	/// </summary>
	[DataMember(Order = 3)]
	public string? ScheduleId { get; set; }

	[DataMember(Order = 4)]
	public string OwnerType { get; set; } = "TENANT";

	[DataMember(Order = 5)]
	public string OwnerId { get; set; } = string.Empty;

	[DataMember(Order = 6)]
	public string Name { get; set; } = string.Empty;

	[DataMember(Order = 7)]
	public string TimeZone { get; set; } = "Europe/London";

	[DataMember(Order = 8)]
	public bool IsDefault { get; set; }

	[DataMember(Order = 9, IsRequired = true)]
	public bool IsActive { get; set; } = true;
}

/// <summary>
/// Tags 100 and 101 identify the subtypes on the wire; they must stay distinct from each other and
/// from this type's member Orders, and changing them breaks existing payloads.
/// </summary>
[DataContract]
[ProtoInclude(100, typeof(CallFlowSchedulePeriodsRequest))]
[ProtoInclude(101, typeof(CallFlowScheduleHolidaysRequest))]
public class CallFlowScheduleIdRequest : CallFlowAdminTenantRequest
{
	[DataMember(Order = 3)]
	public string ScheduleId { get; set; } = string.Empty;
}

[DataContract]
public class CallFlowSchedulePeriodsRequest : CallFlowScheduleIdRequest
{
	/// <summary>
	/// Order 4 follows the ScheduleId member that this class inherits at Order 3.
	/// </summary>
	[DataMember(Order = 4)]
	public CallFlowSchedulePeriodDto[] Periods { get; set; } = [];
}

[DataContract]
public class CallFlowScheduleHolidaysRequest : CallFlowScheduleIdRequest
{
	[DataMember(Order = 4)]
	public CallFlowScheduleHolidayDto[] Holidays { get; set; } = [];
}
