/*
 * Unit-tests the webhook signature check apart from any host. TwilioWebhookSignatureValidator is
 * built directly from options, a resolver that returns a fixed auth token and a null logger, and
 * is given DefaultHttpContext requests that carry a fixed form. Sign computes the expected
 * X-Twilio-Signature independently, so each assert compares the validator against that reference.
 * The last test runs TwilioWebhookValidationFilter on hand-built action contexts to see whether it
 * lets the action run or sets a Forbid result.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using CYVITIX.Twilio.Contract.Configuration;
using CYVITIX.Twilio.Contract.Filters;
using CYVITIX.Twilio.Contract.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

namespace CYVITIX.Twilio.Contract.Tests;

public class TwilioWebhookSignatureValidatorTests
{
    private const string AuthToken = "test-auth-token";

    /// <summary>
    /// Returns the given token as is, including null or blank, so the tests can exercise the
    /// missing-token path.
    /// </summary>
    private sealed class FixedTokenResolver(string? token) : ITwilioWebhookAuthTokenResolver
    {
        public Task<string> ResolveAuthTokenAsync(HttpRequest request, CancellationToken cancellationToken = default)
            => Task.FromResult(token!);
    }

    /// <summary>
    /// By default validation is on, the resolver returns AuthToken and the base URL is empty, so
    /// the validation URL is built from the request itself.
    /// </summary>
    private static TwilioWebhookSignatureValidator Validator(bool validate = true, string? token = AuthToken, string baseUrl = "")
        => new(Options.Create(new TwilioWebhookSettings { ValidateWebhookSignatures = validate, WebhookPublicBaseUrl = baseUrl }),
            new FixedTokenResolver(token),
            NullLogger<TwilioWebhookSignatureValidator>.Instance);

    /// <summary>
    /// The default remote address is in a documentation range, so the request counts as non-local
    /// unless remoteIp says otherwise.
    /// </summary>
    private static HttpRequest Request(string host = "gateway.example.com", string? signature = null, IPAddress? remoteIp = null)
    {
        var context = new DefaultHttpContext();
        context.Connection.RemoteIpAddress = remoteIp ?? IPAddress.Parse("203.0.113.7");
        var request = context.Request;
        request.Method = "POST";
        request.Scheme = "https";
        request.Host = new HostString(host);
        request.Path = "/api/v2.0/Twilio/voice";
        request.QueryString = new QueryString("?tenantCode=acme");
        request.ContentType = "application/x-www-form-urlencoded";
        // The form is set directly, so the validator reads it without parsing a body.
        request.Form = new FormCollection(new Dictionary<string, StringValues>
        {
            ["To"] = "+15550002", ["From"] = "+15550001", ["CallSid"] = "CA1"
        });
        if (signature != null)
            request.Headers["X-Twilio-Signature"] = signature;
        return request;
    }

    /// <summary>Twilio's scheme: HMAC-SHA1 over the URL and the sorted name+value pairs, base64.</summary>
    private static string Sign(string url, IDictionary<string, string> fields)
    {
        var data = new StringBuilder(url);
        // Ordinal order puts CallSid before From and From before To, so the signed text is Url +
        // "CallSidCA1From+15550001To+15550002".
        foreach (var key in fields.Keys.OrderBy(k => k, StringComparer.Ordinal))
            data.Append(key).Append(fields[key]);
        using var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(AuthToken));
        return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data.ToString())));
    }

    /// <summary>
    /// Same fields as the form in Request, so Sign(Url, Fields) matches a default request.
    /// </summary>
    private static readonly Dictionary<string, string> Fields = new() { ["To"] = "+15550002", ["From"] = "+15550001", ["CallSid"] = "CA1" };
    /// <summary>
    /// The URL a default Request produces: https scheme, host, path and query.
    /// </summary>
    private const string Url = "https://gateway.example.com/api/v2.0/Twilio/voice?tenantCode=acme";

    [Fact]
    public async Task Bypass_WhenValidationOff_OrLocalRequest()
    {
        // With validation off, an unsigned request from a remote address is accepted.
        Assert.True(await Validator(validate: false).IsValidAsync(Request()));
        // Bypass needs both a localhost Host header and a loopback remote address.
        Assert.True(await Validator().IsValidAsync(Request(host: "localhost", remoteIp: IPAddress.Loopback)));
        // A local Host header from a remote address is checked, and fails for want of a header.
        Assert.False(await Validator().IsValidAsync(Request(host: "localhost")));
    }

    [Fact]
    public async Task Rejects_WithoutTokenOrHeader_OrWithWrongSignature()
    {
        var signature = Sign(Url, Fields);

        // A blank resolved token rejects even a correct signature.
        Assert.False(await Validator(token: " ").IsValidAsync(Request(signature: signature)));
        Assert.False(await Validator().IsValidAsync(Request()));
        // A signature computed over a different URL fails against the request's own URL.
        Assert.False(await Validator().IsValidAsync(Request(signature: Sign(Url + "&x=1", Fields))));
        Assert.True(await Validator().IsValidAsync(Request(signature: signature)));
    }

    [Fact]
    public void BuildValidationUrl_PublicBaseUrl_ThenForwardedHeaders_ThenRequest()
    {
        var request = Request();
        // With no base URL and no forwarded headers, the scheme and host come from the request.
        Assert.Equal(Url, Validator().BuildValidationUrl(request));
        // The public base URL replaces the scheme and host, and its trailing slash is not doubled.
        Assert.Equal("https://public.example.org/api/v2.0/Twilio/voice?tenantCode=acme",
            Validator(baseUrl: "https://public.example.org/").BuildValidationUrl(request));

        // When no base URL is configured, forwarded protocol and host headers override the
        // request's own values.
        request.Headers["X-Forwarded-Proto"] = "http";
        request.Headers["X-Forwarded-Host"] = "proxy.example.org";
        Assert.Equal("http://proxy.example.org/api/v2.0/Twilio/voice?tenantCode=acme", Validator().BuildValidationUrl(request));
    }

    [Fact]
    public async Task Filter_SkipsAuthorizedActions_ButChecksAnonymousOnes()
    {
        // Builds an action context with the given endpoint metadata and an unsigned default
        // request, and records whether the filter called the next delegate.
        async Task<(bool Ran, IActionResult? Result)> Run(params object[] metadata)
        {
            var descriptor = new ActionDescriptor { EndpointMetadata = metadata };
            var context = new ActionExecutingContext(new ActionContext(Request().HttpContext, new RouteData(), descriptor),
                new List<IFilterMetadata>(), new Dictionary<string, object?>(), controller: null!);
            var ran = false;
            await new TwilioWebhookValidationFilter(Validator()).OnActionExecutionAsync(context, () => { ran = true; return Task.FromResult<ActionExecutedContext>(null!); });
            return (ran, context.Result);
        }

        // With [Authorize] alone the filter skips the signature check, so the action runs even
        // though the request is unsigned.
        Assert.True((await Run(new AuthorizeAttribute())).Ran);
        // [AllowAnonymous] lifts the controller's [Authorize], so the unsigned request is refused.
        var anonymous = await Run(new AuthorizeAttribute(), new AllowAnonymousAttribute());
        // Next was not called, and the filter set a ForbidResult as the response.
        Assert.False(anonymous.Ran);
        Assert.IsType<ForbidResult>(anonymous.Result);
    }
}
