/*
 * Stores string values in platform secure storage, and on Mac Catalyst falls back to plain
 * Preferences when the keychain cannot be used. Fallback values are kept under a
 * "secure:"-prefixed preference key. Every key written that way is also recorded in a
 * '|'-separated registry entry, so RemoveAll can find and delete them. GetAsync reads secure
 * storage first and the fallback second, while Remove and RemoveAll clear both places on Mac
 * Catalyst. Off Mac Catalyst, IsMissingEntitlement is always false, so exceptions from
 * SecureStorage reach the caller.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Core.Maui.Runtime;

public static class AppSecureStorage
{
    private const string KeyRegistryKey = "__CoreMauiSecureStorageKeys";
    private const char KeySeparator = '|';

    public static async Task<string?> GetAsync(string key)
    {
        // On Mac Catalyst, a failed read and a null, empty or whitespace secure value both lead to
        // the Preferences lookup below, so a fallback value is found even when the keychain read
        // itself succeeds.
        if (IsMacCatalyst())
        {
            try
            {
                var secureValue = await SecureStorage.Default.GetAsync(key);
                if (!string.IsNullOrWhiteSpace(secureValue))
                {
                    return secureValue;
                }
            }
            catch
            {
                // Falls through to the unsigned-test fallback below.
            }

            var storageKey = StorageKey(key);
            // ContainsKey lets an absent entry return null rather than Get's empty-string default.
            return Preferences.Default.ContainsKey(storageKey)
                ? Preferences.Default.Get(storageKey, string.Empty)
                : null;
        }

        try
        {
            return await SecureStorage.Default.GetAsync(key);
        }
        catch (Exception ex) when (IsMissingEntitlement(ex))
        {
            var storageKey = StorageKey(key);
            return Preferences.Default.ContainsKey(storageKey)
                ? Preferences.Default.Get(storageKey, string.Empty)
                : null;
        }
    }

    public static async Task SetAsync(string key, string value)
    {
        if (IsMacCatalyst())
        {
            try
            {
                await SecureStorage.Default.SetAsync(key, value);
                // A successful keychain write skips the fallback, and GetAsync prefers a non-blank
                // keychain value over any earlier fallback copy.
                return;
            }
            catch
            {
                // Unsigned Mac Catalyst test executables do not have keychain entitlements.
            }

            Preferences.Default.Set(StorageKey(key), value);
            // Recording the key lets RemoveAll delete this preference later; a fallback value that
            // is not recorded would survive RemoveAll.
            AddFallbackKey(key);
            return;
        }

        try
        {
            await SecureStorage.Default.SetAsync(key, value);
        }
        catch (Exception ex) when (IsMissingEntitlement(ex))
        {
            Preferences.Default.Set(StorageKey(key), value);
            AddFallbackKey(key);
        }
    }

    public static void Remove(string key)
    {
        if (IsMacCatalyst())
        {
            try
            {
                SecureStorage.Default.Remove(key);
            }
            catch
            {
                // Unsigned Mac Catalyst test executables do not have keychain entitlements.
            }

            // Both copies are removed whether or not the keychain call succeeded, because a value
            // may live in either place.
            Preferences.Default.Remove(StorageKey(key));
            RemoveFallbackKey(key);
            return;
        }

        try
        {
            SecureStorage.Default.Remove(key);
        }
        catch (Exception ex) when (IsMissingEntitlement(ex))
        {
            Preferences.Default.Remove(StorageKey(key));
            RemoveFallbackKey(key);
        }
    }

    public static void RemoveAll()
    {
        if (IsMacCatalyst())
        {
            try
            {
                SecureStorage.Default.RemoveAll();
            }
            catch
            {
                // Unsigned Mac Catalyst test executables do not have keychain entitlements.
            }

            // Only keys recorded in the registry are removed, and the registry entry itself is
            // removed last.
            foreach (var fallbackKey in GetFallbackKeys())
            {
                Preferences.Default.Remove(StorageKey(fallbackKey));
            }

            Preferences.Default.Remove(KeyRegistryKey);
            return;
        }

        try
        {
            SecureStorage.Default.RemoveAll();
        }
        catch (Exception ex) when (IsMissingEntitlement(ex))
        {
            foreach (var fallbackKey in GetFallbackKeys())
            {
                Preferences.Default.Remove(StorageKey(fallbackKey));
            }

            Preferences.Default.Remove(KeyRegistryKey);
        }
    }

    private static string StorageKey(string key) => $"secure:{key}";

    private static bool IsMissingEntitlement(Exception ex) =>
        IsMacCatalyst() && ex.ToString().Contains("MissingEntitlement", StringComparison.OrdinalIgnoreCase);

    private static bool IsMacCatalyst() => DeviceInfo.Platform == DevicePlatform.MacCatalyst;

    private static HashSet<string> GetFallbackKeys()
    {
        var raw = Preferences.Default.Get(KeyRegistryKey, string.Empty);
        // A missing or blank registry gives an empty set.
        if (string.IsNullOrWhiteSpace(raw))
        {
            return [];
        }

        // Split trims entries and drops empty ones, so a registry value of "a| b||" yields the set
        // {a, b}.
        return raw
            .Split(KeySeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .ToHashSet(StringComparer.Ordinal);
    }

    private static void AddFallbackKey(string key)
    {
        var keys = GetFallbackKeys();
        // The set ignores duplicates, so writing the same key twice records it only once.
        keys.Add(key);
        Preferences.Default.Set(KeyRegistryKey, string.Join(KeySeparator, keys));
    }

    private static void RemoveFallbackKey(string key)
    {
        var keys = GetFallbackKeys();
        if (!keys.Remove(key))
        {
            return;
        }

        // Removing the last key deletes the registry entry instead of storing an empty string.
        if (keys.Count == 0)
        {
            Preferences.Default.Remove(KeyRegistryKey);
            return;
        }

        Preferences.Default.Set(KeyRegistryKey, string.Join(KeySeparator, keys));
    }
}
