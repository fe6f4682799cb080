// Stand-in for the maker's base library (CYVITIX.Service.Base), not the real one.
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Service.Base.Services.Context;

/// <summary>The tenant and the user of the current request.</summary>
public interface IRequestData
{
    string? TenantCode { get; }
    string? LoginUserId { get; }
}

/// <summary>
/// Reads the tenant and the user from the signed-in user's claims; an anonymous request has neither.
/// </summary>
public class RequestData : IRequestData
{
    public const string TenantClaim = "tenant";

    private readonly IHttpContextAccessor _httpContextAccessor;

    public RequestData(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public string? TenantCode => Claim(TenantClaim);

    public string? LoginUserId => Claim(ClaimTypes.NameIdentifier) ?? Claim("sub");

    private string? Claim(string type)
    {
        var user = _httpContextAccessor.HttpContext?.User;
        return user?.Identity?.IsAuthenticated == true ? user.FindFirst(type)?.Value : null;
    }
}
