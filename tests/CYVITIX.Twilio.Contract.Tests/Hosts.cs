/*
 * Starts real Kestrel servers for the tests: a StandInHost running TwilioService.Program, and two
 * GatewayHost instances, one whose discovery setting holds the StandInHost address and one whose
 * setting is empty. Hosts builds the service before the discovered gateway, because the gateway
 * needs the service's address at construction. xUnit creates one Hosts for the whole collection
 * and disposes it after the last test. SignedIn mints bearer tokens with the same key and issuer
 * that each gateway is given in its settings.
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace CYVITIX.Twilio.Contract.Tests;

/// <summary>The stand-in service on a free loopback port, with its own settings.</summary>
public sealed class StandInHost : WebApplicationFactory<TwilioService.Program>
{
    public StandInHost()
    {
        // UseKestrel(0) binds a real port picked by the OS instead of the in-memory test server,
        // and StartServer starts it at once, so Address is usable as soon as the constructor
        // returns.
        UseKestrel(0);
        StartServer();
    }

    public string Address => ClientOptions.BaseAddress.ToString().TrimEnd('/');
}

/// <summary>The gateway as its Program.cs joins it, on a free loopback port, with settings for the test.</summary>
public sealed class GatewayHost : WebApplicationFactory<Program>
{
    public const string SigningKey = "test-signing-key-for-the-gateway-0123456789";
    private readonly Dictionary<string, string?> _settings;

    public GatewayHost(string? serviceAddress)
    {
        // _settings must be filled before StartServer, because starting the server runs
        // ConfigureWebHost, which reads them. A null address is stored as an empty string, and
        // this is what Undiscovered receives. The configured key is base64 of the UTF-8 bytes of
        // SigningKey, while SignedIn signs with those raw bytes, so both sides hold the same key.
        _settings = new()
        {
            ["Discovery:CYVITIX.Twilio"] = serviceAddress ?? string.Empty,
            ["Authentication:Schemes:Bearer:SigningKeys:0:Issuer"] = "dotnet-user-jwts",
            ["Authentication:Schemes:Bearer:SigningKeys:0:Value"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(SigningKey))
        };
        UseKestrel(0);
        StartServer();
    }

    /// <summary>
    /// The in-memory source is added after the app's own configuration sources, so these values
    /// take precedence over any keys with the same names.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder)
        => builder.ConfigureAppConfiguration(configuration => configuration.AddInMemoryCollection(_settings));

    /// <summary>A client signed in as the user, with the tenant claim when one is given.</summary>
    public HttpClient SignedIn(string? tenant, string user = "alice")
    {
        var claims = new List<Claim> { new("sub", user) };
        if (tenant != null)
            claims.Add(new Claim("tenant", tenant));
        // Issuer matches the one given in _settings. The audience is a fixed loopback URL rather
        // than this host's Address.
        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = "dotnet-user-jwts",
            Audience = "http://127.0.0.1:5000",
            Subject = new ClaimsIdentity(claims),
            SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(SigningKey)), SecurityAlgorithms.HmacSha256)
        });
        var client = CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }
}

/// <summary>One stand-in service, a gateway that finds it and one that has no discovery address.</summary>
public sealed class Hosts : IDisposable
{
    public StandInHost Service { get; } = new();
    public GatewayHost Gateway { get; }
    /// <summary>
    /// Initialized before the constructor body runs, with no discovery address.
    /// </summary>
    public GatewayHost Undiscovered { get; } = new(null);

    public Hosts()
    {
        // Assigned in the constructor rather than in an initializer because it needs
        // Service.Address, and Service has already started by this point.
        Gateway = new GatewayHost(Service.Address);
    }

    public void Dispose()
    {
        // The gateways are disposed before the service they forward to.
        Gateway.Dispose();
        Undiscovered.Dispose();
        Service.Dispose();
    }
}

/// <summary>
/// Classes tagged [Collection(nameof(Hosts))] share one Hosts instance and do not run in parallel
/// with each other.
/// </summary>
[CollectionDefinition(nameof(Hosts))]
public class HostsCollection : ICollectionFixture<Hosts>;

public static class Http
{
    /// <summary>
    /// Keeps the fields in the given order, including duplicate keys, and form-url-encodes them.
    /// </summary>
    public static FormUrlEncodedContent Form(params (string Key, string Value)[] fields)
        => new(fields.Select(f => new KeyValuePair<string, string>(f.Key, f.Value)));

    public static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");
}
