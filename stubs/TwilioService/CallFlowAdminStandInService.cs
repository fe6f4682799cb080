// Stand-in for the telephony service "CYVITIX.Twilio": call-flow administration kept in memory, per
// tenant. Not the real service.
using CYVITIX.Service.Base.Models;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc;

namespace TwilioService;

public class CallFlowAdminStandInService(Store store, IOptions<StandInSettings> settings) : ICallFlowAdminService
{
    // --- Flows ---

    public Task<CallFlowListResponse> ListFlowsAsync(CallFlowAdminTenantRequest request, CallContext context = default)
        => Locked(() => new CallFlowListResponse
        {
            Items = store.Flows.Values.Where(f => Store.SameTenant(f.TenantCode, request.TenantCode)).Select(Detail).ToArray()
        });

    public Task<CallFlowDetailResponse> GetFlowAsync(CallFlowIdRequest request, CallContext context = default)
        => OnFlow(request, _ => null);

    /// <summary>Saves the nodes as the flow's draft version, creating the flow when no id is given.</summary>
    public Task<CallFlowDetailResponse> SaveDraftAsync(CallFlowDraftRequest request, CallContext context = default)
    {
        lock (store)
        {
            var flow = string.IsNullOrEmpty(request.FlowId) ? null : FindFlow(request.TenantCode, request.FlowId);
            if (flow == null && !string.IsNullOrEmpty(request.FlowId))
                return Task.FromResult(new CallFlowDetailResponse { Error = NotFound("flow", request.FlowId) });
            if (flow == null)
            {
                flow = new FlowState { TenantCode = request.TenantCode, Detail = { FlowId = Guid.NewGuid().ToString("N"), Enabled = true } };
                store.Flows[flow.Detail.FlowId] = flow;
            }

            flow.Detail.Name = request.Name;
            flow.Detail.ScopeType = request.ScopeType;
            flow.Detail.ScopeId = request.ScopeId;
            var draft = Draft(flow, request.UserId);
            draft.EntryNodeKey = request.EntryNodeKey;
            draft.Nodes = request.Nodes;
            return Task.FromResult(new CallFlowDetailResponse { Flow = Detail(flow) });
        }
    }

    /// <summary>The draft becomes the published version; the one published before is archived.</summary>
    public Task<CallFlowDetailResponse> PublishFlowAsync(CallFlowIdRequest request, CallContext context = default)
        => OnFlow(request, flow =>
        {
            if (flow.Detail.DraftVersion == null)
                return Store.Error(409, "The flow has no draft to publish.");
            foreach (var (version, summary) in flow.Versions.Where(v => v.Version.Status == "Published"))
                version.Status = summary.Status = "Archived";
            var (draft, draftSummary) = flow.Versions.Single(v => v.Version.VersionNumber == flow.Detail.DraftVersion);
            draft.Status = draftSummary.Status = "Published";
            draftSummary.PublishedAt = Store.Now();
            draftSummary.PublishedBy = request.UserId;
            flow.Detail.PublishedVersion = draft.VersionNumber;
            flow.Detail.DraftVersion = null;
            return null;
        });

    public Task<CallFlowBoolResponse> DeleteFlowAsync(CallFlowIdRequest request, CallContext context = default)
        => Locked(() => FindFlow(request.TenantCode, request.FlowId) != null && store.Flows.Remove(request.FlowId)
            ? new CallFlowBoolResponse { Success = true }
            : new CallFlowBoolResponse { Error = NotFound("flow", request.FlowId) });

    /// <summary>Adds the assignment, or replaces the one for the same scope.</summary>
    public Task<CallFlowDetailResponse> AssignFlowAsync(CallFlowAssignRequest request, CallContext context = default)
        => OnFlow(request, flow =>
        {
            flow.Detail.Assignments = flow.Detail.Assignments
                .Where(a => a.ScopeType != request.ScopeType || a.ScopeId != request.ScopeId)
                .Append(new CallFlowAssignmentDto { AssignmentId = Guid.NewGuid().ToString("N"), ScopeType = request.ScopeType, ScopeId = request.ScopeId, Enabled = request.Enabled })
                .ToArray();
            return null;
        });

    public Task<CallFlowVersionListResponse> ListFlowVersionsAsync(CallFlowIdRequest request, CallContext context = default)
        => Locked(() => FindFlow(request.TenantCode, request.FlowId) is { } flow
            ? new CallFlowVersionListResponse { Items = flow.Versions.Select(v => v.Summary).ToArray() }
            : new CallFlowVersionListResponse { Error = NotFound("flow", request.FlowId) });

    /// <summary>The nodes of version n become the draft again.</summary>
    public Task<CallFlowDetailResponse> RestoreFlowVersionAsync(CallFlowVersionRequest request, CallContext context = default)
        => OnFlow(request, flow =>
        {
            var source = flow.Versions.Select(v => v.Version).FirstOrDefault(v => v.VersionNumber == request.VersionNumber);
            if (source == null)
                return NotFound("version", request.VersionNumber.ToString());
            var draft = Draft(flow, request.UserId);
            draft.EntryNodeKey = source.EntryNodeKey;
            draft.Nodes = source.Nodes;
            return null;
        });

    public Task<CallFlowDetailResponse> SetFlowEnabledAsync(CallFlowEnabledRequest request, CallContext context = default)
        => OnFlow(request, flow =>
        {
            flow.Detail.Enabled = request.Enabled;
            return null;
        });

    // --- Schedules ---

    public Task<CallFlowScheduleUsageResponse> GetScheduleUsageAsync(CallFlowScheduleIdRequest request, CallContext context = default)
        => Locked(() => Store.Find(store.Schedules, request.TenantCode, request.ScheduleId) is { } schedule
            ? new CallFlowScheduleUsageResponse { IsDefault = schedule.IsDefault, Flows = store.UsagesOf(request.TenantCode, request.ScheduleId) }
            : new CallFlowScheduleUsageResponse { Error = NotFound("schedule", request.ScheduleId) });

    public Task<CallFlowScheduleListResponse> ListSchedulesAsync(CallFlowAdminTenantRequest request, CallContext context = default)
        => Locked(() => new CallFlowScheduleListResponse { Items = Store.OfTenant(store.Schedules, request.TenantCode).ToArray() });

    public Task<CallFlowScheduleResponse> GetScheduleAsync(CallFlowScheduleIdRequest request, CallContext context = default)
        => OnSchedule(request.TenantCode, request.ScheduleId, _ => { });

    public Task<CallFlowScheduleResponse> SaveScheduleAsync(CallFlowScheduleSaveRequest request, CallContext context = default)
        => Locked(() =>
        {
            var (schedule, error) = FindOrCreate(store.Schedules, request.TenantCode, request.ScheduleId, "schedule", id => new CallFlowScheduleDto { ScheduleId = id });
            if (schedule == null)
                return new CallFlowScheduleResponse { Error = error };
            schedule.OwnerType = request.OwnerType;
            schedule.OwnerId = request.OwnerId;
            schedule.Name = request.Name;
            schedule.TimeZone = request.TimeZone;
            schedule.IsDefault = request.IsDefault;
            schedule.IsActive = request.IsActive;
            return new CallFlowScheduleResponse { Schedule = schedule };
        });

    public Task<CallFlowBoolResponse> DeleteScheduleAsync(CallFlowScheduleIdRequest request, CallContext context = default)
        => Delete(store.Schedules, request.TenantCode, request.ScheduleId, "schedule");

    public Task<CallFlowScheduleResponse> ReplacePeriodsAsync(CallFlowSchedulePeriodsRequest request, CallContext context = default)
        => OnSchedule(request.TenantCode, request.ScheduleId, schedule => schedule.Periods = request.Periods);

    public Task<CallFlowScheduleResponse> ReplaceHolidaysAsync(CallFlowScheduleHolidaysRequest request, CallContext context = default)
        => OnSchedule(request.TenantCode, request.ScheduleId, schedule => schedule.Holidays = request.Holidays);

    // --- Media ---

    public Task<CallFlowMediaUsageResponse> GetMediaUsageAsync(CallFlowMediaIdRequest request, CallContext context = default)
        => Locked(() => Store.Find(store.Media, request.TenantCode, request.MediaId) != null
            ? new CallFlowMediaUsageResponse { Flows = store.UsagesOf(request.TenantCode, request.MediaId) }
            : new CallFlowMediaUsageResponse { Error = NotFound("media", request.MediaId) });

    /// <summary>Each filter that is given must match.</summary>
    public Task<CallFlowMediaListResponse> ListMediaAsync(CallFlowMediaListRequest request, CallContext context = default)
        => Locked(() => new CallFlowMediaListResponse
        {
            Items = Store.OfTenant(store.Media, request.TenantCode)
                .Where(m => Matches(request.Purpose, m.Purpose) && Matches(request.OwnerType, m.OwnerType)
                            && Matches(request.OwnerId, m.OwnerId) && Matches(request.PlaybackMode, m.PlaybackMode)
                            && (request.IsActive == null || request.IsActive == m.IsActive))
                .ToArray()
        });

    public Task<CallFlowMediaPolicyListResponse> GetMediaPoliciesAsync(CallFlowAdminTenantRequest request, CallContext context = default)
        => Task.FromResult(new CallFlowMediaPolicyListResponse { Items = settings.Value.MediaPolicies.ToArray() });

    /// <summary>The active media of that purpose, the default one first.</summary>
    public Task<CallFlowMediaResponse> GetMediaByPurposeAsync(CallFlowMediaByPurposeRequest request, CallContext context = default)
        => Locked(() => Store.OfTenant(store.Media, request.TenantCode)
                .Where(m => m.IsActive && Matches(request.Purpose, m.Purpose) && Matches(request.OwnerType, m.OwnerType) && Matches(request.OwnerId, m.OwnerId))
                .OrderByDescending(m => m.IsDefault)
                .FirstOrDefault() is { } media
            ? new CallFlowMediaResponse { Media = media }
            : new CallFlowMediaResponse { Error = NotFound("media for purpose", request.Purpose) });

    public Task<CallFlowMediaResponse> GetMediaAsync(CallFlowMediaIdRequest request, CallContext context = default)
        => Locked(() => Store.Find(store.Media, request.TenantCode, request.MediaId) is { } media
            ? new CallFlowMediaResponse { Media = media }
            : new CallFlowMediaResponse { Error = NotFound("media", request.MediaId) });

    /// <summary>An uploaded file keeps its name and size; its audio is then served from the media's URL.</summary>
    public Task<CallFlowMediaResponse> SaveMediaAsync(CallFlowMediaSaveRequest request, CallContext context = default)
        => Locked(() =>
        {
            var (media, error) = FindOrCreate(store.Media, request.TenantCode, request.MediaId, "media", id => new CallFlowMediaDto { MediaId = id });
            if (media == null)
                return new CallFlowMediaResponse { Error = error };
            media.OwnerType = request.OwnerType;
            media.OwnerId = request.OwnerId;
            media.Purpose = request.Purpose;
            media.PlaybackMode = request.PlaybackMode;
            media.DurationInSeconds = request.DurationInSeconds;
            media.IsActive = request.IsActive;
            media.Message = request.Message;
            media.Voice = request.Voice;
            media.Accent = request.Accent;
            media.IsDefault = request.IsDefault;
            media.Name = request.Name ?? request.FileName ?? media.Name;
            media.AudioUrl = request.FileContent == null ? request.AudioUrl ?? media.AudioUrl : $"/media/{media.MediaId}/{request.FileName}";
            return new CallFlowMediaResponse
            {
                Media = media,
                Notice = request.FileContent == null ? null : $"Stored {request.FileName} ({request.FileContent.Length} bytes)."
            };
        });

    public Task<CallFlowBoolResponse> DeleteMediaAsync(CallFlowMediaIdRequest request, CallContext context = default)
        => Delete(store.Media, request.TenantCode, request.MediaId, "media");

    // --- Statuses ---

    public Task<CallFlowStatusListResponse> ListStatusesAsync(CallFlowAdminTenantRequest request, CallContext context = default)
        => Locked(() => new CallFlowStatusListResponse { Items = store.Statuses.GetValueOrDefault(request.TenantCode) ?? [] });

    /// <summary>Replaces the whole list; statuses without an id get one.</summary>
    public Task<CallFlowStatusListResponse> SaveStatusesAsync(CallFlowStatusesSaveRequest request, CallContext context = default)
        => Locked(() =>
        {
            foreach (var status in request.Items.Where(s => string.IsNullOrEmpty(s.Id)))
                status.Id = Guid.NewGuid().ToString("N");
            store.Statuses[request.TenantCode] = request.Items.OrderBy(s => s.SortOrder).ToArray();
            return new CallFlowStatusListResponse { Items = store.Statuses[request.TenantCode] };
        });

    // --- Queues ---

    public Task<CallFlowQueueListResponse> ListQueuesAsync(CallFlowAdminTenantRequest request, CallContext context = default)
        => Locked(() => new CallFlowQueueListResponse { Items = Store.OfTenant(store.Queues, request.TenantCode).ToArray() });

    /// <summary>The teams of the stored queues, each with its queues as hunt groups.</summary>
    public Task<CallFlowMenuTargetListResponse> ListMenuTargetsAsync(CallFlowAdminTenantRequest request, CallContext context = default)
        => Locked(() => new CallFlowMenuTargetListResponse
        {
            Teams = Store.OfTenant(store.Queues, request.TenantCode)
                .Where(q => !string.IsNullOrEmpty(q.TeamId))
                .GroupBy(q => q.TeamId!)
                .Select(team => new CallFlowMenuTeamDto
                {
                    TeamId = team.Key,
                    Name = team.Key,
                    Route = $"team:{team.Key}",
                    HuntGroups = team.Select((q, index) => new CallFlowMenuHuntGroupDto
                    {
                        HuntGroupId = q.QueueId,
                        Name = q.Name,
                        Route = $"queue:{q.QueueId}",
                        OrderIndex = index,
                        MemberCount = q.Agents.Count(a => a.IsActive)
                    }).ToArray()
                })
                .ToArray()
        });

    public Task<CallFlowQueueResponse> GetQueueAsync(CallFlowQueueIdRequest request, CallContext context = default)
        => OnQueue(request.TenantCode, request.QueueId, _ => { });

    public Task<CallFlowQueueResponse> SaveQueueAsync(CallFlowQueueSaveRequest request, CallContext context = default)
        => Locked(() =>
        {
            var (queue, error) = FindOrCreate(store.Queues, request.TenantCode, request.QueueId, "queue", id => new CallFlowQueueDto { QueueId = id });
            if (queue == null)
                return new CallFlowQueueResponse { Error = error };
            queue.Name = request.Name;
            queue.Description = request.Description;
            queue.IsActive = request.IsActive;
            queue.Strategy = request.Strategy;
            queue.MaxWaitingCallers = request.MaxWaitingCallers;
            queue.MaxWaitSeconds = request.MaxWaitSeconds;
            queue.TeamId = request.TeamId;
            queue.AnnouncementMediaId = request.AnnouncementMediaId;
            queue.HoldMusicMediaId = request.HoldMusicMediaId;
            return new CallFlowQueueResponse { Queue = queue };
        });

    public Task<CallFlowBoolResponse> DeleteQueueAsync(CallFlowQueueIdRequest request, CallContext context = default)
        => Delete(store.Queues, request.TenantCode, request.QueueId, "queue");

    public Task<CallFlowQueueResponse> ReplaceQueueAgentsAsync(CallFlowQueueAgentsRequest request, CallContext context = default)
        => OnQueue(request.TenantCode, request.QueueId, queue => queue.Agents = request.Agents);

    // --- Diagnostics ---

    /// <summary>Newest first; From and To bound the start time; Page and Limit default to 1 and 20.</summary>
    public Task<CallFlowExecutionListResponse> ListExecutionsAsync(CallFlowExecutionLookupRequest request, CallContext context = default)
        => Locked(() =>
        {
            var from = DateTime.TryParse(request.From, out var f) ? f.ToUniversalTime() : DateTime.MinValue;
            var to = DateTime.TryParse(request.To, out var t) ? t.ToUniversalTime() : DateTime.MaxValue;
            var matching = store.Executions.Values
                .Where(e => Store.SameTenant(e.TenantCode, request.TenantCode))
                .Select(e => e.Execution)
                .Where(e => Matches(request.CallSid, e.CallSid) && Matches(request.Status, e.Status)
                            && DateTime.Parse(e.StartedAt).ToUniversalTime() is var started && started >= from && started <= to)
                .OrderByDescending(e => e.StartedAt)
                .ToList();
            var page = Math.Max(request.Page ?? 1, 1);
            var limit = Math.Max(request.Limit ?? 20, 1);
            return new CallFlowExecutionListResponse
            {
                Items = matching.Skip((page - 1) * limit).Take(limit).ToArray(),
                Pagination = new CallFlowPaginationDto { Page = page, Limit = limit, Count = matching.Count }
            };
        });

    public Task<CallFlowExecutionStepsResponse> GetExecutionStepsAsync(CallFlowExecutionLookupRequest request, CallContext context = default)
        => Locked(() => request.ExecutionId != null && store.Executions.TryGetValue(request.ExecutionId, out var e) && Store.SameTenant(e.TenantCode, request.TenantCode)
            ? new CallFlowExecutionStepsResponse { Execution = e.Execution, Steps = e.Steps.ToArray() }
            : new CallFlowExecutionStepsResponse { Error = NotFound("execution", request.ExecutionId) });

    /// <summary>The call as the executions saw it: its parties, status, start, end and duration.</summary>
    public Task<TwilioCallLogResponse> GetTwilioCallLogAsync(CallFlowExecutionLookupRequest request, CallContext context = default)
        => Locked(() =>
        {
            var execution = store.Executions.Values
                .FirstOrDefault(e => Store.SameTenant(e.TenantCode, request.TenantCode) && e.Execution.CallSid == request.CallSid)?.Execution;
            if (execution == null)
                return new TwilioCallLogResponse { Error = NotFound("call", request.CallSid) };
            var end = execution.CompletedAt == null ? DateTime.UtcNow : DateTime.Parse(execution.CompletedAt).ToUniversalTime();
            return new TwilioCallLogResponse
            {
                CallSid = execution.CallSid!,
                From = execution.FromNumber,
                To = execution.ToNumber,
                Status = execution.CompletedAt == null ? "in-progress" : "completed",
                StartTime = execution.StartedAt,
                EndTime = execution.CompletedAt,
                Duration = (int)(end - DateTime.Parse(execution.StartedAt).ToUniversalTime()).TotalSeconds
            };
        });

    private FlowState? FindFlow(string tenantCode, string flowId)
        => store.Flows.TryGetValue(flowId, out var flow) && Store.SameTenant(flow.TenantCode, tenantCode) ? flow : null;

    /// <summary>The flow's draft version, created as the next version number when there is none.</summary>
    private static CallFlowVersionDto Draft(FlowState flow, string? userId)
    {
        if (flow.Detail.DraftVersion is { } number)
            return flow.Versions.Single(v => v.Version.VersionNumber == number).Version;
        var draft = new CallFlowVersionDto { VersionId = Guid.NewGuid().ToString("N"), VersionNumber = flow.Versions.Count + 1, Status = "Draft" };
        flow.Versions.Add((draft, new CallFlowVersionSummaryDto { VersionNumber = draft.VersionNumber, Status = "Draft", CreatedAt = Store.Now(), CreatedBy = userId }));
        flow.Detail.DraftVersion = draft.VersionNumber;
        return draft;
    }

    private static CallFlowDetailDto Detail(FlowState flow)
    {
        var detail = flow.Detail;
        return new CallFlowDetailDto
        {
            FlowId = detail.FlowId, Name = detail.Name, ScopeType = detail.ScopeType, ScopeId = detail.ScopeId, Enabled = detail.Enabled,
            DraftVersion = detail.DraftVersion, PublishedVersion = detail.PublishedVersion, Assignments = detail.Assignments,
            Draft = flow.Versions.Select(v => v.Version).FirstOrDefault(v => v.VersionNumber == detail.DraftVersion),
            Published = flow.Versions.Select(v => v.Version).FirstOrDefault(v => v.VersionNumber == detail.PublishedVersion)
        };
    }

    /// <summary>Runs the change on the tenant's flow; a change that returns an error leaves the answer at that error.</summary>
    private Task<CallFlowDetailResponse> OnFlow(CallFlowIdRequest request, Func<FlowState, GrpcError?> change)
        => Locked(() =>
        {
            var flow = FindFlow(request.TenantCode, request.FlowId);
            var error = flow == null ? NotFound("flow", request.FlowId) : change(flow);
            return error == null ? new CallFlowDetailResponse { Flow = Detail(flow!) } : new CallFlowDetailResponse { Error = error };
        });

    private Task<CallFlowScheduleResponse> OnSchedule(string tenantCode, string scheduleId, Action<CallFlowScheduleDto> change)
        => Locked(() => Store.Find(store.Schedules, tenantCode, scheduleId) is { } schedule
            ? new CallFlowScheduleResponse { Schedule = Change(schedule, change) }
            : new CallFlowScheduleResponse { Error = NotFound("schedule", scheduleId) });

    private Task<CallFlowQueueResponse> OnQueue(string tenantCode, string queueId, Action<CallFlowQueueDto> change)
        => Locked(() => Store.Find(store.Queues, tenantCode, queueId) is { } queue
            ? new CallFlowQueueResponse { Queue = Change(queue, change) }
            : new CallFlowQueueResponse { Error = NotFound("queue", queueId) });

    private static T Change<T>(T item, Action<T> change)
    {
        change(item);
        return item;
    }

    /// <summary>A new item when no id is given, else the tenant's item with that id, else an error.</summary>
    private static (T? Item, GrpcError? Error) FindOrCreate<T>(Dictionary<string, Owned<T>> items, string tenantCode, string? id, string what, Func<string, T> create) where T : class
    {
        if (!string.IsNullOrEmpty(id))
            return Store.Find(items, tenantCode, id) is { } found ? (found, null) : (null, NotFound(what, id));
        var newId = Guid.NewGuid().ToString("N");
        var item = create(newId);
        items[newId] = new Owned<T>(tenantCode, item);
        return (item, null);
    }

    private Task<CallFlowBoolResponse> Delete<T>(Dictionary<string, Owned<T>> items, string tenantCode, string id, string what) where T : class
        => Locked(() => Store.Find(items, tenantCode, id) != null && items.Remove(id)
            ? new CallFlowBoolResponse { Success = true }
            : new CallFlowBoolResponse { Error = NotFound(what, id) });

    private static bool Matches(string? filter, string? value)
        => string.IsNullOrEmpty(filter) || string.Equals(filter, value, StringComparison.OrdinalIgnoreCase);

    private static GrpcError NotFound(string what, string? id) => Store.Error(404, $"Unknown {what} '{id}'.");

    private Task<T> Locked<T>(Func<T> answer)
    {
        lock (store)
            return Task.FromResult(answer());
    }
}
