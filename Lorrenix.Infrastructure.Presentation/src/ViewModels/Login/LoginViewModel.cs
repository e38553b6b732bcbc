using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Infrastructure.Presentation.Services;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Login;

/// <summary>
/// ViewModel per la finestra di login.
/// Supporta due modalità:
/// <list type="bullet">
///   <item>Login completo: Email + Password</item>
///   <item>Login rapido: tenta il refresh del token salvato senza richiedere la password</item>
/// </list>
/// Se l'email precedente è nota, la locka e mostra il pulsante "Quick login" che
/// tenta il refresh del token. Il tasto "Cambia account" sblocca l'email per un nuovo login.
/// </summary>
public sealed partial class LoginViewModel : ViewModelBase
{
    private readonly IAuthService _auth;
    private readonly ILoginPreferencesStore? _prefs;

    public LoginViewModel(IAuthService auth, ILoginPreferencesStore? prefs = null)
    {
        _auth = auth;
        _prefs = prefs;

        var lastEmail = prefs?.LoadLastEmail();
        if (!string.IsNullOrWhiteSpace(lastEmail))
        {
            Email = lastEmail;
            IsEmailLocked = true;
        }

        // Quick login needs both a remembered email and a saved refresh token. Auto-login
        // additionally needs the stored preference, so a saved true flag is ignored when there is
        // no token.
        IsQuickLoginAvailable = IsEmailLocked && auth.HasSavedRefreshToken;
        IsAutoLoginEnabled = IsQuickLoginAvailable && (prefs?.LoadAutoLogin() ?? false);
    }

    /// <summary>
    /// True quando l'accesso automatico è abilitato e la quick-login è disponibile.
    /// </summary>
    public bool ShouldAutoLogin => IsAutoLoginEnabled && IsQuickLoginAvailable;

    /// <summary>
    /// Esegue la quick-login silenziosa.
    /// - Successo: invoca <see cref="LoginSucceeded"/>.
    /// - Fallimento: disattiva la quick-login e l'accesso automatico
    ///   e mostra un messaggio di errore per chiedere l'inserimento manuale della password
    ///   senza richiedere di premere "Cambia account".
    /// </summary>
    public async Task TryAutoLoginAsync(CancellationToken ct = default)
    {
        // This silently does nothing unless auto-login is both enabled and possible, so it is
        // harmless to call at every startup.
        if (!ShouldAutoLogin)
            return;

        ErrorMessage = null;
        IsBusy = true;
        try
        {
            var ok = await _auth.TryRefreshAsync(ct);
            if (ok)
            {
                // The email is stored trimmed, the same form used for login.
                _prefs?.SaveLastEmail(Email.Trim());
                LoginSucceeded?.Invoke();
            }
            else
            {
                // Token rifiutato o scaduto: passa in modalità interattiva così
                // l'utente può inserire la password senza dover premere "Cambia account".
                IsQuickLoginAvailable = false;
                // The changed handler persists this false, so the next startup will not try
                // auto-login again.
                IsAutoLoginEnabled = false;
                ErrorMessage = "Sessione scaduta. Inserisci la password per continuare.";
            }
        }
        catch (OperationCanceledException)
        {
            ErrorMessage = "Operazione annullata.";
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Errore imprevisto: {ex.Message}";
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// This is raised only after a successful refresh or login, once the last email has been saved.
    /// </summary>
    public event Action? LoginSucceeded;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    public partial string Email { get; set; } = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    public partial string Password { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string? ErrorMessage { get; set; }

    [ObservableProperty]
    public partial bool IsBusy { get; set; }

    /// <summary>True quando l'email proviene da una sessione precedente (non editabile senza reset).</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    public partial bool IsEmailLocked { get; set; }

    /// <summary>True quando è disponibile un refresh token valido per il quick-login.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    public partial bool IsQuickLoginAvailable { get; set; }

    /// <summary>True se l'accesso automatico è abilitato (flag persistito nelle preferenze).</summary>
    [ObservableProperty]
    public partial bool IsAutoLoginEnabled { get; set; }

    /// <summary>
    /// Every change is written to the preferences at once, including changes made by the
    /// constructor and after a failed refresh.
    /// </summary>
    partial void OnIsAutoLoginEnabledChanged(bool value)
        => _prefs?.SaveAutoLogin(value);

    /// <summary>
    /// In quick-login mode the password may be empty; once quick login is turned off, a password
    /// becomes required.
    /// </summary>
    private bool CanLogin => !string.IsNullOrWhiteSpace(Email) &&
                              (IsQuickLoginAvailable || !string.IsNullOrWhiteSpace(Password)) &&
                              !IsBusy;

    /// <summary>Sblocca il campo Email per consentire il login con un account diverso.</summary>
    [RelayCommand]
    private void SwitchAccount()
    {
        Email = string.Empty;
        Password = string.Empty;
        IsEmailLocked = false;
        // The old refresh token is not used for the new account; the next login always goes
        // through email and password.
        IsQuickLoginAvailable = false;
        ErrorMessage = null;
    }

    [RelayCommand(CanExecute = nameof(CanLogin))]
    private async Task LoginAsync(CancellationToken ct)
    {
        ErrorMessage = null;
        IsBusy = true;
        try
        {
            bool success;
            string? error;

            // In quick mode the Password field is ignored entirely.
            if (IsQuickLoginAvailable)
            {
                // Modalità quick-login: prova il refresh del token salvato
                success = await _auth.TryRefreshAsync(ct);
                error = success ? null : "Sessione scaduta. Inserisci la password per continuare.";
            }
            else
            {
                (success, error) = await _auth.LoginAsync(Email.Trim(), Password, ct);
            }

            if (success)
            {
                _prefs?.SaveLastEmail(Email.Trim());
                LoginSucceeded?.Invoke();
            }
            else
            {
                // Quick-login fallita → passa in modalità manuale
                if (IsQuickLoginAvailable)
                {
                    // Clearing this makes the next attempt use email and password. LoginCommand is
                    // re-evaluated, so the button stays disabled until a password is typed.
                    IsQuickLoginAvailable = false;

                    // NON resettare IsEmailLocked: l'email del profilo precedente
                    // deve rimanere visibile e bloccata in modalità "Continua".
                }

                // This is a fallback for when the service reports failure without giving a
                // message.
                ErrorMessage = error ?? "Autenticazione non riuscita.";
            }
        }
        catch (OperationCanceledException)
        {
            ErrorMessage = "Operazione annullata.";
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Errore imprevisto: {ex.Message}";
        }
        finally
        {
            IsBusy = false;
        }
    }
}
