/*
 * Biometric authentication contract: an availability check and a titled prompt whose possible
 * outcomes the status enum lists.
 */
namespace Core.Maui;

public enum BiometricAuthenticationStatus
{
    Unknown,
    Success,
    FallbackRequest,
    Failed,
    Canceled,
    TooManyAttempts,
    NotAvailable,
    Denied,
}

public interface IBiometricAuthenticationService
{
    Task<bool> CheckIfBiometricsAreAvailableAsync();

    Task<BiometricAuthenticationResult> AuthenticateAsync(string title, string message);
}
