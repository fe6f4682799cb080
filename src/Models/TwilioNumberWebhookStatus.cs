/*
 * Fixed string labels classifying how a Twilio number's webhook is configured; each constant's
 * value equals its own name.
 */
namespace CYVITIX.Twilio.Contract.Models;

public static class TwilioNumberWebhookStatus
{
    public const string RocketPhone = "RocketPhone";
    public const string WrongTenant = "WrongTenant";
    public const string Legacy = "Legacy";
    public const string TwimlApp = "TwimlApp";
    public const string SipTrunk = "SipTrunk";
    public const string Other = "Other";
    public const string None = "None";
}
