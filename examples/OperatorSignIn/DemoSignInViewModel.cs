/*
 * Runs a two-step sign-in against the demo login in the app's config: Continue checks that the
 * identifier is a well-formed email address before showing the password step, and SignIn compares
 * identifier and password with the configured pair before raising SignInSucceeded. State changes
 * go through Update, which raises one PropertyChanged with an empty name, so the many computed
 * labels and check marks are re-read together. Text size and density live in the shared
 * DemoDisplayPreferences; display mode and language only in this model's fields. RelayCommand
 * turns a delegate into an ICommand that can always run.
 */
using System.ComponentModel;
using System.Net.Mail;
using System.Windows.Input;
using Core.Maui;
using Core.Maui.SignIn;

namespace OperatorSignIn;

/// <summary>The simplest app's sign-in view model: plain labels and the demo login of the app's config.</summary>
public sealed class DemoSignInViewModel : IOperatorSignInViewModel
{
    private readonly IApiKeyLoginAppConfig _config;
    private readonly DemoDisplayPreferences _preferences;
    /// <summary>
    /// Both hold option codes as the select commands pass them, such as "dark" or "fr", with
    /// "system" meaning no choice; only the indicators and the language label read them.
    /// </summary>
    private string _displayMode = "system";
    private string _language = "system";

    public DemoSignInViewModel(IApiKeyLoginAppConfig config, DemoDisplayPreferences preferences)
    {
        _config = config;
        _preferences = preferences;
        ContinueCommand = new RelayCommand(_ => Continue());
        SignInCommand = new RelayCommand(_ => SignIn());
        ChangeIdentifierCommand = new RelayCommand(_ => Update(() => IsPasswordStep = false));
        ForgotPasswordCommand = new RelayCommand(_ => Update(() => ResetStatus = "Ask your administrator for a new password."));
        OpenDisplayModeDialogCommand = new RelayCommand(_ => Update(() => IsDisplayModeDialogOpen = true));
        OpenLanguageDialogCommand = new RelayCommand(_ => Update(() => IsLanguageDialogOpen = true));
        // The chained assignment closes both dialogs: IsLanguageDialogOpen = false yields false,
        // which is then stored in IsDisplayModeDialogOpen.
        ClosePreferenceDialogsCommand = new RelayCommand(_ => Update(() => IsDisplayModeDialogOpen = IsLanguageDialogOpen = false));
        // The parameter is cast to string, so a CommandParameter that is not a string throws
        // InvalidCastException when the command runs.
        SelectDisplayModeCommand = new RelayCommand(mode => Update(() => _displayMode = (string)mode!));
        // Passing only textSize leaves density null, which Change reads as keep the current value;
        // the density command below does the reverse.
        SelectTextSizeCommand = new RelayCommand(size => Update(() => _preferences.Change(textSize: (string)size!)));
        SelectDensityCommand = new RelayCommand(density => Update(() => _preferences.Change(density: (string)density!)));
        SelectLanguageCommand = new RelayCommand(language => Update(() => _language = (string)language!));
        // Fills both fields from the demo login and clears the identifier error in one
        // notification, without changing IsPasswordStep, so the step shown stays the same.
        UseLocalProofCommand = new RelayCommand(_ => Update(() => (Identifier, Password, IdentifierError) = (DemoEmail, DemoPassword, string.Empty)));
        OpenPrivacyPolicyCommand = new RelayCommand(_ => { });
        OpenTermsOfUseCommand = new RelayCommand(_ => { });
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event EventHandler? SignInSucceeded;

    public string Identifier
    {
        get;
        // A null from a binding is stored as an empty string, so the Trim and Length calls below
        // never meet null.
        set => Update(() => field = value ?? string.Empty);
    } = string.Empty;

    public string Password
    {
        get;
        set => Update(() => field = value ?? string.Empty);
    } = string.Empty;

    public bool ShowRememberMe => true;

    public bool RememberMe
    {
        get;
        set => Update(() => field = value);
    }

    public string RememberMeLabel => "Remember me";

    public string IdentifierError { get; private set; } = string.Empty;

    public string SignInError { get; private set; } = string.Empty;

    public string ResetStatus { get; private set; } = string.Empty;

    public bool HasIdentifierError => IdentifierError.Length > 0;

    public bool HasSignInError => SignInError.Length > 0;

    public bool IsIdentifierStep => !IsPasswordStep;

    public bool IsPasswordStep { get; private set; }

    public bool IsBusy
    {
        get;
        set => Update(() => field = value);
    }

    public bool CanContinue => !IsBusy;

    /// <summary>
    /// The demo-login box shows only when the config gives a non-empty demo email; the demo
    /// password is not looked at here.
    /// </summary>
    public bool ShowLocalProofCredentials => DemoEmail.Length > 0;

    public string LocalProofTitle => "Demo login";

    public string LocalProofSummary => $"{DemoEmail} / {DemoPassword}";

    public string UseLocalProofLabel => "Use the demo login";

    public string EyebrowText => "Operator access";

    public string SignInTitle => $"Sign in to {_config.AppDisplayName}";

    public string LeadText => "Use your operator account.";

    public string IdentifierLabel => "Email";

    public string IdentifierPlaceholder => "name@example.com";

    public string ContinueLabel => "Continue";

    public string AccountLabel => "Account";

    public string ChangeAccountLabel => "Change";

    public string PasswordLabel => "Password";

    public string SignInLabel => "Sign in";

    public string ForgotPasswordLabel => "Forgot password?";

    public string DisplayModeTitle => "Display";

    public string DisplayModeSectionLabel => "Mode";

    public string AutoDisplayModeLabel => "Automatic";

    public string LightLabel => "Light";

    public string DarkLabel => "Dark";

    public string TextSizeLabel => "Text size";

    public string AutoTextSizeLabel => "Automatic";

    public string SmallTextLabel => "Small";

    public string DefaultTextLabel => "Default";

    public string LargeTextLabel => "Large";

    public string ExtraLargeTextLabel => "Extra large";

    public string DensityLabel => "Density";

    public string AutoDensityLabel => "Automatic";

    public string CompactDensityLabel => "Compact";

    public string StandardDensityLabel => "Standard";

    public string ComfortableDensityLabel => "Comfortable";

    public string LanguageTitle => "Language";

    public string AutoLanguageLabel => "Automatic";

    /// <summary>
    /// A chosen code is shown upper-cased, e.g. "fr" gives "FR"; with "system" the button reads
    /// "Language".
    /// </summary>
    public string CurrentLanguageDisplayLabel => _language == "system" ? "Language" : _language.ToUpperInvariant();

    public string EnglishLanguageLabel => "English";

    public string SpanishLanguageLabel => "Español";

    public string FrenchLanguageLabel => "Français";

    /// <summary>
    /// Mark gives "✓" only to the option equal to the current value, so any code other than these
    /// three marks none.
    /// </summary>
    public string DisplayModeAutoIndicator => Mark(_displayMode, "system");

    public string DisplayModeLightIndicator => Mark(_displayMode, "light");

    public string DisplayModeDarkIndicator => Mark(_displayMode, "dark");

    public string TextSizeSystemIndicator => Mark(_preferences.TextSize, "system");

    public string TextSizeSmallIndicator => Mark(_preferences.TextSize, "small");

    public string TextSizeDefaultIndicator => Mark(_preferences.TextSize, "default");

    public string TextSizeLargeIndicator => Mark(_preferences.TextSize, "large");

    public string TextSizeExtraLargeIndicator => Mark(_preferences.TextSize, "extra-large");

    public string DensitySystemIndicator => Mark(_preferences.Density, "system");

    public string DensityCompactIndicator => Mark(_preferences.Density, "compact");

    public string DensityStandardIndicator => Mark(_preferences.Density, "standard");

    public string DensityComfortableIndicator => Mark(_preferences.Density, "comfortable");

    public string LanguageSystemIndicator => Mark(_language, "system");

    public string LanguageEnglishIndicator => Mark(_language, "en");

    public string LanguageSpanishIndicator => Mark(_language, "es");

    public string LanguageFrenchIndicator => Mark(_language, "fr");

    public string TermsOfUseLabel => "Terms of use";

    public string PrivacyPolicyLabel => "Privacy policy";

    public string CopyrightText => "© 2026 Example Fleet";

    public bool IsDisplayModeDialogOpen { get; private set; }

    public bool IsLanguageDialogOpen { get; private set; }

    public ICommand ContinueCommand { get; }

    public ICommand SignInCommand { get; }

    public ICommand ChangeIdentifierCommand { get; }

    public ICommand ForgotPasswordCommand { get; }

    public ICommand OpenDisplayModeDialogCommand { get; }

    public ICommand OpenLanguageDialogCommand { get; }

    public ICommand ClosePreferenceDialogsCommand { get; }

    public ICommand SelectDisplayModeCommand { get; }

    public ICommand SelectTextSizeCommand { get; }

    public ICommand SelectDensityCommand { get; }

    public ICommand SelectLanguageCommand { get; }

    public ICommand UseLocalProofCommand { get; }

    public ICommand OpenPrivacyPolicyCommand { get; }

    public ICommand OpenTermsOfUseCommand { get; }

    /// <summary>
    /// A demo email or password absent from the config counts as empty; an empty demo password
    /// makes every sign-in fail.
    /// </summary>
    private string DemoEmail => _config.DemoLoginEmail ?? string.Empty;

    private string DemoPassword => _config.DemoLoginPassword ?? string.Empty;

    public void RestoreDraftIdentifier()
    {
        // The simplest app keeps no draft.
    }

    /// <summary>
    /// Checks on blur only when something is typed, so leaving an empty field shows no error; a
    /// blank identifier is reported by Continue instead.
    /// </summary>
    public void ValidateIdentifierOnBlur()
    {
        if (Identifier.Length > 0)
        {
            Update(() => IdentifierError = CheckIdentifier());
        }
    }

    public Task LoadAsync() => Task.CompletedTask;

    private static string Mark(string current, string value) => current == value ? "✓" : string.Empty;

    /// <summary>
    /// Three outcomes on the trimmed text: blank gives the enter-your-email message; text that
    /// MailAddress parses and whose bare address equals the whole text passes, so a display-name
    /// form with angle brackets fails; anything else is invalid.
    /// </summary>
    private string CheckIdentifier() =>
        Identifier.Trim().Length == 0 ? "Enter your email address."
        : MailAddress.TryCreate(Identifier.Trim(), out var address) && address.Address == Identifier.Trim() ? string.Empty
        : "Enter a valid email address.";

    /// <summary>
    /// Moves to the password step only when the identifier passes; otherwise the step stays and the
    /// error shows, both in the same notification.
    /// </summary>
    private void Continue() => Update(() =>
    {
        IdentifierError = CheckIdentifier();
        IsPasswordStep = IdentifierError.Length == 0;
    });

    private void SignIn()
    {
        // The email matches ignoring letter case and outer spaces, the password must match
        // exactly, and an empty demo password rejects every attempt.
        var valid = string.Equals(Identifier.Trim(), DemoEmail, StringComparison.OrdinalIgnoreCase)
            && Password == DemoPassword
            && DemoPassword.Length > 0;
        // The error is set or cleared and bindings refreshed before SignInSucceeded fires, so its
        // handlers see the cleared error.
        Update(() => SignInError = valid ? string.Empty : "The email or password is not right.");
        if (valid)
        {
            SignInSucceeded?.Invoke(this, EventArgs.Empty);
        }
    }

    // Every change refreshes all bindings: the labels derive from a few fields.
    private void Update(Action change)
    {
        change();
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }
}

/// <summary>
/// Wraps a delegate as an ICommand that can always execute; CanExecuteChanged keeps no handlers
/// since that answer never changes.
/// </summary>
public sealed class RelayCommand(Action<object?> execute) : ICommand
{
    public event EventHandler? CanExecuteChanged
    {
        add { }
        remove { }
    }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => execute(parameter);
}
