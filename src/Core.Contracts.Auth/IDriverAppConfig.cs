using Core.Maui;

namespace Core.Contracts.Auth;

/// <summary>The driver app's API-key login configuration.</summary>
public interface IDriverAppConfig : IApiKeyLoginAppConfig;
