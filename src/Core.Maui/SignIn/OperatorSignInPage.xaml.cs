/*
 * Drives a sign-in page. It forwards the view model's success event, brands and tags its controls
 * from surface options, and re-lays out and re-scales text when the viewport or the display
 * preferences change. The constructor records every Label, Entry and Button font size, and every
 * element under the auth panel, before any scaling runs. Later passes therefore scale from those
 * baselines instead of compounding. Appearing adds the preference and window-size handlers once,
 * behind flags, then applies layout and preferences, restores the draft identifier and starts
 * loading without awaiting. Disappearing removes the handlers again.
 */
using Core.Maui.Spatial;
using Core.Presentation.Spatial;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using System.Threading.Tasks;

namespace Core.Maui.SignIn;

public partial class OperatorSignInPage : ContentPage
{
    /// <summary>
    /// Only widths strictly above this show the visual panel and use wide paddings and desktop
    /// scaling. At exactly 900 the layout stays narrow.
    /// </summary>
    private const double VisualPanelBreakpoint = 900;
    /// <summary>
    /// At or above this width the desktop preference controls replace the mobile ones. At 1200, for
    /// example, the visual panel shows but the mobile controls remain.
    /// </summary>
    private const double InlinePreferenceControlsBreakpoint = 1700;
    /// <summary>
    /// Desktop factors apply only in the wide layout, and only to elements captured from AuthPanel.
    /// A 17-point label becomes 14 at normal text size.
    /// </summary>
    private const double DesktopLabelScale = 14.0 / 17.0;
    private const double DesktopEntryScale = 0.92;
    private const double DesktopButtonScale = 14.0 / 16.0;
    private readonly IOperatorSignInViewModel _viewModel;
    private readonly IOperatorSignInDisplayPreferences _preferences;
    private readonly OperatorSignInSurfaceOptions _options;
    /// <summary>
    /// Filled once from the whole page tree at construction; ApplyTextSize always multiplies these
    /// values, never the current sizes.
    /// </summary>
    private readonly Dictionary<VisualElement, double> _baselineFontSizes = new();
    /// <summary>
    /// Holds AuthPanel itself and all of its descendants.
    /// </summary>
    private readonly HashSet<VisualElement> _authPanelElements = new();
    /// <summary>
    /// These flags keep OnAppearing from adding a handler a second time before OnDisappearing
    /// removes it.
    /// </summary>
    private bool _preferencesSubscribed;
    private bool _windowSizeSubscribed;

    public OperatorSignInPage(
        IOperatorSignInViewModel viewModel,
        IOperatorSignInDisplayPreferences preferences,
        OperatorSignInSurfaceOptions options)
    {
        _viewModel = viewModel;
        _preferences = preferences;
        _options = options;
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel.SignInSucceeded += OnViewModelSignInSucceeded;
        // Must run after InitializeComponent, because the tree only exists then. It must also run
        // before any ApplyTextSize call, or scaled sizes would be recorded as baselines.
        CaptureBaselineFontSizes(this);
        CaptureAuthPanelElements(AuthPanel);
        ApplyProductOptions();
        SizeChanged += OnPageSizeChanged;
    }

    public event EventHandler? CloseRequested;
    public event EventHandler? SignInSucceeded;
    public bool IsStartupGate { get; private set; }

    /// <summary>
    /// Besides hiding both close buttons, setting the flag makes OnCloseClicked ignore clicks.
    /// </summary>
    public void ConfigureAsStartupGate()
    {
        IsStartupGate = true;
        CloseButton.IsVisible = false;
        MobileCloseButton.IsVisible = false;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (!_preferencesSubscribed)
        {
            _preferences.PreferencesChanged += OnPreferencesChanged;
            _preferencesSubscribed = true;
        }
        // Window can be null before the page is attached. Subscription then waits for a later
        // appearance, while the page's own SizeChanged still drives layout.
        if (!_windowSizeSubscribed && Window is not null)
        {
            Window.SizeChanged += OnWindowSizeChanged;
            _windowSizeSubscribed = true;
        }
        ApplyResponsiveLayout();
        ApplyVisualPreferences();
        _viewModel.RestoreDraftIdentifier();
        // The task is discarded; LoadViewModelAsync handles its own failures.
        _ = LoadViewModelAsync();
    }

    protected override void OnDisappearing()
    {
        if (_preferencesSubscribed)
        {
            _preferences.PreferencesChanged -= OnPreferencesChanged;
            _preferencesSubscribed = false;
        }
        if (_windowSizeSubscribed && Window is not null)
        {
            Window.SizeChanged -= OnWindowSizeChanged;
            _windowSizeSubscribed = false;
        }
        base.OnDisappearing();
    }

    /// <summary>
    /// Any exception from LoadAsync is caught and discarded, so the discarded task started in
    /// OnAppearing does not complete faulted.
    /// </summary>
    private async Task LoadViewModelAsync()
    {
        try { await _viewModel.LoadAsync().ConfigureAwait(false); }
        catch { }
    }

    /// <summary>
    /// Automation ids are the options prefix plus a suffix, so prefix "ops" gives "ops.continue".
    /// Desktop and mobile preference buttons get identical ids; ApplyResponsiveLayout shows only
    /// one set at a time.
    /// </summary>
    private void ApplyProductOptions()
    {
        AutomationId = _options.EffectivePageAutomationId;
        BrandContainer.AutomationId = _options.AutomationPrefix + ".brand";
        DisplayPreferencesButton.AutomationId = _options.AutomationPrefix + ".display-mode-menu";
        LanguageButton.AutomationId = _options.AutomationPrefix + ".language-menu";
        MobileDisplayPreferencesButton.AutomationId = _options.AutomationPrefix + ".display-mode-menu";
        MobileLanguageButton.AutomationId = _options.AutomationPrefix + ".language-menu";
        ErrorBanner.AutomationId = _options.AutomationPrefix + ".error";
        LocalProofPanel.AutomationId = _options.AutomationPrefix + ".local-proof";
        UseLocalProofButton.AutomationId = _options.AutomationPrefix + ".use-local-proof";
        IdentifierField.AutomationId = _options.AutomationPrefix + ".identifier-field";
        IdentifierEntry.AutomationId = _options.AutomationPrefix + ".identifier";
        IdentifierErrorLabel.AutomationId = _options.AutomationPrefix + ".identifier-error";
        ContinueButton.AutomationId = _options.AutomationPrefix + ".continue";
        ChangeIdentifierLabel.AutomationId = _options.AutomationPrefix + ".change-identifier";
        PasswordField.AutomationId = _options.AutomationPrefix + ".password-field";
        PasswordSignInButton.AutomationId = _options.AutomationPrefix + ".submit";
        ForgotPasswordLabel.AutomationId = _options.AutomationPrefix + ".forgot-password";
        RememberMeCheckBox.AutomationId = _options.AutomationPrefix + ".remember-me";
        OneTimeCodePanel.AutomationId = _options.AutomationPrefix + ".one-time-code";
        VerificationCodeField.AutomationId = _options.AutomationPrefix + ".one-time-code-field";
        VerifyOneTimeCodeButton.AutomationId = _options.AutomationPrefix + ".one-time-code-verify";
        ResendCodeLabel.AutomationId = _options.AutomationPrefix + ".one-time-code-resend";
        BusyOverlay.AutomationId = _options.AutomationPrefix + ".busy";
        TermsLabel.AutomationId = _options.AutomationPrefix + ".terms";
        PrivacyLabel.AutomationId = _options.AutomationPrefix + ".privacy";
        VersionLabel.AutomationId = _options.AutomationPrefix + ".version";
        DisplayPreferencesOverlay.AutomationId = _options.AutomationPrefix + ".display-mode-dialog";
        LanguageOverlay.AutomationId = _options.AutomationPrefix + ".language-dialog";
        IdentifierEntry.Keyboard = _options.EffectiveIdentifierKeyboard;
        BrandMarkLabel.Text = _options.BrandMark;
        BrandOrganizationLabel.Text = _options.BrandOrganization;
        BrandProductLabel.Text = _options.BrandProduct;
        VisualEyebrowLabel.Text = _options.VisualEyebrow;
        VisualTitleLabel.Text = _options.VisualTitle;
        VisualBodyLabel.Text = _options.VisualBody;
        // When VersionText is null, the label shows "v" followed by the app's version string.
        VersionLabel.Text = _options.VersionText ?? "v" + AppInfo.Current.VersionString;
        BrandMark.BackgroundColor = _options.BrandPrimary;
        BrandOrganizationLabel.TextColor = _options.BrandPrimary;
        EyebrowLabel.TextColor = _options.BrandPrimary;
        LocalProofTitleLabel.TextColor = _options.BrandPrimaryDark;
        ChangeIdentifierLabel.TextColor = _options.BrandPrimary;
        ChangeIdentifierFromCodeLabel.TextColor = _options.BrandPrimary;
        ForgotPasswordLabel.TextColor = _options.BrandPrimary;
        ResendCodeLabel.TextColor = _options.BrandPrimary;
        TermsLabel.TextColor = _options.BrandPrimary;
        PrivacyLabel.TextColor = _options.BrandPrimary;
        RememberMeCheckBox.Color = _options.BrandPrimary;
        BusyIndicator.Color = _options.BrandPrimary;
        // The four primary action buttons share the brand colour, white text and corner radius 7.
        foreach (var button in new[] { ContinueButton, PasswordSignInButton, VerifyOneTimeCodeButton, UseLocalProofButton })
        {
            button.BackgroundColor = _options.BrandPrimary;
            button.TextColor = Colors.White;
            button.CornerRadius = 7;
        }
        VisualGradientStart.Color = _options.VisualGradientStart;
        VisualGradientMiddle.Color = _options.VisualGradientMiddle;
        VisualGradientEnd.Color = _options.VisualGradientEnd;
    }

    private void OnPageSizeChanged(object? sender, EventArgs e) => ApplyResponsiveLayout();

    private void OnWindowSizeChanged(object? sender, EventArgs e) => ApplyResponsiveLayout();

    /// <summary>
    /// The reapply is posted to the main thread, so it runs there whichever thread raised the
    /// event.
    /// </summary>
    private void OnPreferencesChanged(object? sender, EventArgs e) =>
        MainThread.BeginInvokeOnMainThread(ApplyVisualPreferences);

    private void OnIdentifierUnfocused(object? sender, FocusEventArgs e) => _viewModel.ValidateIdentifierOnBlur();

    /// <summary>
    /// Tapping the label text toggles the same view model flag as the checkbox binding.
    /// </summary>
    private void OnRememberMeLabelTapped(object? sender, TappedEventArgs e) => _viewModel.RememberMe = !_viewModel.RememberMe;

    private void OnCloseClicked(object? sender, EventArgs e)
    {
        if (!IsStartupGate) CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnViewModelSignInSucceeded(object? sender, EventArgs e) =>
        SignInSucceeded?.Invoke(this, e);

    /// <summary>
    /// At width 1000 with ShowVisualPanel, the grid gets 40:60 star columns and the panel goes to
    /// column 1. At 800 it gets one star column and the panel is hidden. The dialog width is
    /// min(720, width − 44): 556 at width 600, 720 at 1000. Its maximum height uses the page
    /// Height.
    /// </summary>
    private void ApplyResponsiveLayout()
    {
        var width = ResolveViewportWidth();
        var wide = _options.ShowVisualPanel && width > VisualPanelBreakpoint;
        var inlinePreferenceControls = width >= InlinePreferenceControlsBreakpoint;
        // Columns are rebuilt on each call, so repeated size changes never accumulate extra
        // columns.
        SignInLayout.ColumnDefinitions.Clear();
        SignInLayout.ColumnDefinitions.Add(new ColumnDefinition(wide ? new GridLength(40, GridUnitType.Star) : GridLength.Star));
        if (wide) SignInLayout.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(60, GridUnitType.Star)));
        VisualPanel.IsVisible = wide;
        // Resetting the panel to column 0 when narrow keeps its column index inside the single
        // remaining column.
        Grid.SetColumn(VisualPanel, wide ? 1 : 0);
        DesktopPreferenceControls.IsVisible = inlinePreferenceControls;
        MobilePreferenceControls.IsVisible = !inlinePreferenceControls;
        // Widths and heights of 44 or less are skipped, such as -1 before layout, and the previous
        // request stays.
        if (width > 44) DisplayPreferencesDialog.WidthRequest = Math.Min(720, width - 44);
        if (Height > 44) DisplayPreferencesDialog.MaximumHeightRequest = Math.Min(760, Height - 44);
        HeaderLayout.Padding = wide ? new Thickness(48, 44, 48, 0) : new Thickness(24, 28, 24, 0);
        SignInFooter.Padding = wide ? new Thickness(48, 10, 48, 30) : new Thickness(24, 8, 24, 22);
        ApplyTextSize(wide);
        ApplyDensity(wide);
    }

    /// <summary>
    /// Recomputes the wide flag the same way ApplyResponsiveLayout does, but reapplies only text
    /// size and density, since preferences don't change the grid.
    /// </summary>
    private void ApplyVisualPreferences()
    {
        var wide = _options.ShowVisualPanel && ResolveViewportWidth() > VisualPanelBreakpoint;
        ApplyTextSize(wide);
        ApplyDensity(wide);
    }

    /// <summary>
    /// Uses the window width when known and positive; otherwise it uses the page Width, which can
    /// be -1 before layout.
    /// </summary>
    private double ResolveViewportWidth()
    {
        var window = Window;
        return window is not null && window.Width > 0 ? window.Width : Width;
    }

    private void ApplyTextSize(bool wide)
    {
        // "system" falls to the default 1.0 and turns on platform font auto-scaling; any other
        // value turns it off. Example: "large" on a 16-point auth-panel button in the wide layout
        // gives 16 × 1.125 × 14/16 = 15.75.
        var scale = _preferences.TextSize switch { "small" => 0.90, "large" => 1.125, "extra-large" => 1.25, _ => 1.0 };
        var automatic = _preferences.TextSize == "system";
        foreach (var item in _baselineFontSizes)
        {
            var element = item.Key;
            var baseline = item.Value;
            // Any auth-panel element that is neither Entry nor Button, in practice a Label, takes
            // the label factor.
            var localScale = wide && _authPanelElements.Contains(element)
                ? element switch
                {
                    Entry => DesktopEntryScale,
                    Button => DesktopButtonScale,
                    _ => DesktopLabelScale
                }
                : 1.0;
            // Each type is handled separately because FontSize and FontAutoScalingEnabled are set
            // per control type here. Only these three types were recorded.
            switch (element)
            {
                case Label label:
                    label.FontSize = baseline * scale * localScale;
                    label.FontAutoScalingEnabled = automatic;
                    break;
                case Entry entry:
                    entry.FontSize = baseline * scale * localScale;
                    entry.FontAutoScalingEnabled = automatic;
                    break;
                case Button button:
                    button.FontSize = baseline * scale * localScale;
                    button.FontAutoScalingEnabled = automatic;
                    break;
            }
        }
    }

    private void ApplyDensity(bool wide)
    {
        // The density metrics are also pushed into the application-wide resources; this is skipped
        // when there is no current application.
        var metrics = MauiSpatialMetrics.ForPreference(_preferences.Density);
        if (Microsoft.Maui.Controls.Application.Current is not null) MauiSpatialResources.Apply(Microsoft.Maui.Controls.Application.Current.Resources, metrics);
        // With a target floor of 44 and a row envelope of 40, the height is max(44, 52) = 52,
        // applied to each field and button.
        var interactive = Math.Max(metrics.InteractiveTargetFloor, metrics.NavigationRowEnvelope + 12);
        var contentInset = metrics.ContentInset + 40;
        IdentifierField.HeightRequest = interactive;
        ContinueButton.HeightRequest = interactive;
        PasswordField.HeightRequest = interactive;
        PasswordSignInButton.HeightRequest = interactive;
        VerificationCodeField.HeightRequest = interactive;
        VerifyOneTimeCodeButton.HeightRequest = interactive;
        SignInForm.Spacing = metrics.ContentInset;
        // The narrow top padding never drops below 16. An inset of 8 gives contentInset 48, then
        // 48 − 32 = 16; an inset of 4 gives 12, raised to 16.
        FormContainer.Padding = wide ? new Thickness(48, contentInset, 48, 24) : new Thickness(24, Math.Max(16, contentInset - 32), 24, 20);
    }

    /// <summary>
    /// Walks the tree depth-first from the given root. The indexer assignment means a repeated
    /// visit overwrites the entry instead of throwing.
    /// </summary>
    private void CaptureBaselineFontSizes(Microsoft.Maui.IVisualTreeElement element)
    {
        switch (element)
        {
            case Label label:
                _baselineFontSizes[label] = label.FontSize;
                break;
            case Entry entry:
                _baselineFontSizes[entry] = entry.FontSize;
                break;
            case Button button:
                _baselineFontSizes[button] = button.FontSize;
                break;
        }

        foreach (var child in element.GetVisualChildren())
        {
            CaptureBaselineFontSizes(child);
        }
    }

    /// <summary>
    /// Adds the root and every visual descendant; the set ignores repeats.
    /// </summary>
    private void CaptureAuthPanelElements(Microsoft.Maui.IVisualTreeElement element)
    {
        if (element is VisualElement visualElement)
        {
            _authPanelElements.Add(visualElement);
        }

        foreach (var child in element.GetVisualChildren())
        {
            CaptureAuthPanelElements(child);
        }
    }

}
