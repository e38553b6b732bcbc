/*
 * Checks the Appointment rules: start must come before end, a subject cannot be blank, a
 * reschedule is recorded in history, and an outcome can be recorded only once and then blocks
 * rescheduling. It also checks that a Rescheduled outcome needs the id of the new appointment.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Tests.Domain;

public class AppointmentRulesTests
{
    /// <summary>
    /// A fixed UTC start at nine, so every expected time is exact.
    /// </summary>
    private static readonly DateTimeOffset Nine = new(2025, 5, 5, 9, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// A one-hour appointment from Nine. The subject is padded with spaces.
    /// </summary>
    private static Appointment Booked() =>
        Appointment.Create(AppointmentId.New(), AppointmentSubject.Create(" Mario Rossi ").Value, Nine, Nine.AddHours(1)).Value;

    [Fact]
    public void End_must_be_after_start()
    {
        var subject = AppointmentSubject.Create("Mario").Value;
        // An empty range (start equal to end) is refused with InvalidTimeRange. An update whose
        // end is before its start is refused too, and so is a whitespace-only subject.
        Assert.Equal("Appointment.InvalidTimeRange",
            Appointment.Create(AppointmentId.New(), subject, Nine, Nine).FirstError.Code);
        Assert.True(Booked().UpdateTimeRange(Nine, Nine.AddMinutes(-1)).IsError);
        Assert.True(AppointmentSubject.Create("  ").IsError);
    }

    [Fact]
    public void Reschedule_keeps_previous_times_in_history()
    {
        var appointment = Booked();
        var op = Guid.NewGuid();

        // Reschedule takes the new start and end, the operator id, a name and a reason. It adds
        // one history entry holding the previous and new start and the operator.
        Assert.False(appointment.Reschedule(Nine.AddDays(1), Nine.AddDays(1).AddHours(1), op, "Anna", "malattia").IsError);

        var entry = Assert.Single(appointment.History);
        Assert.Equal(Nine, entry.PreviousStart);
        Assert.Equal(Nine.AddDays(1), entry.NewStart);
        Assert.Equal(op, entry.ChangedByOperatorId);
        Assert.Equal(Nine.AddDays(1), appointment.Start);
    }

    [Fact]
    public void Outcome_is_write_once_and_closes_the_appointment_to_rescheduling()
    {
        var appointment = Booked();
        Assert.False(appointment.RecordOutcome(AppointmentOutcome.Attended).IsError);

        // A second outcome is refused. Rescheduling after an outcome is refused with AlreadyClosed
        // and adds no history entry.
        Assert.Equal("Appointment.OutcomeAlreadyRecorded", appointment.RecordOutcome(AppointmentOutcome.NoShow).FirstError.Code);
        Assert.Equal("Appointment.AlreadyClosed", appointment.Reschedule(Nine, Nine.AddHours(2), null, null).FirstError.Code);
        Assert.Empty(appointment.History);
    }

    [Fact]
    public void Rescheduled_outcome_needs_the_new_appointment()
    {
        var appointment = Booked();
        // Rescheduled without a target id is a Validation error and leaves Outcome null. With a
        // target id the outcome is accepted and the id is stored.
        Assert.Equal(ErrorType.Validation, appointment.RecordOutcome(AppointmentOutcome.Rescheduled).FirstError.Type);
        Assert.Null(appointment.Outcome);

        var target = Guid.NewGuid();
        Assert.False(appointment.RecordOutcome(AppointmentOutcome.Rescheduled, target).IsError);
        Assert.Equal(target, appointment.RescheduledToAppointmentId);
    }
}
