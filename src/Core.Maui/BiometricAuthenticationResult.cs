/*
 * Holds the outcome of a biometric prompt as a status and an optional error message.
 */
namespace Core.Maui;

public class BiometricAuthenticationResult
{
    public BiometricAuthenticationStatus Status { get; init; }

    public string? ErrorMessage { get; set; }
}
