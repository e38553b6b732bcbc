/*
 * Reads and writes the selected company's appointments module settings as one document under a
 * fixed id, through whichever database context the company context manager holds. GetAsync falls
 * back to built-in defaults when no document exists. SaveAsync overwrites the whole document,
 * inserting it on the first save and updating it afterwards.
 */
using Lorrenix.Application.Appointments;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Appointments;

/// <summary>
/// Impostazioni del modulo appuntamenti con scope per azienda.
/// </summary>
internal sealed class AppointmentsModuleSettingsStore : IAppointmentsModuleSettingsStore
{
    private readonly ICompanyContextManager _manager;

    /// <summary>
    /// Resolved on every access, so each call uses the company context that is current at that
    /// moment; with no company selected it throws instead of returning null.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public AppointmentsModuleSettingsStore(ICompanyContextManager manager) => _manager = manager;

    public async Task<AppointmentsModuleSettingsDto> GetAsync(CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.AppointmentsModuleSettings.FindByIdAsync(
            "appointments-settings", cancellationToken);
        // Defaults used when nothing has been saved yet: 60 minutes and grouping by service
        // provider.
        if (doc is null)
            return new AppointmentsModuleSettingsDto("Appuntamento", 60, PlannerGroupingMode.ServiceProvider);

        // The grouping mode is stored as the enum member name that SaveAsync writes with ToString;
        // Enum.Parse throws if the stored text names no member.
        return new AppointmentsModuleSettingsDto(
            doc.AppointmentLabel,
            doc.DefaultDurationMinutes,
            Enum.Parse<PlannerGroupingMode>(doc.DefaultPlannerGroupingMode));
    }

    public async Task SaveAsync(AppointmentsModuleSettingsDto settings, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.AppointmentsModuleSettings.FindByIdAsync(
            "appointments-settings", cancellationToken);
        var doc = new AppointmentsModuleSettingsDocument
        {
            Id = "appointments-settings",
            AppointmentLabel = settings.AppointmentLabel,
            DefaultDurationMinutes = settings.DefaultDurationMinutes,
            DefaultPlannerGroupingMode = settings.DefaultPlannerGroupingMode.ToString(),
        };
        if (existing is null)
            await Ctx.AppointmentsModuleSettings.InsertAsync(doc, cancellationToken);
        else
            await Ctx.AppointmentsModuleSettings.UpdateAsync(doc, cancellationToken);
    }
}
