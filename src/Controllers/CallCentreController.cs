/*
 * Exposes version 2.0 HTTP endpoints, all behind [Authorize], and relays each one to a remote
 * service that is located through discovery on every request. The token endpoint calls the Twilio
 * service directly. Every other endpoint hands a lambda to ForwardAsync, which resolves the
 * call-centre service, builds a call context from the per-request data and the cancellation token,
 * and invokes the lambda. Responses carrying a JSON payload string are parsed back into JSON and
 * wrapped in an object response. If either service cannot be found, the endpoint returns a
 * service-not-available response instead of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using CYVITIX.Service.Base.Controllers;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Services.Context;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;

namespace CYVITIX.Twilio.Contract.Controllers
{
    [ApiVersion("2.0")]
    [Authorize]
    public class CallCentreController : ApiController
    {
        /// <summary>
        /// Resolved anew inside ForwardAsync on each call, so availability is checked per request
        /// rather than once when the controller is constructed.
        /// </summary>
        private readonly IDiscoverableService<ICallCentreService> _callCentreServiceDiscovery;
        private readonly IDiscoverableService<ITwilioService> _twilioServiceDiscovery;
        /// <summary>
        /// Per-request data that ConfigureCallContext turns into the call context sent with every
        /// downstream call.
        /// </summary>
        private readonly IRequestData _requestData;

        public CallCentreController(
            IDiscoverableService<ICallCentreService> callCentreServiceDiscovery,
            IDiscoverableService<ITwilioService> twilioServiceDiscovery,
            ILogger<CallCentreController> logger,
            IRequestData requestData)
            : base(logger)
        {
            _callCentreServiceDiscovery = callCentreServiceDiscovery;
            _twilioServiceDiscovery = twilioServiceDiscovery;
            _requestData = requestData;
        }

        [HttpPost("token")]
        [ProducesResponseType(typeof(ObjectResponse<TwilioTokenResponse>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ServiceNotAvaliableResponse), StatusCodes.Status503ServiceUnavailable)]
        public async Task<IActionResult> Token([FromBody] TwilioTokenRequest request, CancellationToken cancellationToken = default)
        {
            // Token does not use ForwardAsync because it targets ITwilioService, so its response
            // is formatted as returned, without payload parsing.
            var serviceResult = await _twilioServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
            // A null lookup returns a service-not-available response naming ITwilioService, and
            // GenerateTokenAsync is never reached.
            if (serviceResult == null)
                return FormatResponse(new ServiceNotAvaliableResponse("ITwilioService"), "Token");

            // The context is built only after the service is found, so a missing service skips
            // this step.
            var context = ConfigureCallContext(_requestData, cancellationToken);
            var response = await serviceResult.GenerateTokenAsync(request, context).ConfigureAwait(false);
            return FormatResponse(response, "Token");
        }

        /// <summary>
        /// Each POST action below binds its body and passes a lambda to ForwardAsync. The lambda
        /// runs only once the service has been resolved, and it receives the context that
        /// ForwardAsync built.
        /// </summary>
        [HttpPost("call")]
        [ProducesResponseType(typeof(ObjectResponse<object>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ServiceNotAvaliableResponse), StatusCodes.Status503ServiceUnavailable)]
        public Task<IActionResult> InitiateCall([FromBody] CallInitiateRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.InitiateCallAsync(request, context), cancellationToken);

        [HttpPost("call/assignobject")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentrePayloadResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> AssignRemoteObjectToCall([FromBody] AssignRemoteObjectRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.AssignRemoteObjectAsync(request, context), cancellationToken);

        [HttpPost("call/hangup")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentreBoolResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> HangupCall([FromBody] CallRecordIdRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.HangupCallAsync(request, context), cancellationToken);

        [HttpPost("call/hold")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentreBoolResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> HoldCall([FromBody] CallRecordIdRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.HoldCallAsync(request, context), cancellationToken);

        [HttpPost("call/resume")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentreBoolResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> ReconnectCall([FromBody] CallRecordIdRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.ResumeCallAsync(request, context), cancellationToken);

        [HttpPost("call/forward")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentrePayloadResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> ForwardCall([FromBody] CallForwardRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.ForwardCallAsync(request, context), cancellationToken);

        /// <summary>
        /// When the query parameter is absent, the empty default is sent as the search term.
        /// </summary>
        [HttpGet("call/forward/options")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentrePayloadResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> GetCallForwardOptions([FromQuery] string searchTerm = "", CancellationToken cancellationToken = default)
        {
            var request = new CallForwardOptionsQueryRequest
            {
                SearchTerm = searchTerm
            };
            return ForwardAsync((service, context) => service.GetCallForwardOptionsAsync(request, context), cancellationToken);
        }

        [HttpPost("call/forward/complete")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentrePayloadResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> CompleteForward([FromBody] CallRecordIdRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.CompleteForwardAsync(request, context), cancellationToken);

        [HttpPost("call/forward/merge")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentrePayloadResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> MergeForward([FromBody] CallRecordIdRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.MergeForwardAsync(request, context), cancellationToken);

        [HttpPost("call/forward/cancel")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentrePayloadResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> CancelForward([FromBody] CallRecordIdRequest request, CancellationToken cancellationToken = default)
            => ForwardAsync((service, context) => service.CancelForwardAsync(request, context), cancellationToken);

        /// <summary>
        /// The route id and the body are merged into one request, so the body itself carries no
        /// record id.
        /// </summary>
        [HttpPut("call/{callRecordId}/finalize")]
        [ProducesResponseType(typeof(ObjectResponse<object>), StatusCodes.Status200OK)]
        public Task<IActionResult> FinalizeCallRecord(
            string callRecordId,
            [FromBody] CallFinalizeBodyRequest body,
            CancellationToken cancellationToken = default)
        {
            // Note is stored as its raw JSON text. A body note of {"text":"hi"} is sent as the
            // string {"text":"hi"}, and a missing note becomes an empty string.
            var request = new CallFinalizeRequest
            {
                CallRecordId = callRecordId,
                CallOutcome = body.CallOutcome,
                NoteJson = body.Note?.GetRawText() ?? string.Empty,
                CallDuration = body.CallDuration
            };

            return ForwardAsync((service, context) => service.FinalizeCallRecordAsync(request, context), cancellationToken);
        }

        /// <summary>
        /// The team id comes from the route and is wrapped in a request object, because the service
        /// methods take request objects rather than bare strings.
        /// </summary>
        [HttpGet("queue/team/{teamId}")]
        [ProducesResponseType(typeof(ObjectResponse<CallCentrePayloadResponse>), StatusCodes.Status200OK)]
        public Task<IActionResult> GetCallsInQueue(string teamId, CancellationToken cancellationToken = default)
        {
            var request = new GetCallsInQueueRequest
            {
                TeamId = teamId
            };

            return ForwardAsync((service, context) => service.GetCallsInQueueAsync(request, context), cancellationToken);
        }

        /// <summary>
        /// Shared relay for every call-centre endpoint: it resolves the service, builds the call
        /// context, invokes the action and formats the result. TResponse is constrained to
        /// GrpcResponse, which is the type FormatResponse receives in the last step.
        /// </summary>
        private async Task<IActionResult> ForwardAsync<TResponse>(
            Func<ICallCentreService, ProtoBuf.Grpc.CallContext, Task<TResponse>> action,
            CancellationToken cancellationToken)
            where TResponse : GrpcResponse
        {
            // A null lookup returns a service-not-available response naming ICallCentreService,
            // and the action is never invoked.
            var serviceResult = await _callCentreServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
            if (serviceResult == null)
                return FormatResponse(new ServiceNotAvaliableResponse("ICallCentreService"), "ForwardAsync");

            var context = ConfigureCallContext(_requestData, cancellationToken);
            // The action receives the resolved service and the context, so each endpoint only
            // chooses which service method to call.
            var response = await action(serviceResult, context).ConfigureAwait(false);

            // Only CallCentrePayloadResponse gets this treatment. A set Error takes priority and
            // is formatted alone, so the payload is ignored whenever an error is present.
            if (response is CallCentrePayloadResponse payload)
            {
                if (payload.Error != null)
                    return FormatResponse(payload.Error);

                // A null, empty or whitespace payload becomes null without parsing. Any other
                // payload is deserialized into a JsonElement, which keeps an arbitrary JSON shape,
                // so "{\"id\":5}" is returned as {"id":5}. A malformed string makes JsonSerializer
                // throw a JsonException here.
                object? parsedPayload = string.IsNullOrWhiteSpace(payload.PayloadJson)
                    ? null
                    : System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(payload.PayloadJson);

                return FormatResponse(new ObjectResponse<object>(parsedPayload), "ForwardAsync");
            }

            // Other response types, such as CallCentreBoolResponse, are formatted unchanged,
            // including any error they carry.
            return FormatResponse(response, "ForwardAsync");
        }
    }
}
