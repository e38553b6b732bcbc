/*
 * Stores one settings document per company database under a fixed id. Get returns defaults when
 * the document is absent: test mode on, empty username, password and PIN, and no optional value.
 * Save builds a complete document from the DTO and inserts it or updates it depending on whether
 * one exists, so every field is replaced.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.TesseraSanitaria;

internal sealed class TesseraSanitariaSettingsStore : ITesseraSanitariaSettingsStore
{
    /// <summary>
    /// Fixed key, so each company database holds at most one settings document.
    /// </summary>
    private const string SettingsId = "tessera-sanitaria-settings";

    private readonly ICompanyContextManager _manager;

    /// <summary>
    /// Resolved per access, so reads and writes target whichever company is selected at call time.
    /// </summary>
    private LorrenixDbContext Ctx =>
        _manager.Current ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public TesseraSanitariaSettingsStore(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<TesseraSanitariaSettingsDto> GetAsync(CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.TesseraSanitariaSettings.FindByIdAsync(SettingsId, cancellationToken);
        if (doc is null)
            return new TesseraSanitariaSettingsDto(true, string.Empty, string.Empty, string.Empty, null);

        return new TesseraSanitariaSettingsDto(doc.IsTest, doc.Username, doc.Password, doc.PinCode, doc.OpzionaleEntratel);
    }

    public async Task SaveAsync(TesseraSanitariaSettingsDto settings, CancellationToken cancellationToken = default)
    {
        var doc = new TesseraSanitariaSettingsDocument
        {
            Id = SettingsId,
            IsTest = settings.IsTest,
            Username = settings.Username,
            Password = settings.Password,
            PinCode = settings.PinCode,
            OpzionaleEntratel = settings.OpzionaleEntratel
        };

        // The existence check chooses insert for the first save and update afterwards.
        if (await Ctx.TesseraSanitariaSettings.FindByIdAsync(SettingsId, cancellationToken) is null)
            await Ctx.TesseraSanitariaSettings.InsertAsync(doc, cancellationToken);
        else
            await Ctx.TesseraSanitariaSettings.UpdateAsync(doc, cancellationToken);
    }
}
