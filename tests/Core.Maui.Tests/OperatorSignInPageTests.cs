/*
 * Drives an OperatorSignInPage bound to a DemoSignInViewModel, opened in a window of a fresh
 * Application, and checks that typing, clicks, busy and error state, preference dialogs, surface
 * options, width breakpoints and preference-driven text size and density pass between the page and
 * the view model. Every page comes from Open, which shares this class's config, preferences and
 * view model. xUnit builds a new class instance for each test, so these fields start fresh each
 * time. ThemeResourceTests loads XAML dictionaries embedded in the Core.Maui assembly and checks
 * how they merge, which keys they hold and what values those keys have.
 */
using Core.Maui.SignIn;
using Core.Presentation.Spatial;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using OperatorSignIn;

namespace Core.Maui.Tests;

public sealed class OperatorSignInPageTests
{
    /// <summary>
    /// The product name here surfaces as the page title "Sign in to Operator Console". The
    /// identifier matches what the tests type into the entry.
    /// </summary>
    private readonly DriverAppConfig _config = new("Operator Console", "http://api.test/", "key", "driver@example.com", "demo-password");
    /// <summary>
    /// This instance goes to both the view model and every page, so a Change on it reaches both, as
    /// the text-size test relies on.
    /// </summary>
    private readonly DemoDisplayPreferences _preferences = new();
    private readonly DemoSignInViewModel _viewModel;
    /// <summary>
    /// Open adds its windows to this application, and density keys such as DensityContentInset end
    /// up in its Resources.
    /// </summary>
    private readonly Application _app = new();

    public OperatorSignInPageTests()
    {
        TestDevice.Start();
        _viewModel = new DemoSignInViewModel(_config, _preferences);
    }

    [Fact]
    public void OpenedInAWindow_ShowsTheViewModelAndSendsTypingAndButtonsBack()
    {
        var page = Open(1200);
        // Each step is the parent container of its field's border, and that parent is what shows
        // or hides.
        var identifierStep = (VisualElement)page.FindByName<Border>("IdentifierField").Parent!;
        var passwordStep = (VisualElement)page.FindByName<Border>("PasswordField").Parent!;

        Assert.Equal("Sign in to Operator Console", page.Title);
        Assert.Equal("Continue", page.FindByName<Button>("ContinueButton").Text);
        Assert.Equal((true, false), (identifierStep.IsVisible, passwordStep.IsVisible));

        page.FindByName<Entry>("IdentifierEntry").Text = "driver@example.com";
        Assert.Equal("driver@example.com", _viewModel.Identifier);
        // SendClicked raises the button's click as a tap would, so the view model advances the
        // step.
        page.FindByName<Button>("ContinueButton").SendClicked();

        Assert.Equal((false, true), (identifierStep.IsVisible, passwordStep.IsVisible));
        // CurrentStepKey is read through the interface type.
        Assert.Equal(OperatorSignInStepKeys.Password, ((IOperatorSignInViewModel)_viewModel).CurrentStepKey);
    }

    [Fact]
    public void BusyOverlayErrorBannerAndDialogs_FollowTheViewModel()
    {
        var page = Open(1200);
        var errorBanner = page.FindByName<Border>("ErrorBanner");

        // One IsBusy flag drives the overlay, the spinner and the disabled Continue button
        // together.
        _viewModel.IsBusy = true;
        Assert.True(page.FindByName<Grid>("BusyOverlay").IsVisible);
        Assert.True(page.FindByName<ActivityIndicator>("BusyIndicator").IsRunning);
        Assert.False(page.FindByName<Button>("ContinueButton").IsEnabled);
        _viewModel.IsBusy = false;
        Assert.False(page.FindByName<Grid>("BusyOverlay").IsVisible);

        Assert.False(errorBanner.IsVisible);
        page.FindByName<Entry>("IdentifierEntry").Text = "driver@example.com";
        page.FindByName<Button>("ContinueButton").SendClicked();
        ((Entry)page.FindByName<Border>("PasswordField").Content!).Text = "wrong";
        // The password "wrong" fails the demo sign-in, so SignInError is set and the banner shows
        // that same text.
        page.FindByName<Button>("PasswordSignInButton").SendClicked();
        Assert.True(errorBanner.IsVisible);
        Assert.Equal(_viewModel.SignInError, ((Label)errorBanner.Content!).Text);

        // Opening display preferences shows only its overlay. After the close command, the
        // language button shows only the language overlay.
        page.FindByName<Button>("DisplayPreferencesButton").SendClicked();
        Assert.Equal((true, false), (page.FindByName<Grid>("DisplayPreferencesOverlay").IsVisible, page.FindByName<Grid>("LanguageOverlay").IsVisible));
        _viewModel.ClosePreferenceDialogsCommand.Execute(null);
        page.FindByName<Button>("MobileLanguageButton").SendClicked();
        Assert.Equal((false, true), (page.FindByName<Grid>("DisplayPreferencesOverlay").IsVisible, page.FindByName<Grid>("LanguageOverlay").IsVisible));
    }

    [Fact]
    public void BrandingAndAutomationIds_ComeFromTheSurfaceOptions()
    {
        // The "op" prefix in Options yields the automation ids "op.page", "op.identifier",
        // "op.submit" and "op.display-mode-dialog".
        var page = Open(1200, Options(keyboard: Keyboard.Numeric));

        Assert.Equal("op.page", page.AutomationId);
        Assert.Equal("op.identifier", page.FindByName<Entry>("IdentifierEntry").AutomationId);
        Assert.Equal("op.submit", page.FindByName<Button>("PasswordSignInButton").AutomationId);
        Assert.Equal("op.display-mode-dialog", page.FindByName<Grid>("DisplayPreferencesOverlay").AutomationId);
        Assert.Same(Keyboard.Numeric, page.FindByName<Entry>("IdentifierEntry").Keyboard);
        // The second and sixth Options arguments become the brand mark and the visual title. The
        // first color, Blue, fills the brand mark and Continue, and the third, Red, starts the
        // gradient.
        Assert.Equal(("OC", "Fleet"), (page.FindByName<Label>("BrandMarkLabel").Text, page.FindByName<Label>("VisualTitleLabel").Text));
        Assert.Equal(Colors.Blue, page.FindByName<Border>("BrandMark").BackgroundColor);
        Assert.Equal(Colors.Blue, page.FindByName<Button>("ContinueButton").BackgroundColor);
        Assert.Equal(Colors.Red, page.FindByName<GradientStop>("VisualGradientStart").Color);
        // With no versionText, the label shows "v" followed by the app's version string.
        Assert.Equal("v" + AppInfo.Current.VersionString, page.FindByName<Label>("VersionLabel").Text);

        // Explicit versionText and pageAutomationId replace the defaults, and a null keyboard
        // falls back to Keyboard.Default.
        var custom = Open(1200, Options(versionText: "Build 7", pageAutomationId: "sign-in"));
        Assert.Equal(("Build 7", "sign-in"), (custom.FindByName<Label>("VersionLabel").Text, custom.AutomationId));
        Assert.Same(Keyboard.Default, custom.FindByName<Entry>("IdentifierEntry").Keyboard);
    }

    /// <summary>
    /// At 800 wide there is one column and mobile controls. At 1200 the visual panel adds a second
    /// column. At 1800 the preference controls go inline. With showVisualPanel false the panel
    /// stays hidden even at 1800, while the inline controls still follow the width.
    /// </summary>
    [Theory]
    [InlineData(800, true, false, false)]
    [InlineData(1200, true, true, false)]
    [InlineData(1800, true, true, true)]
    [InlineData(1800, false, false, true)]
    public void WidthBreakpoints_ShowTheVisualPanelAndInlinePreferenceControls(double width, bool showVisualPanel, bool panel, bool inline)
    {
        // The window opens at 400 and is then resized, so the test checks the reaction to a width
        // change, not only to the starting width.
        var page = Open(400, Options(showVisualPanel: showVisualPanel));

        page.Window!.Width = width;

        Assert.Equal(panel, page.FindByName<Border>("VisualPanel").IsVisible);
        Assert.Equal(panel ? 2 : 1, page.FindByName<Grid>("SignInLayout").ColumnDefinitions.Count);
        Assert.Equal((inline, !inline), (page.FindByName<HorizontalStackLayout>("DesktopPreferenceControls").IsVisible, page.FindByName<HorizontalStackLayout>("MobilePreferenceControls").IsVisible));
    }

    [Fact]
    public void APageSizedWithoutAWindow_LaysOutForItsOwnSize()
    {
        var page = new OperatorSignInPage(_viewModel, _preferences, Options());

        // With no window, the page's own 1200×700 bounds pick the wide layout and size the
        // preferences dialog to 720 wide with a maximum height of 656.
        page.Layout(new Rect(0, 0, 1200, 700));

        Assert.True(page.FindByName<Border>("VisualPanel").IsVisible);
        Assert.Equal((720, 656), (page.FindByName<Border>("DisplayPreferencesDialog").WidthRequest, page.FindByName<Border>("DisplayPreferencesDialog").MaximumHeightRequest));
    }

    [Fact]
    public async Task TextSizeAndDensity_ApplyOnTheMainThreadWhenThePreferencesChange()
    {
        var page = Open(800);
        var eyebrow = page.FindByName<Label>("EyebrowLabel");
        var visualTitle = page.FindByName<Label>("VisualTitleLabel");
        Assert.Equal((13, true), (eyebrow.FontSize, eyebrow.FontAutoScalingEnabled));

        // Queues a blocking wait on the main thread, so the update work that follows the
        // preference change cannot run yet. That is why the font is still 13.
        var mainThreadBusy = new ManualResetEventSlim();
        MainThread.BeginInvokeOnMainThread(mainThreadBusy.Wait);
        _viewModel.SelectTextSizeCommand.Execute("large");
        _viewModel.SelectDensityCommand.Execute("comfortable");
        Assert.Equal(13, eyebrow.FontSize);
        mainThreadBusy.Set();
        // Releasing the block and then awaiting an empty main-thread call gives the queued updates
        // their turn before the checks.
        await MainThread.InvokeOnMainThreadAsync(() => { });

        // "large" scales by 1.125, so 13 becomes 14.625, and font auto-scaling is turned off.
        Assert.Equal((13 * 1.125, false), (eyebrow.FontSize, eyebrow.FontAutoScalingEnabled));
        Assert.Equal(36 * 1.125, visualTitle.FontSize);
        var metrics = SpatialDensityMetrics.Resolve(SpatialDensity.Comfortable, PointerPosture.Pointer, TargetPlatform.Other);
        // With comfortable pointer metrics, the field height is NavigationRowEnvelope (48) plus
        // 12, which is 60.
        Assert.Equal(metrics.NavigationRowEnvelope + 12, page.FindByName<Border>("IdentifierField").HeightRequest);
        Assert.Equal(metrics.ContentInset, page.FindByName<VerticalStackLayout>("SignInForm").Spacing);
        Assert.Equal(metrics.ContentInset, _app.Resources["DensityContentInset"]);

        // At 1200 wide the eyebrow takes a further factor: 14.625 × 0.8235… ≈ 12.04. The entry
        // becomes 16 × 1.125 × 0.92 = 16.56, and the visual title stays at 40.5.
        page.Window!.Width = 1200;
        Assert.Equal(13 * 1.125 * 0.8235294117647058, eyebrow.FontSize, 9);
        Assert.Equal(16 * 1.125 * 0.92, page.FindByName<Entry>("IdentifierEntry").FontSize, 9);
        Assert.Equal(36 * 1.125, visualTitle.FontSize);

        // Once the window is closed, a later change to "small" no longer resizes the eyebrow.
        _app.CloseWindow(page.Window);
        _preferences.Change(textSize: "small");
        await MainThread.InvokeOnMainThreadAsync(() => { });
        Assert.Equal(13 * 1.125 * 0.8235294117647058, eyebrow.FontSize, 9);
    }

    [Fact]
    public void StartupGate_HidesBothCloseButtonsAndRaisesNoCloseRequested()
    {
        var page = Open(1200);
        var closes = 0;
        page.CloseRequested += (_, _) => closes++;
        // This click comes before the gate is set, so it is the one close that gets counted.
        page.FindByName<Button>("CloseButton").SendClicked();

        // As a startup gate, both close buttons are hidden and clicking them raises nothing.
        page.ConfigureAsStartupGate();
        page.FindByName<Button>("CloseButton").SendClicked();
        page.FindByName<Button>("MobileCloseButton").SendClicked();

        Assert.Equal(1, closes);
        Assert.Equal((false, false), (page.FindByName<Button>("CloseButton").IsVisible, page.FindByName<Button>("MobileCloseButton").IsVisible));
    }

    [Fact]
    public void BlurRememberMeAndSignInSuccess_ReachTheViewModelAndThePage()
    {
        var page = Open(1200);
        var succeeded = 0;
        page.SignInSucceeded += (_, _) => succeeded++;
        var identifier = page.FindByName<Entry>("IdentifierEntry");

        // The text has no "@", so leaving the field shows the view model's IdentifierError under
        // it.
        identifier.Text = "driver.example.com";
        identifier.Unfocus();
        Assert.True(page.FindByName<Label>("IdentifierErrorLabel").IsVisible);
        Assert.Equal(_viewModel.IdentifierError, page.FindByName<Label>("IdentifierErrorLabel").Text);

        page.FindByName<Button>("UseLocalProofButton").SendClicked();
        page.FindByName<Button>("ContinueButton").SendClicked();
        var checkBox = page.FindByName<CheckBox>("RememberMeCheckBox");
        // The remember-me label is the second child of the checkbox's parent layout. Tapping it
        // sets RememberMe, which the checkbox mirrors, and unchecking writes false back.
        var rememberMeLabel = (Label)((Layout)checkBox.Parent!).Children[1];
        rememberMeLabel.GestureRecognizers[0].SendTapped(rememberMeLabel);
        Assert.True(_viewModel.RememberMe);
        Assert.True(checkBox.IsChecked);
        checkBox.IsChecked = false;
        Assert.False(_viewModel.RememberMe);

        // This sign-in press raises SignInSucceeded exactly once.
        page.FindByName<Button>("PasswordSignInButton").SendClicked();
        Assert.Equal(1, succeeded);
    }

    /// <summary>
    /// Opens a 900-high window of the given width on _app, so page.Window is set. Options() is used
    /// when no options are given.
    /// </summary>
    private OperatorSignInPage Open(double width, OperatorSignInSurfaceOptions? options = null)
    {
        var page = new OperatorSignInPage(_viewModel, _preferences, options ?? Options());
        _app.OpenWindow(new Window(page) { Width = width, Height = 900 });
        return page;
    }

    /// <summary>
    /// Only keyboard, panel visibility, version text and page automation id vary. The prefix, texts
    /// and five colors stay fixed.
    /// </summary>
    private static OperatorSignInSurfaceOptions Options(
        Keyboard? keyboard = null, bool showVisualPanel = true, string? versionText = null, string? pageAutomationId = null) =>
        new("op", "OC", "Org", "Product", "Ops", "Fleet", "Body", Colors.Blue, Colors.Navy, Colors.Red, Colors.Green, Colors.Yellow,
            keyboard, showVisualPanel, versionText, pageAutomationId);
}

public sealed class ThemeResourceTests
{
    [Fact]
    public void ControlsStyles_ResolveThroughSemanticTokensAndTokens()
    {
        // Load resolves the path as an embedded XAML resource of the Core.Maui assembly.
        var controls = Load("Core.Maui/Resources/Styles/Controls.xaml");

        // Controls merges exactly one dictionary of semantic tokens, which merges exactly one
        // more. Danger and CoreBrandPrimary resolve through that chain.
        var semanticTokens = Assert.Single(controls.MergedDictionaries);
        Assert.Single(semanticTokens.MergedDictionaries);
        Assert.Equal(Color.FromArgb("#C62828"), controls["Danger"]);
        Assert.Equal(Color.FromArgb("#0B5FFF"), controls["CoreBrandPrimary"]);
        // Implicit styles are keyed by the target type's full name. The Frame style has exactly
        // these four setters, in this order.
        var frame = (Style)controls[typeof(Frame).FullName!];
        Assert.Equal(
            [("BackgroundColor", Colors.White), ("BorderColor", Color.FromArgb("#E3E3E3")), ("CornerRadius", 8.0), ("Padding", new Thickness(16))],
            frame.Setters.Select(setter => (setter.Property, setter.Value)));
        var label = (Style)controls[typeof(Label).FullName!];
        Assert.Equal((typeof(Label), Color.FromArgb("#1F1F1F")), (label.TargetType, Assert.Single(label.Setters).Value));
    }

    [Fact]
    public void RhythmAndGeneratedThemes_MergeIntoAnAppsResourcesWithTheirKeys()
    {
        // Each dictionary merges into a fresh Application, and its keys are then readable through
        // app.Resources.
        var app = new Application();
        foreach (var path in new[]
        {
            "Core.Maui/Resources/Styles/SpatialRhythm.xaml",
            "Core.Maui/Resources/Themes/Generated/Elevation.xaml",
            "Core.Maui/Resources/Themes/Generated/Motion.xaml",
            "Core.Maui/Resources/Themes/Generated/Radius.xaml",
            "Core.Maui/Resources/Themes/Generated/Spacing.xaml",
            "Core.Maui/Resources/Themes/Generated/Typography.xaml"
        })
        {
            app.Resources.MergedDictionaries.Add(Load(path));
        }

        Assert.Equal(44.0, app.Resources["DensityInteractiveTargetFloor"]);
        Assert.Equal("var(--kendo-elevation-3)", app.Resources["elevation.semantic.elevation.dialog"]);
        Assert.Equal("120ms", app.Resources["motion.duration.fast"]);
        Assert.Equal(9999.0, app.Resources["radius.pill"]);
        Assert.Equal(16.0, app.Resources["spacing.scale.4"]);
        Assert.Equal("1.125rem", app.Resources["font.sizes.lg"]);
    }

    /// <summary>
    /// Builds a relative URI of the form "/path;assembly=Core.Maui".
    /// </summary>
    private static ResourceDictionary Load(string path) =>
        new() { Source = new Uri($"/{path};assembly=Core.Maui", UriKind.Relative) };
}
