/*
 * Six withholding tax kinds, numbered from zero in declaration order.
 */
namespace Lorrenix.Domain.Invoices.ValueObjects;

public enum WithholdingTaxType
{
    Individual,
    LegalEntity,
    Inps,
    Enasarco,
    Enpam,
    Other
}
