using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

/// <summary>
/// One phone number; WebhookStatus is one of the TwilioNumberWebhookStatus labels.
/// </summary>
[DataContract]
public class TwilioNumberDto
{
    [DataMember(Order = 1)]
    public string Sid { get; set; } = string.Empty;
    [DataMember(Order = 2)]
    public string PhoneNumber { get; set; } = string.Empty;
    [DataMember(Order = 3)]
    public string VoiceUrl { get; set; } = string.Empty;
    [DataMember(Order = 4)]
    public string WebhookStatus { get; set; } = TwilioNumberWebhookStatus.None;
}
