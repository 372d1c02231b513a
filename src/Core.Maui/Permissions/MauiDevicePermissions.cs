/*
 * Reports whether the app holds a device permission, asks the user for one, and runs work only
 * when it is held. CheckAsync and RequestAsync pass the kind to the injected platform object and
 * translate its PermissionStatus into DevicePermissionState with Map. They turn the four expected
 * platform exceptions into a result that carries a state and the exception message; any other
 * exception reaches the caller. RunIfGrantedAsync builds on CheckAsync and returns the caller's
 * fallback when the permission is not held or when the action throws one of those exceptions.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Core.Maui.Permissions;

public sealed record DevicePermissionResult(
    DevicePermissionKind Kind,
    DevicePermissionState State,
    string? ErrorMessage = null)
{
    /// <summary>
    /// Limited counts as granted, so callers can proceed with partial access; every other state
    /// counts as not granted.
    /// </summary>
    public bool IsGranted => State is DevicePermissionState.Granted or DevicePermissionState.Limited;
}

public sealed class DevicePermissionService(IDevicePermissionPlatform platform) : IDevicePermissionService
{
    public async Task<DevicePermissionResult> CheckAsync(
        DevicePermissionKind kind,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var status = await platform.CheckStatusAsync(kind).ConfigureAwait(false);
            return new DevicePermissionResult(kind, Map(status));
        }
        catch (Exception exception) when (IsExpectedDevicePermissionException(exception))
        {
            // Only exceptions that pass the filter arrive here; a FeatureNotEnabledException, for
            // example, gives state Disabled and puts its message in ErrorMessage.
            return new DevicePermissionResult(kind, MapException(exception), exception.Message);
        }
    }

    public async Task<DevicePermissionResult> RequestAsync(
        DevicePermissionKind kind,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var status = await platform.RequestAsync(kind).ConfigureAwait(false);
            return new DevicePermissionResult(kind, Map(status));
        }
        catch (Exception exception) when (IsExpectedDevicePermissionException(exception))
        {
            return new DevicePermissionResult(kind, MapException(exception), exception.Message);
        }
    }

    public async Task<T> RunIfGrantedAsync<T>(
        DevicePermissionKind kind,
        Func<CancellationToken, Task<T>> action,
        T fallback = default!,
        CancellationToken cancellationToken = default)
    {
        // This only checks and never prompts, so callers that need a prompt must call RequestAsync
        // first; when IsGranted is false, action is never invoked.
        var status = await CheckAsync(kind, cancellationToken).ConfigureAwait(false);
        if (!status.IsGranted)
        {
            return fallback;
        }

        try
        {
            return await action(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception) when (IsExpectedDevicePermissionException(exception))
        {
            // Native platform setting drift should degrade to the caller fallback.
            return fallback;
        }
    }

    private static DevicePermissionState Map(PermissionStatus status)
    {
        // Each listed status maps to the state of the same name; any value outside the six listed
        // falls back to Unknown.
        return status switch
        {
            PermissionStatus.Granted => DevicePermissionState.Granted,
            PermissionStatus.Denied => DevicePermissionState.Denied,
            PermissionStatus.Disabled => DevicePermissionState.Disabled,
            PermissionStatus.Restricted => DevicePermissionState.Restricted,
            PermissionStatus.Limited => DevicePermissionState.Limited,
            PermissionStatus.Unknown => DevicePermissionState.Unknown,
            _ => DevicePermissionState.Unknown
        };
    }

    private static DevicePermissionState MapException(Exception exception)
    {
        return exception switch
        {
            FeatureNotSupportedException => DevicePermissionState.Unavailable,
            FeatureNotEnabledException => DevicePermissionState.Disabled,
            PermissionException => DevicePermissionState.Denied,
            UnauthorizedAccessException => DevicePermissionState.Denied,
            _ => DevicePermissionState.Error
        };
    }

    private static bool IsExpectedDevicePermissionException(Exception exception)
    {
        return exception is
            FeatureNotSupportedException or
            FeatureNotEnabledException or
            PermissionException or
            UnauthorizedAccessException;
    }
}
