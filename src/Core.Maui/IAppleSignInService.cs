namespace Core.Maui;

public enum AppleSignInCredentialState
{
    Authorized = 0,
    Revoked = 1,
    NotFound = 2,
    Unknown = 3,
}

public interface IAppleSignInService
{
    /// <summary>
    /// Determines if Apple Sign In is available on this device.
    /// </summary>
    bool IsAvailable();

    /// <summary>
    /// Checks whether the native Apple credential is still valid for the stored user id.
    /// </summary>
    Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId);

    /// <summary>
    /// Performs native Apple Sign In and returns the ID token.
    /// </summary>
    Task<AppleSignInResult> SignInAsync();
}
