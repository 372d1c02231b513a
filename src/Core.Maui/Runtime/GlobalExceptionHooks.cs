/*
 * Installs process-wide handlers that log unhandled AppDomain exceptions and unobserved task
 * exceptions through Serilog's static Log and pass them to an optional observer.
 */
using Serilog;

namespace Core.Maui.Runtime;

/// <summary>
/// Shared .NET exception hooks for MAUI apps. Each product can add an
/// additional observer.
/// </summary>
public static class GlobalExceptionHooks
{
    private static bool _registered;

    public static void EnsureRegistered(Action<Exception, string>? onException = null)
    {
        // Registration happens once per process; later calls return here and their onException is
        // ignored, so only the first caller's observer is used.
        if (_registered)
        {
            return;
        }

        _registered = true;

        AppDomain.CurrentDomain.UnhandledException += (_, args) =>
        {
            if (args.ExceptionObject is Exception exception)
            {
                Log.Fatal(exception, "Unhandled AppDomain exception");
                onException?.Invoke(exception, "AppDomain.UnhandledException");
            }
            else
            {
                // A thrown object that is not an Exception is only logged; the observer is not
                // called.
                Log.Fatal("Unhandled AppDomain non-exception object: {ExceptionObject}", args.ExceptionObject);
            }
        };

        TaskScheduler.UnobservedTaskException += (_, args) =>
        {
            Log.Error(args.Exception, "Unobserved task exception");
            onException?.Invoke(args.Exception, "TaskScheduler.UnobservedTaskException");
            // Marking the exception observed stops the runtime from treating it as unobserved; if
            // the observer throws, this step is skipped.
            args.SetObserved();
        };
    }
}
