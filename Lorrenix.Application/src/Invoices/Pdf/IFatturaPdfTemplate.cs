/*
 * Named template that renders a FatturaPdfContext to a byte array.
 */
namespace Lorrenix.Application.Invoices.Pdf;

public interface IFatturaPdfTemplate
{
    string Name { get; }

    byte[] Render(FatturaPdfContext context);
}
