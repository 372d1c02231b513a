namespace Core.Maui;

/// <summary>Branded client configuration for API-key <see cref="Core.Contracts.LoginRequest"/> flows.</summary>
public interface IApiKeyLoginAppConfig
{
    string ApiBaseUrl { get; }

    string ApiKey { get; }

    string AppDisplayName { get; }

    string DemoLoginEmail { get; }

    string DemoLoginPassword { get; }

    string RequiredUserType { get; }
}
