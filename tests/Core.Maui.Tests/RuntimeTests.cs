/*
 * Tests AuthStateService's login event, GlobalExceptionHooks' handling of unobserved task
 * exceptions, and DevicePermissionService's mapping of platform statuses and exceptions to
 * DevicePermissionResult values. The private Platform fake gives the same answer to check and
 * request, so each permission test controls the platform through one delegate. The hook test swaps
 * the global Serilog logger for an in-memory sink so it can see what gets logged.
 */
using System.Runtime.CompilerServices;
using Core.Maui.Permissions;
using Core.Maui.Runtime;
using Core.Maui.Services;
using Microsoft.Maui.ApplicationModel;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Core.Maui.Tests;

public sealed class AuthStateServiceTests
{
    [Fact]
    public void LoggedIn_IsRaisedOnceOnTheChangeToLoggedInOnly()
    {
        var service = new AuthStateService();
        var raised = 0;
        service.LoggedIn += () => raised++;

        // A repeated true raises nothing more, and a change to false raises nothing, so the count
        // stays at 1.
        service.SetLoggedIn(true);
        service.SetLoggedIn(true);
        service.SetLoggedIn(false);

        Assert.Equal(1, raised);
        Assert.False(service.IsLoggedIn);
    }
}

public sealed class GlobalExceptionHooksTests
{
    [Fact]
    public async Task UnobservedTaskException_IsLoggedHandedToTheFirstObserverAndMarkedObserved()
    {
        var logged = new LogSink();
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(logged).CreateLogger();
        var first = new List<(Exception Exception, string Source)>();
        var second = new List<Exception>();
        var observed = new List<bool>();
        // Registers twice. Only the first observer is ever called, as the empty second list
        // confirms.
        GlobalExceptionHooks.EnsureRegistered((exception, source) => first.Add((exception, source)));
        GlobalExceptionHooks.EnsureRegistered((exception, _) => second.Add(exception));
        // This handler is added after the hooks, so it sees whether they already marked the
        // exception as observed.
        EventHandler<UnobservedTaskExceptionEventArgs> afterHooks = (_, args) => observed.Add(args.Observed);
        TaskScheduler.UnobservedTaskException += afterHooks;
        try
        {
            // The task is created in a separate non-inlined method, so this frame holds no
            // reference to it. That lets a collection finalize it and report the exception.
            LeaveFaultedTask();
            // Tries at most 50 rounds of collect, finalize and a 20 ms delay, and stops as soon as
            // the first observer has an entry.
            for (var attempt = 0; attempt < 50 && first.Count == 0; attempt++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                await Task.Delay(20);
            }
        }
        finally
        {
            TaskScheduler.UnobservedTaskException -= afterHooks;
        }

        // Other faulted tasks in the process may be reported too, so the entry is picked by the
        // inner exception's message.
        var (exception, source) = Assert.Single(first, entry => entry.Exception.InnerException?.Message == "left unobserved");
        Assert.Equal("TaskScheduler.UnobservedTaskException", source);
        Assert.Contains(logged.Events, entry => entry.Level == LogEventLevel.Error && entry.Exception == exception);
        Assert.Empty(second);
        Assert.All(observed, Assert.True);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void LeaveFaultedTask() => _ = Task.FromException(new InvalidOperationException("left unobserved"));

    private sealed class LogSink : ILogEventSink
    {
        public List<LogEvent> Events { get; } = [];

        public void Emit(LogEvent logEvent)
        {
            // Events can be emitted from the finalizer thread while the test reads the list, so
            // each add is locked.
            lock (Events)
            {
                Events.Add(logEvent);
            }
        }
    }
}

public sealed class DevicePermissionServiceTests
{
    [Theory]
    [InlineData(PermissionStatus.Granted, DevicePermissionState.Granted, true)]
    [InlineData(PermissionStatus.Limited, DevicePermissionState.Limited, true)]
    [InlineData(PermissionStatus.Denied, DevicePermissionState.Denied, false)]
    [InlineData(PermissionStatus.Disabled, DevicePermissionState.Disabled, false)]
    [InlineData(PermissionStatus.Restricted, DevicePermissionState.Restricted, false)]
    [InlineData(PermissionStatus.Unknown, DevicePermissionState.Unknown, false)]
    public async Task PlatformStatuses_MapToStates(PermissionStatus status, DevicePermissionState state, bool granted)
    {
        var service = new DevicePermissionService(new Platform(() => Task.FromResult(status)));

        var checkedResult = await service.CheckAsync(DevicePermissionKind.Camera);
        var requested = await service.RequestAsync(DevicePermissionKind.Camera);

        Assert.Equal(new DevicePermissionResult(DevicePermissionKind.Camera, state), checkedResult);
        Assert.Equal(checkedResult, requested);
        // Only Granted and Limited count as granted. Every other status maps to a state of the
        // same name.
        Assert.Equal(granted, checkedResult.IsGranted);
    }

    [Fact]
    public async Task ExpectedPlatformExceptions_MapToStatesWithTheirMessage()
    {
        (Exception Exception, DevicePermissionState State)[] cases =
        [
            (new FeatureNotSupportedException("no sensor"), DevicePermissionState.Unavailable),
            (new FeatureNotEnabledException("location off"), DevicePermissionState.Disabled),
            (new PermissionException("not declared"), DevicePermissionState.Denied),
            (new UnauthorizedAccessException("refused"), DevicePermissionState.Denied)
        ];

        foreach (var (exception, state) in cases)
        {
            // The expected platform exceptions become states that carry the exception's message,
            // while an InvalidOperationException propagates.
            var service = new DevicePermissionService(new Platform(() => throw exception));
            Assert.Equal(
                new DevicePermissionResult(DevicePermissionKind.LocationWhenInUse, state, exception.Message),
                await service.CheckAsync(DevicePermissionKind.LocationWhenInUse));
            Assert.Equal(state, (await service.RequestAsync(DevicePermissionKind.LocationWhenInUse)).State);
        }

        var failing = new DevicePermissionService(new Platform(() => throw new InvalidOperationException()));
        await Assert.ThrowsAsync<InvalidOperationException>(() => failing.CheckAsync(DevicePermissionKind.Contacts));
    }

    [Fact]
    public async Task RunIfGrantedAsync_RunsOnlyWhenGrantedAndFallsBackOnPlatformErrors()
    {
        var granted = new DevicePermissionService(new Platform(() => Task.FromResult(PermissionStatus.Granted)));
        var denied = new DevicePermissionService(new Platform(() => Task.FromResult(PermissionStatus.Denied)));
        var ran = false;

        // When granted, the action's result is returned. If the action throws
        // FeatureNotEnabledException, the fallback "none" is returned instead.
        Assert.Equal("photo", await granted.RunIfGrantedAsync(DevicePermissionKind.Photos, _ => Task.FromResult("photo"), "none"));
        Assert.Equal("none", await granted.RunIfGrantedAsync<string>(
            DevicePermissionKind.Photos, _ => throw new FeatureNotEnabledException("setting drift"), "none"));
        // When denied, the fallback comes back and the action never runs.
        Assert.Equal("none", await denied.RunIfGrantedAsync(DevicePermissionKind.Photos, _ =>
        {
            ran = true;
            return Task.FromResult("photo");
        }, "none"));
        Assert.False(ran);
    }

    private sealed class Platform(Func<Task<PermissionStatus>> answer) : IDevicePermissionPlatform
    {
        public Task<PermissionStatus> CheckStatusAsync(DevicePermissionKind kind) => answer();

        public Task<PermissionStatus> RequestAsync(DevicePermissionKind kind) => answer();
    }
}
