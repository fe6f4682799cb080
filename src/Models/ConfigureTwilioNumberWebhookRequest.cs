using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

/// <summary>
/// Names the tenant's number, by SID, whose voice webhook is set.
/// </summary>
[DataContract]
public class ConfigureTwilioNumberWebhookRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)]
    public string PhoneNumberSid { get; set; } = string.Empty;
}
