/*
 * Returns the current consent clause definition by taking whatever GetOrCreateAsync yields and
 * mapping it to a DTO. The query takes no parameters, so there is nothing to validate.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy.Consents;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Queries.GetConsentDefinition;

/// <summary>
/// Definizione corrente della clausola di consenso (versione attiva + history).
/// Seed lazy al primo accesso.
/// </summary>
public sealed record GetConsentDefinitionQuery : IRequest<ErrorOr<ConsentDefinitionDto>>;

internal sealed class GetConsentDefinitionQueryHandler(IConsentDefinitionRepository repository)
    : IRequestHandler<GetConsentDefinitionQuery, ErrorOr<ConsentDefinitionDto>>
{
    private readonly IConsentDefinitionRepository _repository = repository;

    public async ValueTask<ErrorOr<ConsentDefinitionDto>> Handle(
        GetConsentDefinitionQuery request,
        CancellationToken cancellationToken)
    {
        // The handler has no error branch, so its ErrorOr result always holds a value.
        ConsentDefinition definition = await _repository.GetOrCreateAsync(cancellationToken);
        return definition.ToDto();
    }
}
