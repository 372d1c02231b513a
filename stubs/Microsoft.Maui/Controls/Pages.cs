// Stand-in for Microsoft.Maui.Controls (not served here): visual elements, pages, windows and the application.
// A host opens and closes windows, sizes windows and pages; nothing is laid out or drawn.
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

public class VisualElement : Element
{
    public event EventHandler? SizeChanged;

    public event EventHandler<FocusEventArgs>? Unfocused;

    public bool IsVisible { get; set; } = true;

    public bool IsEnabled { get; set; } = true;

    public double Width { get; private set; } = -1;

    public double Height { get; private set; } = -1;

    public double WidthRequest { get; set; } = -1;

    public double HeightRequest { get; set; } = -1;

    public double MaximumWidthRequest { get; set; } = double.PositiveInfinity;

    public double MaximumHeightRequest { get; set; } = double.PositiveInfinity;

    public Color? BackgroundColor { get; set; }

    public Brush? Background { get; set; }

    public void Layout(Rect bounds)
    {
        if (Width == bounds.Width && Height == bounds.Height)
        {
            return;
        }

        Width = bounds.Width;
        Height = bounds.Height;
        SizeChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises Unfocused directly, focused or not; MAUI's Unfocus asks the platform to drop focus.
    /// </summary>
    public void Unfocus() => Unfocused?.Invoke(this, new FocusEventArgs());
}

public class View : VisualElement
{
    public View() => GestureRecognizers = new ChildCollection<TapGestureRecognizer>(this);

    public Thickness Margin { get; set; }

    public Thickness Padding { get; set; }

    public LayoutOptions HorizontalOptions { get; set; }

    public LayoutOptions VerticalOptions { get; set; }

    public IList<TapGestureRecognizer> GestureRecognizers { get; }

    internal int Row { get; set; }

    internal int Column { get; set; }
}

public class Page : VisualElement
{
    public string? Title { get; set; }

    public Window? Window { get; internal set; }

    protected internal virtual void OnAppearing()
    {
    }

    protected internal virtual void OnDisappearing()
    {
    }
}

[ContentProperty(nameof(Content))]
public class ContentPage : Page
{
    public View? Content
    {
        get;
        set => field = Replace(field, value);
    }
}

public sealed class Window
{
    public Window(Page page)
    {
        Page = page;
        page.Window = this;
    }

    public event EventHandler? SizeChanged;

    public Page Page { get; }

    public double Width
    {
        get;
        set
        {
            field = value;
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }
    } = -1;

    public double Height
    {
        get;
        set
        {
            field = value;
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }
    } = -1;
}

public class Application
{
    public Application() => Current = this;

    public static Application? Current { get; set; }

    public ResourceDictionary Resources { get; set; } = new();

    /// <summary>
    /// Opening here only calls the page's OnAppearing and closing only its OnDisappearing; MAUI's
    /// OpenWindow and CloseWindow create and close a platform window.
    /// </summary>
    public void OpenWindow(Window window) => window.Page.OnAppearing();

    public void CloseWindow(Window window) => window.Page.OnDisappearing();
}
