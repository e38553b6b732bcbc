using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Operators;

/// <summary>
/// Staff member who signs in with a PIN. Only the hash and salt of the PIN are kept.
/// </summary>
public sealed class Operator : Entity<OperatorId>
{
    private Operator(OperatorId id, string name, bool isAdmin) : base(id)
    {
        Name = name;
        IsAdmin = isAdmin;
    }

    public string Name { get; private set; }
    public bool IsAdmin { get; }
    public string? PinHash { get; private set; }
    public string? PinSalt { get; private set; }
    public bool MustChangePinOnNextLogin { get; private set; }
    public bool IsArchived { get; private set; }

    /// <summary>
    /// A new operator must replace the PIN chosen by the administrator at the first login.
    /// </summary>
    public static ErrorOr<Operator> Create(string name, string pin, IPinHasher hasher)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("Operators.NameRequired", "Il nome dell'operatore è obbligatorio.");

        var op = new Operator(OperatorId.New(), name.Trim(), isAdmin: false);
        var pinResult = op.SetPin(pin, hasher);
        if (pinResult.IsError)
            return pinResult.Errors;

        op.MustChangePinOnNextLogin = true;
        return op;
    }

    /// <summary>
    /// The administrator starts without a PIN; it is set when the operators module is activated.
    /// </summary>
    public static Operator CreateAdmin() => new(OperatorId.Admin, "Amministratore", isAdmin: true);

    public static Operator Rehydrate(
        OperatorId id,
        string name,
        bool isAdmin,
        string? pinHash,
        string? pinSalt,
        bool mustChangePinOnNextLogin,
        bool isArchived) =>
        new(id, name, isAdmin)
        {
            PinHash = pinHash,
            PinSalt = pinSalt,
            MustChangePinOnNextLogin = mustChangePinOnNextLogin,
            IsArchived = isArchived
        };

    public ErrorOr<Updated> SetPin(string pin, IPinHasher hasher)
    {
        if (string.IsNullOrEmpty(pin) || pin.Length < PinPolicy.MinLength || pin.Length > PinPolicy.MaxLength)
            return Error.Validation("Operators.PinLength",
                $"Il PIN deve avere tra {PinPolicy.MinLength} e {PinPolicy.MaxLength} cifre.");

        if (!PinPolicy.IsDigitsOnly(pin))
            return Error.Validation("Operators.PinDigits", "Il PIN può contenere solo cifre.");

        (PinHash, PinSalt) = hasher.Hash(pin);
        return Result.Updated;
    }

    public void ClearMustChangePin() => MustChangePinOnNextLogin = false;

    public ErrorOr<Updated> Archive()
    {
        if (IsAdmin)
            return Error.Conflict("Operators.AdminNotArchivable", "L'amministratore non può essere archiviato.");

        if (IsArchived)
            return Error.Conflict("Operators.AlreadyArchived", "L'operatore è già archiviato.");

        IsArchived = true;
        return Result.Updated;
    }

    public void Restore() => IsArchived = false;
}
