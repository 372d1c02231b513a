/*
 * Holds the settings an API-key login app is built with: a display name, an API base URL, a key,
 * optional demo credentials and an optional required user type. The values are set once in the
 * constructor and exposed read-only.
 */
using Core.Contracts.Auth;

namespace Core.Maui;

public sealed class ApiKeyLoginAppConfig : IApiKeyLoginAppConfig
{
    /// <summary>
    /// No argument is checked, so nulls and empty strings are stored exactly as passed.
    /// </summary>
    public ApiKeyLoginAppConfig(
        string appDisplayName,
        string apiBaseUrl,
        string apiKey,
        string? demoLoginEmail = null,
        string? demoLoginPassword = null,
        string? requiredUserType = null)
    {
        AppDisplayName = appDisplayName;
        ApiBaseUrl = apiBaseUrl;
        ApiKey = apiKey;
        DemoLoginEmail = demoLoginEmail;
        DemoLoginPassword = demoLoginPassword;
        RequiredUserType = requiredUserType;
    }

    public string AppDisplayName { get; }

    public string ApiBaseUrl { get; }

    public string ApiKey { get; }

    public string? DemoLoginEmail { get; }

    public string? DemoLoginPassword { get; }

    public string? RequiredUserType { get; }
}
