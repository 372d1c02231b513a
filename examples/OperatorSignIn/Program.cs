/*
 * Starts the device and builds an Application with the library's theme dictionaries merged in. It
 * then loads the API settings, opens the library's sign-in page in a window and drives it through
 * four steps, printing after each one which field is shown, any error text and the page events
 * raised. It then marks the operator signed in and posts one diagnostic entry to the API's base
 * URL. StandInDevice.Start comes first so that Essentials' preferences, app and device facts and
 * main thread have implementations before the page and the reporter use them.
 */
using Core.Api.Clients;
using Core.Maui;
using Core.Maui.Runtime;
using Core.Maui.Services;
using Core.Maui.SignIn;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using OperatorSignIn;

// The host's part: the device, then the application with the library's theme resources.
StandInDevice.Start();
var app = new Application();
string[] themes =
[
    "Core.Maui/Resources/Styles/Controls.xaml",
    "Core.Maui/Resources/Styles/SpatialRhythm.xaml",
    "Core.Maui/Resources/Themes/Generated/Elevation.xaml",
    "Core.Maui/Resources/Themes/Generated/Motion.xaml",
    "Core.Maui/Resources/Themes/Generated/Radius.xaml",
    "Core.Maui/Resources/Themes/Generated/Spacing.xaml",
    "Core.Maui/Resources/Themes/Generated/Typography.xaml"
];
foreach (var theme in themes)
{
    // Each path becomes a relative resource URI inside the Core.Maui assembly, e.g.
    // "/Core.Maui/Resources/Styles/Controls.xaml;assembly=Core.Maui".
    app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri($"/{theme};assembly=Core.Maui", UriKind.Relative) });
}

// The app's part: its settings and config, its view model, and the library's sign-in page in a window.
var settings = MauiAppSettingsLoader.Load("Api", ["appsettings.json"], ["OPERATOR_API_BASE_URL"], ["OPERATOR_API_KEY"]);
// Prints the source the loader reports for the URL and for the key, so a run shows where each
// value was found.
Console.WriteLine($"API {settings.BaseUrl} from {settings.BaseUrlSource}, key from {settings.ApiKeySource}");
// The demo email and password given here are the values typed into the page by the steps below.
var config = new DriverAppConfig("Operator Console", settings.BaseUrl!, settings.ApiKey!, "driver@example.com", "demo-password");
var preferences = new DemoDisplayPreferences();
var viewModel = new DemoSignInViewModel(config, preferences);
// The brand colour fills three of the five colour slots of the options.
var brand = Color.FromArgb("#0B5FFF");
var options = new OperatorSignInSurfaceOptions(
    "operator", "OC", "Example Fleet", config.AppDisplayName, "Fleet operations", "Every route in one console",
    "Dispatch and follow your drivers.", brand, Color.FromArgb("#0842B0"), brand, Color.FromArgb("#4F46E5"), Color.FromArgb("#0F172A"));
var page = new OperatorSignInPage(viewModel, preferences, options);
// Collects the page's events; Act prints and then clears the list, so each printed line shows only
// what its own step raised.
var events = new List<string>();
page.SignInSucceeded += (_, _) => events.Add("SignInSucceeded");
page.CloseRequested += (_, _) => events.Add("CloseRequested");
var window = new Window(page) { Width = 1440, Height = 900 };
app.OpenWindow(window);
// Reports whether the page's VisualPanel is visible with the window at 1440 wide.
Console.WriteLine($"Page {page.AutomationId} '{page.Title}' at {window.Width}: visual panel shown {page.FindByName<Border>("VisualPanel").IsVisible}");

// A person at the page.
var identifierEntry = page.FindByName<Entry>("IdentifierEntry");
// The password Entry has no name of its own, so it is reached as the Content of the PasswordField
// border.
var passwordEntry = (Entry)page.FindByName<Border>("PasswordField").Content!;
Act("Continue with no identifier", () => page.FindByName<Button>("ContinueButton").SendClicked());
Act("Continue as the demo identifier", () =>
{
    identifierEntry.Text = config.DemoLoginEmail;
    page.FindByName<Button>("ContinueButton").SendClicked();
});
Act("Sign in with a wrong password", () =>
{
    passwordEntry.Text = "not-the-password";
    page.FindByName<Button>("PasswordSignInButton").SendClicked();
});
Act("Sign in with the right password", () =>
{
    passwordEntry.Text = config.DemoLoginPassword;
    page.FindByName<Button>("PasswordSignInButton").SendClicked();
});
app.CloseWindow(window);

// Signed in: the app's auth state, and one diagnostic entry to the product API.
var authState = new AuthStateService();
AuthStateService.Instance = authState;
// The handler is attached before SetLoggedIn(true), so the LoggedIn event is printed.
authState.LoggedIn += () => Console.WriteLine("Auth state: operator signed in");
authState.SetLoggedIn(true);
using var http = new HttpClient { BaseAddress = new Uri(config.ApiBaseUrl) };
var reporter = new MauiDiagnosticsReporter(new ClientDiagnosticsApiClient(http), "operator-console", "OperatorSignIn example");
// The {Identifier} placeholder takes the one argument, the identifier the view model holds after
// the steps above; "sign-in" is the entry's context.
await reporter.ReportAsync("Information", "Operator {Identifier} signed in", [viewModel.Identifier], "sign-in");
Console.WriteLine($"Reported the sign-in to {config.ApiBaseUrl}");
// The exit code is 0 only when the auth state reads signed in.
return authState.IsLoggedIn ? 0 : 1;

// Runs one step on the page, then prints what the page shows after it.
void Act(string step, Action act)
{
    act();
    // The identifier field is checked first, so if both fields' parents were visible this would
    // report "identifier"; "none" means neither is.
    var visibleStep = page.FindByName<Border>("IdentifierField").Parent is VisualElement { IsVisible: true } ? "identifier"
        : page.FindByName<Border>("PasswordField").Parent is VisualElement { IsVisible: true } ? "password"
        : "none";
    var identifierError = page.FindByName<Label>("IdentifierErrorLabel");
    var errorBanner = page.FindByName<Border>("ErrorBanner");
    // Error text is printed only while its label or banner is visible; a hidden one prints as an
    // empty string.
    Console.WriteLine($"{step}: {visibleStep} step shown; identifier error: '{(identifierError.IsVisible ? identifierError.Text : string.Empty)}'; "
        + $"sign-in error: '{(errorBanner.IsVisible ? ((Label)errorBanner.Content!).Text : string.Empty)}'; page events: [{string.Join(", ", events)}]");
    events.Clear();
}
