/*
 * Pairs an appointment with a selection flag and calls the supplied callback whenever the flag
 * actually changes value, so the owner can react to each selection change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Application.Appointments.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class SelectableAppointmentViewModel : ObservableObject
{
    public AppointmentDto Appointment { get; }
    private readonly Action _onChanged;

    [ObservableProperty]
    private bool _isSelected;

    public SelectableAppointmentViewModel(AppointmentDto appointment, Action onChanged)
    {
        Appointment = appointment;
        _onChanged = onChanged;
    }

    partial void OnIsSelectedChanged(bool value) => _onChanged();
}
