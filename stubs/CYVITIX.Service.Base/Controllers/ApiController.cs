// Stand-in for the maker's base library (CYVITIX.Service.Base), not the real one.
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Services.Context;
using Grpc.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ProtoBuf.Grpc;

namespace CYVITIX.Service.Base.Controllers;

/// <summary>
/// Base of the versioned API controllers: shapes responses and builds the gRPC call context.
/// </summary>
[ApiController]
[Route("api/v{version:apiVersion}/[controller]")]
public abstract class ApiController : ControllerBase
{
    /// <summary>Call headers that carry the caller's tenant and user to the service.</summary>
    public const string TenantHeader = "x-tenant-code";
    public const string UserHeader = "x-user-id";

    protected ApiController(ILogger logger)
    {
        Logger = logger;
    }

    protected ILogger Logger { get; }

    protected IActionResult FormatResponse(BaseResponse response, string action)
    {
        if (response.StatusCode >= 400)
            Logger.LogWarning("{Action} answered {Status}: {Message}", action, response.StatusCode, response.Message);
        return StatusCode(response.StatusCode, response);
    }

    /// <summary>An error becomes its status with the error; otherwise 200 with the response.</summary>
    protected IActionResult FormatResponse(GrpcResponse response, string action)
    {
        if (response.Error != null)
        {
            Logger.LogWarning("{Action} failed: {Message}", action, response.Error.Message);
            return FormatResponse(response.Error);
        }

        return FormatResponse(new ObjectResponse<object>(response), action);
    }

    protected IActionResult FormatResponse(GrpcError error)
    {
        return StatusCode(error.Status >= 400 ? error.Status : 400, error);
    }

    public static CallContext ConfigureCallContext(IRequestData requestData, CancellationToken cancellationToken)
    {
        var headers = new Metadata();
        if (!string.IsNullOrEmpty(requestData.TenantCode))
            headers.Add(TenantHeader, requestData.TenantCode);
        if (!string.IsNullOrEmpty(requestData.LoginUserId))
            headers.Add(UserHeader, requestData.LoginUserId);
        return new CallContext(new CallOptions(headers: headers, cancellationToken: cancellationToken));
    }
}
