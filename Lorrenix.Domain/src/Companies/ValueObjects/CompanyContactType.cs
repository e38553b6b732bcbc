/*
 * Five company contact kinds, numbered from zero in declaration order.
 */
namespace Lorrenix.Domain.Companies.ValueObjects;

public enum CompanyContactType
{
    Phone,
    MobilePhone,
    Fax,
    Email,
    PecEmail
}
