/*
 * Provides the driver-app configuration by forwarding every property to an inner
 * ApiKeyLoginAppConfig whose required user type is fixed to "driver".
 */
using Core.Contracts.Auth;

namespace Core.Maui;

public sealed class DriverAppConfig : IDriverAppConfig
{
    private readonly ApiKeyLoginAppConfig _inner;

    public DriverAppConfig(string appDisplayName, string apiBaseUrl, string apiKey, string? demoLoginEmail = null, string? demoLoginPassword = null)
    {
        // The constructor has no user-type parameter, so RequiredUserType is always "driver" here
        // and cannot be changed through this class.
        _inner = new ApiKeyLoginAppConfig(appDisplayName, apiBaseUrl, apiKey, demoLoginEmail, demoLoginPassword, "driver");
    }

    public string AppDisplayName => _inner.AppDisplayName;

    public string ApiBaseUrl => _inner.ApiBaseUrl;

    public string ApiKey => _inner.ApiKey;

    public string? DemoLoginEmail => _inner.DemoLoginEmail;

    public string? DemoLoginPassword => _inner.DemoLoginPassword;

    public string? RequiredUserType => _inner.RequiredUserType;
}
