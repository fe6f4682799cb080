/*
 * Checks TwilioConfiguration's resolver methods on in-memory instances. An endpoint comes from its
 * explicit setting first, otherwise from the public base URL plus a fixed route, and otherwise is
 * null. Access tokens are enabled either globally or per tenant. The voicemail silence timeout
 * falls back to 10 outside the range 1 to 60.
 */
using CYVITIX.Twilio.Contract.Configuration;

namespace CYVITIX.Twilio.Contract.Tests;

public class TwilioConfigurationTests
{
    [Fact]
    public void Resolve_PrefersExplicitEndpoint_ThenPublicBaseUrl_ElseNull()
    {
        var configuration = new TwilioConfiguration
        {
            WebhookPublicBaseUrl = "https://example.com/",
            HoldEndpoint = "https://hold.example.net/custom"
        };

        Assert.Equal("https://hold.example.net/custom", configuration.ResolveHoldEndpoint());
        Assert.Equal("https://example.com/api/v2.0/Twilio/hold/music", configuration.ResolveHoldMusicTwimlEndpoint());
        Assert.Equal("https://example.com/api/v2.0/Twilio/voice", configuration.ResolveSoftphoneVoiceUrl());

        // A whitespace-only base URL counts as unset, so hangup, which has no explicit endpoint,
        // resolves to null, while the explicit hold endpoint is still returned.
        configuration.WebhookPublicBaseUrl = " ";
        Assert.Null(configuration.ResolveHangupEndpoint());
        Assert.Equal("https://hold.example.net/custom", configuration.ResolveHoldEndpoint());
    }

    [Fact]
    public void AccessTokensEnabledFor_GlobalSwitchOrTenantOptIn()
    {
        // The tenant list matches case-insensitively ("Acme" enables "acme"), and a blank tenant
        // never matches.
        var configuration = new TwilioConfiguration { AccessTokenTenants = ["Acme"] };

        Assert.True(configuration.AccessTokensEnabledFor("acme"));
        Assert.False(configuration.AccessTokensEnabledFor("other"));
        Assert.False(configuration.AccessTokensEnabledFor(" "));

        configuration.UseAccessTokens = true;
        // The global switch enables tokens for any tenant, even an empty one.
        Assert.True(configuration.AccessTokensEnabledFor(""));
    }

    /// <summary>
    /// The limits 1 and 60 are kept as given, while null, 0 and 61 all fall back to 10.
    /// </summary>
    [Theory]
    [InlineData(null, 10)]
    [InlineData(0, 10)]
    [InlineData(1, 1)]
    [InlineData(60, 60)]
    [InlineData(61, 10)]
    public void ResolveVoicemailSilenceTimeoutSeconds_FallsBackOutside1To60(int? configured, int expected)
    {
        var configuration = new TwilioConfiguration { VoicemailSilenceTimeoutSeconds = configured };

        Assert.Equal(expected, configuration.ResolveVoicemailSilenceTimeoutSeconds());
    }
}
