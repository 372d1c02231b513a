/*
 * Sends one diagnostic log entry to the backend through ClientDiagnosticsApiClient. Each entry is
 * stamped with the product code and source given at construction, plus app and device details read
 * at call time. Failures of any kind, including cancellation, are swallowed, so the caller never
 * sees an exception from reporting.
 */
using System.Globalization;
using Core.Api.Clients;
using Core.Contracts;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Core.Maui.Runtime;

public sealed class MauiDiagnosticsReporter(
    ClientDiagnosticsApiClient diagnosticsApiClient,
    string productCode,
    string source) : IMauiDiagnosticsReporter
{
    public async Task ReportAsync(
        string level,
        string messageTemplate,
        object?[]? args = null,
        string? context = null,
        Exception? exception = null,
        string? userUid = null,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // Arguments become invariant-culture strings, so 1.5 is sent as "1.5" whatever the
            // device culture, and null arguments become empty strings; the exception fields stay
            // null when no exception is passed.
            var request = new ClientDiagnosticLogRequest
            {
                ProductCode = productCode,
                Source = source,
                Level = level,
                MessageTemplate = messageTemplate,
                Arguments = args?.Select(arg => Convert.ToString(arg, CultureInfo.InvariantCulture) ?? string.Empty).ToArray(),
                Context = context,
                UserUid = userUid,
                ExceptionType = exception?.GetType().FullName,
                ExceptionMessage = exception?.Message,
                StackTrace = exception?.StackTrace,
                AppVersion = AppInfo.Current.VersionString,
                AppBuild = AppInfo.Current.BuildString,
                Platform = DeviceInfo.Current.Platform.ToString(),
                DeviceModel = DeviceInfo.Current.Model,
                OsVersion = DeviceInfo.Current.VersionString,
                OccurredAtUtc = DateTime.UtcNow
            };

            await diagnosticsApiClient.PostLogAsync(request, cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            // Diagnostics are best-effort and should not break the caller.
        }
    }
}
