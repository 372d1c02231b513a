/*
 * Tests MauiDiagnosticsReporter and DriverAppConfig. The reporter posts through
 * ClientDiagnosticsApiClient to a recording handler that keeps the request and its JSON body. The
 * test then reads the entry back and checks the caller's fields, the formatting of its arguments,
 * the exception's type and message, and the app and device facts from AppInfo and DeviceInfo. A
 * second test shows that a failing endpoint throws from the client but not from the reporter. The
 * config test checks that the values pass through and that the required user type is "driver".
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using Core.Api.Clients;
using Core.Contracts;
using Core.Contracts.Auth;
using Core.Maui.Runtime;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Core.Maui.Tests;

public sealed class MauiDiagnosticsReporterTests
{
    public MauiDiagnosticsReporterTests() => TestDevice.Start();

    [Fact]
    public async Task ReportAsync_PostsTheCallersEntryWithTheAppAndDeviceFacts()
    {
        var api = new RecordingHandler(HttpStatusCode.OK);
        var reporter = new MauiDiagnosticsReporter(Client(api), "fleet", "driver-app");
        var culture = CultureInfo.CurrentCulture;
        // Under de-DE, 1.5 would format as "1,5", so the expected "1.5" shows the arguments are
        // formatted invariantly; the finally block restores the caller's culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The arguments [42, 1.5, null] should arrive as ["42", "1.5", ""], so a null becomes
            // an empty string; "user-7" is the user uid.
            await reporter.ReportAsync("Error", "Trip {Trip} took {Hours} h", [42, 1.5, null], "trips", new InvalidOperationException("late"), "user-7");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        Assert.Equal(HttpMethod.Post, api.Request!.Method);
        Assert.Equal("/api/client-diagnostics/logs", api.Request.RequestUri!.AbsolutePath);
        // JsonSerializerOptions.Web reads camelCase names without regard to case.
        var entry = JsonSerializer.Deserialize<ClientDiagnosticLogRequest>(api.Body!, JsonSerializerOptions.Web)!;
        Assert.Equal(("fleet", "driver-app", "Error", "Trip {Trip} took {Hours} h"), (entry.ProductCode, entry.Source, entry.Level, entry.MessageTemplate));
        Assert.Equal(["42", "1.5", ""], entry.Arguments!);
        Assert.Equal(("trips", "user-7"), (entry.Context, entry.UserUid));
        Assert.Equal(("System.InvalidOperationException", "late"), (entry.ExceptionType, entry.ExceptionMessage));
        Assert.Equal(AppInfo.Current.VersionString, entry.AppVersion);
        Assert.Equal(AppInfo.Current.BuildString, entry.AppBuild);
        Assert.Equal(DeviceInfo.Current.Platform.ToString(), entry.Platform);
        Assert.Equal((DeviceInfo.Current.Model, DeviceInfo.Current.VersionString), (entry.DeviceModel, entry.OsVersion));
        // OccurredAtUtc must fall within the minute before the check.
        Assert.InRange(entry.OccurredAtUtc, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
    }

    [Fact]
    public async Task AFailingEndpoint_FailsTheClientButNotTheReportersCaller()
    {
        var api = new RecordingHandler(HttpStatusCode.InternalServerError);

        // The endpoint answers 500, yet this await completes without an exception; the assertion
        // below shows the post was still sent.
        await new MauiDiagnosticsReporter(Client(api), "fleet", "driver-app").ReportAsync("Warning", "Slow sync");

        Assert.NotNull(api.Request);
        // Calling the client directly on the same 500 throws HttpRequestException from
        // EnsureSuccessStatusCode.
        await Assert.ThrowsAsync<HttpRequestException>(() => Client(api).PostLogAsync(new ClientDiagnosticLogRequest()));
    }

    /// <summary>
    /// The trailing slash on the base address makes the relative log path resolve to
    /// /api/client-diagnostics/logs, the path checked above.
    /// </summary>
    private static ClientDiagnosticsApiClient Client(HttpMessageHandler api) =>
        new(new HttpClient(api) { BaseAddress = new Uri("http://api.test/") });

    private sealed class RecordingHandler(HttpStatusCode status) : HttpMessageHandler
    {
        public HttpRequestMessage? Request { get; private set; }

        public string? Body { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            // The body is read inside SendAsync, while the request is in hand, and kept as text
            // for deserializing later.
            Body = await request.Content!.ReadAsStringAsync(cancellationToken);
            return new HttpResponseMessage(status);
        }
    }
}

public sealed class DriverAppConfigTests
{
    [Fact]
    public void DriverAppConfig_PassesItsValuesThroughAndRequiresTheDriverUserType()
    {
        // The config is read through IDriverAppConfig; RequiredUserType "driver" is not a
        // constructor argument.
        IDriverAppConfig config = new DriverAppConfig("Driver", "https://api.example/", "key-1", "driver@example.com", "secret");

        Assert.Equal(
            ("Driver", "https://api.example/", "key-1", "driver@example.com", "secret", "driver"),
            (config.AppDisplayName, config.ApiBaseUrl, config.ApiKey, config.DemoLoginEmail, config.DemoLoginPassword, config.RequiredUserType));
    }
}
