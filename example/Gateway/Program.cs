// The short gateway host: it does the part of the maker's gateway program that this library needs.
using CYVITIX.Service.Base.Services.Context;
using CYVITIX.Twilio.Contract;
using CYVITIX.Twilio.Contract.Configuration;
using CYVITIX.Twilio.Contract.Extensions;
using CYVITIX.Twilio.Contract.Security;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Options;
using ServiceRegister;

var builder = WebApplication.CreateBuilder(args);

// Twilio's webhooks leave most form fields out, so non-nullable properties must not be required.
builder.Services.AddControllers(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true)
    .AddApplicationPart(typeof(TwilioModule).Assembly);
builder.Services.AddApiVersioning().AddMvc();

// The discovery clients find the service's address under "Discovery:CYVITIX.Twilio".
builder.Services.AddModule<TwilioModule>();
builder.Services.AddHttpContextAccessor();
builder.Services.AddScoped<IRequestData, RequestData>();

builder.Services.Configure<TwilioConfiguration>(builder.Configuration.GetSection("Twilio"));
builder.Services.Configure<TwilioWebhookSettings>(builder.Configuration.GetSection("TwilioWebhook"));
builder.Services.AddTwilioContractWebhookValidation();
builder.Services.AddScoped<ITwilioWebhookAuthTokenResolver, AccountAuthTokenResolver>();

// Bearer tokens are configured under "Authentication:Schemes:Bearer".
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
builder.Services.AddAuthorization();

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

/// <summary>Answers the account's Auth Token from settings for every webhook.</summary>
sealed class AccountAuthTokenResolver(IOptions<TwilioConfiguration> configuration) : ITwilioWebhookAuthTokenResolver
{
    public Task<string> ResolveAuthTokenAsync(HttpRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult(configuration.Value.PrimaryAuthToken);
}

public partial class Program;
