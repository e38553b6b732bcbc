/*
 * Backs a form that creates or edits an appointment. The constructor fills the fields from an
 * existing appointment or from the current time rounded up to the half hour. It then starts three
 * loads, not awaited, for resources, customers and products; each fills its picker when it
 * finishes. ComputeStart joins the start date, hour and minute into a local time, and adding the
 * duration gives the end shown in EndDisplay and sent on save. SaveAsync sends an update or a
 * create command and calls the onSaved callback only when that command succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Appointments.Commands.UpdateAppointment;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Appointments.Queries.GetAllResources;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Catalog.Products.Queries.SearchProducts;
using Lorrenix.Application.Customers.Queries;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public partial class AppointmentEditViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly AppointmentDto? _existing;
    private readonly Action _onSaved;
    private static readonly int[] _hours = Enumerable.Range(0, 24).ToArray();
    /// <summary>
    /// Twelve minute slots 0, 5, …, 55, so a slot's position times five is its minute.
    /// </summary>
    private static readonly int[] _minutes = Enumerable.Range(0, 12).Select(i => i * 5).ToArray();
    private static readonly int[] _durationsQuick = { 15, 30, 45, 60, 90, 120 };

    public bool IsManualMode => !IsLinkedCustomerMode;

    public IReadOnlyList<int> AvailableHours => _hours;
    public IReadOnlyList<int> AvailableMinutes => _minutes;
    public IReadOnlyList<int> QuickDurations => _durationsQuick;

    public int StartMinuteIndex
    {
        // Integer division maps a minute to its slot. For example, 37 gives index 7, which is 35.
        // The clamp puts any value of 60 or more on the last slot.
        get => Math.Clamp(StartMinute / 5, 0, _minutes.Length - 1);
        // An out-of-range index is clamped to the nearest slot instead of throwing.
        set => StartMinute = _minutes[Math.Clamp(value, 0, _minutes.Length - 1)];
    }

    public string EndDisplay
    {
        get
        {
            var start = ComputeStart();
            var end = start.AddMinutes(DurationMinutes);
            // The end can fall on a later day than the start, so the weekday and date are shown
            // with the time.
            return $"{end:dddd dd MMM} alle {end:HH:mm}";
        }
    }

    [ObservableProperty] private ObservableCollection<CustomerPickerItem> _customers = [];

    /// <summary>
    /// IsManualMode is derived from this field, so it must be notified when this field changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsManualMode))]
    private bool _isLinkedCustomerMode;

    [ObservableProperty] private CustomerPickerItem? _selectedCustomer;

    /// <summary>
    /// SaveCommand's CanExecute reads this value, so the command is re-evaluated whenever it
    /// changes.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _subjectDisplayName = string.Empty;

    [ObservableProperty] private string? _subjectPhone;
    [ObservableProperty] private string? _subjectEmail;
    [ObservableProperty] private string? _subjectLinkedCustomerId;

    /// <summary>
    /// Only the year, month and day are used; ComputeStart takes the time from StartHour and
    /// StartMinute.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    private DateTimeOffset _startDate = DateTimeOffset.Now;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    private int _startHour;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    [NotifyPropertyChangedFor(nameof(StartMinuteIndex))]
    private int _startMinute;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private int _durationMinutes = 60;

    [ObservableProperty] private string? _notes;

    [ObservableProperty] private ObservableCollection<ProductPickerItem> _products = [];
    [ObservableProperty] private ProductPickerItem? _selectedProduct;

    [ObservableProperty] private ObservableCollection<ResourceSelectionItemViewModel> _resources = [];
    [ObservableProperty] private bool _isLoading;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _isBusy;

    [ObservableProperty] private string? _errorMessage;

    public bool IsEdit => _existing is not null;
    public string Title => IsEdit ? "Modifica appuntamento" : "Nuovo appuntamento";
    public bool HasProducts => Products.Count > 0;

    public AppointmentEditViewModel(ISender sender, AppointmentDto? existing, Action onSaved,
        DateOnly? presetDate = null)
    {
        _sender = sender;
        _existing = existing;
        _onSaved = onSaved;

        if (existing is not null)
        {
            SubjectDisplayName = existing.Subject.DisplayName;
            SubjectPhone = existing.Subject.Phone;
            SubjectEmail = existing.Subject.Email;
            SubjectLinkedCustomerId = existing.Subject.LinkedCustomerId;
            // LoadCustomersAsync later uses this flag and the linked id to reselect the customer
            // in the picker.
            IsLinkedCustomerMode = existing.Subject.LinkedCustomerId is not null;

            StartDate = existing.Start.Date;
            StartHour = existing.Start.Hour;
            // The minute is floored to the 5-minute grid so it matches a picker slot. For example,
            // 10:07–11:07 becomes start 10:05 and duration 60, so a save writes 10:05–11:05.
            StartMinute = RoundToStep(existing.Start.Minute, step: 5);
            // Fractional minutes are truncated. A span of zero or negative length becomes 5, which
            // keeps CanSave satisfied.
            DurationMinutes = Math.Max(5, (int)(existing.End - existing.Start).TotalMinutes);
            Notes = existing.Notes;
        }
        else
        {
            var now = DateTimeOffset.Now;
            // For example, 14:10 becomes 14:30 and 14:30 stays 14:30. At 23:40 the result is
            // midnight of the next day.
            var rounded = RoundUpToStep(now, stepMinutes: 30);

            if (presetDate.HasValue)
            {
                var d = presetDate.Value;
                var dt = new DateTime(d.Year, d.Month, d.Day, 0, 0, 0, DateTimeKind.Local);
                StartDate = new DateTimeOffset(dt);
                // The preset day is kept, but the time comes from the rounded current time. A roll
                // past midnight changes only the hour, not the day.
                StartHour = rounded.Hour;
                StartMinute = rounded.Minute;
            }
            else
            {
                StartDate = rounded.Date;
                StartHour = rounded.Hour;
                StartMinute = rounded.Minute;
            }
        }

        // These calls run unawaited and may finish in any order. Each one catches its own
        // exceptions, so a failure only leaves its picker empty.
        _ = LoadResourcesAsync();
        _ = LoadCustomersAsync();
        _ = LoadProductsAsync();
    }

    /// <summary>
    /// Floors the value. For example, 59 with step 5 gives 55.
    /// </summary>
    private static int RoundToStep(int value, int step) => (value / step) * step;

    private static DateTimeOffset RoundUpToStep(DateTimeOffset dt, int stepMinutes)
    {
        var totalMinutes = dt.Hour * 60 + dt.Minute;
        // This is ceiling division on minutes since midnight, with seconds ignored. For 14:10,
        // (850 + 29) / 30 = 29, and 29 × 30 = 870, which is 14:30.
        var rounded = ((totalMinutes + stepMinutes - 1) / stepMinutes) * stepMinutes;
        // Rebuilding from midnight keeps the original offset, and AddMinutes rolls over to the
        // next day when the rounded value is 1440.
        var midnight = new DateTimeOffset(dt.Year, dt.Month, dt.Day, 0, 0, 0, dt.Offset);
        return midnight.AddMinutes(rounded);
    }

    private DateTimeOffset ComputeStart()
    {
        var date = StartDate;
        // With Local kind, the DateTimeOffset constructor applies the machine's local offset for
        // that date, not StartDate's own offset. The DateTime constructor throws if the hour or
        // minute is out of range.
        var dt = new DateTime(
            date.Year, date.Month, date.Day,
            StartHour, StartMinute, 0, DateTimeKind.Local);
        return new DateTimeOffset(dt);
    }

    private async Task LoadResourcesAsync()
    {
        // IsLoading tracks only the resource load, not the customer or product loads.
        IsLoading = true;
        try
        {
            var result = await _sender.Send(new GetAllResourcesQuery(false));
            if (result.IsError)
            {
                Resources = [];
                return;
            }

            // Resources already on the edited appointment start ticked. For a new appointment the
            // set is empty, so none start ticked.
            var selectedIds = _existing?.Resources.Select(r => r.Id).ToHashSet() ?? [];
            Resources = new ObservableCollection<ResourceSelectionItemViewModel>(
                result.Value.Select(r => new ResourceSelectionItemViewModel(r, selectedIds.Contains(r.Id))));
        }
        catch
        {
            Resources = [];
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private void SetDuration(int minutes) { if (minutes > 0) DurationMinutes = minutes; }

    [RelayCommand]
    private void SwitchToLinkedCustomerMode()
    {
        // The subject fields are left as they are until a customer is actually picked.
        IsLinkedCustomerMode = true;
    }

    [RelayCommand]
    private void SwitchToManualMode()
    {
        // Clearing the link means a save sends no linked customer. The name, phone and email
        // copied from a previous pick stay in place as editable text.
        IsLinkedCustomerMode = false;
        SelectedCustomer = null;
        SubjectLinkedCustomerId = null;
    }

    private async Task LoadProductsAsync()
    {
        try
        {
            var result = await _sender.Send(new SearchProductsQuery(""));
            if (result.IsError) return;

            // Products without a name are dropped, and the rest are sorted by name for the picker.
            Products = new ObservableCollection<ProductPickerItem>(
                result.Value
                    .Where(p => !string.IsNullOrEmpty(p.Name))
                    .Select(p => new ProductPickerItem(p.Id, p.Name!))
                    .OrderBy(p => p.Name));
            // HasProducts is computed from Products and is not an observable field, so it has to
            // be raised by hand after the collection is replaced.
            OnPropertyChanged(nameof(HasProducts));

            var existingProductId = _existing?.ProductId;
            // If the stored product is not in the list, the selection stays null and a save sends
            // no product.
            if (existingProductId.HasValue)
                SelectedProduct = Products.FirstOrDefault(p => p.Id == existingProductId.Value);
        }
        catch { }
    }

    private async Task LoadCustomersAsync()
    {
        try
        {
            var result = await _sender.Send(new GetAllCustomersQuery());
            if (result.IsError) return;

            Customers = new ObservableCollection<CustomerPickerItem>(
                result.Value
                    .Select(d => new CustomerPickerItem(d.Id, d.DisplayName ?? $"{d.PersonName?.FirstName} {d.PersonName?.LastName}", d))
                    .OrderBy(c => c.DisplayName));

            // Setting SelectedCustomer runs OnSelectedCustomerChanged, which overwrites the
            // subject fields with the customer's current data.
            if (IsLinkedCustomerMode && SubjectLinkedCustomerId is not null)
                SelectedCustomer = Customers.FirstOrDefault(c => c.Id == SubjectLinkedCustomerId);
        }
        catch { }
    }

    partial void OnSelectedCustomerChanged(CustomerPickerItem? value)
    {
        // A null value comes from switching to manual mode, and in that case the subject fields
        // are kept.
        if (value is null) return;
        var dto = value.Dto;
        SubjectDisplayName = dto.DisplayName ?? value.DisplayName;
        SubjectLinkedCustomerId = dto.Id;
        // A primary mobile or phone contact is preferred, then any mobile or phone contact. If
        // neither exists the result is null, and that clears the previously shown phone.
        var phone = dto.Contacts.FirstOrDefault(c => c.Type is Lorrenix.Domain.Customers.ValueObjects.ContactType.Mobile or Lorrenix.Domain.Customers.ValueObjects.ContactType.Phone && c.IsPrimary)?.Value
                 ?? dto.Contacts.FirstOrDefault(c => c.Type is Lorrenix.Domain.Customers.ValueObjects.ContactType.Mobile or Lorrenix.Domain.Customers.ValueObjects.ContactType.Phone)?.Value;
        var email = dto.Contacts.FirstOrDefault(c => c.Type == Lorrenix.Domain.Customers.ValueObjects.ContactType.Email && c.IsPrimary)?.Value
                 ?? dto.Contacts.FirstOrDefault(c => c.Type == Lorrenix.Domain.Customers.ValueObjects.ContactType.Email)?.Value;
        SubjectPhone = phone;
        SubjectEmail = email;
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        // Setting IsBusy makes CanSave false, which disables the command while the send is in
        // progress.
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var resourceIds = Resources.Where(r => r.IsSelected).Select(r => r.Resource.Id).ToList();
            var start = ComputeStart();
            var end = start.AddMinutes(DurationMinutes);

            if (IsEdit)
            {
                // The billing customer is carried over unchanged from the existing appointment,
                // while a create sends none.
                var command = new UpdateAppointmentCommand(
                    _existing!.Id,
                    SubjectDisplayName,
                    SubjectPhone,
                    SubjectEmail,
                    SubjectLinkedCustomerId,
                    _existing.BillingCustomerId,
                    start,
                    end,
                    Notes,
                    SelectedProduct?.Id,
                    resourceIds);

                var result = await _sender.Send(command);
                if (result.IsError)
                {
                    // Only the first error is shown. The form stays open and onSaved is not
                    // called.
                    ErrorMessage = result.FirstError.Description;
                    return;
                }
            }
            else
            {
                var command = new CreateAppointmentCommand(
                    SubjectDisplayName,
                    SubjectPhone,
                    SubjectEmail,
                    SubjectLinkedCustomerId,
                    BillingCustomerId: null,
                    start,
                    end,
                    Notes,
                    SelectedProduct?.Id,
                    resourceIds);

                var result = await _sender.Send(command);
                if (result.IsError)
                {
                    ErrorMessage = result.FirstError.Description;
                    return;
                }
            }

            // Reached only when the update or create succeeded.
            _onSaved();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            // Runs on every exit, including error returns, so the save command becomes available
            // again.
            IsBusy = false;
        }
    }

    /// <summary>
    /// For example, a blank or whitespace-only name disables saving.
    /// </summary>
    private bool CanSave() => !IsBusy && !string.IsNullOrWhiteSpace(SubjectDisplayName) && DurationMinutes > 0;
}
