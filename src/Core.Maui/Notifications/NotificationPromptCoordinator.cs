/*
 * Queues at most one prompt per coordinator through the deferred dispatcher, after an optional
 * caller gate; the prompt runs after the options' delay, and its exceptions go to the options'
 * handler.
 */
using System.Threading;

namespace Core.Maui.Notifications;

public sealed class NotificationPromptCoordinator : INotificationPromptCoordinator
{
    private readonly IDeferredUiActionDispatcher _dispatcher;

    /// <summary>
    /// 0 until the first accepted call sets it to 1; it is never reset.
    /// </summary>
    private int _queued;

    public NotificationPromptCoordinator(IDeferredUiActionDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public bool QueueAfterStableSurface(
        Func<Task> promptAsync,
        Func<bool>? shouldQueue = null,
        NotificationPromptCoordinatorOptions? options = null)
    {
        ArgumentNullException.ThrowIfNull(promptAsync);

        if (shouldQueue is not null && !shouldQueue())
            return false;

        // Atomic swap, so concurrent callers cannot both queue; a gate rejection above leaves the
        // flag at 0.
        if (Interlocked.Exchange(ref _queued, 1) == 1)
            return false;

        var resolvedOptions = options ?? NotificationPromptCoordinatorOptions.Default;
        _dispatcher.DispatchAfter(resolvedOptions.Delay, async () =>
        {
            try
            {
                await promptAsync();
            }
            catch (Exception ex)
            {
                // With no handler set, the exception is swallowed.
                resolvedOptions.OnException?.Invoke(ex);
            }
        });

        return true;
    }
}

public sealed record NotificationPromptCoordinatorOptions(
    TimeSpan Delay,
    Action<Exception>? OnException = null)
{
    public static NotificationPromptCoordinatorOptions Default { get; } = new(TimeSpan.FromSeconds(1));
}
