/*
 * Two layers of permission access: a platform interface returning the MAUI PermissionStatus for
 * each kind, and a service returning DevicePermissionResult with cancellation.
 */
using Microsoft.Maui.ApplicationModel;

namespace Core.Maui.Permissions;

public interface IDevicePermissionPlatform
{
    Task<PermissionStatus> CheckStatusAsync(DevicePermissionKind kind);

    Task<PermissionStatus> RequestAsync(DevicePermissionKind kind);
}

public interface IDevicePermissionService
{
    Task<DevicePermissionResult> CheckAsync(
        DevicePermissionKind kind,
        CancellationToken cancellationToken = default);

    Task<DevicePermissionResult> RequestAsync(
        DevicePermissionKind kind,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// If the caller passes no fallback, it defaults to default(T), which can be null for reference
    /// types.
    /// </summary>
    Task<T> RunIfGrantedAsync<T>(
        DevicePermissionKind kind,
        Func<CancellationToken, Task<T>> action,
        T fallback = default!,
        CancellationToken cancellationToken = default);
}
