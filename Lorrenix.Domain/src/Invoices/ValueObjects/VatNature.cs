/*
 * Named string constants for VAT nature codes. Each is either a top-level code such as N1 or a
 * dotted sub-code such as N3.2.
 */
namespace Lorrenix.Domain.Invoices.ValueObjects;

public static class VatNature
{
    /// <summary>
    /// Being const, these strings are copied into calling assemblies at compile time, so changing
    /// one requires rebuilding those callers.
    /// </summary>
    public const string ExcludedArt15 = "N1";
    /// <summary>
    /// The codes that have sub-levels (N2, N3, N6) appear only in dotted form; there is no plain
    /// N2, N3 or N6 constant.
    /// </summary>
    public const string NotSubjectTerritoriality = "N2.1";
    public const string NotSubjectOther = "N2.2";
    public const string NonTaxableExports = "N3.1";
    public const string NonTaxableIntraCommunity = "N3.2";
    public const string NonTaxableSanMarino = "N3.3";
    public const string NonTaxableAssimilated = "N3.4";
    public const string NonTaxableIntentDeclaration = "N3.5";
    public const string NonTaxableOther = "N3.6";
    public const string Exempt = "N4";
    public const string MarginScheme = "N5";
    /// <summary>
    /// N6.1 through N6.9 are the nine reverse-charge sub-codes.
    /// </summary>
    public const string ReverseChargeScrap = "N6.1";
    public const string ReverseChargeGold = "N6.2";
    public const string ReverseChargeConstruction = "N6.3";
    public const string ReverseChargeBuildings = "N6.4";
    public const string ReverseChargeMobilePhones = "N6.5";
    public const string ReverseChargeElectronics = "N6.6";
    public const string ReverseChargeConstructionServices = "N6.7";
    public const string ReverseChargeEnergy = "N6.8";
    public const string ReverseChargeOther = "N6.9";
    public const string VatPaidInOtherEuState = "N7";
}
