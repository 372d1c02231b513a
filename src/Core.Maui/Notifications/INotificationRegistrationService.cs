/*
 * Contract for registering, deregistering and refreshing this device's push registration, with
 * optional tags.
 */
namespace Core.Maui;

public interface INotificationRegistrationService
{
    Task DeregisterDeviceAsync();

    Task RegisterDeviceAsync(params string[] tags);

    Task RefreshRegistrationAsync();
}
