/*
 * Request data naming a tenant, user, team and phone number, the call direction, the linked
 * remote, contact, account and call-record ids, From, To, CallSid, and whether the call was
 * forwarded. DataMember orders 1 to 13 fix wire positions, and every string defaults to empty
 * rather than null.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioReconnectCallRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)]
    public string UserId { get; set; } = string.Empty;
    [DataMember(Order = 3)]
    public string TeamId { get; set; } = string.Empty;
    [DataMember(Order = 4)]
    public string PhoneNumber { get; set; } = string.Empty;
    [DataMember(Order = 5)]
    public string CallDirection { get; set; } = string.Empty;
    [DataMember(Order = 6)]
    public string RemoteId { get; set; } = string.Empty;
    [DataMember(Order = 7)]
    public string ContactId { get; set; } = string.Empty;
    [DataMember(Order = 8)]
    public string AccountId { get; set; } = string.Empty;
    [DataMember(Order = 9)]
    public string CallRecordId { get; set; } = string.Empty;
    [DataMember(Order = 10)]
    public bool CallWasForwarded { get; set; }
    [DataMember(Order = 11)]
    public string From { get; set; } = string.Empty;
    [DataMember(Order = 12)]
    public string To { get; set; } = string.Empty;
    [DataMember(Order = 13)]
    public string CallSid { get; set; } = string.Empty;
}
