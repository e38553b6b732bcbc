/*
 * Manages appointment resources (spaces, equipment and service providers) through a sender that
 * dispatches queries and commands. LoadAsync fetches every resource, archived ones included, and
 * splits them by type into three bound collections. The create, archive, restore and save actions
 * share one pattern: set IsBusy, clear ErrorMessage, send, show the first error's description on
 * failure, and otherwise reload everything. Provider editing copies a DTO into draft fields,
 * fetches active operators to resolve the linked collaborator, and lets availability slots be
 * added or removed locally. Nothing is sent until SaveEditProviderAsync runs.
 */
using System.Collections.ObjectModel;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Appointments.Commands.ArchiveAppointmentResource;
using Lorrenix.Application.Appointments.Commands.CreateAppointmentResource;
using Lorrenix.Application.Appointments.Commands.RestoreAppointmentResource;
using Lorrenix.Application.Appointments.Commands.UpdateAppointmentResource;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Appointments.Queries.GetAllResources;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Application.Operators.Queries.GetActiveOperators;
using Lorrenix.Domain.Appointments;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public partial class ResourceManagementViewModel : ViewModelBase
{
    /// <summary>
    /// Every query and command goes through this sender.
    /// </summary>
    private readonly ISender _sender;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private string? _errorMessage;

    /// <summary>
    /// Each load replaces these collections outright instead of editing them in place.
    /// </summary>
    [ObservableProperty] private ObservableCollection<AppointmentResourceDto> _spaces = [];
    [ObservableProperty] private ObservableCollection<AppointmentResourceDto> _equipment = [];
    [ObservableProperty] private ObservableCollection<AppointmentResourceDto> _providers = [];

    /// <summary>
    /// NotifyCanExecuteChangedFor re-checks the matching CanCreate method as the text changes, so
    /// the create button enables once the name has non-whitespace text.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(CreateSpaceCommand))] private string _newSpaceName = string.Empty;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(CreateEquipmentCommand))] private string _newEquipmentName = string.Empty;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(CreateProviderCommand))] private string _newProviderName = string.Empty;
    [ObservableProperty] private bool _isBusy;

    // Provider editing
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsEditingProvider))] private AppointmentResourceDto? _editingProvider;
    /// <summary>
    /// Draft values for the provider being edited; the provider itself changes only when
    /// SaveEditProviderAsync succeeds.
    /// </summary>
    [ObservableProperty] private string _editProviderName = string.Empty;
    [ObservableProperty] private int? _editProviderDurationMinutes;
    /// <summary>
    /// Filled by LoadCollaboratorsAsync, which runs each time editing starts.
    /// </summary>
    [ObservableProperty] private ObservableCollection<OperatorListItemDto> _collaborators = [];
    [ObservableProperty] private OperatorListItemDto? _editProviderLinkedCollaborator;

    // Availability slot editing
    [ObservableProperty] private ObservableCollection<AvailabilitySlotViewModel> _editProviderAvailability = [];
    [ObservableProperty] private WeekDayItem? _selectedWeekDay;
    /// <summary>
    /// Default times for a new slot are 09:00 to 18:00.
    /// </summary>
    [ObservableProperty] private TimeSpan _newSlotFrom = new(9, 0, 0);
    [ObservableProperty] private TimeSpan _newSlotTo = new(18, 0, 0);

    /// <summary>
    /// The list is ordered Monday first, and each item's Value becomes the day of a new slot.
    /// </summary>
    public IReadOnlyList<WeekDayItem> WeekDays { get; } =
    [
        new(DayOfWeek.Monday, "Lunedì"),
        new(DayOfWeek.Tuesday, "Martedì"),
        new(DayOfWeek.Wednesday, "Mercoledì"),
        new(DayOfWeek.Thursday, "Giovedì"),
        new(DayOfWeek.Friday, "Venerdì"),
        new(DayOfWeek.Saturday, "Sabato"),
        new(DayOfWeek.Sunday, "Domenica")
    ];

    public bool IsEditingProvider => EditingProvider is not null;

    public ResourceManagementViewModel(ISender sender)
    {
        _sender = sender;
        // Writes the backing field directly, so the day picker starts on Monday.
        _selectedWeekDay = WeekDays[0];
        // Starts the first load without awaiting it, so the constructor returns while the query is
        // still running.
        _ = LoadAsync();
    }

    private async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            // Archived resources are included so they can be listed and restored.
            var result = await _sender.Send(new GetAllResourcesQuery(IncludeArchived: true));
            // On error the previous collections stay as they are, and the finally block still
            // clears IsLoading.
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }

            var items = result.Value;
            // For items typed Space, ServiceProvider, Space, Spaces gets two entries, Providers
            // one and Equipment none.
            Spaces = new ObservableCollection<AppointmentResourceDto>(items.Where(r => r.Type == ResourceType.Space));
            Equipment = new ObservableCollection<AppointmentResourceDto>(items.Where(r => r.Type == ResourceType.Equipment));
            Providers = new ObservableCollection<AppointmentResourceDto>(items.Where(r => r.Type == ResourceType.ServiceProvider));
        }
        finally { IsLoading = false; }
    }

    private async Task LoadCollaboratorsAsync()
    {
        var result = await _sender.Send(new GetActiveOperatorsQuery());
        // A failed query is ignored and the previous Collaborators list is kept.
        if (result.IsError) return;
        Collaborators = new ObservableCollection<OperatorListItemDto>(result.Value);
    }

    [RelayCommand(CanExecute = nameof(CanCreateSpace))]
    private async Task CreateSpaceAsync()
        => await CreateResourceAsync(NewSpaceName, ResourceType.Space, () => NewSpaceName = string.Empty);

    private bool CanCreateSpace() => !string.IsNullOrWhiteSpace(NewSpaceName);

    [RelayCommand(CanExecute = nameof(CanCreateEquipment))]
    private async Task CreateEquipmentAsync()
        => await CreateResourceAsync(NewEquipmentName, ResourceType.Equipment, () => NewEquipmentName = string.Empty);

    private bool CanCreateEquipment() => !string.IsNullOrWhiteSpace(NewEquipmentName);

    [RelayCommand(CanExecute = nameof(CanCreateProvider))]
    private async Task CreateProviderAsync()
        => await CreateResourceAsync(NewProviderName, ResourceType.ServiceProvider, () => NewProviderName = string.Empty);

    private bool CanCreateProvider() => !string.IsNullOrWhiteSpace(NewProviderName);

    /// <summary>
    /// Shared by the three create commands. The name is sent untrimmed, and clearInput runs only on
    /// success, so a rejected name stays in the box.
    /// </summary>
    private async Task CreateResourceAsync(string name, ResourceType type, Action clearInput)
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new CreateAppointmentResourceCommand(name, type, null));
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            clearInput();
            // Reloads the full list instead of inserting the new item locally.
            await LoadAsync();
        }
        finally { IsBusy = false; }
    }

    /// <summary>
    /// The resource id arrives as the command parameter from the view.
    /// </summary>
    [RelayCommand]
    private async Task ArchiveResourceAsync(Guid resourceId)
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new ArchiveAppointmentResourceCommand(resourceId));
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            await LoadAsync();
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    private async Task RestoreResourceAsync(Guid resourceId)
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new RestoreAppointmentResourceCommand(resourceId));
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            await LoadAsync();
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    private async Task StartEditProviderAsync(AppointmentResourceDto provider)
    {
        EditingProvider = provider;
        EditProviderName = provider.Name;
        EditProviderDurationMinutes = provider.DefaultDurationMinutes;
        // Cleared before the await so the previous provider's collaborator does not show while
        // operators are loading.
        EditProviderLinkedCollaborator = null;
        // A null Availability gives an empty list. Each slot gets RemoveAvailabilitySlot so it can
        // remove itself.
        EditProviderAvailability = new ObservableCollection<AvailabilitySlotViewModel>(
            (provider.Availability ?? []).Select(s => new AvailabilitySlotViewModel(s, RemoveAvailabilitySlot)));

        await LoadCollaboratorsAsync();

        if (provider.LinkedOperatorId.HasValue)
        {
            // Stays null when the linked id matches no active operator.
            EditProviderLinkedCollaborator = Collaborators.FirstOrDefault(c => c.Id == provider.LinkedOperatorId.Value);
        }
    }

    [RelayCommand]
    private void CancelEditProvider()
    {
        // Drops the drafts without sending anything.
        EditingProvider = null;
        EditProviderAvailability = [];
    }

    [RelayCommand]
    private void AddAvailabilitySlot()
    {
        if (SelectedWeekDay is null) return;
        // TimeOnly.FromTimeSpan throws ArgumentOutOfRangeException for spans outside a single day.
        var from = TimeOnly.FromTimeSpan(NewSlotFrom);
        var to = TimeOnly.FromTimeSpan(NewSlotTo);
        // Rejects empty or reversed ranges: 18:00 to 09:00 and 09:00 to 09:00 both add nothing.
        // 09:00 to 18:00 becomes the strings "09:00" and "18:00".
        if (to <= from) return;
        var slot = new ResourceAvailabilitySlotDto(
            SelectedWeekDay.Value,
            from.ToString("HH:mm"),
            to.ToString("HH:mm"));
        EditProviderAvailability.Add(new AvailabilitySlotViewModel(slot, RemoveAvailabilitySlot));
    }

    private void RemoveAvailabilitySlot(AvailabilitySlotViewModel slot)
    {
        EditProviderAvailability.Remove(slot);
    }

    [RelayCommand]
    private async Task SaveEditProviderAsync()
    {
        // A blank name or no provider being edited returns silently, with no error shown.
        if (EditingProvider is null || string.IsNullOrWhiteSpace(EditProviderName)) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // Turns the slot view models back into DTOs. The whole list is sent each time.
            var slots = EditProviderAvailability
                .Select(s => new ResourceAvailabilitySlotDto(s.Day, s.From, s.To))
                .ToList();

            // The name is trimmed, and UpdateLinkedOperator is always true, so the selected
            // collaborator's id (or null) is sent as the new link.
            var cmd = new UpdateAppointmentResourceCommand(
                EditingProvider.Id,
                EditProviderName.Trim(),
                EditProviderDurationMinutes,
                slots,
                UpdateLinkedOperator: true,
                NewLinkedOperatorId: EditProviderLinkedCollaborator?.Id);

            var result = await _sender.Send(cmd);
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }

            // Edit state is cleared only after success. On error the editor stays open with the
            // drafts and the message.
            EditingProvider = null;
            EditProviderAvailability = [];
            await LoadAsync();
        }
        finally { IsBusy = false; }
    }
}
