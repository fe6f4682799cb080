// Stand-in for the telephony service "CYVITIX.Twilio": tokens and voice webhooks answered from memory
// with the Twilio package's TwiML and token builders; no Twilio server is called. Not the real service.
using CYVITIX.Twilio.Contract.Configuration;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc;
using Twilio.Jwt.AccessToken;
using Twilio.TwiML;
using Twilio.TwiML.Voice;
using Task = System.Threading.Tasks.Task;

namespace TwilioService;

public class TwilioStandInService(Store store, IOptions<TwilioConfiguration> configuration, IOptions<StandInSettings> settings) : ITwilioService
{
    private readonly TwilioConfiguration _configuration = configuration.Value;

    public Task<TwilioTokenResponse> GenerateTokenAsync(TwilioTokenRequest request, CallContext context = default)
    {
        var tenantCode = Store.Tenant(context) ?? string.Empty;
        if (!_configuration.AccessTokensEnabledFor(tenantCode))
            return Task.FromResult(new TwilioTokenResponse { Error = Store.Error(403, $"Access tokens are not enabled for tenant '{tenantCode}'.") });

        // A provisioned tenant whose API key secret is known signs with its own account and key.
        TenantAccount? account;
        lock (store)
            account = store.Tenants.GetValueOrDefault(tenantCode) is { ApiKeySecret.Length: > 0 } provisioned ? provisioned : null;

        var grant = new VoiceGrant { OutgoingApplicationSid = account?.AppSid, IncomingAllow = true };
        var token = new Token(
            account?.AccountSid ?? _configuration.PrimaryAccountSid,
            account?.ApiKeySid ?? settings.Value.ApiKeySid,
            account?.ApiKeySecret ?? settings.Value.ApiKeySecret,
            request.CallerId,
            DateTime.UtcNow.AddSeconds(_configuration.TokenExpirationInSecond ?? 3600),
            grants: new HashSet<IGrant> { grant });
        return Task.FromResult(new TwilioTokenResponse { Token = token.ToJwt() });
    }

    /// <summary>Starts the call record and dials the To number or client identity.</summary>
    public Task<TwilioTwimlResponse> ProcessVoiceAsync(CallVoiceRequest request, CallContext context = default)
    {
        if (string.IsNullOrWhiteSpace(request.To))
            return Task.FromResult(new TwilioTwimlResponse { Error = Store.Error(400, "The call has no To.") });

        var call = new CallRecord
        {
            CallRecordId = string.IsNullOrEmpty(request.CallRecordId) ? Guid.NewGuid().ToString("N") : request.CallRecordId,
            TenantCode = request.TenantCode,
            UserId = request.FromId,
            From = request.From,
            To = request.To,
            CallSid = request.CallSid,
            AssignedTeamId = request.AssignedTeamId
        };
        lock (store)
            store.Calls[call.CallRecordId] = call;

        var progress = CallbackUri(_configuration.CallProgressEndpoint, call);
        return Twiml(new VoiceResponse().Append(Dial(new Dial(callerId: request.From), request.To, progress)));
    }

    public Task<CallStatusCallbackResponse> ProcessCallStatusAsync(CallStatusCallbackRequest request, CallContext context = default)
    {
        lock (store)
        {
            var call = store.FindCall(request.TenantCode, request.CallRecordId);
            if (call == null)
                return Task.FromResult(new CallStatusCallbackResponse { Error = Store.UnknownCall(request.CallRecordId) });
            call.Status = request.CallStatus ?? call.Status;
            call.CallDuration = request.CallDuration;
            if (!string.IsNullOrEmpty(request.CallSid))
                call.CallSid = request.CallSid;
        }

        return Task.FromResult(new CallStatusCallbackResponse { Success = true });
    }

    public Task<CallRecordingStatusResponse> ProcessRecordingStatusAsync(CallRecordingStatusRequest request, CallContext context = default)
    {
        lock (store)
        {
            var call = store.FindCall(request.TenantCode, request.CallRecordId);
            if (call == null)
                return Task.FromResult(new CallRecordingStatusResponse { Error = Store.UnknownCall(request.CallRecordId) });
            call.RecordingSid = request.RecordingSid;
            call.RecordingUrl = request.RecordingUrl;
        }

        return Task.FromResult(new CallRecordingStatusResponse { Success = true });
    }

    /// <summary>Puts the caller in a queue of its own, with hold music while it waits.</summary>
    public Task<TwilioTwimlResponse> GetHoldTwimlAsync(GetHoldMusicRequest request, CallContext context = default)
    {
        var call = SetStatus(request.TenantCode, request.CallRecordId, "on-hold");
        if (call == null)
            return Task.FromResult(new TwilioTwimlResponse { Error = Store.UnknownCall(request.CallRecordId) });

        var response = new VoiceResponse().Enqueue(
            $"hold-{call.CallRecordId}",
            action: CallbackUri(_configuration.ResolveCallDequeuedEndpoint(), call),
            waitUrl: CallbackUri(_configuration.ResolveHoldMusicTwimlEndpoint(), call));
        return Twiml(response);
    }

    public Task<TwilioTwimlResponse> GetHoldMusicTwimlAsync(GetHoldMusicRequest request, CallContext context = default)
    {
        return Twiml(new VoiceResponse().Play(new Uri(_configuration.DefaultHoldMusic), loop: 0));
    }

    /// <summary>
    /// A caller taken off hold is dialled back to the agent; one who hung up ends the call; any
    /// other queue result (full, error) says so and hangs up.
    /// </summary>
    public Task<TwilioTwimlResponse> ProcessHoldDequeuedAsync(GetHoldMusicRequest request, CallContext context = default)
    {
        var status = request.QueueResult is "redirected" or "leave" ? "resuming" : "completed";
        var call = SetStatus(request.TenantCode, request.CallRecordId, status);
        if (call == null)
            return Task.FromResult(new TwilioTwimlResponse { Error = Store.UnknownCall(request.CallRecordId) });

        return request.QueueResult switch
        {
            "redirected" or "leave" => Twiml(new VoiceResponse().Redirect(CallbackUri(_configuration.ResolveReconnectEndpoint(), call))),
            "hangup" => Twiml(new VoiceResponse().Hangup()),
            _ => Twiml(new VoiceResponse().Say("Your call could not be held.").Hangup())
        };
    }

    /// <summary>Dials the agent of the call back; the dial's result goes to hold/resume-result.</summary>
    public Task<TwilioTwimlResponse> GetHoldResumeTwimlAsync(HoldResumeRequest request, CallContext context = default)
    {
        var call = SetStatus(request.TenantCode, request.CallRecordId, "in-progress");
        if (call == null)
            return Task.FromResult(new TwilioTwimlResponse { Error = Store.UnknownCall(request.CallRecordId) });

        var dial = new Dial(action: CallbackUri(request.WebhookBaseUrl + "/hold/resume-result", call), callerId: call.To);
        return Twiml(new VoiceResponse().Append(Dial(dial, call.From, statusCallback: null)));
    }

    /// <summary>A completed dial ends the call; otherwise the caller leaves a voicemail.</summary>
    public Task<TwilioTwimlResponse> ProcessHoldResumeResultAsync(HoldResumeRequest request, CallContext context = default)
    {
        var completed = request.DialCallStatus == "completed";
        var call = SetStatus(request.TenantCode, request.CallRecordId, completed ? "completed" : "voicemail");
        if (call == null)
            return Task.FromResult(new TwilioTwimlResponse { Error = Store.UnknownCall(request.CallRecordId) });
        if (completed)
            return Twiml(new VoiceResponse().Hangup());

        var response = new VoiceResponse()
            .Say("Nobody is available. Please leave a message after the tone.")
            .Record(
                action: new Uri(_configuration.ResolveHangupEndpoint()),
                timeout: _configuration.ResolveVoicemailSilenceTimeoutSeconds(),
                recordingStatusCallback: CallbackUri(_configuration.CallRecordingEndpoint, call));
        return Twiml(response);
    }

    public Task<TwilioAlertResponse> ProcessTwilioAlertAsync(TwilioAlertRequest request, CallContext context = default)
    {
        lock (store)
            store.Alerts.Add(request);
        return Task.FromResult(new TwilioAlertResponse { Success = true });
    }

    /// <summary>An answered consult completes the transfer; otherwise the caller is reconnected.</summary>
    public Task<TwilioTwimlResponse> ProcessTransferConsultResultAsync(TransferConsultResultRequest request, CallContext context = default)
    {
        var completed = request.DialCallStatus == "completed";
        var call = SetStatus(request.TenantCode, request.CallRecordId, completed ? "transferred" : "resuming");
        if (call == null)
            return Task.FromResult(new TwilioTwimlResponse { Error = Store.UnknownCall(request.CallRecordId) });

        return completed
            ? Twiml(new VoiceResponse().Hangup())
            : Twiml(new VoiceResponse().Say("The transfer was not answered.").Redirect(CallbackUri(_configuration.ResolveReconnectEndpoint(), call)));
    }

    private CallRecord? SetStatus(string tenantCode, string callRecordId, string status)
    {
        lock (store)
        {
            var call = store.FindCall(tenantCode, callRecordId);
            if (call != null)
                call.Status = status;
            return call;
        }
    }

    /// <summary>Dials a "client:" identity as a softphone client, anything else as a number.</summary>
    private static Dial Dial(Dial dial, string party, Uri? statusCallback)
        => party.StartsWith("client:", StringComparison.OrdinalIgnoreCase)
            ? dial.Client(party["client:".Length..], statusCallback: statusCallback)
            : dial.Number(new Twilio.Types.PhoneNumber(party), statusCallback: statusCallback);

    private static Uri CallbackUri(string endpoint, CallRecord call)
        => new($"{endpoint}?tenantCode={Uri.EscapeDataString(call.TenantCode)}&callRecordId={Uri.EscapeDataString(call.CallRecordId)}");

    private static Task<TwilioTwimlResponse> Twiml(VoiceResponse response)
        => Task.FromResult(new TwilioTwimlResponse { Twiml = response.ToString() });
}
