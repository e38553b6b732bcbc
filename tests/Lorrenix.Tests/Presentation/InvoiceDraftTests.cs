using System.Globalization;
using Lifter.Core.Dialog;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;
using Lorrenix.Licensing.MachineId;
using Lorrenix.Services;
using Lorrenix.Tests.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;
using static Lorrenix.Tests.Wait;

namespace Lorrenix.Tests.Presentation;

/// <summary>
/// Invoice drafts through the customers and invoices pages' view models, over App's post-login
/// container signed in against the stand-in, with the Appointments module licensed by the test.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class InvoiceDraftTests(StandInServer standIn) : IAsyncLifetime
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own config directory. The
    /// previous XDG_CONFIG_HOME value is captured at construction so DisposeAsync can restore it.
    /// </summary>
    private readonly string _configHome = Directory.CreateTempSubdirectory("lorrenix-drafts-").FullName;
    private readonly string? _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    /// <summary>
    /// A new company id per instance keeps each test's saved company and invoices apart.
    /// </summary>
    private readonly string _companyId = CompanyId.New().ToString();
    private ServiceProvider _services = null!;
    private ISender _sender = null!;
    private IModuleRegistry _modules = null!;

    public async Task InitializeAsync()
    {
        // Both variables are set before the client, settings and container below are created.
        Environment.SetEnvironmentVariable("LORRENIX_LICENSE_SERVER_URL", standIn.BaseUrl);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        var session = new TokenSession();
        // A GUID in the login address makes each test's sign-in distinct; the login must report Ok
        // before the container is built.
        Assert.True((await new LicenseServerClient(session, new LicenseServerSettings())
            .LoginAsync($"studio.{Guid.NewGuid():N}@example.it", "segreta-1")).Ok);
        // The container is cast to ServiceProvider so DisposeAsync can dispose it asynchronously.
        _services = (ServiceProvider)App.BuildPostLoginServices(session, new MachineIdProvider());
        // The company is saved through the repository first, so SetSelectedCompanyCommand can find
        // it.
        await _services.GetRequiredService<ICompanyRepository>().SaveAsync(Company.Create(CompanyId.Parse(_companyId)));
        _sender = _services.GetRequiredService<ISender>();
        Assert.False((await _sender.Send(new SetSelectedCompanyCommand(_companyId))).IsError);
        _modules = _services.GetRequiredService<IModuleRegistry>();
        // Appointments is marked as licensed before it is enabled, and enabling it must report no
        // error.
        _modules.SetLicensedModules([nameof(LorrenixModule.Appointments)]);
        Assert.False((await _modules.SetEnabledAsync(LorrenixModule.Appointments, true)).IsError);
    }

    public async Task DisposeAsync()
    {
        await _services.DisposeAsync();
        Environment.SetEnvironmentVariable("LORRENIX_LICENSE_SERVER_URL", null);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
        // An IOException while deleting is swallowed, so cleanup never fails a passed test; any
        // other exception still propagates.
        try { Directory.Delete(_configHome, recursive: true); } catch (IOException) { }
    }

    /// <summary>The invoices page as the main window opens it on an invoice.</summary>
    private async Task<InvoiceDetailViewModel> OpenInvoiceAsync(string invoiceId)
    {
        // Builds the invoices page with the tests' company id and module registry, just as the
        // main window would. It returns the detail that OpenInvoiceAsync sets, and the tests
        // expect it to be non-null.
        var invoices = new InvoicesViewModel(_sender, _services.GetRequiredService<IDialogService>(),
            _services.GetRequiredService<IFatturaHtmlService>(), _services.GetRequiredService<IFatturaPreviewService>(),
            _companyId, _modules);
        await invoices.OpenInvoiceAsync(invoiceId);
        return invoices.InvoiceDetail!;
    }

    [Fact]
    public async Task Two_past_appointments_invoiced_from_the_customer_make_a_draft_in_the_customers_name()
    {
        var anna = (await _sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi", FiscalCode: "VRDNNA85C41H501Q"))).Value;
        Assert.False((await _sender.Send(new AddAddressCommand(anna.Id, AddressType.Billing, "Via Po", "3", "Roma", "RM", "00198"))).IsError);
        // Two one-hour appointments, 2 and 5 days back, are both in the past. They should
        // therefore both appear as unregularized appointments of this customer.
        foreach (var daysAgo in new[] { 2, 5 })
        {
            var start = DateTimeOffset.Now.AddDays(-daysAgo);
            Assert.False((await _sender.Send(new CreateAppointmentCommand("Anna Verdi", null, null, anna.Id, null,
                start, start.AddHours(1), null, null, []))).IsError);
        }
        string? opened = null;
        var customers = new CustomersViewModel(_sender, _services.GetRequiredService<IDialogService>(),
            new MunicipalityLookupService(), _modules, _companyId, onNavigateToInvoice: id => opened = id);
        await Until(() => customers.Customers.Count == 1);
        customers.SelectedCustomer = customers.Customers[0];
        // Waits until the detail lists both appointments before selecting them.
        await Until(() => customers.CustomerDetail?.UnregularizedAppointments.Count == 2);

        var detail = customers.CustomerDetail!;
        foreach (var appointment in detail.UnregularizedAppointments)
            appointment.IsSelected = true;
        detail.StartIssueInvoiceCommand.Execute(null);
        var preview = detail.InvoicePreview!;
        await Until(() => preview.Lines.Count == 2 && !preview.IsLoadingProducts);
        foreach (var line in preview.Lines)
            (line.UnitPrice, line.SelectedVatRate) = (60m, line.VatRateOptions.First(r => r.Rate == 22m));
        await preview.ConfirmCommand.ExecuteAsync(null);

        Assert.Null(preview.ErrorMessage);
        // opened is set only by the navigation callback, so a confirm that did not navigate fails
        // here.
        var draft = await OpenInvoiceAsync(opened!);
        Assert.Equal("Anna Verdi", draft.CustomerDisplayName);
        Assert.Equal(2, draft.Lines.Count);
        Assert.Equal(anna.Id, draft.CustomerId);
    }

    [Fact]
    public async Task The_30_60_template_splits_a_total_of_thousands_into_two_payments_in_italian()
    {
        // Nulls are passed for arguments this draft does not need.
        var created = (await _sender.Send(new CreateInvoiceCommand(_companyId, null!, "Invoice", null!,
            DateOnly.FromDateTime(DateTime.Today)))).Value;
        // A single line of 1508.81 at 22% VAT gives 331.9382 in tax, rounded to 331.94, for a
        // gross of 1840.75. The later assertions check that figure.
        Assert.False((await _sender.Send(new AddInvoiceLineCommand(created.Id, 1, "Ciclo di sedute", 1m, 1508.81m, 22m, null))).IsError);
        var previousCulture = CultureInfo.CurrentCulture;
        // The culture is switched to Italian so the gross total formats with a dot for thousands
        // and a comma for decimals. The finally block restores it so later code does not inherit
        // it.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("it-IT");
        try
        {
            var detail = await OpenInvoiceAsync(created.Id);
            Assert.Equal("1.840,75 EUR", detail.GrossTotal);

            detail.SelectedTemplate = detail.Templates.Single(t => t.Code == "30-60gg");
            // The 30-60 template must split the gross into two payments whose amounts sum back to
            // exactly 1840.75, with nothing lost to rounding.
            await detail.ApplyTemplateCommand.ExecuteAsync(null);

            Assert.Null(detail.ErrorMessage);
            var payments = (await _sender.Send(new GetInvoiceByIdQuery(created.Id))).Value.Payments;
            Assert.Equal(2, payments.Count);
            Assert.Equal(1840.75m, payments.Sum(p => p.Amount.Amount));
        }
        finally
        {
            CultureInfo.CurrentCulture = previousCulture;
        }
    }

    [Fact]
    public async Task A_rivalsa_rate_typed_with_a_decimal_comma_is_saved_as_that_rate()
    {
        var created = (await _sender.Send(new CreateInvoiceCommand(_companyId, null!, "Invoice", null!,
            DateOnly.FromDateTime(DateTime.Today)))).Value;
        Assert.False((await _sender.Send(new AddInvoiceLineCommand(created.Id, 1, "Seduta", 1m, 100m, 22m, null))).IsError);
        var detail = await OpenInvoiceAsync(created.Id);

        // The rivalsa is edited through the detail's edit flow: start, set values, then save.
        detail.StartEditRivalsaCommand.Execute(null);
        detail.EditApplyRivalsa = true;
        // The rate is typed with a decimal comma, and the test expects "4,5" to be stored as 4.5.
        detail.EditRivalsaRate = "4,5";
        await detail.SaveRivalsaCommand.ExecuteAsync(null);

        Assert.Null(detail.RivalsaError);
        Assert.Equal(4.5m, (await _sender.Send(new GetInvoiceByIdQuery(created.Id))).Value.Rivalsa!.Rate);
    }

    [Fact]
    public async Task Editing_the_amount_of_a_bank_slip_instalment_keeps_its_method()
    {
        var created = (await _sender.Send(new CreateInvoiceCommand(_companyId, null!, "Invoice", null!,
            DateOnly.FromDateTime(DateTime.Today)))).Value;
        // The instalment is created as a bank slip of 100 before the page is opened, so the page
        // shows a single payment row.
        Assert.False((await _sender.Send(new AddInvoicePaymentCommand(created.Id, "BankSlip", 100m))).IsError);
        var row = Assert.Single((await OpenInvoiceAsync(created.Id)).Payments);

        row.StartEditCommand.Execute(null);
        // The amount text is formatted in the current culture, so it parses back as 120 whichever
        // culture runs the test.
        row.EditAmountText = 120m.ToString(CultureInfo.CurrentCulture);
        await row.SaveEditCommand.ExecuteAsync(null);

        Assert.Null(row.EditError);
        var payment = Assert.Single((await _sender.Send(new GetInvoiceByIdQuery(created.Id))).Value.Payments);
        // After the amount edit, the stored payment must keep its bank slip method and carry the
        // new amount.
        Assert.Equal(("BankSlip", 120m), (payment.Method.ToString(), payment.Amount.Amount));
    }
}
