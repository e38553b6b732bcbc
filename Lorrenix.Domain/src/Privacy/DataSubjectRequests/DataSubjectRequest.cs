/*
 * Models a customer's privacy rights request from receipt to closure. Create starts it as Received
 * with a deadline one month after receipt, UpdateStatus moves it through other statuses and
 * records the operator, and ExtendDeadline pushes the deadline to three months after receipt while
 * the request is still open. Completed and Refused lock the request against any further status
 * change; Rehydrate rebuilds a stored request without checks.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.DataSubjectRequests;

public sealed class DataSubjectRequest : Entity<DataSubjectRequestId>
{
    private DataSubjectRequest(DataSubjectRequestId id) : base(id) { }

    public CustomerId CustomerId { get; private set; }
    public string CustomerDisplayName { get; private set; } = string.Empty;
    public DataSubjectRequestType RequestType { get; private set; }
    public DateOnly ReceivedOn { get; private set; }
    public DateOnly ResponseDeadline { get; private set; }
    public DataSubjectRequestStatus Status { get; private set; }
    public string? ReceivedVia { get; private set; }
    public string? Notes { get; private set; }
    public DateOnly? ClosedOn { get; private set; }
    public Guid? AssignedOperatorId { get; private set; }

    public static ErrorOr<DataSubjectRequest> Create(
        DataSubjectRequestId id,
        CustomerId customerId,
        string customerDisplayName,
        DataSubjectRequestType requestType,
        DateOnly receivedOn,
        string? receivedVia = null,
        string? notes = null)
    {
        // Only the display name is validated, and it is stored without trimming.
        if (string.IsNullOrWhiteSpace(customerDisplayName))
            return Error.Validation("DSR.CustomerDisplayName", "Il nome del cliente non può essere vuoto.");

        return new DataSubjectRequest(id)
        {
            CustomerId = customerId,
            CustomerDisplayName = customerDisplayName,
            RequestType = requestType,
            ReceivedOn = receivedOn,
            ResponseDeadline = receivedOn.AddMonths(1),
            Status = DataSubjectRequestStatus.Received,
            ReceivedVia = receivedVia,
            Notes = notes,
        };
    }

    public ErrorOr<Updated> UpdateStatus(DataSubjectRequestStatus newStatus, Guid operatorId, string? notes = null)
    {
        // Only these two statuses block further updates; a request in Restricted or Rectified can
        // still be changed.
        if (Status is DataSubjectRequestStatus.Completed or DataSubjectRequestStatus.Refused)
            return Error.Conflict("DSR.Closed", "La richiesta è già chiusa e non può essere modificata.");

        Status = newStatus;
        // Each call records the operator who made it, replacing any earlier one.
        AssignedOperatorId = operatorId;
        // A null notes argument keeps the existing notes, while any other value, even an empty
        // string, replaces them.
        if (notes is not null) Notes = notes;

        // These four statuses count as closing and stamp ClosedOn with today's UTC date; a later
        // closing update overwrites that date.
        if (newStatus is DataSubjectRequestStatus.Completed
            or DataSubjectRequestStatus.Refused
            or DataSubjectRequestStatus.Restricted
            or DataSubjectRequestStatus.Rectified)
            ClosedOn = DateOnly.FromDateTime(DateTime.UtcNow);

        return Result.Updated;
    }

    public ErrorOr<Updated> ExtendDeadline()
    {
        if (Status is not (DataSubjectRequestStatus.Received or DataSubjectRequestStatus.InProgress))
            return Error.Conflict("DSR.Closed", "La richiesta è già chiusa.");

        // The extension is measured from ReceivedOn, not the current deadline, so repeated calls
        // give the same date, e.g. received 10 March gives 10 June.
        ResponseDeadline = ReceivedOn.AddMonths(3);
        return Result.Updated;
    }

    public static DataSubjectRequest Rehydrate(
        DataSubjectRequestId id,
        CustomerId customerId,
        string customerDisplayName,
        DataSubjectRequestType requestType,
        DateOnly receivedOn,
        DateOnly responseDeadline,
        DataSubjectRequestStatus status,
        string? receivedVia,
        string? notes,
        DateOnly? closedOn,
        Guid? assignedOperatorId)
        => new(id)
        {
            CustomerId = customerId,
            CustomerDisplayName = customerDisplayName,
            RequestType = requestType,
            ReceivedOn = receivedOn,
            ResponseDeadline = responseDeadline,
            Status = status,
            ReceivedVia = receivedVia,
            Notes = notes,
            ClosedOn = closedOn,
            AssignedOperatorId = assignedOperatorId,
        };
}
