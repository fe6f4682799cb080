/*
 * Registers the webhook signature validator, the validation filter and a null auth token resolver
 * as scoped services, so they are resolved once per request.
 */
using Microsoft.Extensions.DependencyInjection;
using CYVITIX.Twilio.Contract.Filters;
using CYVITIX.Twilio.Contract.Security;

namespace CYVITIX.Twilio.Contract.Extensions;

public static class TwilioContractServiceCollectionExtensions
{
    public static IServiceCollection AddTwilioContractWebhookValidation(this IServiceCollection services)
    {
        services.AddScoped<ITwilioWebhookSignatureValidator, TwilioWebhookSignatureValidator>();
        services.AddScoped<TwilioWebhookValidationFilter>();
        // With the default container, a later registration of this same interface takes precedence
        // when a single instance is resolved.
        services.AddScoped<ITwilioWebhookAuthTokenResolver, NullTwilioWebhookAuthTokenResolver>();
        return services;
    }
}
