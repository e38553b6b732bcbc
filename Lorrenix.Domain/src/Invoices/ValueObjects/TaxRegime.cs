/*
 * Eighteen tax regimes, numbered from zero. FlatRate comes after Other, so it holds the highest
 * value, 17.
 */
namespace Lorrenix.Domain.Invoices.ValueObjects;

public enum TaxRegime
{
    Ordinary,
    Minimo,
    Agriculture,
    SaltAndTobacco,
    Matches,
    Publishing,
    PublicTelephony,
    TransportDocuments,
    Entertainment,
    TravelAgency,
    Agritourism,
    DoorToDoor,
    UsedGoods,
    ArtAuction,
    VatOnCashPA,
    VatOnCash,
    Other,
    FlatRate
}
