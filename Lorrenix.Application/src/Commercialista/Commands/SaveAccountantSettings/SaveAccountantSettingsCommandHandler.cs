/*
 * Normalises the accountant email, rejects a non-empty value that lacks an '@', and otherwise
 * saves a new settings record through the injected store.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Commercialista.Commands.SaveAccountantSettings;

internal sealed class SaveAccountantSettingsCommandHandler(IAccountantSettingsStore store)
    : IRequestHandler<SaveAccountantSettingsCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(
        SaveAccountantSettingsCommand request,
        CancellationToken cancellationToken)
    {
        // Basic email validation — only when a value is provided
        var email = string.IsNullOrWhiteSpace(request.Email) ? null : request.Email.Trim();
        // Blank input has already become null and is saved as such, not rejected; " a@b " is
        // trimmed to "a@b" and passes.
        if (email is not null && !email.Contains('@'))
            return Error.Validation(
                code: "Commercialista.InvalidEmail",
                description: "L'indirizzo email non è valido.");

        await store.SaveAsync(new AccountantSettingsDto(email), cancellationToken);
        return Result.Success;
    }
}
