// Stand-in for Plugin.Maui.Biometric (not served here) and the fingerprint or face sensor behind it. The device
// has no sensor until a caller says it has one; then the caller gives the sensor's status and the person's answer.
namespace Plugin.Maui.Biometric;

public enum AuthenticatorStrength
{
    Strong,
    Weak
}

public enum BiometricHwStatus
{
    Success,
    NoHardware,
    NotEnrolled
}

public enum BiometricResponseStatus
{
    Success,
    Failure
}

public sealed class AuthenticationRequest
{
    public bool AllowPasswordAuth { get; set; }

    public AuthenticatorStrength AuthStrength { get; set; }

    public string? Title { get; set; }

    public string? Subtitle { get; set; }

    public string? Description { get; set; }

    public string? NegativeText { get; set; }
}

public sealed class AuthenticationResponse
{
    public BiometricResponseStatus Status { get; init; }

    public string? ErrorMsg { get; init; }
}

public sealed class BiometricAuthenticationService
{
    public static BiometricAuthenticationService Default { get; } = new();

    public bool IsPlatformSupported { get; set; }

    public BiometricHwStatus HardwareStatus { get; set; } = BiometricHwStatus.NoHardware;

    /// <summary>The person's answer to the next prompt; null when the person cancels it.</summary>
    public BiometricResponseStatus? PersonAnswer { get; set; }

    public Task<BiometricHwStatus> GetAuthenticationStatusAsync(AuthenticatorStrength authStrength) =>
        Task.FromResult(HardwareStatus);

    public Task<AuthenticationResponse> AuthenticateAsync(AuthenticationRequest request, CancellationToken token) =>
        PersonAnswer is { } answer
            ? Task.FromResult(new AuthenticationResponse
            {
                Status = answer,
                ErrorMsg = answer == BiometricResponseStatus.Success ? null : "The biometric was not recognized."
            })
            : Task.FromCanceled<AuthenticationResponse>(new CancellationToken(true));
}
