/*
 * Keeps a bearer token in memory and mirrors it to AppSecureStorage under the key given at
 * construction; BearerToken reads only the in-memory copy, which TryLoadFromStorageAsync fills
 * from storage.
 */
namespace Core.Maui.Runtime;

public sealed class PersistedBearerTokenStore(string storageKey) : IPersistedBearerTokenStore
{
    private string? _bearerToken;

    public string? BearerToken => _bearerToken;

    public async Task SetBearerTokenAsync(string? token, CancellationToken cancellationToken = default)
    {
        // The in-memory token is updated before the write is awaited, so it keeps the new value
        // even if storing fails.
        _bearerToken = token;
        await AppSecureStorage.SetAsync(storageKey, token!);
    }

    public async Task ClearAsync(CancellationToken cancellationToken = default)
    {
        _bearerToken = null;
        AppSecureStorage.Remove(storageKey);
        await Task.CompletedTask;
    }

    public async Task TryLoadFromStorageAsync(CancellationToken cancellationToken = default)
    {
        var stored = await AppSecureStorage.GetAsync(storageKey);
        // A missing or empty stored value leaves the current in-memory token unchanged.
        if (!string.IsNullOrEmpty(stored))
        {
            _bearerToken = stored;
        }
    }
}
