namespace Core.Maui;

public interface INotificationActionService
{
    /// <summary>
    /// Triggers an action based on the specified message.
    /// </summary>
    /// <param name="action">The message being sent.</param>
    void TriggerAction(string action);
}
