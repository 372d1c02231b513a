using Core.Maui.Runtime;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Core.Maui.Tests;

public sealed class AppSecureStorageTests : IDisposable
{
    /// <summary>
    /// The preference key under which fallback key names are kept, separated by '|'.
    /// </summary>
    private const string Registry = "__CoreMauiSecureStorageKeys";

    public AppSecureStorageTests() => TestDevice.Start();

    public void Dispose()
    {
        AppSecureStorage.RemoveAll();
        TestDevice.Start();
    }

    [Fact]
    public async Task Values_RoundTripAndAreRemoved()
    {
        await AppSecureStorage.SetAsync("token", "abc");
        await AppSecureStorage.SetAsync("refresh", "def");

        Assert.Equal("abc", await AppSecureStorage.GetAsync("token"));
        AppSecureStorage.Remove("token");
        Assert.Null(await AppSecureStorage.GetAsync("token"));
        Assert.Equal("def", await AppSecureStorage.GetAsync("refresh"));
        AppSecureStorage.RemoveAll();
        Assert.Null(await AppSecureStorage.GetAsync("refresh"));
        // RemoveAll leaves no "secure:" preference behind.
        Assert.False(Preferences.Default.ContainsKey("secure:refresh"));
    }

    [Fact]
    public async Task OnMacCatalyst_KeychainValuesStayOutOfPreferences_AndFallbackValuesAreReadBackFromThem()
    {
        // On Mac Catalyst, values written successfully stay out of preferences, and so does the
        // key registry.
        StandInDevice.Platform = DevicePlatform.MacCatalyst;

        await AppSecureStorage.SetAsync("token", "abc");
        Assert.Equal("abc", await AppSecureStorage.GetAsync("token"));
        Assert.False(Preferences.Default.ContainsKey("secure:token"));
        Assert.False(Preferences.Default.ContainsKey(Registry));

        // What an earlier run left in preferences when the keychain refused its writes.
        Preferences.Default.Set("secure:refresh", "def");
        Preferences.Default.Set("secure:code", "ghi");
        Preferences.Default.Set(Registry, "refresh|code");
        // A key with no keychain value is read back from its "secure:" preference.
        Assert.Equal("def", await AppSecureStorage.GetAsync("refresh"));

        AppSecureStorage.Remove("refresh");
        Assert.Null(await AppSecureStorage.GetAsync("refresh"));
        // Remove also drops the key from the registry, so "refresh|code" becomes "code".
        Assert.Equal("code", Preferences.Default.Get(Registry, string.Empty));

        AppSecureStorage.RemoveAll();
        Assert.Null(await AppSecureStorage.GetAsync("token"));
        Assert.Null(await AppSecureStorage.GetAsync("code"));
        // RemoveAll clears the fallback values and deletes the registry itself.
        Assert.False(Preferences.Default.ContainsKey(Registry));
    }

    [Fact]
    public async Task BearerToken_SetThroughOneStore_IsLoadedByANewStoreInTheNextRun()
    {
        await new PersistedBearerTokenStore("bearer").SetBearerTokenAsync("token-1");

        TestDevice.Start();
        var next = new PersistedBearerTokenStore("bearer");
        await next.TryLoadFromStorageAsync();
        Assert.Equal("token-1", next.BearerToken);

        await next.ClearAsync();
        var afterClear = new PersistedBearerTokenStore("bearer");
        await afterClear.TryLoadFromStorageAsync();
        // ClearAsync empties both the in-memory token and the stored one.
        Assert.Null(next.BearerToken);
        Assert.Null(afterClear.BearerToken);
    }
}

public sealed class MauiAppSettingsLoaderTests
{
    public MauiAppSettingsLoaderTests()
    {
        TestDevice.Start();
        // The files are written beside the test binaries, where the loader reads bundled files.
        // The broken file holds truncated JSON.
        Bundle("settings-base.json", """{ "Api": { "BaseUrl": "http://base.test/", "ApiKey": "base-key" } }""");
        Bundle("settings-local.json", """{ "Api": { "BaseUrl": "http://local.test/" }, "Other": { "ApiKey": "other" } }""");
        Bundle("settings-broken.json", "{ \"Api\": ");
    }

    [Fact]
    public void BundledFiles_ApplyInOrderWithTheirSources_SkippingMissingAndBrokenOnes()
    {
        // Files apply in order, with later ones overriding per key. The missing and broken files
        // are skipped and left out of AppliedFiles. The ApiKey under "Other" is ignored.
        var settings = MauiAppSettingsLoader.Load(
            "Api", ["settings-base.json", "settings-missing.json", "settings-local.json", "settings-broken.json"], [], []);

        Assert.Equal("http://local.test/", settings.BaseUrl);
        Assert.Equal("bundle:settings-local.json", settings.BaseUrlSource);
        Assert.Equal("base-key", settings.ApiKey);
        Assert.Equal("bundle:settings-base.json", settings.ApiKeySource);
        Assert.Equal(["settings-base.json", "settings-local.json"], settings.AppliedFiles);
    }

    [Fact]
    public void TheFirstNonEmptyEnvironmentVariable_Wins()
    {
        // A whitespace-only variable is skipped, so the second variable wins over both the bundle
        // and the third.
        Environment.SetEnvironmentVariable("CORE_TEST_BASE_URL_1", " ");
        Environment.SetEnvironmentVariable("CORE_TEST_BASE_URL_2", "http://env.test/");
        Environment.SetEnvironmentVariable("CORE_TEST_BASE_URL_3", "http://later.test/");

        var settings = MauiAppSettingsLoader.Load(
            "Api", ["settings-base.json"], ["CORE_TEST_BASE_URL_1", "CORE_TEST_BASE_URL_2", "CORE_TEST_BASE_URL_3"], ["CORE_TEST_UNSET_KEY"]);

        Assert.Equal("http://env.test/", settings.BaseUrl);
        Assert.Equal("env:CORE_TEST_BASE_URL_2", settings.BaseUrlSource);
        // The unset key variable leaves the bundled ApiKey in place.
        Assert.Equal("bundle:settings-base.json", settings.ApiKeySource);
        // With no files and no variables, the source reads "none".
        Assert.Equal("none", MauiAppSettingsLoader.Load("Api", [], [], []).BaseUrlSource);
    }

    private static void Bundle(string fileName, string json) => File.WriteAllText(Path.Combine(AppContext.BaseDirectory, fileName), json);
}
