using Lorrenix.Domain.Operators;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of an operator; the PIN is kept only as hash and salt.
/// </summary>
public class OperatorDocument
{
    public OperatorId Id { get; set; } = null!;
    public string Name { get; set; } = string.Empty;
    public bool IsAdmin { get; set; }
    public string PinHash { get; set; } = string.Empty;
    public string PinSalt { get; set; } = string.Empty;
    public bool MustChangePinOnNextLogin { get; set; }
    public bool IsArchived { get; set; }
    public DateTime? InactivatedAt { get; set; }
}
