/*
 * Holds STS credentials and flags, with SectionName naming a configuration section. Strings
 * default to empty and IsTest defaults to true, so the test environment applies unless set
 * otherwise.
 */
namespace Lorrenix.Infrastructure.TesseraSanitaria;

public sealed class TesseraSanitariaOptions
{
    public const string SectionName = "TesseraSanitaria";

    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string PinCode { get; set; } = string.Empty;
    public string? OpzionaleEntratel { get; set; }
    /// <summary>false = produzione, true = ambiente di test STS.</summary>
    public bool IsTest { get; set; } = true;
}
