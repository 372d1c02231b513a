/*
 * Exposes the device's push token, notification support and id, and builds tagged installation
 * records.
 */
using Core.Contracts;

namespace Core.Maui;

public interface IDeviceInstallationService
{
    string Token { get; set; }

    bool NotificationsSupported { get; }

    string GetDeviceId();

    DeviceInstallation GetDeviceInstallation(params string[] tags);
}
