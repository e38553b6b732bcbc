using Lorrenix.Domain.Privacy.DataSubjectRequests;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of a data subject request; the dates are kept as midnight DateTime values.
/// </summary>
public class DataSubjectRequestDocument
{
    public DataSubjectRequestId Id { get; set; } = null!;
    public string CustomerId { get; set; } = string.Empty;
    public string? CustomerDisplayName { get; set; }
    public string RequestType { get; set; } = string.Empty;
    public DateTime ReceivedOn { get; set; }
    public DateTime ResponseDeadline { get; set; }
    public string Status { get; set; } = string.Empty;
    public string? ReceivedVia { get; set; }
    public string? Notes { get; set; }
    public DateTime? ClosedOn { get; set; }
    public Guid? AssignedOperatorId { get; set; }
}
