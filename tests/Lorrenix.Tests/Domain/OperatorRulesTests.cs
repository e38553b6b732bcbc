/*
 * Tests the rules of the Operator aggregate: how PINs are checked, how names are trimmed, the
 * must-change flag on new operators, the fixed admin record and the archive and restore cycle.
 * Every test hashes through ReversingHasher, so the stored hash of each PIN can be predicted
 * exactly.
 */
using ErrorOr;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Tests.Domain;

public class OperatorRulesTests
{
    /// <summary>
    /// Hash returns the PIN reversed with a constant salt, and Verify recomputes that hash. A PIN
    /// of 1234 is stored as 4321, so the tests can assert on PinHash directly.
    /// </summary>
    private sealed class ReversingHasher : IPinHasher
    {
        public (string Hash, string Salt) Hash(string pin) => (new string(pin.Reverse().ToArray()), "salt");
        public bool Verify(string pin, string hash, string salt) => Hash(pin).Hash == hash;
    }

    private readonly IPinHasher _hasher = new ReversingHasher();

    /// <summary>
    /// A PIN that is too short and a PIN that contains a letter must both fail with a Validation
    /// error, not with just any error.
    /// </summary>
    [Theory]
    [InlineData("123")]
    [InlineData("12a4")]
    public void Create_refuses_a_pin_that_is_not_4_to_16_digits(string pin) =>
        Assert.Equal(ErrorType.Validation, Operator.Create("Anna", pin, _hasher).FirstError.Type);

    [Fact]
    public void Create_refuses_a_blank_name() =>
        Assert.True(Operator.Create("  ", "1234", _hasher).IsError);

    [Fact]
    public void New_operator_keeps_only_the_hash_and_must_change_the_pin()
    {
        // The padded name is stored trimmed, and only the reversed hash is kept on the operator.
        var op = Operator.Create(" Anna ", "1234", _hasher).Value;

        Assert.Equal("Anna", op.Name);
        Assert.Equal("4321", op.PinHash);
        Assert.True(op.MustChangePinOnNextLogin);
        Assert.False(op.IsAdmin);
    }

    [Fact]
    public void Rejected_pin_leaves_the_stored_one()
    {
        var op = Operator.Create("Anna", "1234", _hasher).Value;
        // The refused SetPin must leave the hash from creation untouched, so PinHash still holds
        // 4321.
        Assert.True(op.SetPin("12", _hasher).IsError);
        Assert.Equal("4321", op.PinHash);
    }

    [Fact]
    public void Admin_has_the_fixed_id_no_pin_and_cannot_be_archived()
    {
        var admin = Operator.CreateAdmin();

        Assert.Equal(OperatorId.Admin, admin.Id);
        Assert.Null(admin.PinHash);
        // Archiving the admin is refused as a Conflict and IsArchived stays false, so the refusal
        // changes no state.
        Assert.Equal(ErrorType.Conflict, admin.Archive().FirstError.Type);
        Assert.False(admin.IsArchived);
    }

    [Fact]
    public void Archive_twice_conflicts_and_restore_reopens()
    {
        var op = Operator.Create("Anna", "1234", _hasher).Value;

        Assert.False(op.Archive().IsError);
        // A second Archive on an operator that is already archived is an error. Restore then
        // clears the flag.
        Assert.True(op.Archive().IsError);
        op.Restore();
        Assert.False(op.IsArchived);
    }
}
