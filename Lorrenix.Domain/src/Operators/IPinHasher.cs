/*
 * Hashes a PIN with a salt; Verify needs both stored values back.
 */
namespace Lorrenix.Domain.Operators;

public interface IPinHasher
{
    (string Hash, string Salt) Hash(string pin);

    bool Verify(string pin, string hash, string salt);
}
