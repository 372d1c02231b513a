/*
 * Contract for reporting a diagnostic message with a level and template, plus optional arguments,
 * context, exception and user uid.
 */
namespace Core.Maui.Runtime;

public interface IMauiDiagnosticsReporter
{
    Task ReportAsync(
        string level,
        string messageTemplate,
        object?[]? args = null,
        string? context = null,
        Exception? exception = null,
        string? userUid = null,
        CancellationToken cancellationToken = default);
}
