namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Persists the login form's last-used email, the refresh token and the
/// "auto login" switch across app launches.
/// </summary>
public interface ILoginPreferencesStore
{
    string LoadLastEmail();
    void SaveLastEmail(string email);

    /// <summary>
    /// Refresh token persisted across launches so sign-in can be restored silently.
    /// </summary>
    string LoadRefreshToken();
    void SaveRefreshToken(string token);
    void ClearRefreshToken();

    /// <summary>
    /// Auto-login switch, stored separately from the token itself.
    /// </summary>
    bool LoadAutoLogin();
    void SaveAutoLogin(bool enabled);
}
