using Lorrenix.Application.Appointments.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

/// <summary>Slot elementare della griglia del planner: uno spazio temporale occupato o libero in una colonna di giorno.</summary>
public abstract record PlannerSlot;

/// <summary>Slot che rappresenta un appuntamento già pianificato, mostrato come blocco colorato nella griglia.</summary>
/// <param name="Appointment">Il DTO dell'appuntamento associato allo slot.</param>
public sealed record AppointmentSlot(AppointmentDto Appointment) : PlannerSlot {
    /// <summary>Indica se l'appuntamento è nel passato senza un esito registrato (presenze ancora da completare).</summary>
    public bool IsPastWithoutOutcome => Appointment.End < DateTimeOffset.Now && Appointment.Outcome is null;

    /// <summary>Indica se il paziente si è presentato all'appuntamento (esito Attended o Late).</summary>
    public bool IsAttended => Appointment.Outcome is Lorrenix.Domain.Appointments.AppointmentOutcome.Attended or Lorrenix.Domain.Appointments.AppointmentOutcome.LateArrival;

    /// <summary>Indica se il paziente non si è presentato (Assente / No-Show).</summary>
    public bool IsNoShow => Appointment.Outcome == Lorrenix.Domain.Appointments.AppointmentOutcome.NoShow;

    /// <summary>Indica se l'appuntamento è stato spostato/riprogrammato.</summary>
    public bool IsRescheduled => Appointment.Outcome == Lorrenix.Domain.Appointments.AppointmentOutcome.Rescheduled;

    /// <summary>Indica se l'appuntamento è stato regolarizzato.</summary>
    public bool IsRegularized => Appointment.IsRegularized;
}

/// <summary>Slot di "aggiunta" che permette di creare un nuovo appuntamento in quella posizione della griglia.</summary>
/// <param name="Date">Data del giorno al quale appartiene lo slot, usata per pre-compilare il nuovo appuntamento.</param>
/// <param name="IsVisible">Se <c>true</c>, lo slot è mostrato come segnaposto visibile (es. giorno vuoto); altrimenti resta come separatore implicito.</param>
public sealed record AddSlot(DateOnly Date, bool IsVisible) : PlannerSlot;
