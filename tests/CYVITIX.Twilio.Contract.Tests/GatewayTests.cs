/*
 * Exercises the gateway's fallback and guard paths through the shared Hosts fixture, mostly on
 * Undiscovered, the gateway given an empty discovery address for the service. On that host the
 * voice webhook and the signed-in admin routes answer 503, while hangup still answers locally.
 * Signed-in routes need a bearer token and also a tenant claim. Twilio webhooks addressed to a
 * non-local Host must carry a matching X-Twilio-Signature.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace CYVITIX.Twilio.Contract.Tests;

[Collection(nameof(Hosts))]
public class GatewayTests(Hosts hosts)
{
    /// <summary>
    /// Compared with Assert.Equal, so any change in spacing or in the XML declaration of the
    /// gateway's reply fails both the voice and hangup checks.
    /// </summary>
    private const string HangupTwiml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Response><Hangup/></Response>";

    [Fact]
    public async Task NoDiscoveryAddress_Answers503_ButHangupStillAnswers()
    {
        var client = hosts.Undiscovered.CreateClient();
        // The voice webhook has no service to forward to, yet the body assert below expects hangup
        // TwiML alongside the 503, so Twilio still receives valid instructions that end the call.
        var voice = await client.PostAsync("/api/v2.0/Twilio/voice?tenantCode=acme", Http.Form(("From", "client:alice"), ("To", "+15550002"), ("CallSid", "CA1")));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, voice.StatusCode);
        Assert.Equal(HangupTwiml, await voice.Content.ReadAsStringAsync());

        var flows = await hosts.Undiscovered.SignedIn("acme").GetAsync("/api/v2.0/CallFlow/flows");
        Assert.Equal(HttpStatusCode.ServiceUnavailable, flows.StatusCode);
        // The test identifies the failure by the missing admin service interface named in the 503
        // body.
        Assert.Contains("ICallFlowAdminService", await flows.Content.ReadAsStringAsync());

        // Hangup is expected to answer OK with a null body even though no service was discovered.
        var hangup = await client.PostAsync("/api/v2.0/Twilio/hangup", null);
        Assert.Equal(HttpStatusCode.OK, hangup.StatusCode);
        Assert.Equal(HangupTwiml, await hangup.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task SignedInRoutes_NeedTokenAndTenant()
    {
        var anonymous = await hosts.Undiscovered.CreateClient().GetAsync("/api/v2.0/CallFlow/flows");
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

        // The token is valid but carries no tenant claim, so authentication passes and the request
        // is refused with 400 instead.
        var live = await hosts.Undiscovered.SignedIn(tenant: null).GetAsync("/api/v2.0/CallFlow/dashboard/live");
        Assert.Equal(HttpStatusCode.BadRequest, live.StatusCode);
        Assert.Contains("Tenant code is required.", await live.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task WebhookSignature_CheckedForRemoteHosts()
    {
        var client = hosts.Undiscovered.CreateClient();
        // A remote-looking Host header puts the request under signature checking, and with no
        // X-Twilio-Signature it is refused with 403.
        var unsigned = new HttpRequestMessage(HttpMethod.Post, "/api/v2.0/Twilio/hangup") { Headers = { Host = "gateway.example.com" } };
        Assert.Equal(HttpStatusCode.Forbidden, (await client.SendAsync(unsigned)).StatusCode);

        // Signed with the account's Auth Token for the URL and the form fields, as Twilio signs.
        var signed = new HttpRequestMessage(HttpMethod.Post, "/api/v2.0/Twilio/hangup?tenantCode=acme")
        {
            Headers = { Host = "gateway.example.com" },
            Content = Http.Form(("CallSid", "CA9"), ("From", "+15550001"))
        };
        using var hmac = new HMACSHA1(Encoding.UTF8.GetBytes("local-auth-token"));
        // The signed text is the full URL the gateway sees, built from the http scheme, the Host
        // header, the path and the query, followed by each field name and value with no
        // separators, in ordinal key order: CallSid then CA9, then From then +15550001.
        var data = "http://gateway.example.com/api/v2.0/Twilio/hangup?tenantCode=acmeCallSidCA9From+15550001";
        signed.Headers.Add("X-Twilio-Signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data))));
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(signed)).StatusCode);

        // Host localhost from loopback is not checked.
        var local = new HttpRequestMessage(HttpMethod.Post, "/api/v2.0/Twilio/hangup") { Headers = { Host = "localhost" } };
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(local)).StatusCode);
    }
}
