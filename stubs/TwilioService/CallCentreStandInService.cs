// Stand-in for the telephony service "CYVITIX.Twilio": the agent's call actions on the call records
// kept in memory; no Twilio server is called. Not the real service.
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc;

namespace TwilioService;

/// <summary>The tenant and the agent come from the call's headers, as the gateway sets them.</summary>
public class CallCentreStandInService(Store store, IOptions<StandInSettings> settings) : ICallCentreService
{
    public Task<CallCentrePayloadResponse> InitiateCallAsync(CallInitiateRequest request, CallContext context = default)
    {
        var call = new CallRecord
        {
            CallRecordId = Guid.NewGuid().ToString("N"),
            TenantCode = Store.Tenant(context) ?? string.Empty,
            UserId = Store.User(context) ?? request.FromId ?? string.Empty,
            From = request.From ?? string.Empty,
            To = request.To ?? string.Empty,
            AssignedTeamId = request.AssignedTeamId ?? string.Empty,
            ContactDetailsJson = request.ContactDetailsJson
        };
        lock (store)
            store.Calls[call.CallRecordId] = call;
        return Payload(call);
    }

    public Task<CallCentrePayloadResponse> AssignRemoteObjectAsync(AssignRemoteObjectRequest request, CallContext context = default)
        => Act(context, request.CallId, call => call.ContactDetailsJson = request.ContactDetailsJson);

    public Task<CallCentreBoolResponse> HangupCallAsync(CallRecordIdRequest request, CallContext context = default)
        => Switch(context, request.CallRecordId, call => call.Status != "completed", "completed");

    public Task<CallCentreBoolResponse> HoldCallAsync(CallRecordIdRequest request, CallContext context = default)
        => Switch(context, request.CallRecordId, call => call.Status is not ("completed" or "on-hold"), "on-hold");

    public Task<CallCentreBoolResponse> ResumeCallAsync(CallRecordIdRequest request, CallContext context = default)
        => Switch(context, request.CallRecordId, call => call.Status == "on-hold", "in-progress");

    /// <summary>Starts a forward to a user, else a team, else a number.</summary>
    public Task<CallCentrePayloadResponse> ForwardCallAsync(CallForwardRequest request, CallContext context = default)
    {
        var (kind, target) = !string.IsNullOrEmpty(request.UserId) ? ("user", request.UserId)
            : !string.IsNullOrEmpty(request.TeamId) ? ("team", request.TeamId)
            : ("number", request.PhoneNumber);
        if (string.IsNullOrEmpty(target))
            return Task.FromResult(new CallCentrePayloadResponse { Error = Store.Error(400, "A forward needs a user, a team or a phone number.") });

        return Act(context, request.CallRecordId, call => call.Forward = new ForwardState { Kind = kind, Target = target, TransferType = request.TransferType ?? "warm" });
    }

    public Task<CallCentrePayloadResponse> GetCallForwardOptionsAsync(CallForwardOptionsQueryRequest request, CallContext context = default)
    {
        var options = settings.Value.Directory
            .Where(entry => entry.Name.Contains(request.SearchTerm ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            .ToList();
        return Task.FromResult(new CallCentrePayloadResponse { PayloadJson = Store.Json(options) });
    }

    /// <summary>The forward's user, team or number takes the call over.</summary>
    public Task<CallCentrePayloadResponse> CompleteForwardAsync(CallRecordIdRequest request, CallContext context = default)
        => EndForward(context, request.CallRecordId, "completed", call =>
        {
            if (call.Forward!.Kind == "user")
                call.UserId = call.Forward.Target;
            else if (call.Forward.Kind == "team")
                call.AssignedTeamId = call.Forward.Target;
            else
                call.To = call.Forward.Target;
        });

    /// <summary>The caller, the agent and the forward's target are joined in one conference.</summary>
    public Task<CallCentrePayloadResponse> MergeForwardAsync(CallRecordIdRequest request, CallContext context = default)
        => EndForward(context, request.CallRecordId, "merged", call => call.Status = "conference");

    public Task<CallCentrePayloadResponse> CancelForwardAsync(CallRecordIdRequest request, CallContext context = default)
        => EndForward(context, request.CallRecordId, "cancelled", _ => { });

    /// <summary>The team's calls that are on hold.</summary>
    public Task<CallCentrePayloadResponse> GetCallsInQueueAsync(GetCallsInQueueRequest request, CallContext context = default)
    {
        var tenantCode = Store.Tenant(context) ?? string.Empty;
        lock (store)
        {
            var calls = store.Calls.Values
                .Where(c => Store.SameTenant(c.TenantCode, tenantCode) && c.AssignedTeamId == request.TeamId && c.Status == "on-hold")
                .ToList();
            return Task.FromResult(new CallCentrePayloadResponse { PayloadJson = Store.Json(calls) });
        }
    }

    public Task<CallCentrePayloadResponse> FinalizeCallRecordAsync(CallFinalizeRequest request, CallContext context = default)
        => Act(context, request.CallRecordId, call =>
        {
            call.CallOutcome = request.CallOutcome;
            call.NoteJson = request.NoteJson;
            call.CallDuration = request.CallDuration;
        });

    private Task<CallCentrePayloadResponse> EndForward(CallContext context, string callRecordId, string status, Action<CallRecord> change)
    {
        lock (store)
        {
            var call = store.FindCall(Store.Tenant(context), callRecordId);
            if (call?.Forward is not { Status: "pending" })
                return Task.FromResult(new CallCentrePayloadResponse { Error = call == null ? Store.UnknownCall(callRecordId) : Store.Error(409, "The call has no forward in progress.") });
            change(call);
            call.Forward.Status = status;
            return Payload(call);
        }
    }

    private Task<CallCentrePayloadResponse> Act(CallContext context, string? callRecordId, Action<CallRecord> change)
    {
        lock (store)
        {
            var call = store.FindCall(Store.Tenant(context), callRecordId);
            if (call == null)
                return Task.FromResult(new CallCentrePayloadResponse { Error = Store.UnknownCall(callRecordId) });
            change(call);
            return Payload(call);
        }
    }

    /// <summary>Moves the call to the status where the rule allows it; Value tells whether it did.</summary>
    private Task<CallCentreBoolResponse> Switch(CallContext context, string callRecordId, Func<CallRecord, bool> allowed, string status)
    {
        lock (store)
        {
            var call = store.FindCall(Store.Tenant(context), callRecordId);
            if (call == null)
                return Task.FromResult(new CallCentreBoolResponse { Error = Store.UnknownCall(callRecordId) });
            if (!allowed(call))
                return Task.FromResult(new CallCentreBoolResponse { Value = false });
            call.Status = status;
            return Task.FromResult(new CallCentreBoolResponse { Value = true });
        }
    }

    private static Task<CallCentrePayloadResponse> Payload(CallRecord call)
        => Task.FromResult(new CallCentrePayloadResponse { PayloadJson = Store.Json(call) });
}
