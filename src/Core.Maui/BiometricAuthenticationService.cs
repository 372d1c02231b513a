/*
 * Wraps the default Plugin.Maui.Biometric service to check for strong biometric hardware and to
 * show an authentication prompt. Plugin results are turned into BiometricAuthenticationResult
 * values. When the platform is unsupported, both methods return early without calling the plugin
 * again.
 */
using Plugin.Maui.Biometric;

namespace Core.Maui;

public class BiometricAuthenticationService : IBiometricAuthenticationService
{
    public async Task<bool> CheckIfBiometricsAreAvailableAsync()
    {
        var biometricService = Plugin.Maui.Biometric.BiometricAuthenticationService.Default;

        if (!biometricService.IsPlatformSupported)
        {
            return false;
        }

        // Biometrics count as available only when the Strong authenticator level reports Success,
        // and any other hardware status returns false.
        var status = await biometricService.GetAuthenticationStatusAsync(AuthenticatorStrength.Strong);

        return status == BiometricHwStatus.Success;
    }

    public async Task<BiometricAuthenticationResult> AuthenticateAsync(string title, string message)
    {
        var biometricService = Plugin.Maui.Biometric.BiometricAuthenticationService.Default;

        if (!biometricService.IsPlatformSupported)
        {
            return new BiometricAuthenticationResult
            {
                Status = BiometricAuthenticationStatus.NotAvailable,
                ErrorMessage = "Biometric authentication is not supported on this platform."
            };
        }

        // The caller's message is used as both the subtitle and the description, and
        // AllowPasswordAuth is set on the request.
        var request = new AuthenticationRequest
        {
            AllowPasswordAuth = true,
            AuthStrength = AuthenticatorStrength.Strong,
            Title = title,
            Subtitle = message,
            Description = message,
            NegativeText = "Cancel"
        };

        try
        {
            var response = await biometricService.AuthenticateAsync(request, CancellationToken.None);
            // Every plugin status except Success becomes Failed, and a missing plugin error
            // becomes an empty string, so ErrorMessage is never null on this path.
            var status = response.Status == BiometricResponseStatus.Success
                ? BiometricAuthenticationStatus.Success
                : BiometricAuthenticationStatus.Failed;

            return new BiometricAuthenticationResult
            {
                Status = status,
                ErrorMessage = response.ErrorMsg ?? string.Empty
            };
        }
        catch (OperationCanceledException)
        {
            // Cancellation arrives as an exception rather than as a response status. Other
            // exceptions are not caught and reach the caller.
            return new BiometricAuthenticationResult
            {
                Status = BiometricAuthenticationStatus.Canceled,
                ErrorMessage = "Biometric authentication was canceled."
            };
        }
    }
}
