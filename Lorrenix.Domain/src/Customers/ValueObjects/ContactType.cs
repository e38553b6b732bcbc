/*
 * Six customer contact kinds, including Website, numbered from zero in order.
 */
namespace Lorrenix.Domain.Customers.ValueObjects;

public enum ContactType
{
    Email,
    Phone,
    Mobile,
    Fax,
    Pec,
    Website
}
