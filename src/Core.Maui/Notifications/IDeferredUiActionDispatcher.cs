/*
 * Contract for running an asynchronous action after a given delay.
 */
namespace Core.Maui.Notifications;

public interface IDeferredUiActionDispatcher
{
    void DispatchAfter(TimeSpan delay, Func<Task> actionAsync);
}
