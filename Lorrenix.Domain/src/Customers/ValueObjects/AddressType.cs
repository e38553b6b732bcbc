/*
 * Six address kinds, numbered from zero in declaration order.
 */
namespace Lorrenix.Domain.Customers.ValueObjects;

public enum AddressType
{
    Residence,
    Domicile,
    RegisteredOffice,
    OperationalSite,
    Shipping,
    Billing
}
