/*
 * Maps each DevicePermissionKind to the matching MAUI permission type and forwards check and
 * request calls to the static Permissions API. The AppPermissions alias is needed because inside
 * namespace Core.Maui.Permissions the bare name Permissions resolves to that namespace.
 */
using Microsoft.Maui.ApplicationModel;
using AppPermissions = Microsoft.Maui.ApplicationModel.Permissions;

namespace Core.Maui.Permissions;

public sealed class MauiDevicePermissionPlatform : IDevicePermissionPlatform
{
    /// <summary>
    /// Contacts maps to the read-only ContactsRead permission. Every enum member has an arm, so the
    /// discard arm is reached only by an out-of-range cast such as (DevicePermissionKind)99, which
    /// returns Unknown without calling the platform.
    /// </summary>
    public Task<PermissionStatus> CheckStatusAsync(DevicePermissionKind kind)
        => kind switch
        {
            DevicePermissionKind.LocationWhenInUse => AppPermissions.CheckStatusAsync<AppPermissions.LocationWhenInUse>(),
            DevicePermissionKind.PostNotifications => AppPermissions.CheckStatusAsync<AppPermissions.PostNotifications>(),
            DevicePermissionKind.Camera => AppPermissions.CheckStatusAsync<AppPermissions.Camera>(),
            DevicePermissionKind.Photos => AppPermissions.CheckStatusAsync<AppPermissions.Photos>(),
            DevicePermissionKind.Media => AppPermissions.CheckStatusAsync<AppPermissions.Media>(),
            DevicePermissionKind.Microphone => AppPermissions.CheckStatusAsync<AppPermissions.Microphone>(),
            DevicePermissionKind.Contacts => AppPermissions.CheckStatusAsync<AppPermissions.ContactsRead>(),
            _ => Task.FromResult(PermissionStatus.Unknown)
        };

    /// <summary>
    /// Same mapping as CheckStatusAsync. A new kind must be added to both switches, or the switch
    /// that lacks it falls through to the discard arm and reports Unknown.
    /// </summary>
    public Task<PermissionStatus> RequestAsync(DevicePermissionKind kind)
        => kind switch
        {
            DevicePermissionKind.LocationWhenInUse => AppPermissions.RequestAsync<AppPermissions.LocationWhenInUse>(),
            DevicePermissionKind.PostNotifications => AppPermissions.RequestAsync<AppPermissions.PostNotifications>(),
            DevicePermissionKind.Camera => AppPermissions.RequestAsync<AppPermissions.Camera>(),
            DevicePermissionKind.Photos => AppPermissions.RequestAsync<AppPermissions.Photos>(),
            DevicePermissionKind.Media => AppPermissions.RequestAsync<AppPermissions.Media>(),
            DevicePermissionKind.Microphone => AppPermissions.RequestAsync<AppPermissions.Microphone>(),
            DevicePermissionKind.Contacts => AppPermissions.RequestAsync<AppPermissions.ContactsRead>(),
            _ => Task.FromResult(PermissionStatus.Unknown)
        };
}
