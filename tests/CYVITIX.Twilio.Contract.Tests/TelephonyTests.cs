/*
 * Drives telephony scenarios end to end through Hosts.Gateway, which forwards to the StandInHost
 * service. Webhook routes are posted as unsigned forms and their TwiML is checked by substring,
 * while call-centre routes are called with signed-in JSON clients and unwrapped with Data. Several
 * tests rely on state the service keeps between requests. The voice webhook starts a call record
 * that later status, hold and resume callbacks look up by tenant and record id. The call-centre
 * test walks one record through hold, queue, forward, finalize and hangup, so the order of its
 * steps matters.
 */
using System.Net;
using System.Text.Json;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;

namespace CYVITIX.Twilio.Contract.Tests;

/// <summary>The telephony jobs, through the gateway and the stand-in service.</summary>
[Collection(nameof(Hosts))]
public class TelephonyTests(Hosts hosts)
{
    private const string Twilio = "/api/v2.0/Twilio";
    private const string CallCentre = "/api/v2.0/CallCentre";

    /// <summary>
    /// Asserts 200 first, so a failure reports the status rather than a JSON error, then returns
    /// the "data" member of the response envelope. GetProperty throws if that member is missing.
    /// </summary>
    private static async Task<JsonElement> Data(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("data");
    }

    /// <summary>
    /// Posts without a bearer token through a fresh gateway client, asserts 200 and returns the raw
    /// TwiML text.
    /// </summary>
    private async Task<string> PostTwiml(string path, params (string, string)[] form)
    {
        var response = await hosts.Gateway.CreateClient().PostAsync(Twilio + path, Http.Form(form));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task Token_OnlyForTenantsWithAccessTokens()
    {
        // For a tenant with access tokens the service returns a JWT whose grants claim holds the
        // caller identity and an incoming-voice allowance.
        var data = await Data(await hosts.Gateway.SignedIn("acme").PostAsync(CallCentre + "/token", Http.Json("{\"callerId\":\"alice\"}")));
        var token = new JsonWebToken(data.GetProperty("token").GetString());
        // The grants value is re-parsed from its raw JSON so that nested properties can be
        // navigated.
        var grants = JsonDocument.Parse(token.GetPayloadValue<JsonElement>("grants").GetRawText()).RootElement;
        Assert.Equal("alice", grants.GetProperty("identity").GetString());
        Assert.True(grants.GetProperty("voice").GetProperty("incoming").GetProperty("allow").GetBoolean());

        // A tenant that is not opted in to access tokens is expected to get 403 for the same
        // request.
        var refused = await hosts.Gateway.SignedIn("globex").PostAsync(CallCentre + "/token", Http.Json("{\"callerId\":\"bob\"}"));
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
    }

    [Fact]
    public async Task Voice_DialsTheNumber_AndStartsTheCallRecord()
    {
        // From is a client and To is a number, so the Dial wraps a Number. Its statusCallback
        // carries the tenant code and the CallRecordId from the form, with & escaped as &amp;
        // inside the XML attribute.
        var twiml = await PostTwiml("/voice?tenantCode=acme", ("From", "client:alice"), ("To", "+15550002"), ("CallSid", "CA1"), ("CallRecordId", "voice-1"));
        Assert.Contains("<Dial callerId=\"client:alice\">", twiml);
        Assert.Contains("<Number statusCallback=\"http://127.0.0.1:5000/api/v2.0/Twilio/call-progress?tenantCode=acme&amp;callRecordId=voice-1\">+15550002</Number>", twiml);

        // With To set to a client, the dialled noun is a Client element carrying its own
        // statusCallback.
        var client = await PostTwiml("/voice?tenantCode=acme", ("From", "+15550002"), ("To", "client:bob"), ("CallRecordId", "voice-2"));
        Assert.Contains("<Client statusCallback=", client);

        // Status callbacks find the record the voice webhook started, and only that one.
        var client2 = hosts.Gateway.CreateClient();
        // These callbacks succeed only because the first voice post stored record voice-1 for this
        // tenant.
        Assert.True((await Data(await client2.PostAsync(Twilio + "/call-progress?tenantCode=acme&callRecordId=voice-1", Http.Form(("CallStatus", "completed"), ("CallDuration", "12")))))
            .GetProperty("success").GetBoolean());
        Assert.True((await Data(await client2.PostAsync(Twilio + "/recording/status?tenantCode=acme&callRecordId=voice-1", Http.Form(("RecordingSid", "RE1"), ("RecordingUrl", "https://rec/1")))))
            .GetProperty("success").GetBoolean());
        // The alert event carries no tenant code or record id in its query and is still accepted.
        Assert.True((await Data(await client2.PostAsync(Twilio + "/alert-event", Http.Form(("Sid", "NO1"), ("Level", "Error"), ("Payload", "{}")))))
            .GetProperty("success").GetBoolean());

        // The same record id under a different tenant code returns 404, so records are looked up
        // per tenant.
        var otherTenant = await client2.PostAsync(Twilio + "/call-progress?tenantCode=globex&callRecordId=voice-1", Http.Form(("CallStatus", "completed")));
        Assert.Equal(HttpStatusCode.NotFound, otherTenant.StatusCode);
    }

    [Fact]
    public async Task Hold_Resume_AndTransferConsult_FollowTheirResults()
    {
        await PostTwiml("/voice?tenantCode=acme", ("From", "client:alice"), ("To", "+15550003"), ("CallRecordId", "hold-1"));
        // The first query is used in request URLs. The second is the same text as it appears
        // inside the XML, with & escaped.
        const string query = "?tenantCode=acme&callRecordId=hold-1";
        const string callback = "?tenantCode=acme&amp;callRecordId=hold-1";

        // The hold TwiML sends its action to hold/dequeued and its waitUrl to hold/music, and both
        // keep the tenant code and record id.
        var hold = await PostTwiml("/hold" + query);
        Assert.Contains("action=\"http://127.0.0.1:5000/api/v2.0/Twilio/hold/dequeued" + callback + "\"", hold);
        Assert.Contains("waitUrl=\"http://127.0.0.1:5000/api/v2.0/Twilio/hold/music" + callback + "\"", hold);
        // A loop value of 0 repeats the hold music until the caller leaves the queue.
        Assert.Contains("<Play loop=\"0\">http://127.0.0.1:5000/hold-music.mp3</Play>", await PostTwiml("/hold/music" + query));

        // QueueResult picks the next step: "redirected" goes back through hold/resume, while
        // "hangup" ends the call.
        Assert.Contains("<Redirect>http://127.0.0.1:5000/api/v2.0/Twilio/hold/resume" + callback + "</Redirect>",
            await PostTwiml("/hold/dequeued" + query, ("QueueResult", "redirected")));
        Assert.Contains("<Hangup", await PostTwiml("/hold/dequeued" + query, ("QueueResult", "hangup")));

        // Resume dials back the client named in the From of the voice post above, and sends the
        // dial result to hold/resume-result.
        var resume = await PostTwiml("/hold/resume" + query);
        Assert.Contains("/api/v2.0/Twilio/hold/resume-result" + callback, resume);
        Assert.Contains("<Client>alice</Client>", resume);

        // A completed dial hangs up. A no-answer result falls through to a voicemail Record that
        // posts to hangup, with a 5-second timeout.
        Assert.Contains("<Hangup", await PostTwiml("/hold/resume-result" + query, ("DialCallStatus", "completed")));
        var voicemail = await PostTwiml("/hold/resume-result" + query, ("DialCallStatus", "no-answer"));
        Assert.Contains("<Record action=\"http://127.0.0.1:5000/api/v2.0/Twilio/hangup\" timeout=\"5\"", voicemail);

        // The consult result follows the same split: completed hangs up, while busy redirects the
        // call elsewhere.
        Assert.Contains("<Hangup", await PostTwiml("/transfer/consult-result" + query, ("DialCallStatus", "completed")));
        Assert.Contains("<Redirect>", await PostTwiml("/transfer/consult-result" + query, ("DialCallStatus", "busy")));

        // An unknown record id yields 400, but the body is still hangup TwiML.
        var unknown = await hosts.Gateway.CreateClient().PostAsync(Twilio + "/hold?tenantCode=acme&callRecordId=none", null);
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
        Assert.Contains("<Hangup", await unknown.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task CallCentre_ActsOnTheStoredRecords()
    {
        // The tenant comes from the token claim. The returned userId is taken from the From value,
        // so "client:alice" gives "alice".
        var client = hosts.Gateway.SignedIn("initech");
        var call = await Data(await client.PostAsync(CallCentre + "/call", Http.Json("{\"from\":\"client:alice\",\"to\":\"+15550004\",\"assignedTeamId\":\"support\"}")));
        var id = call.GetProperty("callRecordId").GetString();
        Assert.Equal("alice", call.GetProperty("userId").GetString());
        var record = Http.Json($"{{\"callRecordId\":\"{id}\"}}");

        // Resume before any hold returns false, because nothing is held yet.
        Assert.False((await Data(await client.PostAsync(CallCentre + "/call/resume", record))).GetProperty("value").GetBoolean());
        // Once held, the call heads the queue of the team given as assignedTeamId when the call
        // was created.
        Assert.True((await Data(await client.PostAsync(CallCentre + "/call/hold", Http.Json($"{{\"callRecordId\":\"{id}\"}}")))).GetProperty("value").GetBoolean());
        Assert.Equal(id, (await Data(await client.GetAsync(CallCentre + "/queue/team/support")))[0].GetProperty("callRecordId").GetString());
        Assert.True((await Data(await client.PostAsync(CallCentre + "/call/resume", Http.Json($"{{\"callRecordId\":\"{id}\"}}")))).GetProperty("value").GetBoolean());
        // Resuming removes the call from that team queue, leaving it empty.
        Assert.Equal(0, (await Data(await client.GetAsync(CallCentre + "/queue/team/support"))).GetArrayLength());

        // contactDetailsJson is sent as a JSON string containing "{}" and is echoed back
        // unchanged.
        var assigned = await Data(await client.PostAsync(CallCentre + "/call/assignobject", Http.Json($"{{\"callId\":\"{id}\",\"contactDetailsJson\":\"{{}}\"}}")));
        Assert.Equal("{}", assigned.GetProperty("contactDetailsJson").GetString());

        // The search term "BOB" matches the option whose id is "bob", so matching ignores case and
        // finds exactly one option.
        var options = await Data(await client.GetAsync(CallCentre + "/call/forward/options?searchTerm=BOB"));
        Assert.Equal("bob", Assert.Single(options.EnumerateArray()).GetProperty("id").GetString());

        // Complete, merge and cancel need a forward in progress.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsync(CallCentre + "/call/forward/merge", Http.Json($"{{\"callRecordId\":\"{id}\"}}"))).StatusCode);
        // A forward with neither a userId nor a teamId is rejected with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync(CallCentre + "/call/forward", Http.Json($"{{\"callRecordId\":\"{id}\"}}"))).StatusCode);
        // A forward to a user followed by complete moves the call to that user.
        await Data(await client.PostAsync(CallCentre + "/call/forward", Http.Json($"{{\"callRecordId\":\"{id}\",\"userId\":\"bob\"}}")));
        var completed = await Data(await client.PostAsync(CallCentre + "/call/forward/complete", Http.Json($"{{\"callRecordId\":\"{id}\"}}")));
        Assert.Equal("bob", completed.GetProperty("userId").GetString());
        // A second forward, this time to a team, followed by cancel leaves the forward in the
        // "cancelled" status.
        await Data(await client.PostAsync(CallCentre + "/call/forward", Http.Json($"{{\"callRecordId\":\"{id}\",\"teamId\":\"sales\"}}")));
        var cancelled = await Data(await client.PostAsync(CallCentre + "/call/forward/cancel", Http.Json($"{{\"callRecordId\":\"{id}\"}}")));
        Assert.Equal("cancelled", cancelled.GetProperty("forward").GetProperty("status").GetString());

        // The note object is stored as its JSON text and returned as noteJson, while callDuration
        // is echoed as a number.
        var finalized = await Data(await client.PutAsync($"{CallCentre}/call/{id}/finalize", Http.Json("{\"callOutcome\":\"sale\",\"note\":{\"text\":\"ok\"},\"callDuration\":30}")));
        Assert.Equal("{\"text\":\"ok\"}", finalized.GetProperty("noteJson").GetString());
        Assert.Equal(30, finalized.GetProperty("callDuration").GetInt32());

        Assert.True((await Data(await client.PostAsync(CallCentre + "/call/hangup", Http.Json($"{{\"callRecordId\":\"{id}\"}}")))).GetProperty("value").GetBoolean());
        // Another tenant does not see the call.
        var foreign = await hosts.Gateway.SignedIn("acme").PostAsync(CallCentre + "/call/hangup", Http.Json($"{{\"callRecordId\":\"{id}\"}}"));
        // The record id belongs to another tenant, so hangup cannot find it.
        Assert.Equal(HttpStatusCode.NotFound, foreign.StatusCode);
    }

    [Fact]
    public async Task Provisioning_ThroughTheDiscoveryClient()
    {
        // The provisioning client is taken from the gateway's own DI container, and the type
        // assert checks that the discoverable implementation is registered. GetServiceAsync then
        // returns the service to call.
        var discovery = hosts.Gateway.Services.GetRequiredService<IDiscoverableService<ITwilioProvisioningService>>();
        Assert.IsType<DiscoverableTwilioProvisioningService>(discovery);
        var service = await discovery.GetServiceAsync();

        // Provisioning the same tenant twice creates the subaccount, app and API key only the
        // first time. The second call creates nothing and returns the same AccountSid.
        var first = await service.ProvisionTenantAsync(new ProvisionTwilioTenantRequest { TenantCode = "umbrella" });
        Assert.True(first.SubaccountCreated && first.AppCreated && first.ApiKeyCreated);
        var second = await service.ProvisionTenantAsync(new ProvisionTwilioTenantRequest { TenantCode = "umbrella" });
        Assert.False(second.SubaccountCreated || second.AppCreated || second.ApiKeyCreated);
        Assert.Equal(first.AccountSid, second.AccountSid);

        const string sid = "PN00000000000000000000000000000001";
        // The transfer lands in the tenant's subaccount without a webhook yet, so the status is
        // None and a warning is returned. Repeating the transfer returns an Error instead of
        // throwing.
        var transfer = await service.TransferNumberAsync(new TransferTwilioNumberRequest { TenantCode = "umbrella", PhoneNumberSid = sid });
        Assert.Equal(first.AccountSid, transfer.DestinationAccountSid);
        Assert.Equal(TwilioNumberWebhookStatus.None, transfer.Number!.WebhookStatus);
        Assert.NotEmpty(transfer.WebhookWarning);
        Assert.NotNull((await service.TransferNumberAsync(new TransferTwilioNumberRequest { TenantCode = "umbrella", PhoneNumberSid = sid })).Error);

        // Configuring the webhook points VoiceUrl at the inbound route with the tenant code, and
        // moves WebhookStatus to the member checked below.
        var configured = await service.ConfigureNumberWebhookAsync(new ConfigureTwilioNumberWebhookRequest { TenantCode = "umbrella", PhoneNumberSid = sid });
        Assert.Equal("http://127.0.0.1:5000/api/v2.0/Twilio/inbound?tenantCode=umbrella", configured.Number!.VoiceUrl);
        Assert.Equal(TwilioNumberWebhookStatus.RocketPhone, configured.Number.WebhookStatus);

        // The tenant lists exactly the one transferred number. An unknown tenant gets an Error in
        // the result rather than an exception.
        var numbers = await service.ListTenantNumbersAsync(new TwilioTenantRequest { TenantCode = "umbrella" });
        Assert.Equal("+441170000001", Assert.Single(numbers.Numbers).PhoneNumber);
        Assert.NotNull((await service.ListTenantNumbersAsync(new TwilioTenantRequest { TenantCode = "nobody" })).Error);
    }
}
