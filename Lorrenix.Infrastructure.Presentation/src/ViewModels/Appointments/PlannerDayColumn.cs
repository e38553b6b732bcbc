using System.Globalization;
using Lorrenix.Application.Appointments.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

/// <summary>Una colonna della vista settimana del planner: rappresenta un singolo giorno con i suoi appuntamenti.</summary>
/// <param name="Date">Data del giorno rappresentato dalla colonna.</param>
/// <param name="IsToday">Indica se il giorno è quello corrente (evidenziato nella UI).</param>
/// <param name="Appointments">Elenco degli appuntamenti pianificati per il giorno.</param>
public sealed record PlannerDayColumn(
    DateOnly Date,
    bool IsToday,
    IReadOnlyList<AppointmentDto> Appointments
) {
    /// <summary>Etichetta testuale del giorno della settimana (es. "Lun"), in cultura italiana.</summary>
    public string DayName => Date.ToString("ddd", CultureInfo.GetCultureInfo("it-IT"));

    /// <summary>Numero del giorno del mese, formattato come stringa per la UI.</summary>
    public string DayNumber => Date.Day.ToString();

    /// <summary>Indica se il giorno non ha appuntamenti (utile per il segnaposto di colonna vuota).</summary>
    public bool IsEmpty => Appointments.Count == 0;

    /// <summary>
    /// Sequenza "Add, App, Add, App, Add" che alterna uno slot di aggiunta tra un appuntamento e il successivo.
    /// Se il giorno è vuoto, contiene un singolo AddSlot visibile come segnaposto.
    /// </summary>
    public IReadOnlyList<PlannerSlot> Slots => Appointments.Count == 0
        ? [new AddSlot(Date, IsVisible: true)]
        : [new AddSlot(Date, false), .. Appointments.SelectMany<AppointmentDto, PlannerSlot>(app => [new AppointmentSlot(app), new AddSlot(Date, false)])];
};
