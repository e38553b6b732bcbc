namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Presentation-layer access to authentication state and flows. Keeping this
/// behind a narrow interface lets the ViewModel remain framework-agnostic.
/// </summary>
public interface IAuthService
{
    /// <summary>Logs in with the user's Cloud Auth email + password.</summary>
    Task<(bool Ok, string? ErrorMessage)> LoginAsync(
        string email, string password, CancellationToken ct = default);

    /// <summary>
    /// <see langword="true"/> when a refresh token is available
    /// (i.e. the user is currently logged in).
    /// </summary>
    bool HasSavedRefreshToken { get; }

    /// <summary>
    /// Attempts silent token refresh using the persisted refresh token.
    /// </summary>
    Task<bool> TryRefreshAsync(CancellationToken ct = default);
}
