// Stand-in for the product's API server (not available here): only the client-diagnostics log endpoint that
// ClientDiagnosticsApiClient posts to. It writes each entry to its console and answers success.
// Start: dotnet run --project stubs/ProductApi -- --urls http://127.0.0.1:5080
using System.Text.RegularExpressions;
using Core.Contracts;

var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/api/client-diagnostics/logs", (ClientDiagnosticLogRequest entry) =>
{
    var argument = 0;
    var message = Regex.Replace(
        entry.MessageTemplate,
        @"\{[^{}]+\}",
        placeholder => entry.Arguments?.ElementAtOrDefault(argument++) ?? placeholder.Value);
    var exception = entry.ExceptionType is null ? string.Empty : $" [{entry.ExceptionType}: {entry.ExceptionMessage}]";
    Console.WriteLine($"{entry.Level} {entry.ProductCode}/{entry.Source}: {message}{exception}");
    return Results.Ok();
});

app.Run();
