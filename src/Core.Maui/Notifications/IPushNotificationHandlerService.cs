namespace Core.Maui;

public interface IPushNotificationHandlerService
{
    /// <summary>
    /// Handles a notification.
    /// </summary>
    void Handle(string message, string url, bool fromForeground);
}
