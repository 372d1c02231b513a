/*
 * Defines the view model behind an operator sign-in screen: bindable text for labels, errors and
 * preference dialogs, flags for each step, and commands that move the flow from identifier to
 * password, with optional one-time-code or product-specific steps. Implementers must supply the
 * core members. Default interface members give any step or option an implementation leaves out a
 * fixed empty, null or false value. Changes are reported through INotifyPropertyChanged, and a
 * completed sign-in is reported through SignInSucceeded.
 */
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Core.Maui.SignIn;

public interface IOperatorSignInViewModel : INotifyPropertyChanged
{
    event EventHandler? SignInSucceeded;

    string Identifier { get; set; }

    string Password { get; set; }

    /// <summary>
    /// A default member can be reached only through the interface type. If an implementing class
    /// declares a member with the same signature, that member is used in place of the default,
    /// including inside CurrentStepKey.
    /// </summary>
    public bool IsOneTimeCodeStep => false;

    public bool IsProductSpecificStep => false;

    /// <summary>
    /// Returns the first active step in priority order: product-specific, then one-time code, then
    /// password, then identifier. With both extra steps left at their false defaults,
    /// IsPasswordStep true gives "password" and false gives "identifier". If an implementation
    /// turns both extra steps on, "product-specific" wins.
    /// </summary>
    public string CurrentStepKey =>
        IsProductSpecificStep
            ? "product-specific"
            : IsOneTimeCodeStep
                ? "one-time-code"
                : IsPasswordStep
                    ? "password"
                    : "identifier";

    /// <summary>
    /// The default getter always returns empty and the setter discards what it is given, so a bound
    /// entry keeps no text unless the property is implemented.
    /// </summary>
    public string VerificationCode
    {
        get => string.Empty;
        set { }
    }

    public string? DevelopmentOneTimeCode => null;

    /// <summary>
    /// This is derived from DevelopmentOneTimeCode, so it is false for the default null and for any
    /// blank or whitespace code.
    /// </summary>
    public bool HasDevelopmentOneTimeCode =>
        !string.IsNullOrWhiteSpace(DevelopmentOneTimeCode);

    public View? ProductSpecificStepContent => null;

    public bool ShowRememberMe => false;

    /// <summary>
    /// Like VerificationCode, the default ignores writes and always reads false.
    /// </summary>
    public bool RememberMe
    {
        get => false;
        set { }
    }

    public string RememberMeLabel => string.Empty;

    public string OneTimeCodeTitle => string.Empty;

    public string OneTimeCodeInstruction => string.Empty;

    public string VerificationCodeLabel => string.Empty;

    public string VerificationCodePlaceholder => string.Empty;

    public string VerifyAndSignInLabel => string.Empty;

    public string ResendCodeLabel => string.Empty;

    public string DevelopmentOneTimeCodeDisplayText => string.Empty;

    /// <summary>
    /// Both one-time-code commands default to null, so bindings get no command unless the step is
    /// implemented.
    /// </summary>
    public ICommand? VerifyOneTimeCodeCommand => null;

    public ICommand? ResendOneTimeCodeCommand => null;

    /// <summary>
    /// From here on, no member has a default, so every implementation must provide them.
    /// </summary>
    string IdentifierError { get; }

    string SignInError { get; }

    string ResetStatus { get; }

    bool HasIdentifierError { get; }

    bool HasSignInError { get; }

    bool IsIdentifierStep { get; }

    bool IsPasswordStep { get; }

    bool IsBusy { get; }

    bool CanContinue { get; }

    bool ShowLocalProofCredentials { get; }

    string LocalProofTitle { get; }

    string LocalProofSummary { get; }

    string UseLocalProofLabel { get; }

    string EyebrowText { get; }

    string SignInTitle { get; }

    string LeadText { get; }

    string IdentifierLabel { get; }

    string IdentifierPlaceholder { get; }

    string ContinueLabel { get; }

    string AccountLabel { get; }

    string ChangeAccountLabel { get; }

    string PasswordLabel { get; }

    string SignInLabel { get; }

    string ForgotPasswordLabel { get; }

    string DisplayModeTitle { get; }

    string DisplayModeSectionLabel { get; }

    string AutoDisplayModeLabel { get; }

    string LightLabel { get; }

    string DarkLabel { get; }

    string TextSizeLabel { get; }

    string AutoTextSizeLabel { get; }

    string SmallTextLabel { get; }

    string DefaultTextLabel { get; }

    string LargeTextLabel { get; }

    string ExtraLargeTextLabel { get; }

    string DensityLabel { get; }

    string AutoDensityLabel { get; }

    string CompactDensityLabel { get; }

    string StandardDensityLabel { get; }

    string ComfortableDensityLabel { get; }

    string LanguageTitle { get; }

    string AutoLanguageLabel { get; }

    string CurrentLanguageDisplayLabel { get; }

    string EnglishLanguageLabel { get; }

    string SpanishLanguageLabel { get; }

    string FrenchLanguageLabel { get; }

    /// <summary>
    /// There is one indicator string for each display mode, text size, density and language option,
    /// alongside the option labels declared above.
    /// </summary>
    string DisplayModeAutoIndicator { get; }

    string DisplayModeLightIndicator { get; }

    string DisplayModeDarkIndicator { get; }

    string TextSizeSystemIndicator { get; }

    string TextSizeSmallIndicator { get; }

    string TextSizeDefaultIndicator { get; }

    string TextSizeLargeIndicator { get; }

    string TextSizeExtraLargeIndicator { get; }

    string DensitySystemIndicator { get; }

    string DensityCompactIndicator { get; }

    string DensityStandardIndicator { get; }

    string DensityComfortableIndicator { get; }

    string LanguageSystemIndicator { get; }

    string LanguageEnglishIndicator { get; }

    string LanguageSpanishIndicator { get; }

    string LanguageFrenchIndicator { get; }

    string TermsOfUseLabel { get; }

    string PrivacyPolicyLabel { get; }

    string CopyrightText { get; }

    /// <summary>
    /// These are the open-state flags for the two preference dialogs, and
    /// ClosePreferenceDialogsCommand is the only close command declared for them.
    /// </summary>
    bool IsDisplayModeDialogOpen { get; }

    bool IsLanguageDialogOpen { get; }

    ICommand ContinueCommand { get; }

    ICommand SignInCommand { get; }

    ICommand ChangeIdentifierCommand { get; }

    ICommand ForgotPasswordCommand { get; }

    ICommand OpenDisplayModeDialogCommand { get; }

    ICommand OpenLanguageDialogCommand { get; }

    ICommand ClosePreferenceDialogsCommand { get; }

    ICommand SelectDisplayModeCommand { get; }

    ICommand SelectTextSizeCommand { get; }

    ICommand SelectDensityCommand { get; }

    ICommand SelectLanguageCommand { get; }

    ICommand UseLocalProofCommand { get; }

    ICommand OpenPrivacyPolicyCommand { get; }

    ICommand OpenTermsOfUseCommand { get; }

    void RestoreDraftIdentifier();

    void ValidateIdentifierOnBlur();

    Task LoadAsync();
}
