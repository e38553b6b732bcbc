/*
 * Five consent treatment categories, numbered from zero in declaration order.
 */
namespace Lorrenix.Domain.Privacy;

public enum ConsentTreatmentCategory
{
    GeneralPersonalData,
    MarketingCommunications,
    ThirdPartyDataSharing,
    ClinicalFile,
    Other
}
