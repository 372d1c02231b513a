// Stand-in for MAUI's XAML loading (not served here): reads a XAML file embedded in an assembly at run time and
// builds what it declares onto the given root: elements, attribute values converted to their property types,
// attached properties, property elements and content, event handlers on the root's methods, x:Name entries,
// keyed resources, styles, StaticResource, {Binding} and the Light value of {AppThemeBinding}.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls.Xaml;

public static class XamlLoader
{
    public static void Load(object root, Assembly assembly, string resourcePath)
    {
        using var stream = assembly.GetManifestResourceStream(resourcePath)
            ?? throw new FileNotFoundException($"{assembly.GetName().Name} embeds no XAML {resourcePath}.");
        new XamlReader(root, assembly, resourcePath).Fill(root, XDocument.Load(stream).Root!);
    }
}

internal sealed class XamlReader(object root, Assembly assembly, string resourcePath)
{
    private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
    private Type? _dataType;

    public void Fill(object target, XElement node)
    {
        foreach (var attribute in node.Attributes().Where(attribute => !attribute.IsNamespaceDeclaration))
        {
            SetAttribute(target, node, attribute);
        }

        foreach (var child in node.Elements())
        {
            if (child.Name.LocalName.Split('.') is [_, var propertyName])
            {
                var property = target.GetType().GetProperty(propertyName)!;
                foreach (var item in child.Elements())
                {
                    Assign(target, property, Create(item));
                }
            }
            else
            {
                Add(target, child);
            }
        }
    }

    private void Add(object target, XElement child)
    {
        var value = Create(child);
        switch (target)
        {
            case ResourceDictionary resources:
                resources[(string?)child.Attribute(X + "Key") ?? ((Style)value).TargetType!.FullName!] = value;
                break;
            case Style style when value is Setter { Value: string text } setter:
                setter.Value = Convert(text, style.TargetType!.GetProperty(setter.Property!)!.PropertyType);
                style.Setters.Add(setter);
                break;
            default:
                var contentProperty = target.GetType().GetCustomAttribute<ContentPropertyAttribute>()!.Name;
                Assign(target, target.GetType().GetProperty(contentProperty)!, value);
                break;
        }
    }

    private object Create(XElement node)
    {
        if (node.Name.Namespace == X)
        {
            // Every x: element except x:Double yields its raw text, so x:Int32 or x:Boolean give
            // strings; MAUI's XAML turns them into an int and a bool.
            return node.Name.LocalName == "Double" ? Number(node.Value) : node.Value;
        }

        var type = ResolveType(node.Name);
        if (type == typeof(Color))
        {
            return Color.Parse(node.Value.Trim());
        }

        var instance = Activator.CreateInstance(type)!;
        Fill(instance, node);
        return instance;
    }

    private void SetAttribute(object target, XElement node, XAttribute attribute)
    {
        var name = attribute.Name.LocalName;
        var text = attribute.Value;
        if (attribute.Name.Namespace == X)
        {
            if (name == "Name")
            {
                ((Element)root).Names[text] = target;
            }
            else if (name == "DataType")
            {
                _dataType = ResolveTypeName(node, text);
            }

            return;
        }

        if (name.Split('.') is [var owner, var attached])
        {
            var setter = ResolveType(node.GetDefaultNamespace() + owner).GetMethod("Set" + attached)!;
            setter.Invoke(null, [target, Convert(text, setter.GetParameters()[1].ParameterType)]);
            return;
        }

        if (target.GetType().GetEvent(name) is { } @event)
        {
            var handler = root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!;
            @event.AddEventHandler(target, Delegate.CreateDelegate(@event.EventHandlerType!, root, handler));
            return;
        }

        if (target is ResourceDictionary dictionary && name == nameof(ResourceDictionary.Source))
        {
            var path = text.StartsWith('/') ? text[1..] : resourcePath[..(resourcePath.LastIndexOf('/') + 1)] + text;
            dictionary.Source = new Uri($"/{path};assembly={assembly.GetName().Name}", UriKind.Relative);
            return;
        }

        var property = target.GetType().GetProperty(name)
            ?? throw new InvalidOperationException($"{resourcePath}: {target.GetType().Name} has no {name}.");
        if (text.StartsWith('{') && text.EndsWith('}'))
        {
            var extension = text[1..^1].Split(' ', 2, StringSplitOptions.TrimEntries);
            switch (extension[0])
            {
                // Only a plain property name binds: an option such as Mode= or Converter=, or a
                // dotted path, stays in the path text, matches no property, and the binding never
                // sets a value; MAUI's Binding parses these.
                case "Binding":
                    ((Element)target).SetBinding(property, extension[1].Replace("Path=", string.Empty), _dataType);
                    return;
                case "StaticResource":
                    property.SetValue(target, Lookup(extension[1]));
                    return;
                case "AppThemeBinding":
                    // A dark theme never changes this value; MAUI's AppThemeBinding switches to
                    // the Dark= value when the app theme is dark.
                    text = extension[1].Split(',', StringSplitOptions.TrimEntries).First(part => part.StartsWith("Light="))["Light=".Length..];
                    break;
            }
        }

        property.SetValue(target, property.PropertyType == typeof(Type) ? ResolveTypeName(node, text) : Convert(text, property.PropertyType));
    }

    /// <summary>
    /// Looks only in the root when it is a dictionary, then in the application's resources,
    /// throwing KeyNotFoundException when neither has the key; MAUI also searches the resources of
    /// the element's parents.
    /// </summary>
    private object Lookup(string key) =>
        root is ResourceDictionary resources && resources.TryGetValue(key, out var value)
            ? value
            : Application.Current?.Resources[key] ?? throw new KeyNotFoundException(key);

    private static void Assign(object target, PropertyInfo property, object value)
    {
        if (property.GetValue(target) is IList list)
        {
            list.Add(value);
        }
        else
        {
            property.SetValue(target, value);
        }
    }

    private Type ResolveTypeName(XElement node, string qualifiedName)
    {
        var parts = qualifiedName.Split(':');
        return parts.Length == 1
            ? ResolveType(node.GetDefaultNamespace() + parts[0])
            : ResolveType(node.GetNamespaceOfPrefix(parts[0])! + parts[1]);
    }

    private Type ResolveType(XName name)
    {
        const string ClrNamespace = "clr-namespace:";
        if (!name.NamespaceName.StartsWith(ClrNamespace))
        {
            return name.LocalName == nameof(Color)
                ? typeof(Color)
                : typeof(Element).Assembly.GetType($"{typeof(Element).Namespace}.{name.LocalName}", true)!;
        }

        var parts = name.NamespaceName[ClrNamespace.Length..].Split(";assembly=");
        var owner = parts.Length > 1 ? Assembly.Load(parts[1]) : assembly;
        return owner.GetType($"{parts[0]}.{name.LocalName}", true)!;
    }

    private static object? Convert(string text, Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        var parts = text.Split(',', StringSplitOptions.TrimEntries);
        if (type.IsEnum)
        {
            return Enum.Parse(type, text, true);
        }

        if (type == typeof(Color))
        {
            return Color.Parse(text);
        }

        if (type == typeof(Thickness))
        {
            var sizes = parts.Select(Number).ToArray();
            return sizes.Length switch
            {
                1 => new Thickness(sizes[0]),
                2 => new Thickness(sizes[0], sizes[1]),
                _ => new Thickness(sizes[0], sizes[1], sizes[2], sizes[3])
            };
        }

        if (type == typeof(Point))
        {
            return new Point(Number(parts[0]), Number(parts[1]));
        }

        if (type == typeof(GridLength))
        {
            return ParseGridLength(text);
        }

        if (type == typeof(List<ColumnDefinition>))
        {
            return parts.Select(part => new ColumnDefinition(ParseGridLength(part))).ToList();
        }

        if (type == typeof(List<RowDefinition>))
        {
            return parts.Select(part => new RowDefinition(ParseGridLength(part))).ToList();
        }

        // Named values such as Keyboard.Numeric.
        if (type.GetProperty(text, BindingFlags.Public | BindingFlags.Static) is { } named && named.PropertyType == type)
        {
            return named.GetValue(null);
        }

        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    private static GridLength ParseGridLength(string text) => text switch
    {
        "Auto" => GridLength.Auto,
        "*" => GridLength.Star,
        _ when text.EndsWith('*') => new GridLength(Number(text[..^1]), GridUnitType.Star),
        _ => new GridLength(Number(text))
    };

    private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);
}
