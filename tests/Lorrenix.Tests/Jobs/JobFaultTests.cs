/*
 * Drives operator, company, invoice and customer jobs through their view models on a real store
 * opened by PersistenceHost, with dialogs and preview services replaced by substitutes. Each test
 * builds its data with commands sent through ISender and then acts through a view model's commands
 * and properties. It checks the outcome on the view model and through queries. Background loading
 * is awaited with Until, which polls a condition up to a limit.
 */
using ErrorOr;
using Lifter.Core.Dialog;
using Lorrenix.Application;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Help;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.Operators;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;
using Lorrenix.Infrastructure.Presentation.ViewModels.Maintenance;
using Lorrenix.Infrastructure.Presentation.ViewModels.Operators;
using Lorrenix.Licensing;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;
using static Lorrenix.Tests.Wait;

namespace Lorrenix.Tests.Jobs;

/// <summary>
/// Jobs of sessions, operators, customers, invoices and company driven through their view models on
/// a real store, each where it once broke: archived operators at the PIN login, a second company's
/// page and invoices, the link of a re-registered invoice customer, the page after a company switch.
/// </summary>
public sealed class JobFaultTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own host, and
    /// Dispose releases it.
    /// </summary>
    private readonly PersistenceHost _host = new();
    private readonly IDialogService _dialog = Substitute.For<IDialogService>();

    public void Dispose() => _host.Dispose();

    private static async Task<T> Ok<T>(ValueTask<ErrorOr<T>> sent)
    {
        var result = await sent;
        Assert.False(result.IsError, result.IsError ? result.FirstError.Description : null);
        return result.Value;
    }

    /// <summary>
    /// Saves the same supplier data under the given company with only the name changing, so tests
    /// can tell companies apart by that name.
    /// </summary>
    private Task SupplierAsync(ISender sender, string companyId, string name) => Ok(sender.Send(new SaveSupplierInfoCommand(
        companyId, "IT", "01234567897", "01234567897", name, "", "", "Ordinary", "Via Roma", "1", "20121", "Milano", "MI", "IT")));

    /// <summary>
    /// The HTML and preview services are substitutes; only the sender, dialog and module registry
    /// take part.
    /// </summary>
    private InvoiceDetailViewModel Detail(ISender sender, IServiceProvider sp) => new(sender, _dialog,
        Substitute.For<IFatturaHtmlService>(), Substitute.For<IFatturaPreviewService>(), sp.GetRequiredService<Lorrenix.Application.Modules.IModuleRegistry>());

    [Fact]
    public async Task An_archived_operator_is_no_longer_offered_at_the_pin_login()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        // Activation creates the administrator with this PIN. The test expects exactly one
        // operator afterwards and logs in as it before managing operators.
        await new OperatorActivationSetupViewModel(sender) { AdminPin = "4821", ConfirmPin = "4821" }.ActivateCommand.ExecuteAsync(null);
        var login = new OperatorLoginViewModel(sender);
        await login.LoadAsync();
        login.SelectOperatorCommand.Execute(Assert.Single(login.Operators));
        login.Pin = "4821";
        await login.LoginCommand.ExecuteAsync(null);

        var management = new OperatorsManagementViewModel(sender, sp.GetRequiredService<ICurrentOperatorContext>(),
            Substitute.For<IOperatorDialogService>(), Substitute.For<IInactivityWatchdog>());
        management.NewName = "Giulia Bianchi";
        management.NewPin = management.NewConfirmPin = "2468";
        await management.CreateOperatorCommand.ExecuteAsync(null);
        // Archiving targets the new operator by name and leaves the administrator in place.
        await management.Operators.Single(o => o.Name == "Giulia Bianchi").ArchiveCommand.ExecuteAsync(null);

        // After reloading, only the administrator may remain in the login list.
        await login.LoadAsync();
        Assert.Equal("Amministratore", Assert.Single(login.Operators).Name);
    }

    [Fact]
    public async Task A_second_company_edits_and_invoices_with_its_own_record()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        await SupplierAsync(sender, _host.CompanyId.ToString(), "Studio Bianchi");
        var second = CompanyId.New();
        await sp.GetRequiredService<ICompanyRepository>().SaveAsync(Company.Create(second));
        // The second company is selected before the page is built. The page, its bank account and
        // the invoice below must therefore use the second company's record, not the first
        // company's.
        await Ok(sender.Send(new SetSelectedCompanyCommand(second.ToString())));
        await SupplierAsync(sender, second.ToString(), "Studio Verdi");

        var page = new CompanyViewModel(sender, _dialog, new MunicipalityLookupService());
        // Until polls the condition until loading ends, with 300 as its limit.
        await Until(() => !page.IsLoading, 300);
        page.AddBankAccountCommand.Execute(null);
        // The IBAN is set on the form that AddBankAccountCommand opens, which the null-forgiving
        // access assumes exists.
        page.AddBankAccountForm!.Iban = "IT60X0542811101000000123456";
        await page.AddBankAccountForm.SaveCommand.ExecuteAsync(null);
        Assert.Equal("Studio Verdi", page.SiCompanyName);
        Assert.Single(page.BankAccounts);

        // The customer and the number are passed as null, and the test expects 1/2025 as the
        // assigned number.
        var invoice = await Ok(sender.Send(new CreateInvoiceCommand(second.ToString(), null!, "Invoice", null!, new DateOnly(2025, 5, 2))));
        Assert.Equal("1/2025", invoice.Number);
        await Ok(sender.Send(new SetInvoiceTemporaryCustomerCommand(invoice.Id, "IT", null, "VRDNNA85C41H501Q", null,
            "Anna", "Verdi", "Via Po", "1", "00198", "Roma", "RM")));
        await Ok(sender.Send(new AddInvoiceLineCommand(invoice.Id, 1, "Seduta", 1, 100m, 22m)));
        await Ok(sender.Send(new MarkInvoiceReadyToSendCommand(invoice.Id)));
        // The supplier on the stored invoice must carry the second company's name.
        Assert.Equal("Studio Verdi", (await Ok(sender.Send(new GetInvoiceByIdQuery(invoice.Id)))).Supplier!.DisplayName);
    }

    [Fact]
    public async Task Registering_the_invoice_customer_again_updates_it_and_keeps_the_invoice_linked()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        var invoice = await Ok(sender.Send(new CreateInvoiceCommand(_host.CompanyId.ToString(), null!, "Invoice", null!, new DateOnly(2025, 5, 2))));
        var detail = Detail(sender, sp);
        // The invoice starts with no customer, so the first save registers a new one.
        await detail.LoadAsync(invoice.Id, default);

        await detail.StartEditCustomerCommand.ExecuteAsync(null);
        detail.TempFirstName = "Marta";
        detail.TempLastName = "Blu";
        detail.TempFiscalCode = "BLUMRT85C41H501Q";
        detail.TempStreet = "Via Po";
        detail.TempPostalCode = "00198";
        detail.TempCity = "Roma";
        await detail.SaveAndRegisterCustomerCommand.ExecuteAsync(null);
        var customerId = detail.CustomerId;
        Assert.NotEqual("", customerId);
        Assert.Null(detail.ErrorMessage);

        // A second save that changes only the last name must update the registered customer, not
        // create another. The id stays the same and the store holds a single customer.
        await detail.StartEditCustomerCommand.ExecuteAsync(null);
        detail.TempLastName = "Azzurri";
        await detail.SaveAndRegisterCustomerCommand.ExecuteAsync(null);

        Assert.Null(detail.ErrorMessage);
        Assert.Equal(customerId, detail.CustomerId);
        var customer = Assert.Single(await Ok(sender.Send(new GetAllCustomersQuery())));
        // The stored customer carries the last name from the second save.
        Assert.Equal("Azzurri", customer.PersonName!.LastName);
    }

    [Fact]
    public async Task Switching_company_rebuilds_the_customers_page_on_the_new_company()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        var first = _host.CompanyId.ToString();
        var second = CompanyId.New();
        await sp.GetRequiredService<ICompanyRepository>().SaveAsync(Company.Create(second));
        await Ok(sender.Send(new CreatePersonCustomerCommand("Mario", "Rossi")));

        // ActivatorUtilities uses the listed substitutes for matching constructor parameters and
        // resolves the rest from the provider.
        var main = ActivatorUtilities.CreateInstance<MainViewModel>(sp,
            _dialog, Substitute.For<IFatturaHtmlService>(), Substitute.For<IFatturaPreviewService>(),
            Substitute.For<IFolderBookmarkStore>(), Substitute.For<IStorageProviderAccessor>(),
            Array.Empty<IPurchaseInvoiceImporter>(), Substitute.For<IBackupService>(), Substitute.For<ILicenseService>(),
            Substitute.For<IModelDownloadService>(), Substitute.For<ILlmGeneratorService>(), Substitute.For<IHelpSearchService>(),
            Substitute.For<ILlmModelSelectionService>(), Substitute.For<IModelDownloadTracker>(),
            Substitute.For<IAppInfoService>(), Substitute.For<ILanPairingServer>());
        // Startup must select the host's company and list both companies once loading ends.
        await Until(() => main.SelectedCompany?.Id == first && main.AvailableCompanies.Count == 2, 300);
        main.NavigateToCustomersCommand.Execute(null);
        await Until(() => main.CurrentPage is CustomersViewModel { IsLoading: false, Customers.Count: 1 }, 300);

        main.SelectedCompany = main.AvailableCompanies.Single(c => c.Id == second.ToString());
        // The customer was created under the first company, so after the switch the rebuilt
        // customers page must be empty.
        await Until(() => main.CurrentPage is CustomersViewModel { IsLoading: false, Customers.Count: 0 }, 300);

        // The maintenance page, bound to the company's cloud id, and the resources page, holding the
        // company's resources, are rebuilt too.
        main.NavigateToMaintenanceCommand.Execute(null);
        // The page reference is kept so the check can require a new instance after the switch, not
        // just a page of the same type.
        var maintenance = main.CurrentPage;
        main.SelectedCompany = main.AvailableCompanies.Single(c => c.Id == first);
        await Until(() => main.CurrentPage is MaintenanceViewModel && main.CurrentPage != maintenance, 300);
        main.NavigateToAppointmentResourcesCommand.Execute(null);
        var resources = main.CurrentPage;
        main.SelectedCompany = main.AvailableCompanies.Single(c => c.Id == second.ToString());
        // The same check runs for the resources page, switching back to the second company.
        await Until(() => main.CurrentPage is ResourceManagementViewModel && main.CurrentPage != resources, 300);
    }
}
