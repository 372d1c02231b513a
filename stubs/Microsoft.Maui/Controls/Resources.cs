// Stand-in for Microsoft.Maui.Controls (not served here): resource dictionaries and styles as XAML declares them.
using System.Reflection;
using Microsoft.Maui.Controls.Xaml;

namespace Microsoft.Maui.Controls;

public class ResourceDictionary
{
    private readonly Dictionary<string, object> _values = [];

    public IList<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

    /// <summary>Loads a XAML dictionary embedded in an assembly: "/path/in/project.xaml;assembly=Name".</summary>
    public Uri? Source
    {
        get;
        set
        {
            field = value;
            var parts = value!.OriginalString.Split(";assembly=");
            XamlLoader.Load(this, Assembly.Load(parts[1]), parts[0].TrimStart('/'));
        }
    }

    public object this[string key]
    {
        get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException(key);
        set => _values[key] = value;
    }

    public bool TryGetValue(string key, out object value)
    {
        if (_values.TryGetValue(key, out value!))
        {
            return true;
        }

        foreach (var merged in MergedDictionaries.Reverse())
        {
            if (merged.TryGetValue(key, out value))
            {
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// This Style class holds its setters and has no code that applies them; MAUI applies a style's
/// setters to the elements it targets.
/// </summary>
[ContentProperty(nameof(Setters))]
public sealed class Style
{
    public Type? TargetType { get; set; }

    public IList<Setter> Setters { get; } = new List<Setter>();
}

public sealed class Setter
{
    public string? Property { get; set; }

    public object? Value { get; set; }
}
