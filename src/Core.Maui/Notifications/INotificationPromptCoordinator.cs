/*
 * Contract for queueing a prompt callback behind an optional gate; it returns whether the prompt
 * was queued.
 */
namespace Core.Maui.Notifications;

public interface INotificationPromptCoordinator
{
    bool QueueAfterStableSurface(
        Func<Task> promptAsync,
        Func<bool>? shouldQueue = null,
        NotificationPromptCoordinatorOptions? options = null);
}
