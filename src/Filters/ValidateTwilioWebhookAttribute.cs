/*
 * Applies the webhook validation filter to a class or action. TypeFilterAttribute builds the
 * filter and injects its validator from the request services.
 */
using System;
using Microsoft.AspNetCore.Mvc;

namespace CYVITIX.Twilio.Contract.Filters;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public sealed class ValidateTwilioWebhookAttribute : TypeFilterAttribute
{
    public ValidateTwilioWebhookAttribute()
        : base(typeof(TwilioWebhookValidationFilter))
    {
    }
}
