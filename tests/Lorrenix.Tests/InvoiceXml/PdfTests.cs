/*
 * Renders an invoice PDF and a privacy-notice PDF through their services and checks each holds an
 * expected string. PdfText pulls the drawn text back out with PDFsharp. On the invoice side, a
 * domain invoice and a new company go through the application mappers before the default template
 * renders them.
 */
using Lorrenix.Application.Companies;
using Lorrenix.Application.Invoices;
using Lorrenix.Application.Invoices.Pdf;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Privacy;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Invoice.Xml.Templates;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace Lorrenix.Tests.InvoiceXml;

public class PdfTests
{
    [Fact]
    public void Invoice_pdf_holds_the_invoice_number()
    {
        var context = new FatturaPdfContext(
            InvoiceMapper.ToDto(FatturaXmlTests.Fee("2025/0042")),
            CompanyMapper.ToDto(Company.Create(CompanyId.New())));

        var pdf = new FatturaPdfService([new DefaultFatturaPdfTemplate()]).Generate(context);

        Assert.Contains("2025/0042", PdfText.Of(pdf.Value));
    }

    [Fact]
    public void Privacy_notice_pdf_holds_the_patient_name()
    {
        var data = new PrivacyPolicyPdfData("Studio Rossi", "01234567890", "Via Roma 1", "Roma", "studio@example.org",
            new DateOnly(2025, 1, 1), "Informativa sul trattamento dei dati personali.",
            [new ConsentItemDto(Guid.NewGuid(), ConsentTreatmentCategory.GeneralPersonalData, "Dati personali", "Gestione amministrativa", true, true, 1)],
            PatientName: "Luigi Bianchi", ConsentDate: new DateOnly(2025, 3, 1));

        var pdf = new PrivacyPolicyPdfService().Generate(data);

        Assert.Contains("Luigi Bianchi", PdfText.Of(pdf));
    }
}

/// <summary>The words a PDF draws, read back with PDFsharp (which also proves the file opens as a PDF).</summary>
internal static class PdfText
{
    /// <summary>
    /// A byte array that is not a readable PDF makes PdfReader.Open throw, so the test fails there.
    /// </summary>
    public static string Of(byte[] pdf)
    {
        using var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
        Assert.True(document.PageCount > 0);
        // Joins the string operands of every page with single spaces, so each check can only find
        // a value that was drawn as one string.
        return string.Join(" ", document.Pages.Cast<PdfPage>().SelectMany(p => Strings(ContentReader.ReadContent(p))));
    }

    /// <summary>
    /// Walks the parsed content tree: strings are kept, operators' operands and sequences are
    /// searched recursively, and every other object, such as numbers or names, yields nothing.
    /// </summary>
    private static IEnumerable<string> Strings(CObject item) => item switch
    {
        CString text => [text.Value],
        COperator op => op.Operands.SelectMany(Strings),
        CSequence sequence => sequence.SelectMany(Strings),
        _ => [],
    };
}
