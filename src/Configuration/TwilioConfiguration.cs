/*
 * Holds Twilio voice settings and turns short route names into absolute webhook URLs. Each Resolve
 * method passes FirstOrLocal an explicit endpoint setting, or null, together with a route.
 * FirstOrLocal returns the setting when it is non-blank; otherwise it appends the route to
 * WebhookPublicBaseUrl under /api/v2.0/Twilio/. Softphone voice, inbound and transfer
 * consult-result pass null, so only the base URL decides them. AccessTokensEnabledFor combines a
 * global switch with a per-tenant list.
 */
using System;
using System.Collections.Generic;

namespace CYVITIX.Twilio.Contract.Configuration;

public class TwilioConfiguration
{
    public string PrimaryAccountSid { get; set; }
    public string PrimaryAuthToken { get; set; }

    public string ResolveSoftphoneVoiceUrl()
    {
        return FirstOrLocal(null, "voice");
    }

    public string ResolveInboundVoiceUrl()
    {
        return FirstOrLocal(null, "inbound");
    }

    public bool UseAccessTokens { get; set; }

    /// <summary>
    /// True whenever UseAccessTokens is set; otherwise true only for a non-blank tenant code found
    /// in AccessTokenTenants, compared ordinally ignoring case, so "acme" matches an entry "ACME".
    /// </summary>
    public bool AccessTokensEnabledFor(string tenantCode)
    {
        return UseAccessTokens
               || (!string.IsNullOrWhiteSpace(tenantCode)
                   && AccessTokenTenants.Exists(t => string.Equals(t, tenantCode, StringComparison.OrdinalIgnoreCase)));
    }

    public List<string> AccessTokenTenants { get; set; } = new();

    public int? TokenExpirationInSecond { get; set; }

    public string CallStatusEndpoint { get; set; }
    public string CallProgressEndpoint { get; set; }
    public string CallRecordingEndpoint { get; set; }
    public string HangupEndpoint { get; set; }

    /// <summary>
    /// Seconds of silence before the voicemail recording ends.
    /// </summary>
    public int? VoicemailSilenceTimeoutSeconds { get; set; }

    public int ResolveVoicemailSilenceTimeoutSeconds()
    {
        // Only values from 1 to 60 inclusive pass through; null, 0, negatives or 90 all fall back
        // to 10 seconds.
        return VoicemailSilenceTimeoutSeconds is >= 1 and <= 60
            ? VoicemailSilenceTimeoutSeconds.Value
            : 10;
    }

    public string HoldEndpoint { get; set; }
    public string ReconnectEndpoint { get; set; }
    public string HoldMusicTwimlEndpoint { get; set; }
    public string CallDequeuedEndpoint { get; set; }
    public string DefaultHoldMusic { get; set; }
    public List<string> TransferTypesForAllTenants { get; set; } = new();

    public Dictionary<string, string> ErrorValues { get; set; } = new();

    /// <summary>Public base URL for webhooks, e.g. https://example.com.</summary>
    public string WebhookPublicBaseUrl { get; set; }

    public string ResolveHoldEndpoint()
    {
        return FirstOrLocal(HoldEndpoint, "hold");
    }

    public string ResolveHoldMusicTwimlEndpoint()
    {
        return FirstOrLocal(HoldMusicTwimlEndpoint, "hold/music");
    }

    public string ResolveCallDequeuedEndpoint()
    {
        return FirstOrLocal(CallDequeuedEndpoint, "hold/dequeued");
    }

    public string ResolveReconnectEndpoint()
    {
        return FirstOrLocal(ReconnectEndpoint, "hold/resume");
    }

    public string ResolveHangupEndpoint()
    {
        return FirstOrLocal(HangupEndpoint, "hangup");
    }

    public string ResolveTransferConsultResultEndpoint()
    {
        return FirstOrLocal(null, "transfer/consult-result");
    }

    private string FirstOrLocal(string configured, string route)
    {
        // A whitespace-only setting counts as unset and falls through to the base URL.
        if (!string.IsNullOrWhiteSpace(configured))
        {
            return configured;
        }

        if (string.IsNullOrWhiteSpace(WebhookPublicBaseUrl))
        {
            // Callers get null when neither an explicit setting nor a base URL is present.
            return null;
        }

        return WebhookPublicBaseUrl.TrimEnd('/') + "/api/v2.0/Twilio/" + route;
    }

    public string WaitMusicEndpoint { get; set; }
}
