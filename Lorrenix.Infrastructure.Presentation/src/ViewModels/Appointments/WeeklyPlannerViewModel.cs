/*
 * Drives a seven-day appointment planner. It holds the Monday of the shown week, fetches that
 * week's planner through the sender, and builds one column per day, optionally narrowed to a
 * single resource. The week commands move the start date and begin a reload without awaiting it. A
 * side panel shows detail, edit, reschedule or outcome child view models, and their callbacks swap
 * panels, close them or reload the week. InitializeAsync fills the resource filter list before the
 * first week load.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Appointments.Queries.GetAllResources;
using Lorrenix.Application.Appointments.Queries.GetWeeklyPlanner;
using Lorrenix.Application.Modules;
using Synaptrix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public partial class WeeklyPlannerViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IModuleRegistry? _modules;

    /// <summary>
    /// Starts true in the constructor, so the view shows the loading state until the first
    /// LoadAsync finishes.
    /// </summary>
    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Days))]
    private WeeklyPlannerDto? _planner;

    /// <summary>
    /// The constructor and the week commands keep this on a Monday, either through GetMonday or by
    /// moving it in steps of seven days.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(WeekLabel), nameof(Days))]
    private DateOnly _currentWeekStart;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDetailPanel), nameof(PanelTitle))]
    private AppointmentDetailViewModel? _appointmentDetail;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDetailPanel), nameof(PanelTitle))]
    private AppointmentEditViewModel? _appointmentEdit;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDetailPanel), nameof(PanelTitle))]
    private RescheduleDialogViewModel? _appointmentReschedule;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDetailPanel), nameof(PanelTitle))]
    private RecordOutcomeDialogViewModel? _appointmentOutcomeRecord;

    /// <summary>
    /// An item with a null Id stands for all resources and applies no filter.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Days))]
    private ResourceFilterItem? _selectedResourceFilter;

    public bool ShowDetailPanel => AppointmentDetail is not null || AppointmentEdit is not null || AppointmentReschedule is not null || AppointmentOutcomeRecord is not null;
    /// <summary>
    /// When several panel view models are set at once, reschedule takes precedence, then outcome,
    /// then edit (new or existing by IsEdit), and detail comes last.
    /// </summary>
    public string PanelTitle => AppointmentReschedule is not null
        ? "Sposta appuntamento"
        : AppointmentOutcomeRecord is not null
            ? "Registra esito"
            : AppointmentEdit is { IsEdit: false } ? "Nuovo appuntamento" : AppointmentEdit is { IsEdit: true } ? "Modifica appuntamento" : "Dettaglio";
    /// <summary>
    /// Only the end date carries the year, so a week that crosses a year boundary shows the later
    /// year. Month names follow the current culture.
    /// </summary>
    public string WeekLabel => $"{CurrentWeekStart:dd MMM} – {CurrentWeekStart.AddDays(6):dd MMM yyyy}";
    public IReadOnlyList<PlannerDayColumn> Days
    {
        get
        {
            // With no planner loaded this is empty, which still yields seven empty columns. An
            // appointment sits in the lane of each resource it uses, so it is taken once.
            var allAppointments = Planner?.Lanes.SelectMany(l => l.Appointments).DistinctBy(a => a.Id).ToList() ?? [];

            // Keeps only appointments that use the chosen resource among their Resources.
            var resourceFilterId = SelectedResourceFilter?.Id;
            if (resourceFilterId.HasValue)
            {
                var filterId = resourceFilterId.Value;
                allAppointments = allAppointments
                    .Where(a => a.Resources.Any(r => r.Id == filterId))
                    .ToList();
            }

            var today = DateOnly.FromDateTime(DateTime.Today);
            var result = new List<PlannerDayColumn>(7);

            for (var i = 0; i < 7; i++)
            {
                var day = CurrentWeekStart.AddDays(i);
                // Days are matched on local time, so the local time zone decides an appointment's
                // column. Appointments outside the seven days land in no column.
                var dayAppointments = allAppointments
                    .Where(a => DateOnly.FromDateTime(a.Start.LocalDateTime) == day)
                    .OrderBy(a => a.Start)
                    .ToList();

                // The second argument marks the column for today's date, using the same local
                // clock.
                result.Add(new PlannerDayColumn(day, day == today, dayAppointments));
            }

            return result;
        }
    }

    public ObservableCollection<ResourceFilterItem> ResourceFilters { get; } = [];

    public WeeklyPlannerViewModel(ISender sender, IModuleRegistry? modules = null)
    {
        _sender = sender;
        _modules = modules;
        // This sets the field directly, so the constructor raises no change notifications.
        _currentWeekStart = GetMonday(DateOnly.FromDateTime(DateTime.Today));
        _isLoading = true;
    }

    public async Task InitializeAsync()
    {
        // Setting the filter at the end of LoadResourceFiltersAsync recomputes Days, still without
        // a planner, before LoadAsync fills it.
        await LoadResourceFiltersAsync();
        await LoadAsync();
    }

    private async Task LoadResourceFiltersAsync()
    {
        var result = await _sender.Send(new GetAllResourcesQuery(IncludeArchived: false));
        // On failure the filter list is left as it was (empty on first load), and InitializeAsync
        // still goes on to load the week.
        if (result.IsError)
            return;

        ResourceFilters.Clear();
        // Every reload puts the "all resources" entry first and reselects it, which drops any
        // earlier choice.
        ResourceFilters.Add(new ResourceFilterItem(null, "Tutte le risorse"));

        foreach (var resource in result.Value.Where(r => !r.IsArchived).OrderBy(r => r.Name))
            ResourceFilters.Add(new ResourceFilterItem(resource.Id, resource.Name));

        SelectedResourceFilter = ResourceFilters[0];
    }

    [RelayCommand]
    private void PreviousWeek()
    {
        CurrentWeekStart = CurrentWeekStart.AddDays(-7);
        // LoadAsync is not awaited. It catches its own exceptions and reports them through
        // ErrorMessage.
        _ = LoadAsync();
    }

    [RelayCommand]
    private void NextWeek()
    {
        CurrentWeekStart = CurrentWeekStart.AddDays(7);
        _ = LoadAsync();
    }

    [RelayCommand]
    private void GoToToday()
    {
        CurrentWeekStart = GetMonday(DateOnly.FromDateTime(DateTime.Today));
        _ = LoadAsync();
    }

    [RelayCommand]
    private void OpenNewAppointment()
    {
        // A null DTO opens the editor for a new appointment. A successful save calls
        // OnAppointmentSaved, which closes the editor and reloads.
        AppointmentEdit = new AppointmentEditViewModel(_sender, null, OnAppointmentSaved);
        AppointmentDetail = null;
    }

    [RelayCommand]
    private void OpenNewAppointmentForDay(DateOnly day)
    {
        // Same as OpenNewAppointment, but passes the clicked day to the editor.
        AppointmentEdit = new AppointmentEditViewModel(_sender, null, OnAppointmentSaved, day);
        AppointmentDetail = null;
    }

    [RelayCommand]
    private void OpenAppointment(AppointmentDto appointment)
    {
        // The first two callbacks reload the week and ignore their argument. The next three swap
        // the detail panel for edit, reschedule or outcome. The reschedule and outcome cancel
        // callbacks rerun this command, which clears their own panel again.
        AppointmentDetail = new AppointmentDetailViewModel(
            _sender,
            appointment,
            __ => _ = LoadAsync(),
            __ => _ = LoadAsync(),
            dto => { AppointmentEdit = new AppointmentEditViewModel(_sender, dto, OnAppointmentSaved); AppointmentDetail = null; },
            dto =>
            {
                AppointmentReschedule = new RescheduleDialogViewModel(
                    _sender,
                    dto.Id,
                    dto.Start,
                    dto.End,
                    () => { AppointmentReschedule = null; _ = LoadAsync(); },
                    () => OpenAppointmentCommand.Execute(dto));
                AppointmentDetail = null;
            },
            dto =>
            {
                AppointmentOutcomeRecord = new RecordOutcomeDialogViewModel(
                    _sender,
                    dto,
                    () => { AppointmentOutcomeRecord = null; _ = LoadAsync(); },
                    () => OpenAppointmentCommand.Execute(dto));
                AppointmentDetail = null;
            },
            onDeleted: () => { ClosePanel(); _ = LoadAsync(); },
            modules: _modules);

        // Clears the other panels so that the new detail view is the one shown.
        AppointmentEdit = null;
        AppointmentReschedule = null;
        AppointmentOutcomeRecord = null;
    }

    [RelayCommand]
    private void ClosePanel()
    {
        AppointmentDetail = null;
        AppointmentEdit = null;
        AppointmentReschedule = null;
        AppointmentOutcomeRecord = null;
    }

    private void OnAppointmentSaved()
    {
        AppointmentEdit = null;
        AppointmentDetail = null;
        _ = LoadAsync();
    }

    /// <summary>
    /// Errors from the query result or thrown exceptions end up in ErrorMessage, and Planner keeps
    /// its previous value. The finally block resets IsLoading on every path, including the early
    /// return.
    /// </summary>
    private async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetWeeklyPlannerQuery(CurrentWeekStart));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            Planner = result.Value;
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private static DateOnly GetMonday(DateOnly date)
    {
        // DayOfWeek counts from Sunday as 0. Wednesday gives 3 - 1 = 2, so the result is two days
        // earlier. Sunday gives -1, which wraps to 6, so it maps to the Monday six days before.
        var diff = (int)date.DayOfWeek - (int)DayOfWeek.Monday;
        if (diff < 0) diff += 7;
        return date.AddDays(-diff);
    }
}
