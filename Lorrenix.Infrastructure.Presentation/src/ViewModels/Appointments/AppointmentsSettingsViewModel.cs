/*
 * Loads the appointments module settings through the sender when the view model is built, exposes
 * them as editable observable properties and sends them back as an update command on save. Loading
 * and saving both clear the error message first and, on failure, show the first error's
 * description. The save command's availability is re-checked whenever the label, the duration or
 * the busy flag changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Appointments.Commands.UpdateAppointmentsModuleSettings;
using Lorrenix.Application.Appointments.Queries.GetAppointmentsModuleSettings;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public partial class AppointmentsSettingsViewModel : ViewModelBase
{
    private readonly ISender _sender;

    public IReadOnlyList<PlannerGroupingMode> GroupingModes { get; } =
        Enum.GetValues<PlannerGroupingMode>().ToList();

    public IReadOnlyList<string> LabelSuggestions { get; } =
    [
        "Appuntamento",
        "Visita",
        "Seduta",
        "Prenotazione",
        "Sessione",
        "Incontro"
    ];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _appointmentLabel = "Appuntamento";

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private int _defaultDurationMinutes = 60;

    [ObservableProperty]
    private PlannerGroupingMode _defaultPlannerGroupingMode;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _isBusy;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _successMessage;

    public AppointmentsSettingsViewModel(ISender sender)
    {
        _sender = sender;
        // The load starts without being awaited, so the constructor returns at once and the
        // properties keep their defaults ("Appuntamento", 60 minutes) until the query succeeds.
        _ = LoadAsync();
    }

    private async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetAppointmentsModuleSettingsQuery());
            // On error, the properties keep their current values, and only the first error's
            // description is shown.
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            AppointmentLabel = result.Value.AppointmentLabel;
            DefaultDurationMinutes = result.Value.DefaultDurationMinutes;
            DefaultPlannerGroupingMode = result.Value.DefaultPlannerGroupingMode;
        }
        finally
        {
            // This runs after both the early error return and a successful load, so the loading
            // flag is cleared either way.
            IsLoading = false;
        }
    }

    [RelayCommand]
    private void SetLabelSuggestion(string label) => AppointmentLabel = label;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        // Setting IsBusy makes CanSave false and disables SaveCommand, so a second save can't
        // start while this one runs.
        IsBusy = true;
        ErrorMessage = null;
        SuccessMessage = null;
        try
        {
            var result = await _sender.Send(new UpdateAppointmentsModuleSettingsCommand(
                AppointmentLabel, DefaultDurationMinutes, DefaultPlannerGroupingMode));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            SuccessMessage = "Impostazioni salvate.";
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// For example, a label of only spaces or a duration of 0 disables saving.
    /// </summary>
    private bool CanSave() => !IsBusy
        && !string.IsNullOrWhiteSpace(AppointmentLabel)
        && DefaultDurationMinutes > 0;
}
