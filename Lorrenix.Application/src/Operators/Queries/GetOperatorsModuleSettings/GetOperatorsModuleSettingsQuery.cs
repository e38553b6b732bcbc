using ErrorOr;
using Lorrenix.Application.Operators.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Operators.Queries.GetOperatorsModuleSettings;

/// <summary>Legge la configurazione login operatori.</summary>
public sealed record GetOperatorsModuleSettingsQuery : IRequest<ErrorOr<OperatorsModuleSettingsDto>>;
