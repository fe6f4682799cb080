using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Twilio.Contract.Security;

/// <summary>
/// Validates the X-Twilio-Signature header on inbound webhook requests.
/// Returns false when the signature does not match.
/// </summary>
public interface ITwilioWebhookSignatureValidator
{
    /// <summary>
    /// The full HttpRequest is passed because the signature covers the request URL and its posted
    /// parameters.
    /// </summary>
    Task<bool> IsValidAsync(HttpRequest request, CancellationToken cancellationToken = default);
}

/// <summary>
/// Resolves the AuthToken used to verify an incoming Twilio webhook.
/// </summary>
public interface ITwilioWebhookAuthTokenResolver
{
    /// <summary>
    /// Takes the request so the token can be chosen per request, for example by account.
    /// </summary>
    Task<string> ResolveAuthTokenAsync(HttpRequest request, CancellationToken cancellationToken = default);
}
