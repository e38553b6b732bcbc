/*
 * Wraps one data subject request DTO as a list row. It exposes the DTO's fields read-only and
 * offers three commands: change the status, extend the deadline, and pseudonymize the customer.
 * Each command clears StatusError and sends one command through the shared sender. On failure it
 * shows the first error's description; on success it asks the parent tab to reload. Dto is set
 * once in the constructor and is never changed afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Privacy.Commands.ExtendDataSubjectRequestDeadline;
using Lorrenix.Application.Privacy.Commands.PseudonymizeCustomer;
using Lorrenix.Application.Privacy.Commands.UpdateDataSubjectRequestStatus;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

public partial class DataSubjectRequestRowViewModel : ViewModelBase
{
    private readonly DataSubjectRequestsTabViewModel _parent;
    private readonly ISender _sender;

    public DataSubjectRequestRowViewModel(DataSubjectRequestDto dto, DataSubjectRequestsTabViewModel parent, ISender sender)
    {
        Dto = dto; _parent = parent; _sender = sender;
        // Seeds the picker with the stored status, so UpdateStatus sends the current value until
        // the user picks another one.
        _selectedStatus = dto.Status;
    }

    public DataSubjectRequestDto Dto { get; }
    public Guid Id => Dto.Id;
    public string CustomerDisplayName => Dto.CustomerDisplayName;
    public string CustomerId => Dto.CustomerId;
    public string RequestTypeLabel => Dto.RequestType.ToString();
    public DateOnly ReceivedOn => Dto.ReceivedOn;
    public DateOnly Deadline => Dto.ResponseDeadline;
    public DataSubjectRequestStatus Status => Dto.Status;
    public bool IsOverdue => Dto.IsOverdue;
    public bool IsErasure => Dto.RequestType == DataSubjectRequestType.Erasure;
    /// <summary>
    /// A request counts as closed once ClosedOn has a value, so the view can lock edits on closed
    /// requests.
    /// </summary>
    public bool CanModify => !Dto.ClosedOn.HasValue;

    /// <summary>
    /// ObservableProperty generates SelectedStatus and StatusError with change notification. All
    /// three commands share StatusError, so only the latest failure is shown.
    /// </summary>
    [ObservableProperty] private DataSubjectRequestStatus _selectedStatus;
    [ObservableProperty] private string? _statusError;

    /// <summary>
    /// RelayCommand generates an async UpdateStatusCommand from this method, dropping the Async
    /// suffix, and does the same for the two methods below.
    /// </summary>
    [RelayCommand]
    private async Task UpdateStatusAsync()
    {
        StatusError = null;
        var result = await _sender.Send(new UpdateDataSubjectRequestStatusCommand(Id, SelectedStatus, null));
        // On failure the row keeps its data and the parent is not reloaded.
        if (result.IsError) { StatusError = result.FirstError.Description; return; }
        await _parent.LoadAsync();
    }

    [RelayCommand]
    private async Task ExtendDeadlineAsync()
    {
        StatusError = null;
        var result = await _sender.Send(new ExtendDataSubjectRequestDeadlineCommand(Id));
        if (result.IsError) { StatusError = result.FirstError.Description; return; }
        await _parent.LoadAsync();
    }

    [RelayCommand]
    private async Task PseudonymizeAsync()
    {
        StatusError = null;
        // The reason ties the pseudonymization to this request: "DSR Erasure #" followed by the
        // request Guid.
        var result = await _sender.Send(new PseudonymizeCustomerCommand(CustomerId, Reason: $"DSR Erasure #{Id}"));
        if (result.IsError) { StatusError = result.FirstError.Description; return; }
        await _parent.LoadAsync();
    }
}
