/*
 * Turns an invoice into one healthcare expense record for a Tessera Sanitaria submission. The
 * invoice issue date serves as both the document date and the payment date, and the record is
 * always a registration of a receipt with traced payment. Each invoice line becomes one expense
 * item, whose VAT is given as a rate or, at 0%, as a nature code.
 */
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.TesseraSanitaria;

namespace Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;

internal static class InvoiceToSpesaMapper
{
    /// <summary>
    /// Builds the <see cref="SpesaSanitariaDto"/> of an invoice.
    /// </summary>
    internal static SpesaSanitariaDto Map(Invoice invoice, string companyVatId) => new()
    {
        IdSpesa = new NumDocumentoFiscaleDto(companyVatId, invoice.IssueDate, 1, invoice.Number),
        DataPagamento = invoice.IssueDate,
        FlagOperazione = FlagOperazione.Registrazione,
        CfCittadino = invoice.Customer?.FiscalCode,
        PagamentoTracciato = "SI",
        TipoDocumento = TipoDocumentoFiscale.Scontrino,
        FlagOpposizione = false,
        VociSpesa = MapLines(invoice)
    };

    private static IReadOnlyList<VoceSpesaDto> MapLines(Invoice invoice)
    {
        var voci = new List<VoceSpesaDto>(invoice.Lines.Count);

        foreach (var line in invoice.Lines)
        {
            voci.Add(new VoceSpesaDto(
                TipoSpesaSanitaria.PrestazioneSanitaria,
                line.LineTotal.Amount)
            {
                AliquotaIva = line.VatRate > 0m ? line.VatRate : null,

                // A 0% line must always name a VAT nature.
                NaturaIva = line.VatRate == 0m
                    ? (string.IsNullOrWhiteSpace(line.VatNature) ? "N4" : line.VatNature)
                    : null
            });
        }

        if (voci.Count == 0)
        {
            // An invoice without lines falls back to its taxable amount.
            voci.Add(new VoceSpesaDto(
                TipoSpesaSanitaria.PrestazioneSanitaria,
                invoice.TaxableAmount.Amount)
            {
                NaturaIva = "N4"
            });
        }

        return voci.AsReadOnly();
    }
}
