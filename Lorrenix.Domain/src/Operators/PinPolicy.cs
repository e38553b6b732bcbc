namespace Lorrenix.Domain.Operators;

/// <summary>
/// Un PIN operatore è fatto di sole cifre, da 4 a 16.
/// </summary>
public static class PinPolicy
{
    public const int MinLength = 4;
    public const int MaxLength = 16;

    public static bool IsDigitsOnly(string pin) => pin.Length > 0 && pin.All(char.IsAsciiDigit);
}
