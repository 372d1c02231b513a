/*
 * Tests the notification prompt coordinator, the web sign-in service and the biometric service
 * against the device that TestDevice.Start sets up. The coordinator tests check that a prompt
 * queues only once, waits out its delay, runs on the main thread, and is not queued when its
 * predicate says no. They also check that an exception thrown by the prompt reaches the options'
 * failure callback. The sign-in test makes StandInDevice.SignInResponder answer with a callback
 * URI, or leaves it null to cancel. The biometric tests set the sensor's static Default and reset
 * it after each test, because every test shares that one object.
 */
using System.Diagnostics;
using Core.Logging;
using Core.Maui.Notifications;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Devices;
using Plugin.Maui.Biometric;
using Sensor = Plugin.Maui.Biometric.BiometricAuthenticationService;

namespace Core.Maui.Tests;

public sealed class NotificationPromptCoordinatorTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the device is started before every test in
    /// this class.
    /// </summary>
    public NotificationPromptCoordinatorTests() => TestDevice.Start();

    [Fact]
    public async Task ThePrompt_RunsOnceAfterTheDelayOnTheMainThread()
    {
        var coordinator = new NotificationPromptCoordinator(new MauiDeferredUiActionDispatcher());
        // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
        // main-loop thread inside the prompt's callback.
        var ranOnMainThread = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var runs = 0;
        // The clock starts before queueing, so the elapsed time includes the whole 200 ms delay.
        var clock = Stopwatch.StartNew();

        Assert.True(coordinator.QueueAfterStableSurface(
            () =>
            {
                runs++;
                ranOnMainThread.SetResult(MainThread.IsMainThread);
                return Task.CompletedTask;
            },
            options: new NotificationPromptCoordinatorOptions(TimeSpan.FromMilliseconds(200))));
        // A second prompt asked for while the first is still queued is refused with false.
        Assert.False(coordinator.QueueAfterStableSurface(() => Task.CompletedTask));

        Assert.True(await ranOnMainThread.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        // The lower bound of 190 leaves 10 ms of timer slack below the 200 ms delay; the 5000 ms
        // upper bound matches the wait above.
        Assert.InRange(clock.ElapsedMilliseconds, 190, 5000);
        // Waiting 100 ms more and then finding runs still at 1 shows the prompt does not repeat.
        await Task.Delay(100);
        Assert.Equal(1, runs);
    }

    [Fact]
    public async Task AnUnwantedPromptIsNotQueued_AndAFailingOneReachesOnException()
    {
        var coordinator = new NotificationPromptCoordinator(new MauiDeferredUiActionDispatcher());
        var failure = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);

        // With a predicate that returns false, nothing is queued and the call returns false.
        Assert.False(coordinator.QueueAfterStableSurface(() => Task.CompletedTask, () => false));
        // A zero delay makes the failing prompt run at once; failure.SetResult is the exception
        // callback, so the thrown exception completes the task awaited below.
        Assert.True(coordinator.QueueAfterStableSurface(
            () => throw new InvalidOperationException("prompt failed"),
            () => true,
            new NotificationPromptCoordinatorOptions(TimeSpan.Zero, failure.SetResult)));

        Assert.Equal("prompt failed", (await failure.Task.WaitAsync(TimeSpan.FromSeconds(5))).Message);
    }
}

public sealed class GoogleSignInServiceTests
{
    public GoogleSignInServiceTests() => TestDevice.Start();

    [Fact]
    public async Task SignInAsync_ReadsTheAccountFromTheCallbackFragment_AndGivesNullWhenCanceled()
    {
        WebAuthenticatorOptions? asked = null;
        // The responder records the options it was given and answers with a URI whose fragment
        // carries the token, a name encoded with %20 and an email encoded with %40.
        StandInDevice.SignInResponder = options =>
        {
            asked = options;
            return new Uri("fleet://signin#access_token=token-1&name=Ann%20Lee&email=ann%40example.com");
        };
        var service = new GoogleSignInService(new SerilogCoreLoggerFactory());

        var account = await service.SignInAsync("https://accounts.example/auth", "fleet://signin");

        Assert.Equal(("token-1", "Ann Lee", "ann@example.com", "ann@example.com"), (account!.Token, account.Name, account.Email, account.UserId));
        Assert.Equal(("https://accounts.example/auth", "fleet://signin"), (asked!.Url!.OriginalString, asked.CallbackUrl!.OriginalString));
        // With no responder, the authenticator returns a canceled task, and the service answers
        // null instead of throwing.
        StandInDevice.SignInResponder = null;
        Assert.Null(await service.SignInAsync("https://accounts.example/auth", "fleet://signin"));
    }
}

public sealed class BiometricAuthenticationServiceTests : IDisposable
{
    /// <summary>
    /// This is Core.Maui's service, found through the enclosing namespace; Sensor is the plugin's
    /// class of the same name that it reads.
    /// </summary>
    private readonly BiometricAuthenticationService _service = new();

    /// <summary>
    /// Puts Sensor.Default back to its starting values, so settings made by one test do not leak
    /// into the next.
    /// </summary>
    public void Dispose()
    {
        Sensor.Default.IsPlatformSupported = false;
        Sensor.Default.HardwareStatus = BiometricHwStatus.NoHardware;
        Sensor.Default.PersonAnswer = null;
    }

    [Fact]
    public async Task Availability_FollowsSupportAndTheHardwareStatus()
    {
        // With the starting values (no platform support, NoHardware), the service reports
        // biometrics unavailable, and authenticating gives NotAvailable.
        Assert.False(await _service.CheckIfBiometricsAreAvailableAsync());
        Assert.Equal(BiometricAuthenticationStatus.NotAvailable, (await _service.AuthenticateAsync("Unlock", "Confirm")).Status);

        Sensor.Default.IsPlatformSupported = true;
        Sensor.Default.HardwareStatus = BiometricHwStatus.NotEnrolled;
        // Platform support alone is not enough: NotEnrolled still reads unavailable, and only a
        // Success hardware status reads available.
        Assert.False(await _service.CheckIfBiometricsAreAvailableAsync());
        Sensor.Default.HardwareStatus = BiometricHwStatus.Success;
        Assert.True(await _service.CheckIfBiometricsAreAvailableAsync());
    }

    [Fact]
    public async Task Authenticate_GivesThePersonsAnswer()
    {
        Sensor.Default.IsPlatformSupported = true;
        Sensor.Default.HardwareStatus = BiometricHwStatus.Success;

        // Each answer is set just before its own call: Success maps to Success with an empty error
        // message, Failure maps to Failed with the plugin's message, and null (a canceled task)
        // maps to Canceled.
        Sensor.Default.PersonAnswer = BiometricResponseStatus.Success;
        var success = await _service.AuthenticateAsync("Unlock", "Confirm");
        Sensor.Default.PersonAnswer = BiometricResponseStatus.Failure;
        var failure = await _service.AuthenticateAsync("Unlock", "Confirm");
        Sensor.Default.PersonAnswer = null;
        var canceled = await _service.AuthenticateAsync("Unlock", "Confirm");

        Assert.Equal((BiometricAuthenticationStatus.Success, string.Empty), (success.Status, success.ErrorMessage));
        Assert.Equal(BiometricAuthenticationStatus.Failed, failure.Status);
        Assert.NotEmpty(failure.ErrorMessage!);
        Assert.Equal(BiometricAuthenticationStatus.Canceled, canceled.Status);
    }
}
