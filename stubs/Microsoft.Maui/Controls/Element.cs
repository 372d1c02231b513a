// Stand-in for Microsoft.Maui.Controls (not served here): no layout pass, no drawing, no platform.
// An element holds what the XAML nests in it, its bindings, and on a XAML root the names the file gives.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Microsoft.Maui.Controls;

public class Element : IVisualTreeElement
{
    private readonly List<Element> _children = [];
    private readonly List<BindingExpression> _bindings = [];
    private object? _bindingContext;

    public Element? Parent { get; private set; }

    public string? AutomationId { get; set; }

    public object? BindingContext
    {
        get => _bindingContext ?? Parent?.BindingContext;
        set
        {
            _bindingContext = value;
            ApplyBindings();
        }
    }

    internal Dictionary<string, object> Names { get; } = [];

    public T FindByName<T>(string name) =>
        Names.TryGetValue(name, out var found) ? (T)found : Parent is null ? default! : Parent.FindByName<T>(name);

    IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() => _children.OfType<VisualElement>().ToList();

    internal void Adopt(Element? child)
    {
        if (child is null)
        {
            return;
        }

        child.Parent = this;
        _children.Add(child);
        child.ApplyBindings();
    }

    /// <summary>Makes a new single child (a content) take the place of the current one.</summary>
    internal T? Replace<T>(T? current, T? value)
        where T : Element
    {
        if (current is not null && _children.Remove(current))
        {
            current.Parent = null;
        }

        Adopt(value);
        return value;
    }

    internal void SetBinding(PropertyInfo property, string path, Type? dataType)
    {
        var binding = new BindingExpression(this, property, path, dataType);
        _bindings.Add(binding);
        binding.Apply(BindingContext);
    }

    // A control's own change (typing, checking) goes back to the bound view model.
    internal void SetAndWriteBack<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        foreach (var binding in _bindings.Where(binding => binding.TargetName == propertyName))
        {
            binding.WriteBack();
        }
    }

    private void ApplyBindings()
    {
        var context = BindingContext;
        foreach (var binding in _bindings)
        {
            binding.Apply(context);
        }

        foreach (var child in _children.Where(child => child._bindingContext is null))
        {
            child.ApplyBindings();
        }
    }
}

/// <summary>A {Binding Path} of one element's property, resolved on the XAML's x:DataType when it names one.</summary>
internal sealed class BindingExpression(Element target, PropertyInfo property, string path, Type? dataType)
{
    private object? _source;
    private PropertyInfo? _sourceProperty;

    public string TargetName => property.Name;

    public void Apply(object? source)
    {
        if (_source is INotifyPropertyChanged previous)
        {
            previous.PropertyChanged -= OnSourceChanged;
        }

        _source = source;
        _sourceProperty = source is null ? null : (dataType ?? source.GetType()).GetProperty(path);
        if (source is INotifyPropertyChanged current)
        {
            current.PropertyChanged += OnSourceChanged;
        }

        Push();
    }

    public void WriteBack()
    {
        if (_sourceProperty is { CanWrite: true })
        {
            _sourceProperty.SetValue(_source, property.GetValue(target));
        }
    }

    private void OnSourceChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path)
        {
            Push();
        }
    }

    private void Push()
    {
        if (_sourceProperty is not null)
        {
            property.SetValue(target, _sourceProperty.GetValue(_source));
        }
    }
}

/// <summary>Children of an element: each one added takes the element as its parent.</summary>
internal sealed class ChildCollection<T>(Element owner) : Collection<T>
{
    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        owner.Adopt(item as Element);
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ContentPropertyAttribute(string name) : Attribute
{
    public string Name => name;
}
