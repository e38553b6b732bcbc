using Lorrenix.Domain.Operators;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

/// <summary>
/// Mapper Domain ⇄ Document per <see cref="Operator"/>. Sintonia con
/// <see cref="InvoiceDocumentMapper"/>: stesso pattern, niente IMapper,
/// conversioni banali.
/// </summary>
internal static class OperatorDocumentMapper
{
    internal static OperatorDocument ToDocument(Operator op) => new()
    {
        Id = op.Id,
        Name = op.Name,
        IsAdmin = op.IsAdmin,
        PinHash = op.PinHash,
        PinSalt = op.PinSalt,
        MustChangePinOnNextLogin = op.MustChangePinOnNextLogin,
        IsArchived = op.IsArchived,
    };

    /// <summary>
    /// Returns the Operator directly, not ErrorOr. Unlike the invoice mapper, this mapper checks
    /// none of the stored values before rebuilding it.
    /// </summary>
    internal static Operator ToDomain(OperatorDocument doc) =>
        Operator.Rehydrate(doc.Id, doc.Name, doc.IsAdmin, doc.PinHash, doc.PinSalt, doc.MustChangePinOnNextLogin, doc.IsArchived);
}
