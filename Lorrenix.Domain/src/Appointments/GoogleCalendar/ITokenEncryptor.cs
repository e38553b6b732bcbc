/*
 * Turns a token string into ciphertext text; Decrypt reverses Encrypt.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public interface ITokenEncryptor
{
    string Encrypt(string plaintext);

    string Decrypt(string ciphertext);
}
