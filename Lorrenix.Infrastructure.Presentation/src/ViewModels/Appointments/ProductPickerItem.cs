/*
 * Holds a product's id and name, and ToString returns the name.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public sealed record ProductPickerItem(Guid Id, string Name)
{
    public override string ToString() => Name;
}
