/*
 * Contract for a bearer token exposed as a property that can be set, cleared and reloaded from
 * storage, each asynchronously.
 */
namespace Core.Maui.Runtime;

public interface IPersistedBearerTokenStore
{
    string BearerToken { get; }

    Task SetBearerTokenAsync(string token, CancellationToken cancellationToken = default);

    Task ClearAsync(CancellationToken cancellationToken = default);

    Task TryLoadFromStorageAsync(CancellationToken cancellationToken = default);
}
