using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Commercialista.Commands.SaveAccountantSettings;

/// <summary>Saves updated accountant settings.</summary>
public sealed record SaveAccountantSettingsCommand(string? Email)
    : IRequest<ErrorOr<Success>>;
