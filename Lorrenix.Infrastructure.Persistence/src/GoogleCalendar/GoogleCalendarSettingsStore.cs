/*
 * Keeps one Google Calendar settings record per company under a fixed id, converting it to and
 * from the application DTO. Tokens are encrypted on write and decrypted on read. Empty tokens are
 * stored as null, and tokens that cannot be decrypted come back as null. Each call resolves the
 * current company context first. ResetConnectionAsync reads through GetAsync and writes through
 * SaveAsync, clearing the connection fields but keeping ShowExternalEvents.
 */
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.DTOs;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.GoogleCalendar;

internal sealed class GoogleCalendarSettingsStore : IGoogleCalendarSettingsStore
{
    // Singleton ID: le impostazioni Google sono uniche per azienda.
    private const string SingletonId = "google-calendar-settings";

    private readonly ICompanyContextManager _manager;
    private readonly ITokenEncryptor _encryptor;

    public GoogleCalendarSettingsStore(ICompanyContextManager manager, ITokenEncryptor encryptor)
    {
        _manager   = manager;
        _encryptor = encryptor;
    }

    /// <summary>
    /// Evaluated on every access, so each call uses whichever company is current at that moment;
    /// with none selected the public methods throw before reading or writing.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public async Task<GoogleCalendarSettingsDto> GetAsync(CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.GoogleCalendarSettings.FindByIdAsync(SingletonId, cancellationToken);
        // A company with no record yet gets a fresh DTO, so callers never receive null.
        if (doc is null)
            return new GoogleCalendarSettingsDto();

        // Ticks are read at offset zero to match SaveAsync, which stores UtcTicks: an expiry saved
        // as 10:00+02:00 comes back as 08:00+00:00, the same instant with a different offset.
        return new GoogleCalendarSettingsDto
        {
            IsConnected        = doc.IsConnected,
            AccessToken        = SafeDecrypt(doc.EncryptedAccessToken),
            RefreshToken       = SafeDecrypt(doc.EncryptedRefreshToken),
            TokenExpiry        = doc.TokenExpiryTicks.HasValue
                                     ? new DateTimeOffset(doc.TokenExpiryTicks.Value, TimeSpan.Zero)
                                     : null,
            CalendarId         = doc.CalendarId,
            CalendarSummary    = doc.CalendarSummary,
            ShowExternalEvents = doc.ShowExternalEvents,
            ConnectedAt        = doc.ConnectedAtTicks.HasValue
                                     ? new DateTimeOffset(doc.ConnectedAtTicks.Value, TimeSpan.Zero)
                                     : null,
        };
    }

    public async Task SaveAsync(GoogleCalendarSettingsDto settings, CancellationToken cancellationToken = default)
    {
        // The document is built from the DTO alone, so every stored field is replaced; a null in
        // the DTO clears the stored value rather than keeping it.
        var doc = new GoogleCalendarSettingsDocument
        {
            Id                    = SingletonId,
            IsConnected           = settings.IsConnected,
            EncryptedAccessToken  = SafeEncrypt(settings.AccessToken),
            EncryptedRefreshToken = SafeEncrypt(settings.RefreshToken),
            TokenExpiryTicks      = settings.TokenExpiry?.UtcTicks,
            CalendarId            = settings.CalendarId,
            CalendarSummary       = settings.CalendarSummary,
            ShowExternalEvents    = settings.ShowExternalEvents,
            ConnectedAtTicks      = settings.ConnectedAt?.UtcTicks,
        };

        // The lookup only chooses between insert and update; the same document is written either
        // way.
        var existing = await Ctx.GoogleCalendarSettings.FindByIdAsync(SingletonId, cancellationToken);
        if (existing is null)
            await Ctx.GoogleCalendarSettings.InsertAsync(doc, cancellationToken);
        else
            await Ctx.GoogleCalendarSettings.UpdateAsync(doc, cancellationToken);
    }

    public async Task ResetConnectionAsync(CancellationToken cancellationToken = default)
    {
        // Reading first keeps ShowExternalEvents, the one field left untouched; if no record
        // exists the save creates one from default values.
        var current = await GetAsync(cancellationToken);
        current.IsConnected        = false;
        current.AccessToken        = null;
        current.RefreshToken       = null;
        current.TokenExpiry        = null;
        current.CalendarId         = null;
        current.CalendarSummary    = null;
        current.ConnectedAt        = null;
        await SaveAsync(current, cancellationToken);
    }

    private string? SafeEncrypt(string? plaintext)
    {
        // Null and empty both become null, so an empty token is never encrypted and reads back as
        // null rather than an empty string.
        if (string.IsNullOrEmpty(plaintext)) return null;
        return _encryptor.Encrypt(plaintext);
    }

    private string? SafeDecrypt(string? ciphertext)
    {
        if (string.IsNullOrEmpty(ciphertext)) return null;
        // Any exception from Decrypt is swallowed here, so one unreadable token does not stop the
        // rest of the settings from loading.
        try
        {
            return _encryptor.Decrypt(ciphertext);
        }
        catch
        {
            // Decryption failed (key mismatch, coupling change, etc.) — treat as no token.
            return null;
        }
    }
}
