namespace Lorrenix.Services;

/// <summary>
/// The signed-in vendor account of this process: tokens from /connect/token, their expiry and the
/// user's identity (the token's sub, else the e-mail). One instance lives for the whole process.
/// </summary>
public sealed class TokenSession
{
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
    public string? UserEmail { get; set; }
    public string? UserId { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }

    public bool IsAuthenticated => AccessToken is not null;

    /// <summary>An access token that has not reached its (already shortened) expiry.</summary>
    public bool IsTokenFresh => AccessToken is not null && DateTimeOffset.UtcNow < ExpiresAt;

    public void Clear()
    {
        AccessToken = null;
        RefreshToken = null;
        UserEmail = null;
        UserId = null;
        ExpiresAt = default;
    }
}
