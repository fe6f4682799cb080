/*
 * Groups the webhook signature-check switch, the public base URL and a map of error values.
 */
using System.Collections.Generic;

namespace CYVITIX.Twilio.Contract.Configuration;

public class TwilioWebhookSettings
{
    public bool ValidateWebhookSignatures { get; set; }

    public string WebhookPublicBaseUrl { get; set; } = string.Empty;

    public Dictionary<string, string> ErrorValues { get; set; } = new();
}
