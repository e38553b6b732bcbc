/*
 * Tests the Tessera Sanitaria submission flow against the HTTP server supplied by the collection
 * fixture. Each test gets its own temporary store directory, company id and service provider, and
 * a company with supplier data is saved before the test runs. An invoice goes into
 * IStsSubmissionQueue, is confirmed with SetStsSubmissionStatusCommand, and is then sent with
 * SendStsSubmissionsCommand through ISender. The tests then read the queue back to check status,
 * protocol and failure reason. The STS base URL is a process-wide environment variable, so it is
 * set before the provider is built and cleared in DisposeAsync.
 */
using Lorrenix.Application.Privacy;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;
using Lorrenix.Application.TesseraSanitaria.Commands.SetStsSubmissionStatus;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.TesseraSanitaria;
using Lorrenix.Infrastructure.Persistence;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.TesseraSanitaria;
using Lorrenix.Tests.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Tests.TesseraSanitaria;

/// <summary>
/// xUnit does not run tests in the same collection in parallel. That matters here because every
/// test rewrites the same environment variable.
/// </summary>
[Collection(StandInCollection.Name)]
public class StsSubmissionTests(StandInServer standIn) : IAsyncLifetime
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets a fresh directory and its
    /// stores start empty.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("lorrenix-sts-").FullName;
    private readonly CompanyId _companyId = CompanyId.New();
    /// <summary>
    /// This is assigned in InitializeAsync; it is null until xUnit calls that before the test body.
    /// </summary>
    private ServiceProvider _sp = null!;

    public async Task InitializeAsync()
    {
        // The STS clients call the stand-in's STS routes instead of the service's hosts.
        Environment.SetEnvironmentVariable("LORRENIX_STS_BASE_URL", standIn.BaseUrl + "/sts");
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IAuditService, NullAuditService>()
            .AddSingleton<IConsentService, NullConsentService>();
        // The master store and each company's store are files in the test directory. A company's
        // file is named after its id value, so the company created below gets a file of its own.
        services.AddLorrenixPersistence(Path.Combine(_dir, "master.blite"),
            id => new LorrenixDbContext(Path.Combine(_dir, id.Value + ".blite")));
        services.AddTesseraSanitaria();
        // This registers the generated Synaptrix handlers of the Tessera Sanitaria infrastructure,
        // which the ISender used by the tests dispatches to.
        Lorrenix.Infrastructure.TesseraSanitaria.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        _sp = services.BuildServiceProvider();

        // The company is made current before anything is saved, and the tests keep it current for
        // every later repository and queue call.
        await _sp.GetRequiredService<ICompanyContextManager>().SwitchToAsync(_companyId);
        var company = Company.Create(_companyId);
        // The supplier data is the invoice issuer's data. .Value takes the result on the
        // assumption that creation succeeds.
        company.UpdateSupplierInfo(SupplierInfo.Create("IT", "01234567890", "01234567890", "Studio Verdi", null, null,
            TaxRegime.Ordinary, "Via Po", "3", "10100", "Torino", "TO", "IT").Value);
        await _sp.GetRequiredService<ICompanyRepository>().SaveAsync(company);
    }

    public async Task DisposeAsync()
    {
        // Clearing the variable stops later tests in the process from reaching this test server.
        Environment.SetEnvironmentVariable("LORRENIX_STS_BASE_URL", null);
        await _sp.DisposeAsync();
        // Deletion is best effort: an IOException is swallowed so that cleanup cannot fail a test
        // that passed.
        try { Directory.Delete(_dir, recursive: true); } catch (IOException) { }
    }

    /// <summary>
    /// Saves a Fee invoice dated 2 May 2025 with one line of 1 × 80 at 0% with code "N4". The
    /// customer is chosen by vatId: with null it is the person Mario Rossi; with a value it is the
    /// company "Alfa Srl".
    /// </summary>
    private async Task<Invoice> SavedInvoice(string number, string? vatId, string? fiscalCode)
    {
        // The same null test on vatId fills either the company name or the first and last names,
        // never both.
        var customer = PartySnapshot.Create("IT", vatId, fiscalCode, vatId is null ? null : "Alfa Srl",
            vatId is null ? "Mario" : null, vatId is null ? "Rossi" : null, null, "Via Roma 1", null, "00100", "Roma", "RM").Value;
        var invoice = Invoice.Create(InvoiceId.New(), InvoiceType.Fee, null, _companyId, number, new DateOnly(2025, 5, 2)).Value;
        invoice.SetCustomerSnapshot(customer);
        invoice.AddLine(InvoiceLine.Create(1, "Seduta osteopatica", 1, Money.Of(80m), 0, "N4").Value);
        await _sp.GetRequiredService<IInvoiceRepository>().AddAsync(invoice);
        return invoice;
    }

    /// <summary>Queues a patient's invoice and confirms it for sending, as the submissions view does.</summary>
    private async Task<StsSubmissionDto> ConfirmedSubmission(TesseraSanitariaSettingsDto settings)
    {
        await _sp.GetRequiredService<ITesseraSanitariaSettingsStore>().SaveAsync(settings);
        var queue = _sp.GetRequiredService<IStsSubmissionQueue>();
        // EnqueueIfEligibleAsync returns true only when the invoice was added to the queue.
        Assert.True(await queue.EnqueueIfEligibleAsync(await SavedInvoice("1/2025", null, "RSSMRA80A01H501U")));
        var submission = Assert.Single(await queue.GetAllAsync());
        // The tests confirm every submission with ReadyToSend before they send it.
        Assert.False((await Sender().Send(new SetStsSubmissionStatusCommand(submission.Id, StsSubmissionStatus.ReadyToSend))).IsError);
        // The returned DTO was read before confirmation, so its Status is stale; callers use only
        // its Id.
        return submission;
    }

    private ISender Sender() => _sp.GetRequiredService<ISender>();

    [Fact]
    public async Task A_patients_invoice_is_queued_once_and_a_companys_invoice_is_not()
    {
        var queue = _sp.GetRequiredService<IStsSubmissionQueue>();
        var patient = await SavedInvoice("1/2025", null, "RSSMRA80A01H501U");

        Assert.True(await queue.EnqueueIfEligibleAsync(patient));
        // Enqueuing the same invoice again returns false, so an invoice is queued at most once.
        Assert.False(await queue.EnqueueIfEligibleAsync(patient));
        // A customer with a VAT id is a company, so that invoice is not eligible and nothing is
        // queued for it.
        Assert.False(await queue.EnqueueIfEligibleAsync(await SavedInvoice("2/2025", "09876543210", "09876543210")));

        var queued = Assert.Single(await queue.GetAllAsync());
        // The queue stores the invoice id as a string and the customer name as last name then
        // first name: "Rossi Mario" for first name Mario, last name Rossi.
        Assert.Equal((patient.Id.Value.ToString(), "Rossi Mario", StsSubmissionStatus.Pending),
            (queued.InvoiceId, queued.CustomerName, queued.Status));
    }

    [Fact]
    public async Task Sending_to_the_service_marks_the_submission_sent_with_the_protocol_it_assigns()
    {
        // Only the second and third settings values differ from the refused-send test. There they
        // are null and the service answers 401.
        var submission = await ConfirmedSubmission(new TesseraSanitariaSettingsDto(true, "studio", "segreta", "1234", null));

        var result = await Sender().Send(new SendStsSubmissionsCommand());

        // When the send fails, the first error's description becomes the assertion message.
        Assert.False(result.IsError, result.IsError ? result.FirstError.Description : null);
        Assert.Equal(1, result.Value.Sent);
        var sent = Assert.Single(await _sp.GetRequiredService<IStsSubmissionQueue>().GetAllAsync());
        Assert.Equal((submission.Id, StsSubmissionStatus.Sent), (sent.Id, sent.Status));
        Assert.False(string.IsNullOrEmpty(sent.ProtocolloSts));

        // The protocol that the queue stored is looked up again at the service. The outcome should
        // report 1 sent, 1 accepted and 0 errors.
        var esito = await _sp.GetRequiredService<ITesseraSanitariaService>().GetEsitoInvioAsync(sent.ProtocolloSts!);
        Assert.Equal((sent.ProtocolloSts, 1L, 1L, 0L),
            (esito.Value.Protocollo, esito.Value.NInviati, esito.Value.NAccolti, esito.Value.NErrori));
    }

    [Fact]
    public async Task A_send_the_service_refuses_marks_the_submission_failed()
    {
        await ConfirmedSubmission(new TesseraSanitariaSettingsDto(true, null, null, "1234", null));

        var result = await Sender().Send(new SendStsSubmissionsCommand());

        // With the null settings values the send returns TesseraSanitaria.HttpError. The
        // submission becomes Failed with no protocol and a reason that contains the status code
        // 401.
        Assert.Equal("TesseraSanitaria.HttpError", result.FirstError.Code);
        var failed = Assert.Single(await _sp.GetRequiredService<IStsSubmissionQueue>().GetAllAsync());
        Assert.Equal(StsSubmissionStatus.Failed, failed.Status);
        Assert.Null(failed.ProtocolloSts);
        Assert.Contains("401", failed.FailureReason);
    }

    [Fact]
    public async Task Two_invoices_with_the_same_number_are_both_marked_sent()
    {
        await _sp.GetRequiredService<ITesseraSanitariaSettingsStore>().SaveAsync(new TesseraSanitariaSettingsDto(true, "studio", "segreta", "1234", null));
        var queue = _sp.GetRequiredService<IStsSubmissionQueue>();
        // Both invoices have the number "1" but different patients, and both are still queued, so
        // queue eligibility does not depend on the invoice number.
        Assert.True(await queue.EnqueueIfEligibleAsync(await SavedInvoice("1", null, "RSSMRA80A01H501U")));
        Assert.True(await queue.EnqueueIfEligibleAsync(await SavedInvoice("1", null, "VRDNNA85C41H501Q")));
        foreach (var submission in await queue.GetAllAsync())
            Assert.False((await Sender().Send(new SetStsSubmissionStatusCommand(submission.Id, StsSubmissionStatus.ReadyToSend))).IsError);

        var result = await Sender().Send(new SendStsSubmissionsCommand());

        // A single send command delivers both confirmed submissions and reports 2 sent.
        Assert.Equal(2, result.Value.Sent);
        Assert.All(await queue.GetAllAsync(), s => Assert.Equal(StsSubmissionStatus.Sent, s.Status));
    }
}
