/*
 * Gives each contact type an Italian label, in the order a picker lists them, and ToString returns
 * the label so bound controls display it.
 */
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public sealed record ContactTypeOption(ContactType Value, string Label)
{
    public override string ToString() => Label;

    /// <summary>
    /// Built once and shared by every reader of All.
    /// </summary>
    public static IReadOnlyList<ContactTypeOption> All { get; } = new[]
    {
        new ContactTypeOption(ContactType.Phone,   "Telefono"),
        new ContactTypeOption(ContactType.Mobile,  "Cellulare"),
        new ContactTypeOption(ContactType.Email,   "E-mail"),
        new ContactTypeOption(ContactType.Pec,     "PEC"),
        new ContactTypeOption(ContactType.Fax,     "Fax"),
        new ContactTypeOption(ContactType.Website, "Sito web"),
    };
}
