using System.Net.Http.Json;
using Core.Contracts;

namespace Core.Api.Clients;

/// <summary>Client of the product API's client-diagnostics log; the HttpClient's BaseAddress is the API's base URL.</summary>
public sealed class ClientDiagnosticsApiClient(HttpClient httpClient)
{
    private const string LogPath = "api/client-diagnostics/logs";

    public async Task PostLogAsync(ClientDiagnosticLogRequest request, CancellationToken cancellationToken = default)
    {
        using var response = await httpClient.PostAsJsonAsync(LogPath, request, cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }
}
