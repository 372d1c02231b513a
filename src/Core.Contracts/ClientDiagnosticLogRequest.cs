/*
 * Carries one client log entry with init-only properties: the required strings default to empty,
 * the optional ones such as arguments, context, user and exception details to null, and
 * OccurredAtUtc stays the default DateTime until set.
 */
namespace Core.Contracts;

/// <summary>One client-side log entry that an app sends to the product API's client-diagnostics log.</summary>
public sealed class ClientDiagnosticLogRequest
{
    public string ProductCode { get; init; } = string.Empty;

    public string Source { get; init; } = string.Empty;

    public string Level { get; init; } = string.Empty;

    public string MessageTemplate { get; init; } = string.Empty;

    public string[]? Arguments { get; init; }

    public string? Context { get; init; }

    public string? UserUid { get; init; }

    public string? ExceptionType { get; init; }

    public string? ExceptionMessage { get; init; }

    public string? StackTrace { get; init; }

    public string AppVersion { get; init; } = string.Empty;

    public string AppBuild { get; init; } = string.Empty;

    public string Platform { get; init; } = string.Empty;

    public string DeviceModel { get; init; } = string.Empty;

    public string OsVersion { get; init; } = string.Empty;

    public DateTime OccurredAtUtc { get; init; }
}
