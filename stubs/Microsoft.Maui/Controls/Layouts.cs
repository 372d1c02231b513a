// Stand-in for Microsoft.Maui.Controls (not served here): layouts and content holders keep their children
// and the values set on them; none of them measures or arranges anything.
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

[ContentProperty(nameof(Children))]
public class Layout : View
{
    public Layout() => Children = new ChildCollection<View>(this);

    public IList<View> Children { get; }
}

public sealed class Grid : Layout
{
    /// <summary>
    /// A plain list here; MAUI's Grid holds a ColumnDefinitionCollection.
    /// </summary>
    public List<ColumnDefinition> ColumnDefinitions { get; set; } = [];

    public List<RowDefinition> RowDefinitions { get; set; } = [];

    public double ColumnSpacing { get; set; }

    public static void SetRow(View view, int row) => view.Row = row;

    public static void SetColumn(View view, int column) => view.Column = column;
}

public sealed class ColumnDefinition
{
    public ColumnDefinition()
    {
    }

    public ColumnDefinition(GridLength width) => Width = width;

    public GridLength Width { get; set; } = GridLength.Star;
}

public sealed class RowDefinition
{
    public RowDefinition()
    {
    }

    public RowDefinition(GridLength height) => Height = height;

    public GridLength Height { get; set; } = GridLength.Star;
}

public class StackBase : Layout
{
    public double Spacing { get; set; }
}

public sealed class VerticalStackLayout : StackBase;

public sealed class HorizontalStackLayout : StackBase;

/// <summary>
/// These flex enums carry only some of MAUI's members; MAUI also has, for instance,
/// FlexWrap.Reverse and FlexJustify.Center.
/// </summary>
public enum FlexWrap
{
    NoWrap,
    Wrap
}

public enum FlexAlignItems
{
    Stretch,
    Center
}

public enum FlexJustify
{
    Start,
    SpaceBetween
}

public sealed class FlexLayout : Layout
{
    public FlexWrap Wrap { get; set; }

    public FlexAlignItems AlignItems { get; set; }

    public FlexJustify JustifyContent { get; set; }
}

[ContentProperty(nameof(Content))]
public sealed class Border : View
{
    public View? Content
    {
        get;
        set => field = Replace(field, value);
    }

    public double StrokeThickness { get; set; } = 1;

    public Color? Stroke { get; set; }

    public RoundRectangle? StrokeShape { get; set; }
}

[ContentProperty(nameof(Content))]
public sealed class ScrollView : View
{
    public View? Content
    {
        get;
        set => field = Replace(field, value);
    }
}

[ContentProperty(nameof(Content))]
public class ContentView : View
{
    public View? Content
    {
        get;
        set => field = Replace(field, value);
    }
}

public sealed class Frame : ContentView
{
    public Color? BorderColor { get; set; }

    public double CornerRadius { get; set; }
}
