using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using CYVITIX.Twilio.Contract.Security;

namespace CYVITIX.Twilio.Contract.Filters;

/// <summary>
/// Action filter that rejects requests whose webhook signature fails validation. It runs only where
/// ValidateTwilioWebhookAttribute is applied.
/// </summary>
public class TwilioWebhookValidationFilter : IAsyncActionFilter
{
    private readonly ITwilioWebhookSignatureValidator _signatureValidator;

    public TwilioWebhookValidationFilter(ITwilioWebhookSignatureValidator signatureValidator)
    {
        _signatureValidator = signatureValidator;
    }

    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        // Skipped endpoints run the action directly with no signature check.
        if (ShouldSkipValidation(context))
        {
            await next().ConfigureAwait(false);
            return;
        }

        var isValid = await _signatureValidator.IsValidAsync(context.HttpContext.Request, context.HttpContext.RequestAborted).ConfigureAwait(false);
        // A failed check sets a 403 result and never calls next, so the action does not run.
        if (!isValid)
        {
            context.Result = new ForbidResult();
            return;
        }

        await next().ConfigureAwait(false);
    }

    /// <summary>
    /// Skips the check when the endpoint carries the skip attribute or an AuthorizeAttribute that no
    /// [AllowAnonymous] lifts. Adding [Authorize] to a webhook action therefore turns signature
    /// validation off for it.
    /// </summary>
    private static bool ShouldSkipValidation(ActionExecutingContext context)
    {
        // EndpointMetadata includes attributes from both the controller and the action, so either
        // one can trigger a skip.
        var metadata = context.ActionDescriptor.EndpointMetadata;
        if (metadata.OfType<SkipTwilioWebhookValidationAttribute>().Any())
            return true;

        return metadata.OfType<AuthorizeAttribute>().Any() && !metadata.OfType<IAllowAnonymous>().Any();
    }
}
