/*
 * Two customer kinds: Person is zero and Company is one.
 */
namespace Lorrenix.Domain.Customers;

public enum CustomerType
{
    Person,
    Company
}
