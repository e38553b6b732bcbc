/*
 * Two values: Male is zero and Female is one.
 */
namespace Lorrenix.Domain.Customers;

public enum Gender
{
    Male,
    Female
}
