// Stand-in for Preferences and SecureStorage on this machine: values kept in a JSON file under the app data
// folder, so that a value stored in one run is there in the next. Secure storage here is that same plain file:
// nothing is encrypted and no keychain is involved.
using System.Globalization;
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Devices;

internal sealed class FileStore(string path) : IPreferences, ISecureStorage
{
    private readonly Dictionary<string, string> _values = File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))!
        : [];

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (_values)
        {
            return _values.ContainsKey(Key(key, sharedName));
        }
    }

    public void Remove(string key, string? sharedName = null) => Change(values => values.Remove(Key(key, sharedName)));

    public void Clear(string? sharedName = null) =>
        Change(values => values.Keys.Where(key => key.StartsWith(Key(string.Empty, sharedName))).ToList().ForEach(key => values.Remove(key)));

    public void Set<T>(string key, T value, string? sharedName = null) =>
        Change(values => values[Key(key, sharedName)] = System.Convert.ToString(value, CultureInfo.InvariantCulture)!);

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (_values)
        {
            return _values.TryGetValue(Key(key, sharedName), out var value)
                ? (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
        }
    }

    public Task<string?> GetAsync(string key) => Task.FromResult(Get<string?>(key, null));

    public Task SetAsync(string key, string value)
    {
        Set(key, value);
        return Task.CompletedTask;
    }

    bool ISecureStorage.Remove(string key)
    {
        var found = ContainsKey(key);
        Remove(key);
        return found;
    }

    /// <summary>
    /// SecureStorage and Preferences share one dictionary here, so RemoveAll also clears every
    /// preference. In MAUI, SecureStorage.RemoveAll leaves Preferences alone.
    /// </summary>
    public void RemoveAll() => Clear();

    private static string Key(string key, string? sharedName) => sharedName is null ? key : $"{sharedName}/{key}";

    private void Change(Action<Dictionary<string, string>> change)
    {
        lock (_values)
        {
            change(_values);
            File.WriteAllText(path, JsonSerializer.Serialize(_values));
        }
    }
}
