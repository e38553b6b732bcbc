/*
 * Converts data subject requests between the domain entity and the stored document. Dates are
 * stored as DateTime values at midnight and read back by keeping only the date part. Request type
 * and status are stored as enum names and parsed with Enum.Parse, which throws on an unknown name,
 * so this mapper returns the entity directly and has no error result.
 */
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class DataSubjectRequestDocumentMapper
{
    internal static DataSubjectRequestDocument ToDocument(DataSubjectRequest dsr) => new()
    {
        Id = dsr.Id,
        CustomerId = dsr.CustomerId.Value.ToString(),
        CustomerDisplayName = dsr.CustomerDisplayName,
        RequestType = dsr.RequestType.ToString(),
        ReceivedOn = dsr.ReceivedOn.ToDateTime(TimeOnly.MinValue),
        ResponseDeadline = dsr.ResponseDeadline.ToDateTime(TimeOnly.MinValue),
        Status = dsr.Status.ToString(),
        ReceivedVia = dsr.ReceivedVia,
        Notes = dsr.Notes,
        ClosedOn = dsr.ClosedOn?.ToDateTime(TimeOnly.MinValue),
        AssignedOperatorId = dsr.AssignedOperatorId
    };

    internal static DataSubjectRequest ToDomain(DataSubjectRequestDocument doc) =>
        DataSubjectRequest.Rehydrate(
            id: doc.Id,
            customerId: Domain.Customers.CustomerId.Parse(doc.CustomerId),
            customerDisplayName: doc.CustomerDisplayName,
            requestType: Enum.Parse<DataSubjectRequestType>(doc.RequestType),
            receivedOn: DateOnly.FromDateTime(doc.ReceivedOn),
            responseDeadline: DateOnly.FromDateTime(doc.ResponseDeadline),
            status: Enum.Parse<DataSubjectRequestStatus>(doc.Status),
            receivedVia: doc.ReceivedVia,
            notes: doc.Notes,
            closedOn: doc.ClosedOn is { } d ? DateOnly.FromDateTime(d) : null,
            assignedOperatorId: doc.AssignedOperatorId);
}
