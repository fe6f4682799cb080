/*
 * Exposes the HTTP endpoints that Twilio voice callbacks post to, answering either with TwiML XML
 * or with wrapped service responses. Each TwiML action builds a request from query and form values
 * and hands a lambda to ExecuteVoiceTwimlAsync (ITwilioService) or ExecuteFlowTwimlAsync
 * (ICallFlowService). Those helpers discover the service, build a call context from the request
 * data and map the result through TwimlFrom. When discovery yields no service, TwiML routes answer
 * with hangup XML and 503, while the status, recording and alert routes return
 * ServiceNotAvaliableResponse through FormatResponse. Callback base URLs sent to the services are
 * derived from the current request, not from configuration.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ProtoBuf.Grpc;
using CYVITIX.Service.Base.Controllers;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Services.Context;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Twilio.Contract.Filters;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;

namespace CYVITIX.Twilio.Contract.Controllers;

/// <summary>
/// Twilio voice webhooks. Clients cannot send a JWT on these calls — Twilio validates the X-Twilio-Signature instead.
/// </summary>
[ApiVersion("2.0")]
[ValidateTwilioWebhook]
public class TwilioController : ApiController
{
    /// <summary>
    /// Fallback document, used when a service is unavailable or returns empty TwiML, and the fixed
    /// body of the hangup route.
    /// </summary>
    private const string HangupTwiml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Response><Hangup/></Response>";

    private readonly IDiscoverableService<ITwilioService> _twilioServiceDiscovery;
    private readonly IDiscoverableService<ICallFlowService> _callFlowServiceDiscovery;
    private readonly IRequestData _requestData;

    public TwilioController(
        IDiscoverableService<ITwilioService> twilioServiceDiscovery,
        IDiscoverableService<ICallFlowService> callFlowServiceDiscovery,
        ILogger<TwilioController> logger,
        IRequestData requestData)
        : base(logger)
    {
        _twilioServiceDiscovery = twilioServiceDiscovery;
        _callFlowServiceDiscovery = callFlowServiceDiscovery;
        _requestData = requestData;
    }

    [HttpPost("voice")]
    [Produces("application/xml")]
    public async Task<IActionResult> Voice(
        [FromQuery] string tenantCode,
        [FromForm] CallVoiceRequest request,
        CancellationToken cancellationToken = default)
    {
        // The query-string tenant code overwrites whatever form binding placed in TenantCode, so
        // the query value wins, even when it is null.
        request.TenantCode = tenantCode;
        return await ExecuteVoiceTwimlAsync(
            (s, ctx) => s.ProcessVoiceAsync(request, ctx),
            cancellationToken).ConfigureAwait(false);
    }

    [HttpPost("inbound")]
    [Produces("application/xml")]
    public Task<IActionResult> Inbound(
        [FromQuery] string tenantCode,
        [FromForm] string callSid,
        [FromForm] string from,
        [FromForm] string to,
        CancellationToken cancellationToken = default)
    {
        // BaseUrl is taken from the current request so the call flow can build follow-up callback
        // URLs that point back at this controller.
        return ExecuteFlowTwimlAsync(
            (service, context) => service.InboundAsync(new CallFlowInboundRequest
            {
                TenantCode = tenantCode,
                CallSid = callSid,
                From = from,
                To = to,
                BaseUrl = WebhookBaseUrl()
            }, context),
            cancellationToken);
    }

    [HttpPost("resume")]
    [Produces("application/xml")]
    public Task<IActionResult> Resume(
        [FromQuery] string executionId,
        [FromQuery] string nodeKey,
        [FromQuery] string outcome,
        [FromForm] string dialCallStatus,
        [FromForm] string digits,
        CancellationToken cancellationToken = default)
    {
        return ExecuteFlowTwimlAsync(
            (service, context) => service.ResumeAsync(new CallFlowResumeRequest
            {
                ExecutionId = executionId,
                NodeKey = nodeKey,
                Outcome = FirstNonEmpty(digits, outcome, dialCallStatus),
                BaseUrl = WebhookBaseUrl()
            }, context),
            cancellationToken);
    }

    [HttpPost("queue-event")]
    [Produces("application/xml")]
    public Task<IActionResult> QueueEvent(
        [FromQuery] string executionId,
        [FromQuery] string outcome,
        CancellationToken cancellationToken = default)
    {
        // Only the execution id and outcome from the query string are forwarded; no form fields
        // are read here.
        return ExecuteFlowTwimlAsync(
            (service, context) => service.QueueEventAsync(new CallFlowQueueEventRequest
            {
                ExecutionId = executionId,
                Outcome = outcome,
                BaseUrl = WebhookBaseUrl()
            }, context),
            cancellationToken);
    }

    [HttpPost("agent-connect")]
    [Produces("application/xml")]
    public Task<IActionResult> AgentConnect(
        [FromQuery] string executionId,
        [FromQuery] string userId,
        CancellationToken cancellationToken = default)
    {
        return ExecuteFlowTwimlAsync(
            (service, context) => service.AgentConnectAsync(new CallFlowAgentConnectRequest
            {
                ExecutionId = executionId,
                UserId = userId,
                BaseUrl = WebhookBaseUrl()
            }, context),
            cancellationToken);
    }

    /// <summary>
    /// Route name "hangup" is the one ResolveHangupEndpoint appends to the base URL.
    /// </summary>
    [HttpPost("hangup")]
    [Produces("application/xml")]
    public IActionResult HangupAfterRecording()
    {
        // Answers with the hangup document whatever the request contains, with no service lookup.
        return TwimlResult(HangupTwiml, StatusCodes.Status200OK);
    }

    [HttpPost("hold")]
    [Produces("application/xml")]
    public Task<IActionResult> Hold(
        [FromQuery] string tenantCode,
        [FromQuery] string callRecordId,
        CancellationToken cancellationToken = default)
    {
        // Hold, hold/music and hold/dequeued all send a GetHoldMusicRequest. Only the dequeued
        // variant adds the form's queue result and a callback base URL.
        return ExecuteVoiceTwimlAsync(
            (s, ctx) => s.GetHoldTwimlAsync(new GetHoldMusicRequest
            {
                TenantCode = tenantCode,
                CallRecordId = callRecordId
            }, ctx),
            cancellationToken);
    }

    [HttpPost("hold/music")]
    [Produces("application/xml")]
    public Task<IActionResult> HoldMusic(
        [FromQuery] string tenantCode,
        [FromQuery] string callRecordId,
        CancellationToken cancellationToken = default)
    {
        return ExecuteVoiceTwimlAsync(
            (s, ctx) => s.GetHoldMusicTwimlAsync(new GetHoldMusicRequest
            {
                TenantCode = tenantCode,
                CallRecordId = callRecordId
            }, ctx),
            cancellationToken);
    }

    [HttpPost("hold/dequeued")]
    [Produces("application/xml")]
    public Task<IActionResult> HoldDequeued(
        [FromQuery] string tenantCode,
        [FromQuery] string callRecordId,
        [FromForm] string queueResult,
        CancellationToken cancellationToken = default)
    {
        return ExecuteVoiceTwimlAsync(
            (s, ctx) => s.ProcessHoldDequeuedAsync(new GetHoldMusicRequest
            {
                TenantCode = tenantCode,
                CallRecordId = callRecordId,
                QueueResult = queueResult,
                WebhookBaseUrl = WebhookBaseUrl()
            }, ctx),
            cancellationToken);
    }

    [HttpPost("transfer/consult-result")]
    [Produces("application/xml")]
    public Task<IActionResult> TransferConsultResult(
        [FromQuery] string tenantCode,
        [FromQuery] string callRecordId,
        [FromForm] string dialCallStatus,
        CancellationToken cancellationToken = default)
    {
        // Dial status arrives in the form body while tenant and call record ids come from the
        // query string.
        return ExecuteVoiceTwimlAsync(
            (s, ctx) => s.ProcessTransferConsultResultAsync(new TransferConsultResultRequest
            {
                TenantCode = tenantCode,
                CallRecordId = callRecordId,
                DialCallStatus = dialCallStatus
            }, ctx),
            cancellationToken);
    }

    [HttpPost("hold/resume")]
    [Produces("application/xml")]
    public Task<IActionResult> HoldResume(
        [FromQuery] HoldResumeRequest request,
        CancellationToken cancellationToken = default)
    {
        // Any WebhookBaseUrl bound from the query is replaced with one derived from this request.
        request.WebhookBaseUrl = WebhookBaseUrl();
        return ExecuteVoiceTwimlAsync(
            (s, ctx) => s.GetHoldResumeTwimlAsync(request, ctx),
            cancellationToken);
    }

    [HttpPost("hold/resume-result")]
    [Produces("application/xml")]
    public Task<IActionResult> HoldResumeResult(
        [FromQuery] HoldResumeRequest request,
        [FromForm] string dialCallStatus,
        [FromForm] string callSid,
        CancellationToken cancellationToken = default)
    {
        // Form fields are copied onto the query-bound request before the call, so the service sees
        // query and form data in one object.
        request.DialCallStatus = dialCallStatus;
        request.CallSid = callSid;
        request.WebhookBaseUrl = WebhookBaseUrl();
        return ExecuteVoiceTwimlAsync(
            (s, ctx) => s.ProcessHoldResumeResultAsync(request, ctx),
            cancellationToken);
    }

    [HttpPost("call-progress")]
    [ProducesResponseType(typeof(ObjectResponse<CallStatusCallbackResponse>), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ServiceNotAvaliableResponse), StatusCodes.Status503ServiceUnavailable)]
    public async Task<IActionResult> CallProgress(
        [FromQuery] string callRecordId,
        [FromQuery] string tenantCode,
        [FromQuery] string userId,
        [FromForm] CallStatusCallbackRequest request,
        [FromQuery] string transferLeg = null,
        CancellationToken cancellationToken = default)
    {
        // Missing ids become empty strings rather than null, but transferLeg stays null when
        // absent.
        request.CallRecordId = callRecordId ?? string.Empty;
        request.TenantCode = tenantCode ?? string.Empty;
        request.UserId = userId ?? string.Empty;
        request.TransferLeg = transferLeg;

        // Unlike the TwiML routes, an unavailable service here produces a
        // ServiceNotAvaliableResponse through FormatResponse instead of hangup XML.
        var service = await _twilioServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
        if (service == null)
        {
            return FormatResponse(new ServiceNotAvaliableResponse(nameof(ITwilioService)), nameof(CallProgress));
        }

        var context = ApiController.ConfigureCallContext(_requestData, cancellationToken);
        var response = await service.ProcessCallStatusAsync(request, context).ConfigureAwait(false);
        return FormatResponse(response, nameof(CallProgress));
    }

    [HttpPost("recording/status")]
    [ProducesResponseType(typeof(ObjectResponse<CallRecordingStatusResponse>), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ServiceNotAvaliableResponse), StatusCodes.Status503ServiceUnavailable)]
    public async Task<IActionResult> RecordingStatus(
        [FromQuery] string tenantCode,
        [FromQuery] string callRecordId,
        [FromQuery] string userId,
        [FromQuery] string correlationToken,
        [FromForm] CallRecordingStatusRequest request,
        CancellationToken cancellationToken = default)
    {
        // Tenant code and call record id pass through as-is and may be null, whereas userId and
        // correlationToken are normalised to empty strings.
        request.TenantCode = tenantCode;
        request.CallRecordId = callRecordId;
        request.UserId = userId ?? string.Empty;
        request.CorrelationToken = correlationToken ?? string.Empty;

        var service = await _twilioServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
        if (service == null)
        {
            return FormatResponse(new ServiceNotAvaliableResponse(nameof(ITwilioService)), nameof(RecordingStatus));
        }

        var context = ApiController.ConfigureCallContext(_requestData, cancellationToken);
        var response = await service.ProcessRecordingStatusAsync(request, context).ConfigureAwait(false);
        return FormatResponse(response, nameof(RecordingStatus));
    }

    [HttpPost("alert-event")]
    [ProducesResponseType(typeof(ObjectResponse<TwilioAlertResponse>), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ServiceNotAvaliableResponse), StatusCodes.Status503ServiceUnavailable)]
    public async Task<IActionResult> AlertEvent([FromForm] TwilioAlertRequest request, CancellationToken cancellationToken = default)
    {
        var service = await _twilioServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
        if (service == null)
        {
            return FormatResponse(new ServiceNotAvaliableResponse(nameof(ITwilioService)), nameof(AlertEvent));
        }

        var context = ApiController.ConfigureCallContext(_requestData, cancellationToken);
        // The alert form is forwarded unchanged; no query values are merged into it.
        var response = await service.ProcessTwilioAlertAsync(request, context).ConfigureAwait(false);
        return FormatResponse(response, nameof(AlertEvent));
    }

    private string WebhookBaseUrl()
    {
        return $"{Request.Scheme}://{Request.Host}{Request.PathBase}/api/v2.0/Twilio";
    }

    private static string FirstNonEmpty(params string[] values)
    {
        // Returns null when every value is blank or none is given.
        return values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
    }

    private async Task<IActionResult> ExecuteVoiceTwimlAsync(
        System.Func<ITwilioService, CallContext, Task<TwilioTwimlResponse>> action,
        CancellationToken cancellationToken)
    {
        // The service is discovered on each call; the cancellation token also bounds the lookup.
        var service = await _twilioServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
        if (service == null)
        {
            // Hangup TwiML with 503 ends the call cleanly instead of leaving Twilio with a
            // non-TwiML body.
            return TwimlResult(HangupTwiml, StatusCodes.Status503ServiceUnavailable);
        }

        // The call context is built only after a service is found, from the current request data
        // and the cancellation token.
        var context = ApiController.ConfigureCallContext(_requestData, cancellationToken);
        var response = await action(service, context).ConfigureAwait(false);
        return TwimlFrom(response);
    }

    private async Task<IActionResult> ExecuteFlowTwimlAsync(
        System.Func<ICallFlowService, CallContext, Task<TwilioTwimlResponse>> action,
        CancellationToken cancellationToken)
    {
        // Same sequence as ExecuteVoiceTwimlAsync, but resolved against the call-flow service.
        var service = await _callFlowServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
        if (service == null)
        {
            return TwimlResult(HangupTwiml, StatusCodes.Status503ServiceUnavailable);
        }

        var context = ApiController.ConfigureCallContext(_requestData, cancellationToken);
        var response = await action(service, context).ConfigureAwait(false);
        return TwimlFrom(response);
    }

    private IActionResult TwimlFrom(TwilioTwimlResponse response)
    {
        // A response with an Error still sends its TwiML, only with status 400. If that TwiML is
        // empty, TwimlResult substitutes the hangup document.
        return response.Error != null
            ? TwimlResult(response.Twiml, StatusCodes.Status400BadRequest)
            : TwimlResult(response.Twiml, StatusCodes.Status200OK);
    }

    private static ContentResult TwimlResult(string twiml, int statusCode)
    {
        return new ContentResult
        {
            Content = string.IsNullOrEmpty(twiml) ? HangupTwiml : twiml,
            ContentType = "application/xml",
            StatusCode = statusCode
        };
    }
}
