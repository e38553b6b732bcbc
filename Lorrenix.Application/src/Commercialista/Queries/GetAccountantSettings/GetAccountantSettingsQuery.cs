using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Commercialista.Queries.GetAccountantSettings;

/// <summary>Returns the current accountant (commercialista) settings.</summary>
public sealed record GetAccountantSettingsQuery
    : IRequest<ErrorOr<AccountantSettingsDto>>;
