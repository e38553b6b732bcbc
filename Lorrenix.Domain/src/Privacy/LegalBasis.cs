/*
 * Six legal bases, Consent through LegitimateInterest, numbered from zero.
 */
namespace Lorrenix.Domain.Privacy;

public enum LegalBasis
{
    Consent,
    Contract,
    LegalObligation,
    VitalInterests,
    PublicInterest,
    LegitimateInterest
}
