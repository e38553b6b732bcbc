/*
 * Wraps an appointment resource DTO with an observable IsSelected flag, set from the constructor
 * argument, so that views can bind to the selection toggle.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Application.Appointments.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public partial class ResourceSelectionItemViewModel(AppointmentResourceDto resource, bool isSelected) : ViewModelBase
{
    public AppointmentResourceDto Resource { get; } = resource;

    [ObservableProperty]
    private bool _isSelected = isSelected;
}
