/*
 * Decides whether an incoming Twilio webhook request is genuine. IsValidAsync passes it when
 * checks are off or the call is local. Otherwise it resolves the auth token, reads the
 * X-Twilio-Signature header, rebuilds the signed URL and fields, and lets the Twilio library's
 * RequestValidator compare them. Each failure logs the method and path and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CYVITIX.Twilio.Contract.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Twilio.Security;

namespace CYVITIX.Twilio.Contract.Security;

public class TwilioWebhookSignatureValidator : ITwilioWebhookSignatureValidator
{
    private readonly TwilioWebhookSettings _webhookSettings;
    private readonly ITwilioWebhookAuthTokenResolver _authTokenResolver;
    private readonly ILogger<TwilioWebhookSignatureValidator> _logger;

    public TwilioWebhookSignatureValidator(
        IOptions<TwilioWebhookSettings> webhookSettings,
        ITwilioWebhookAuthTokenResolver authTokenResolver,
        ILogger<TwilioWebhookSignatureValidator> logger)
    {
        _webhookSettings = webhookSettings.Value;
        _authTokenResolver = authTokenResolver;
        _logger = logger;
    }

    /// <summary>
    /// The order of checks matters. An empty token is reported before a missing header, and both
    /// return before any URL is built or form read.
    /// </summary>
    public async Task<bool> IsValidAsync(HttpRequest request, CancellationToken cancellationToken = default)
    {
        if (!_webhookSettings.ValidateWebhookSignatures || IsLocalRequest(request))
        {
            return true;
        }

        var authToken = await _authTokenResolver.ResolveAuthTokenAsync(request, cancellationToken).ConfigureAwait(false);
        if (string.IsNullOrWhiteSpace(authToken))
        {
            _logger.LogWarning(
                "Twilio webhook signature validation enabled but no tenant Auth Token could be resolved for {Method} {Path}.",
                request.Method,
                request.Path);
            return false;
        }

        // A header that is present but blank counts as missing.
        if (!request.Headers.TryGetValue("X-Twilio-Signature", out var providedSignature) || string.IsNullOrWhiteSpace(providedSignature))
        {
            _logger.LogWarning(
                "Twilio webhook rejected: missing X-Twilio-Signature header for {Method} {Path}.",
                request.Method,
                request.Path);
            return false;
        }

        var requestUrl = BuildValidationUrl(request);
        var parameters = GetValidationParameters(request);
        var validator = new RequestValidator(authToken);
        // The signature is checked against the exact URL and parameters. One differing character
        // in the scheme, host, path or query makes it fail.
        var isValid = validator.Validate(requestUrl, parameters, providedSignature.ToString());

        if (!isValid)
        {
            _logger.LogWarning(
                "Twilio webhook rejected: invalid signature for {Method} {Path}.",
                request.Method,
                request.Path);
        }
        return isValid;
    }

    private static bool IsLocalRequest(HttpRequest request)
    {
        var host = request.Host.Host;
        var isLocalHost = host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
            || host.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)
            || host.Equals("[::1]", StringComparison.OrdinalIgnoreCase);

        var remoteIp = request.HttpContext.Connection.RemoteIpAddress;
        var isLoopback = remoteIp is not null && System.Net.IPAddress.IsLoopback(remoteIp);

        return isLocalHost && isLoopback;
    }

    internal string BuildValidationUrl(HttpRequest request)
    {
        // A configured public base URL takes precedence. Its trailing slashes are trimmed so the
        // path's leading slash isn't doubled, and the query string keeps its leading question
        // mark.
        if (!string.IsNullOrWhiteSpace(_webhookSettings.WebhookPublicBaseUrl))
        {
            return $"{_webhookSettings.WebhookPublicBaseUrl.TrimEnd('/')}{request.Path}{request.QueryString}";
        }

        // Without a base URL, the forwarded proto and host headers come first, so the URL matches
        // what the sender saw through a proxy. FirstOrDefault yields null for an absent header,
        // which falls back to the request's own values.
        var scheme = request.Headers["X-Forwarded-Proto"].FirstOrDefault() ?? request.Scheme;
        var host = request.Headers["X-Forwarded-Host"].FirstOrDefault() ?? request.Host.Value;
        return $"{scheme}://{host}{request.Path}{request.QueryString}";
    }

    public static Dictionary<string, string> GetValidationParameters(HttpRequest request)
    {
        // Body methods use form fields, and a non-form or empty body yields no parameters. Other
        // methods use query values instead. Keys with several values are joined with commas by
        // StringValues.ToString.
        if (HttpMethods.IsPost(request.Method) || HttpMethods.IsPut(request.Method) || HttpMethods.IsPatch(request.Method))
        {
            if (!request.HasFormContentType || request.Form.Count == 0)
            {
                return new Dictionary<string, string>();
            }

            return request.Form.ToDictionary(entry => entry.Key, entry => entry.Value.ToString(), StringComparer.Ordinal);
        }

        return request.Query.ToDictionary(entry => entry.Key, entry => entry.Value.ToString(), StringComparer.Ordinal);
    }
}
