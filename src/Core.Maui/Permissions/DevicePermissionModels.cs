/*
 * Defines the permission kinds that can be checked and the states a check or request can report.
 */
namespace Core.Maui.Permissions;

public enum DevicePermissionKind
{
    LocationWhenInUse,
    PostNotifications,
    Camera,
    Photos,
    Media,
    Microphone,
    Contacts
}

public enum DevicePermissionState
{
    Unknown,
    Granted,
    Denied,
    Disabled,
    Restricted,
    Limited,
    Unavailable,
    Error
}
