/*
 * Resolver that always yields a null token. With signature checks on, the validator then rejects
 * every non-local webhook.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Twilio.Contract.Security;

public sealed class NullTwilioWebhookAuthTokenResolver : ITwilioWebhookAuthTokenResolver
{
    public Task<string?> ResolveAuthTokenAsync(HttpRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult<string?>(null);
}
