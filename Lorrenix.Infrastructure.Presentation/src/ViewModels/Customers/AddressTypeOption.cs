/*
 * Pairs each address type with an Italian label, in a fixed order, for a view to bind as a choice
 * list.
 */
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public sealed record AddressTypeOption(AddressType Value, string Label)
{
    /// <summary>
    /// Controls that show items by ToString display the label rather than the record's generated
    /// text.
    /// </summary>
    public override string ToString() => Label;

    public static IReadOnlyList<AddressTypeOption> All { get; } = new[]
    {
        new AddressTypeOption(AddressType.Residence,        "Residenza"),
        new AddressTypeOption(AddressType.Domicile,         "Domicilio"),
        new AddressTypeOption(AddressType.RegisteredOffice, "Sede legale"),
        new AddressTypeOption(AddressType.OperationalSite,  "Sede operativa"),
        new AddressTypeOption(AddressType.Shipping,         "Spedizione"),
        new AddressTypeOption(AddressType.Billing,          "Fatturazione"),
    };
}
