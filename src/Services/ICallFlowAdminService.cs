/*
 * Declares the call-flow administration operations as protobuf-net.Grpc code-first contracts,
 * grouped into flows, schedules, media, statuses, queues and diagnostics, each with an optional
 * CallContext. Six tenant-wide calls reuse one tenant request: listing flows, schedules, statuses,
 * queues and menu targets, and getting media policies. Single items are addressed by an id request
 * specific to their group. Every delete operation returns the shared bool response, and the three
 * diagnostic lookups share one execution lookup request.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;
using System.Threading.Tasks;
using CYVITIX.Twilio.Contract.Models;

namespace CYVITIX.Twilio.Contract.Services;

[ServiceContract]
public interface ICallFlowAdminService
{
    // --- Flows ---

    [OperationContract]
    Task<CallFlowListResponse> ListFlowsAsync(CallFlowAdminTenantRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowDetailResponse> GetFlowAsync(CallFlowIdRequest request, CallContext context = default);

    /// <summary>
    /// Saving a draft returns the same flow detail type as getting, publishing, assigning,
    /// restoring a version and enabling a flow, so callers handle one shape for every flow change.
    /// </summary>
    [OperationContract]
    Task<CallFlowDetailResponse> SaveDraftAsync(CallFlowDraftRequest request, CallContext context = default);

    /// <summary>
    /// Publishing takes only the flow id request, so the content to publish cannot come from this
    /// call's own message.
    /// </summary>
    [OperationContract]
    Task<CallFlowDetailResponse> PublishFlowAsync(CallFlowIdRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowBoolResponse> DeleteFlowAsync(CallFlowIdRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowDetailResponse> AssignFlowAsync(CallFlowAssignRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowVersionListResponse> ListFlowVersionsAsync(CallFlowIdRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowDetailResponse> RestoreFlowVersionAsync(CallFlowVersionRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowDetailResponse> SetFlowEnabledAsync(CallFlowEnabledRequest request, CallContext context = default);

    // --- Schedules ---

    [OperationContract]
    Task<CallFlowScheduleUsageResponse> GetScheduleUsageAsync(CallFlowScheduleIdRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowScheduleListResponse> ListSchedulesAsync(CallFlowAdminTenantRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowScheduleResponse> GetScheduleAsync(CallFlowScheduleIdRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowScheduleResponse> SaveScheduleAsync(CallFlowScheduleSaveRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowBoolResponse> DeleteScheduleAsync(CallFlowScheduleIdRequest request, CallContext context = default);

    /// <summary>
    /// Periods and holidays each have their own request type and are changed apart from
    /// SaveScheduleAsync. Both return the full schedule response.
    /// </summary>
    [OperationContract]
    Task<CallFlowScheduleResponse> ReplacePeriodsAsync(CallFlowSchedulePeriodsRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowScheduleResponse> ReplaceHolidaysAsync(CallFlowScheduleHolidaysRequest request, CallContext context = default);

    // --- Media ---

    [OperationContract]
    Task<CallFlowMediaUsageResponse> GetMediaUsageAsync(CallFlowMediaIdRequest request, CallContext context = default);

    /// <summary>
    /// Listing media uses its own request type instead of the tenant request shared by the other
    /// list calls.
    /// </summary>
    [OperationContract]
    Task<CallFlowMediaListResponse> ListMediaAsync(CallFlowMediaListRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowMediaPolicyListResponse> GetMediaPoliciesAsync(CallFlowAdminTenantRequest request, CallContext context = default);

    /// <summary>
    /// Media can be fetched by purpose or by id, and both paths return the same media response
    /// type.
    /// </summary>
    [OperationContract]
    Task<CallFlowMediaResponse> GetMediaByPurposeAsync(CallFlowMediaByPurposeRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowMediaResponse> GetMediaAsync(CallFlowMediaIdRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowMediaResponse> SaveMediaAsync(CallFlowMediaSaveRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowBoolResponse> DeleteMediaAsync(CallFlowMediaIdRequest request, CallContext context = default);

    // --- Statuses ---

    [OperationContract]
    Task<CallFlowStatusListResponse> ListStatusesAsync(CallFlowAdminTenantRequest request, CallContext context = default);

    /// <summary>
    /// Statuses are saved through one request for the set and come back as the same list type that
    /// ListStatusesAsync returns.
    /// </summary>
    [OperationContract]
    Task<CallFlowStatusListResponse> SaveStatusesAsync(CallFlowStatusesSaveRequest request, CallContext context = default);

    // --- Queues ---

    [OperationContract]
    Task<CallFlowQueueListResponse> ListQueuesAsync(CallFlowAdminTenantRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowMenuTargetListResponse> ListMenuTargetsAsync(CallFlowAdminTenantRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowQueueResponse> GetQueueAsync(CallFlowQueueIdRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowQueueResponse> SaveQueueAsync(CallFlowQueueSaveRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowBoolResponse> DeleteQueueAsync(CallFlowQueueIdRequest request, CallContext context = default);

    /// <summary>
    /// Queue agents are changed through a dedicated request that returns the whole queue response,
    /// the same type as SaveQueueAsync.
    /// </summary>
    [OperationContract]
    Task<CallFlowQueueResponse> ReplaceQueueAgentsAsync(CallFlowQueueAgentsRequest request, CallContext context = default);

    // --- Diagnostics ---

    [OperationContract]
    Task<CallFlowExecutionListResponse> ListExecutionsAsync(CallFlowExecutionLookupRequest request, CallContext context = default);

    /// <summary>
    /// Execution steps and the Twilio call log reuse the lookup request of ListExecutionsAsync. One
    /// lookup value can therefore drive all three diagnostic calls.
    /// </summary>
    [OperationContract]
    Task<CallFlowExecutionStepsResponse> GetExecutionStepsAsync(CallFlowExecutionLookupRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioCallLogResponse> GetTwilioCallLogAsync(CallFlowExecutionLookupRequest request, CallContext context = default);
}
