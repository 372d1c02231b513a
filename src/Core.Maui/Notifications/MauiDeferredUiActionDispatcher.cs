/*
 * Posts an async lambda to the MAUI main thread, which waits out a positive delay and then awaits
 * the action.
 */
using Microsoft.Maui.ApplicationModel;

namespace Core.Maui.Notifications;

public sealed class MauiDeferredUiActionDispatcher : IDeferredUiActionDispatcher
{
    public void DispatchAfter(TimeSpan delay, Func<Task> actionAsync)
    {
        ArgumentNullException.ThrowIfNull(actionAsync);

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // With a zero or negative delay the action runs without waiting.
            if (delay > TimeSpan.Zero)
                await Task.Delay(delay);

            await actionAsync();
        });
    }
}
