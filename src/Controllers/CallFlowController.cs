/*
 * Exposes call flow operations over HTTP by turning each request into a contract message and
 * passing it to one of two discovered remote services. The runtime service handles connect-next,
 * waiting and the live dashboard, and the admin service handles flows, schedules, media, statuses,
 * queues, executions and call logs. Most actions overwrite the tenant code and user id in the
 * message with values from the injected request data, and route ids are copied in after binding,
 * so they win over any id in the body. Each action hands a lambda to ForwardRuntimeAsync or
 * ForwardAdminAsync, which resolves the service, builds the call context and formats the reply.
 * Media uploads first go through a hand-written binder that accepts either a form or a JSON body.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using ProtoBuf.Grpc;
using CYVITIX.Service.Base.Controllers;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Services.Context;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;

namespace CYVITIX.Twilio.Contract.Controllers
{
    /// <summary>
    /// Requires authorization for every action and belongs to API version 2.0, the same version
    /// that WebhookBaseUrl hard-codes into the base URL it builds.
    /// </summary>
    [ApiVersion("2.0")]
    [Authorize]
    public class CallFlowController : ApiController
    {
        /// <summary>
        /// The runtime service is resolved again on every forwarded call rather than held as a
        /// fixed instance; see ForwardRuntimeAsync.
        /// </summary>
        private readonly IDiscoverableService<ICallFlowService> _callFlowServiceDiscovery;
        /// <summary>
        /// Discovery for the admin service, used in the same per-call way by ForwardAdminAsync.
        /// </summary>
        private readonly IDiscoverableService<ICallFlowAdminService> _adminServiceDiscovery;
        /// <summary>
        /// Per-request identity source: TenantCode and LoginUserId are read from it whenever a
        /// message is built, and it is also passed to ConfigureCallContext.
        /// </summary>
        private readonly IRequestData _requestData;

        /// <summary>
        /// The logger goes only to the base class; the other dependencies are stored for the
        /// forwarding helpers.
        /// </summary>
        public CallFlowController(
            IDiscoverableService<ICallFlowService> callFlowServiceDiscovery,
            IDiscoverableService<ICallFlowAdminService> adminServiceDiscovery,
            ILogger<CallFlowController> logger,
            IRequestData requestData) : base(logger)
        {
            _callFlowServiceDiscovery = callFlowServiceDiscovery;
            _adminServiceDiscovery = adminServiceDiscovery;
            _requestData = requestData;
        }

        [HttpPost("connect-next")]
        public Task<IActionResult> ConnectNext([FromBody] CallFlowConnectNextRequest request, CancellationToken cancellationToken = default)
        {
            // The tenant always comes from request data, and a null tenant becomes an empty string
            // instead of keeping whatever the body sent.
            request.TenantCode = _requestData.TenantCode ?? string.Empty;
            // The body's UserId is replaced only when a login user id exists; with none, the value
            // the client sent is kept.
            if (!string.IsNullOrEmpty(_requestData.LoginUserId))
                request.UserId = _requestData.LoginUserId!;
            // Gives the runtime service the scheme, host and path base this request arrived on,
            // plus the fixed suffix; see WebhookBaseUrl.
            request.BaseUrl = WebhookBaseUrl();

            return ForwardRuntimeAsync<CallFlowConnectResponse>(
                (service, context) => service.ConnectNextAsync(request, context),
                cancellationToken);
        }

        [HttpGet("waiting")]
        public Task<IActionResult> Waiting([FromQuery] string userId, CancellationToken cancellationToken = default)
        {
            // Unlike ConnectNext, the user id here is taken from the query string as given, not
            // from the login.
            var request = new CallFlowWaitingRequest
            {
                TenantCode = _requestData.TenantCode ?? string.Empty,
                UserId = userId
            };

            return ForwardRuntimeAsync<CallFlowWaitingResponse>(
                (service, context) => service.GetWaitingAsync(request, context),
                cancellationToken);
        }

        [HttpGet("dashboard/live")]
        public Task<IActionResult> Live([FromQuery] string? tenantCode, CancellationToken cancellationToken = default)
        {
            // A tenant from request data overrides the query parameter, and the query value is
            // used only when request data has none. For example, a request-data tenant A with a
            // query of tenantCode=B sends A.
            if (!string.IsNullOrEmpty(_requestData.TenantCode))
                tenantCode = _requestData.TenantCode;
            // With neither source set, the action answers 400 without resolving the runtime
            // service; Task.FromResult is needed because the method is not async.
            if (string.IsNullOrEmpty(tenantCode))
                return Task.FromResult<IActionResult>(BadRequest("Tenant code is required."));

            var request = new CallFlowLiveRequest
            {
                TenantCode = tenantCode!
            };

            return ForwardRuntimeAsync<CallFlowLiveResponse>(
                (service, context) => service.GetLiveAsync(request, context),
                cancellationToken);
        }

        [HttpGet("flows")]
        public Task<IActionResult> ListFlows(CancellationToken cancellationToken = default)
        {
            // Tenant-wide list calls send only tenant and user via TenantRequest; they carry no
            // filters.
            return ForwardAdminAsync<CallFlowListResponse>(
                (service, context) => service.ListFlowsAsync(TenantRequest(), context),
                cancellationToken);
        }

        [HttpGet("flows/{flowId}")]
        public Task<IActionResult> GetFlow(string flowId, CancellationToken cancellationToken = default)
        {
            // Id-based messages are built inside the lambda, so TenantCode() and LoginUserId are
            // read only after the admin service has been found, and not at all when discovery
            // fails.
            return ForwardAdminAsync<CallFlowDetailResponse>(
                (service, context) => service.GetFlowAsync(new CallFlowIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    FlowId = flowId
                }, context),
                cancellationToken);
        }

        [HttpPut("flows/draft")]
        public Task<IActionResult> SaveDraft([FromBody] CallFlowDraftRequest request, CancellationToken cancellationToken = default)
        {
            // FlowId is left as sent in the body here, unlike SaveDraftForFlow, which takes it
            // from the route.
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            return ForwardAdminAsync<CallFlowDetailResponse>(
                (service, context) => service.SaveDraftAsync(request, context),
                cancellationToken);
        }

        [HttpPut("flows/{flowId}/draft")]
        public Task<IActionResult> SaveDraftForFlow(string flowId, [FromBody] CallFlowDraftRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            // The route flowId replaces any FlowId in the body, so this action reaches the same
            // save call as SaveDraft but aimed at one flow.
            request.FlowId = flowId;
            return ForwardAdminAsync<CallFlowDetailResponse>(
                (service, context) => service.SaveDraftAsync(request, context),
                cancellationToken);
        }

        [HttpPost("flows/{flowId}/publish")]
        public Task<IActionResult> PublishFlow(string flowId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowDetailResponse>(
                (service, context) => service.PublishFlowAsync(new CallFlowIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    FlowId = flowId
                }, context),
                cancellationToken);
        }

        [HttpDelete("flows/{flowId}")]
        public Task<IActionResult> DeleteFlow(string flowId, CancellationToken cancellationToken = default)
        {
            // Deletes return the boolean response type, as do the schedule, media and queue
            // deletes below.
            return ForwardAdminAsync<CallFlowBoolResponse>(
                (service, context) => service.DeleteFlowAsync(new CallFlowIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    FlowId = flowId
                }, context),
                cancellationToken);
        }

        [HttpPost("flows/{flowId}/assignments")]
        public Task<IActionResult> AssignFlow(string flowId, [FromBody] CallFlowAssignRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            // The route flowId overwrites the body's FlowId, so assignments always target the flow
            // in the path.
            request.FlowId = flowId;
            return ForwardAdminAsync<CallFlowDetailResponse>(
                (service, context) => service.AssignFlowAsync(request, context),
                cancellationToken);
        }

        [HttpGet("flows/{flowId}/versions")]
        public Task<IActionResult> ListFlowVersions(string flowId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowVersionListResponse>(
                (service, context) => service.ListFlowVersionsAsync(new CallFlowIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    FlowId = flowId
                }, context),
                cancellationToken);
        }

        /// <summary>
        /// The :int constraint means a non-numeric version segment does not match this route at
        /// all, so no message is sent.
        /// </summary>
        [HttpPost("flows/{flowId}/versions/{versionNumber:int}/restore")]
        public Task<IActionResult> RestoreFlowVersion(string flowId, int versionNumber, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowDetailResponse>(
                (service, context) => service.RestoreFlowVersionAsync(new CallFlowVersionRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    FlowId = flowId,
                    VersionNumber = versionNumber
                }, context),
                cancellationToken);
        }

        [HttpPut("flows/{flowId}/enabled")]
        public Task<IActionResult> SetFlowEnabled(string flowId, [FromBody] CallFlowEnabledRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            request.FlowId = flowId;
            return ForwardAdminAsync<CallFlowDetailResponse>(
                (service, context) => service.SetFlowEnabledAsync(request, context),
                cancellationToken);
        }

        [HttpGet("schedules/{scheduleId}/usage")]
        public Task<IActionResult> GetScheduleUsage(string scheduleId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowScheduleUsageResponse>(
                (service, context) => service.GetScheduleUsageAsync(new CallFlowScheduleIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    ScheduleId = scheduleId
                }, context),
                cancellationToken);
        }

        [HttpGet("media/{mediaId}/usage")]
        public Task<IActionResult> GetMediaUsage(string mediaId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowMediaUsageResponse>(
                (service, context) => service.GetMediaUsageAsync(new CallFlowMediaIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    MediaId = mediaId
                }, context),
                cancellationToken);
        }

        [HttpGet("schedules")]
        public Task<IActionResult> ListSchedules(CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowScheduleListResponse>(
                (service, context) => service.ListSchedulesAsync(TenantRequest(), context),
                cancellationToken);
        }

        [HttpGet("schedules/{scheduleId}")]
        public Task<IActionResult> GetSchedule(string scheduleId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowScheduleResponse>(
                (service, context) => service.GetScheduleAsync(new CallFlowScheduleIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    ScheduleId = scheduleId
                }, context),
                cancellationToken);
        }

        [HttpPost("schedules")]
        public Task<IActionResult> CreateSchedule([FromBody] CallFlowScheduleSaveRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            // Create and update share SaveScheduleAsync. Create forces ScheduleId to null so a
            // body cannot name an existing schedule, while UpdateSchedule takes the id from the
            // route.
            request.ScheduleId = null;
            return ForwardAdminAsync<CallFlowScheduleResponse>(
                (service, context) => service.SaveScheduleAsync(request, context),
                cancellationToken);
        }

        [HttpPut("schedules/{scheduleId}")]
        public Task<IActionResult> UpdateSchedule(string scheduleId, [FromBody] CallFlowScheduleSaveRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            request.ScheduleId = scheduleId;
            return ForwardAdminAsync<CallFlowScheduleResponse>(
                (service, context) => service.SaveScheduleAsync(request, context),
                cancellationToken);
        }

        [HttpDelete("schedules/{scheduleId}")]
        public Task<IActionResult> DeleteSchedule(string scheduleId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowBoolResponse>(
                (service, context) => service.DeleteScheduleAsync(new CallFlowScheduleIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    ScheduleId = scheduleId
                }, context),
                cancellationToken);
        }

        [HttpPut("schedules/{scheduleId}/periods")]
        public Task<IActionResult> ReplacePeriods(string scheduleId, [FromBody] CallFlowSchedulePeriodsRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            // The route scheduleId overrides the body's, in the same way as in ReplaceHolidays.
            request.ScheduleId = scheduleId;
            return ForwardAdminAsync<CallFlowScheduleResponse>(
                (service, context) => service.ReplacePeriodsAsync(request, context),
                cancellationToken);
        }

        [HttpPut("schedules/{scheduleId}/holidays")]
        public Task<IActionResult> ReplaceHolidays(string scheduleId, [FromBody] CallFlowScheduleHolidaysRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            request.ScheduleId = scheduleId;
            return ForwardAdminAsync<CallFlowScheduleResponse>(
                (service, context) => service.ReplaceHolidaysAsync(request, context),
                cancellationToken);
        }

        /// <summary>
        /// Every filter is optional and passed through as given, null when absent; this action
        /// applies none of them itself.
        /// </summary>
        [HttpGet("media")]
        public Task<IActionResult> ListMedia(
            [FromQuery] string? purpose,
            [FromQuery] string? ownerType,
            [FromQuery] string? ownerId,
            [FromQuery] string? playbackMode,
            [FromQuery] bool? isActive,
            CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowMediaListResponse>(
                (service, context) => service.ListMediaAsync(new CallFlowMediaListRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    Purpose = purpose,
                    OwnerType = ownerType,
                    OwnerId = ownerId,
                    PlaybackMode = playbackMode,
                    IsActive = isActive
                }, context),
                cancellationToken);
        }

        [HttpGet("media/policies")]
        public Task<IActionResult> GetMediaPolicies(CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowMediaPolicyListResponse>(
                (service, context) => service.GetMediaPoliciesAsync(TenantRequest(), context),
                cancellationToken);
        }

        /// <summary>
        /// The literal segments by-purpose and policies rank above the {mediaId} parameter in
        /// routing, so these paths reach their own actions rather than GetMedia.
        /// </summary>
        [HttpGet("media/by-purpose/{purpose}")]
        public Task<IActionResult> GetMediaByPurpose(string purpose, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowMediaResponse>(
                (service, context) => service.GetMediaByPurposeAsync(new CallFlowMediaByPurposeRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    Purpose = purpose
                }, context),
                cancellationToken);
        }

        [HttpGet("media/{mediaId}")]
        public Task<IActionResult> GetMedia(string mediaId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowMediaResponse>(
                (service, context) => service.GetMediaAsync(new CallFlowMediaIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    MediaId = mediaId
                }, context),
                cancellationToken);
        }

        /// <summary>
        /// Caps both the request body and the multipart body at 20_971_520 bytes, which is 20 ×
        /// 1024 × 1024. There is no [FromBody] parameter because BindMediaSaveRequestAsync reads
        /// the body itself.
        /// </summary>
        [HttpPost("media")]
        [RequestSizeLimit(20_971_520)]
        [RequestFormLimits(MultipartBodyLengthLimit = 20_971_520)]
        public async Task<IActionResult> CreateMedia(CancellationToken cancellationToken = default)
        {
            // Binding happens before the admin service is resolved, so an upload is read in full
            // even if the service then turns out to be unavailable.
            var request = await BindMediaSaveRequestAsync(cancellationToken).ConfigureAwait(false);
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            // As with schedules and queues, create clears MediaId and UpdateMedia sets it from the
            // route.
            request.MediaId = null;
            return await ForwardAdminAsync<CallFlowMediaResponse>(
                (service, context) => service.SaveMediaAsync(request, context),
                cancellationToken).ConfigureAwait(false);
        }

        [HttpPut("media/{mediaId}")]
        [RequestSizeLimit(20_971_520)]
        [RequestFormLimits(MultipartBodyLengthLimit = 20_971_520)]
        public async Task<IActionResult> UpdateMedia(string mediaId, CancellationToken cancellationToken = default)
        {
            var request = await BindMediaSaveRequestAsync(cancellationToken).ConfigureAwait(false);
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            request.MediaId = mediaId;
            return await ForwardAdminAsync<CallFlowMediaResponse>(
                (service, context) => service.SaveMediaAsync(request, context),
                cancellationToken).ConfigureAwait(false);
        }

        [HttpDelete("media/{mediaId}")]
        public Task<IActionResult> DeleteMedia(string mediaId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowBoolResponse>(
                (service, context) => service.DeleteMediaAsync(new CallFlowMediaIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    MediaId = mediaId
                }, context),
                cancellationToken);
        }

        [HttpGet("statuses")]
        public Task<IActionResult> ListStatuses(CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowStatusListResponse>(
                (service, context) => service.ListStatusesAsync(TenantRequest(), context),
                cancellationToken);
        }

        [HttpPut("statuses")]
        public Task<IActionResult> SaveStatuses([FromBody] CallFlowStatusesSaveRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            return ForwardAdminAsync<CallFlowStatusListResponse>(
                (service, context) => service.SaveStatusesAsync(request, context),
                cancellationToken);
        }

        [HttpGet("queues")]
        public Task<IActionResult> ListQueues(CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowQueueListResponse>(
                (service, context) => service.ListQueuesAsync(TenantRequest(), context),
                cancellationToken);
        }

        [HttpGet("menu-targets")]
        public Task<IActionResult> ListMenuTargets(CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowMenuTargetListResponse>(
                (service, context) => service.ListMenuTargetsAsync(TenantRequest(), context),
                cancellationToken);
        }

        [HttpGet("queues/{queueId}")]
        public Task<IActionResult> GetQueue(string queueId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowQueueResponse>(
                (service, context) => service.GetQueueAsync(new CallFlowQueueIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    QueueId = queueId
                }, context),
                cancellationToken);
        }

        [HttpPost("queues")]
        public Task<IActionResult> CreateQueue([FromBody] CallFlowQueueSaveRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            // A null QueueId on create keeps a body from pointing SaveQueueAsync at an existing
            // queue; UpdateQueue supplies the route id instead.
            request.QueueId = null;
            return ForwardAdminAsync<CallFlowQueueResponse>(
                (service, context) => service.SaveQueueAsync(request, context),
                cancellationToken);
        }

        [HttpPut("queues/{queueId}")]
        public Task<IActionResult> UpdateQueue(string queueId, [FromBody] CallFlowQueueSaveRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            request.QueueId = queueId;
            return ForwardAdminAsync<CallFlowQueueResponse>(
                (service, context) => service.SaveQueueAsync(request, context),
                cancellationToken);
        }

        [HttpDelete("queues/{queueId}")]
        public Task<IActionResult> DeleteQueue(string queueId, CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowBoolResponse>(
                (service, context) => service.DeleteQueueAsync(new CallFlowQueueIdRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    QueueId = queueId
                }, context),
                cancellationToken);
        }

        [HttpPut("queues/{queueId}/agents")]
        public Task<IActionResult> ReplaceQueueAgents(string queueId, [FromBody] CallFlowQueueAgentsRequest request, CancellationToken cancellationToken = default)
        {
            request.TenantCode = TenantCode();
            request.UserId = _requestData.LoginUserId;
            // The route queueId replaces any QueueId in the body before the agent list is
            // forwarded.
            request.QueueId = queueId;
            return ForwardAdminAsync<CallFlowQueueResponse>(
                (service, context) => service.ReplaceQueueAgentsAsync(request, context),
                cancellationToken);
        }

        /// <summary>
        /// Page and limit stay null when omitted, and no defaults or bounds are applied here. The
        /// from and to values are passed as raw strings without parsing.
        /// </summary>
        [HttpGet("executions")]
        public Task<IActionResult> ListExecutions(
            [FromQuery] string? callSid,
            [FromQuery] string? from,
            [FromQuery] string? to,
            [FromQuery] string? status,
            [FromQuery] int? page,
            [FromQuery] int? limit,
            CancellationToken cancellationToken = default)
        {
            return ForwardAdminAsync<CallFlowExecutionListResponse>(
                (service, context) => service.ListExecutionsAsync(new CallFlowExecutionLookupRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    CallSid = callSid,
                    From = from,
                    To = to,
                    Status = status,
                    Page = page,
                    Limit = limit
                }, context),
                cancellationToken);
        }

        [HttpGet("executions/{executionId}/steps")]
        public Task<IActionResult> GetExecutionSteps(string executionId, CancellationToken cancellationToken = default)
        {
            // Step lookup reuses the execution lookup message with only ExecutionId set among its
            // lookup fields.
            return ForwardAdminAsync<CallFlowExecutionStepsResponse>(
                (service, context) => service.GetExecutionStepsAsync(new CallFlowExecutionLookupRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    ExecutionId = executionId
                }, context),
                cancellationToken);
        }

        [HttpGet("calls/{callSid}/twilio")]
        public Task<IActionResult> GetTwilioCallLog(string callSid, CancellationToken cancellationToken = default)
        {
            // The same lookup message type again, this time with only CallSid set, taken from the
            // route.
            return ForwardAdminAsync<TwilioCallLogResponse>(
                (service, context) => service.GetTwilioCallLogAsync(new CallFlowExecutionLookupRequest
                {
                    TenantCode = TenantCode(),
                    UserId = _requestData.LoginUserId,
                    CallSid = callSid
                }, context),
                cancellationToken);
        }

        /// <summary>
        /// Maps a missing tenant to the empty string so every message gets a non-null TenantCode.
        /// The admin actions forward the empty value as is, unlike Live, which rejects it.
        /// </summary>
        private string TenantCode() => _requestData.TenantCode ?? string.Empty;

        /// <summary>
        /// A new instance is built for each call; UserId is copied as is and may be null.
        /// </summary>
        private CallFlowAdminTenantRequest TenantRequest() => new()
        {
            TenantCode = TenantCode(),
            UserId = _requestData.LoginUserId
        };

        /// <summary>
        /// Builds a CallFlowMediaSaveRequest from either a form or a JSON body, depending on the
        /// request's content type.
        /// </summary>
        private async Task<CallFlowMediaSaveRequest> BindMediaSaveRequestAsync(CancellationToken cancellationToken)
        {
            // HasFormContentType is true for both url-encoded and multipart form bodies.
            if (Request.HasFormContentType)
            {
                var form = await Request.ReadFormAsync(cancellationToken).ConfigureAwait(false);
                // The audioFile field wins over file when both are present, and file fields with
                // any other name are ignored.
                var file = form.Files.GetFile("audioFile") ?? form.Files.GetFile("file");
                byte[]? bytes = null;
                string? fileName = null;
                // A zero-length upload counts as no file, so FileName and FileContent both stay
                // null. A non-empty file is copied whole into memory, bounded by the 20 × 1024 ×
                // 1024 byte limit on the calling actions.
                if (file is not null && file.Length > 0)
                {
                    using var buffer = new MemoryStream();
                    await file.CopyToAsync(buffer, cancellationToken).ConfigureAwait(false);
                    bytes = buffer.ToArray();
                    fileName = file.FileName;
                }

                // Raw strings are fetched first because IsActive and IsDefault need the blank
                // checks and parsing below.
                var activeValue = FormValue(form, "isActive", "IsActive");
                // IsActive defaults to true and is false only when the value parses as a boolean
                // false, so an absent, blank or "no" value all give true. IsDefault is the
                // reverse: it is true only when the value parses as true, so "yes" or an absent
                // value give false.
                var defaultValue = FormValue(form, "isDefault", "IsDefault");
                // Missing or blank fields fall back to owner type Tenant, an empty owner id,
                // purpose Welcome and playback mode Tts. The duration becomes 0 when it is absent
                // or not an integer.
                return new CallFlowMediaSaveRequest
                {
                    OwnerType = FormValue(form, "ownerType", "OwnerType") ?? "Tenant",
                    OwnerId = FormValue(form, "ownerId", "OwnerId") ?? string.Empty,
                    Purpose = FormValue(form, "purpose", "Purpose") ?? "Welcome",
                    PlaybackMode = FormValue(form, "playbackMode", "PlaybackMode") ?? "Tts",
                    DurationInSeconds = int.TryParse(FormValue(form, "durationInSeconds", "DurationInSeconds"), out var duration) ? duration : 0,
                    IsActive = string.IsNullOrWhiteSpace(activeValue) || !bool.TryParse(activeValue, out var active) || active,
                    Message = FormValue(form, "message", "Message"),
                    Voice = FormValue(form, "voice", "Voice"),
                    Accent = FormValue(form, "accent", "Accent"),
                    FileName = fileName,
                    FileContent = bytes,
                    Name = FormValue(form, "name", "Name"),
                    IsDefault = bool.TryParse(defaultValue, out var isDefault) && isDefault
                };
            }

            // Non-form bodies are read as JSON with web defaults: camelCase names,
            // case-insensitive matching, and numbers accepted as strings. A literal null body
            // yields an empty request, while an empty or malformed body makes the deserializer
            // throw. The form-path defaults are not applied on this path.
            return await System.Text.Json.JsonSerializer.DeserializeAsync<CallFlowMediaSaveRequest>(
                Request.Body,
                new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web),
                cancellationToken).ConfigureAwait(false) ?? new CallFlowMediaSaveRequest();
        }

        /// <summary>
        /// Tries the names in order and returns the first value that is not blank, so the camelCase
        /// name wins over the PascalCase one. For example, ownerType set to a space and OwnerType
        /// set to Queue yields Queue. A field sent more than once comes back with its values joined
        /// by commas. Null means no usable value, which lets callers apply defaults with ??.
        /// </summary>
        private static string? FormValue(IFormCollection form, params string[] names)
        {
            foreach (var name in names)
            {
                if (form.TryGetValue(name, out var value) && !string.IsNullOrWhiteSpace(value.ToString()))
                    return value.ToString();
            }

            return null;
        }

        /// <summary>
        /// Joins the scheme, "://", the host and any path base, then the fixed /api/v2.0/Twilio
        /// suffix; with an empty path base the suffix follows the host directly.
        /// </summary>
        private string WebhookBaseUrl() => $"{Request.Scheme}://{Request.Host}{Request.PathBase}/api/v2.0/Twilio";

        /// <summary>
        /// Resolves the runtime service, builds the call context, runs the action and formats its
        /// result. When discovery returns null, it skips the action and returns a not-available
        /// response naming ICallFlowService. Exceptions from discovery or the action are not caught
        /// here.
        /// </summary>
        private async Task<IActionResult> ForwardRuntimeAsync<TResponse>(
            Func<ICallFlowService, CallContext, Task<TResponse>> action,
            CancellationToken cancellationToken)
            where TResponse : GrpcResponse
        {
            var service = await _callFlowServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
            if (service is null)
                return FormatResponse(new ServiceNotAvaliableResponse(nameof(ICallFlowService)), nameof(ForwardRuntimeAsync));

            // The context is built only after a service is found, from the same request data and
            // the token the HTTP action received.
            var callContext = ConfigureCallContext(_requestData, cancellationToken);
            var result = await action(service, callContext).ConfigureAwait(false);
            return FormatResponse(result, nameof(ForwardRuntimeAsync));
        }

        /// <summary>
        /// Matches ForwardRuntimeAsync step for step; the two differ only in which discovery field
        /// they use and which interface the not-available response names.
        /// </summary>
        private async Task<IActionResult> ForwardAdminAsync<TResponse>(
            Func<ICallFlowAdminService, CallContext, Task<TResponse>> action,
            CancellationToken cancellationToken)
            where TResponse : GrpcResponse
        {
            var service = await _adminServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
            if (service is null)
                return FormatResponse(new ServiceNotAvaliableResponse(nameof(ICallFlowAdminService)), nameof(ForwardAdminAsync));

            var callContext = ConfigureCallContext(_requestData, cancellationToken);
            var result = await action(service, callContext).ConfigureAwait(false);
            // The helper's own name, not the HTTP action's, is the label passed to FormatResponse
            // for every admin call.
            return FormatResponse(result, nameof(ForwardAdminAsync));
        }
    }
}
