using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Customers.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Agent;

/// <summary>
/// The appointment the assistant proposes, shown for confirmation. The user may correct the
/// subject, day, time and notes, or drop a linked customer, product or resource, before confirming.
/// </summary>
public sealed partial class PendingAppointmentViewModel : ObservableObject
{
    [ObservableProperty] private string _subject;
    [ObservableProperty] private DateTime? _date;
    [ObservableProperty] private TimeSpan? _time;
    [ObservableProperty] private string? _notes;
    [ObservableProperty] private CustomerDto? _linkedCustomer;
    [ObservableProperty] private ProductDto? _linkedProduct;
    [ObservableProperty] private AppointmentResourceDto? _linkedResource;

    public PendingAppointmentViewModel(ResolvedAppointmentData data)
    {
        _subject = data.Subject;
        _notes = data.Notes;
        _linkedCustomer = data.Customer;
        _linkedProduct = data.Product;
        _linkedResource = data.Resource;
        // An unparsed start (the default value) leaves day and time empty for the user to fill.
        if (data.Start != default)
        {
            var local = data.Start.ToLocalTime();
            _date = local.Date;
            _time = local.TimeOfDay;
        }
    }

    /// <summary>Local start from the chosen day (today when empty) and time (midnight when empty).</summary>
    public DateTimeOffset ComputeStart()
    {
        var local = (Date ?? DateTime.Today).Date + (Time ?? TimeSpan.Zero);
        return new DateTimeOffset(local, TimeZoneInfo.Local.GetUtcOffset(local));
    }
}
