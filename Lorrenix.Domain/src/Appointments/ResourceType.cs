/*
 * Three resource kinds, numbered from zero in declaration order.
 */
namespace Lorrenix.Domain.Appointments;

public enum ResourceType
{
    Space,
    Equipment,
    ServiceProvider
}
