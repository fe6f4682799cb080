/*
 * Marker that the webhook validation filter looks for to skip signature checks.
 */
using System;

namespace CYVITIX.Twilio.Contract.Filters;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public sealed class SkipTwilioWebhookValidationAttribute : Attribute
{
}
