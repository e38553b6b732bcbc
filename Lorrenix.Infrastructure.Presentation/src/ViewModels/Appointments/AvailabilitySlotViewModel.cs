using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Appointments.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

/// <summary>
/// One weekly availability slot of a provider being edited; RemoveCommand takes it off the list.
/// </summary>
public sealed partial class AvailabilitySlotViewModel : ViewModelBase
{
    private readonly Action<AvailabilitySlotViewModel> _onRemove;

    public DayOfWeek Day { get; }
    public string From { get; }
    public string To { get; }

    public AvailabilitySlotViewModel(ResourceAvailabilitySlotDto slot, Action<AvailabilitySlotViewModel> onRemove)
    {
        Day = slot.Day;
        From = slot.From;
        To = slot.To;
        _onRemove = onRemove;
    }

    [RelayCommand]
    private void Remove() => _onRemove(this);
}
