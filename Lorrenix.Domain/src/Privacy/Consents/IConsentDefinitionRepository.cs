/*
 * Holds one consent definition reached without an id: GetOrCreateAsync reads it and UpdateAsync
 * saves it.
 */
using ErrorOr;

namespace Lorrenix.Domain.Privacy.Consents;

public interface IConsentDefinitionRepository
{
    Task<ConsentDefinition> GetOrCreateAsync(CancellationToken ct = default);
    Task<ErrorOr<Updated>> UpdateAsync(ConsentDefinition definition, CancellationToken ct = default);
}
