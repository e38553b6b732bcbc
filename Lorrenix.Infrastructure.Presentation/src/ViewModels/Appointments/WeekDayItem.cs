namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

/// <summary>
/// A day of the week offered when adding an availability slot, with its Italian name.
/// </summary>
public sealed record WeekDayItem(DayOfWeek Value, string Label)
{
    public override string ToString() => Label;
}
