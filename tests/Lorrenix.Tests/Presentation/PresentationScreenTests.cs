/*
 * Builds a real service container per test, with the persistence layer on files in a fresh temp
 * folder, null loggers, and audit and consent services wired by hand, then selects one company.
 * Each test constructs a screen view model on that sender and drives it as a view would. It waits
 * for the first load with Until, fills a form, runs its commands, and reads the result back from
 * the screen or through queries to the sender. The tests cover the customer form, an address edit
 * the store rejects, an invoice draft with one line, and the product catalog.
 */
using Lifter.Avalonia;
using Lorrenix.Application.Companies;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Privacy.Audit;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Persistence;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Presentation.Generated;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Catalog;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Synaptrix;
using static Lorrenix.Tests.Wait;

namespace Lorrenix.Tests.Presentation;

/// <summary>
/// The screens' view models driven as the views drive them, on a real store in a temp folder.
/// </summary>
public sealed class PresentationScreenTests : IAsyncLifetime
{
    /// <summary>
    /// A unique folder for each test instance, since xUnit builds one instance per test. The "N"
    /// format drops the hyphens from the Guid.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "lorrenix-pres-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Kept as a string because the screens take it that way. InitializeAsync parses it back into
    /// the CompanyId it switches to.
    /// </summary>
    private readonly string _companyId = Ulid.NewUlid().ToString();
    private ServiceProvider _sp = null!;
    private ISender _sender = null!;
    private IModuleRegistry _modules = null!;

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(_dir);
        var services = new ServiceCollection()
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
            .AddSingleton<ICurrentOperatorContext, CurrentOperatorContext>();
        // One master file plus one file per company, named from the company id, all inside the
        // temp folder.
        services.AddLorrenixPersistence(
            Path.Combine(_dir, "master.blite"),
            id => new LorrenixDbContext(Path.Combine(_dir, $"company-{id.Value}.blite")));
        services.AddSingleton<IAuditService>(sp => new AuditService(
            sp.GetRequiredService<IAuditEntryRepository>(), sp.GetRequiredService<ICustomerRepository>(),
            sp.GetRequiredService<ICurrentOperatorContext>(), sp.GetRequiredService<IModuleRegistry>(),
            sp.GetRequiredService<ILogger<AuditService>>()));
        services.AddSingleton<IConsentService>(sp => new ConsentService(
            sp.GetRequiredService<IConsentDefinitionRepository>(), sp.GetRequiredService<IConsentRecordRepository>(),
            sp.GetRequiredService<IModuleRegistry>()));
        services.AddSynaptrixHandlers();
        _sp = services.BuildServiceProvider();
        // Every test starts with this company already selected, before any screen is built.
        await _sp.GetRequiredService<ICompanySwitchService>().SwitchToAsync(new CompanyId(Ulid.Parse(_companyId)));
        _sender = _sp.GetRequiredService<ISender>();
        _modules = _sp.GetRequiredService<IModuleRegistry>();
    }

    public async Task DisposeAsync()
    {
        await _sp.DisposeAsync();
        // An IOException while deleting is swallowed, so leftover files do not fail a test that
        // passed.
        try { Directory.Delete(_dir, recursive: true); } catch (IOException) { }
    }

    /// <summary>
    /// A fresh customers screen for the test's company, with a real dialog service and a real
    /// municipality lookup.
    /// </summary>
    private CustomersViewModel CustomersScreen() =>
        new(_sender, new AvaloniaDialogService(), new MunicipalityLookupService(), _modules, _companyId);

    [Fact]
    public async Task A_customer_created_from_the_form_is_found_in_the_list_with_its_fiscal_code()
    {
        var screen = CustomersScreen();
        // Until waits for the initial load to finish (IsLoading false) before any command runs.
        await Until(() => !screen.IsLoading);

        screen.NewCustomerCommand.Execute(null);
        var form = screen.CreateForm!;
        form.FirstName = "Mario";
        form.LastName = "Rossi";
        form.SelectMaleCommand.Execute(null);
        form.DateOfBirth = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);
        // The place is typed in lower case. The form is expected to resolve it to its code and to
        // compute the fiscal code from the fields set so far.
        form.PlaceOfBirth = "milano";
        Assert.Equal("F205", form.BelfioreCode);
        Assert.Equal("RSSMRA80A01F205X", form.FiscalCode);
        await form.SaveCommand.ExecuteAsync(null);

        // A successful save closes the form. The search must then find exactly the new customer,
        // which is also expected to be the selected one.
        Assert.Null(screen.CreateForm);
        screen.SearchText = "RSSMRA";
        var found = Assert.Single(screen.IndexedFilteredCustomers.OfType<CustomerListItemViewModel>());
        Assert.Equal("RSSMRA80A01F205X", found.FiscalCode);
        Assert.Same(found, screen.SelectedCustomer);
    }

    [Fact]
    public async Task A_required_field_left_empty_shows_its_message_and_saves_nothing()
    {
        var screen = CustomersScreen();
        await Until(() => !screen.IsLoading);

        screen.NewCustomerCommand.Execute(null);
        var form = screen.CreateForm!;
        // Switches the form to a company customer, and only the VAT number is filled in. The save
        // is expected to stop on the missing required name.
        form.SelectCompanyCommand.Execute(null);
        form.VatNumber = "01234567897";
        await form.SaveCommand.ExecuteAsync(null);

        Assert.Equal("La ragione sociale è obbligatoria.", form.ErrorMessage);
        // A failed save keeps the same form open, and the query below shows that nothing reached
        // the store.
        Assert.Same(form, screen.CreateForm);
        Assert.Empty((await _sender.Send(new GetAllCustomersQuery())).Value);
    }

    [Fact]
    public async Task An_address_edit_the_store_refuses_keeps_the_address()
    {
        var screen = CustomersScreen();
        await Until(() => !screen.IsLoading);
        screen.NewCustomerCommand.Execute(null);
        var form = screen.CreateForm!;
        (form.FirstName, form.LastName) = ("Anna", "Verdi");
        await form.SaveCommand.ExecuteAsync(null);
        await Until(() => screen.CustomerDetail is not null);
        var detail = screen.CustomerDetail!;
        detail.StartAddAddressCommand.Execute(null);
        (detail.AddAddressForm!.Street, detail.AddAddressForm.City, detail.AddAddressForm.PostalCode) = ("Via Po", "Roma", "00198");
        await detail.AddAddressForm.SaveCommand.ExecuteAsync(null);
        await Until(() => detail.Addresses.Count == 1);

        // Editing reuses AddAddressForm, now filled from the stored address.
        detail.Addresses[0].EditCommand.Execute(null);
        var edit = detail.AddAddressForm!;
        (edit.Street, edit.Country) = ("Via Tevere", "");
        await edit.SaveCommand.ExecuteAsync(null);

        Assert.Equal("Il paese non può essere vuoto.", edit.ErrorMessage);
        var stored = (await _sender.Send(new GetCustomerByIdQuery(detail.Id))).Value;
        Assert.Equal("Via Po", Assert.Single(stored.Addresses).Street);
    }

    [Fact]
    public async Task An_invoice_draft_gets_a_line_shows_its_totals_and_is_marked_ready()
    {
        // The company's own supplier data is saved through the sender before the invoice screen is
        // built.
        var supplier = await _sender.Send(new SaveSupplierInfoCommand(
            _companyId, "IT", "01234567897", "01234567897", "Studio Bianchi", "", "", "Ordinary",
            "Via Roma", "1", "20121", "Milano", "MI", "IT"));
        Assert.False(supplier.IsError);

        var screen = new InvoicesViewModel(_sender, new AvaloniaDialogService(),
            new FatturaHtmlService(NullLogger<FatturaHtmlService>.Instance),
            new AvaloniaFatturaPreviewService(new FatturaPdfService([])), _companyId, _modules);
        await Until(() => !screen.IsLoading);

        screen.NewInvoiceCommand.Execute(null);
        var form = screen.CreateForm!;
        // The customer is given through the form's Temp fields, with no customer stored
        // beforehand.
        form.Number = "1/2025";
        form.TempFirstName = "Anna";
        form.TempLastName = "Verdi";
        form.TempFiscalCode = "VRDNNA85C41H501Q";
        form.TempStreet = "Via Po";
        form.TempPostalCode = "00198";
        form.TempCity = "Roma";
        form.TempProvince = "RM";
        await form.SaveCommand.ExecuteAsync(null);
        Assert.Null(form.ErrorMessage);

        var detail = screen.InvoiceDetail!;
        // InvoiceDetail fills asynchronously, so the test waits for both the expected number and
        // IsLoading false before reading it.
        await Until(() => detail.Number == "1/2025" && !detail.IsLoading);
        Assert.True(detail.IsDraft);

        detail.StartAddLineCommand.Execute(null);
        var line = detail.AddLineForm!;
        line.LineDescription = "Seduta osteopatica";
        line.Quantity = 2;
        line.UnitPrice = 50m;
        await line.SaveCommand.ExecuteAsync(null);

        var row = Assert.Single(detail.Lines);
        Assert.Equal("Seduta osteopatica", row.Description);
        // Worked totals: 2 × 50 = 100 taxable, 22 VAT and 122 gross, which is a 22% rate.
        // StartsWith with N2 in the current culture lets the displayed text carry anything after
        // the number.
        Assert.StartsWith((100m).ToString("N2"), detail.TaxableAmount);
        Assert.StartsWith((22m).ToString("N2"), detail.TotalVat);
        Assert.StartsWith((122m).ToString("N2"), detail.GrossTotal);

        // A draft with one line is expected to move to ReadyToSend with no error.
        await detail.MarkReadyToSendCommand.ExecuteAsync(null);
        Assert.Null(detail.ErrorMessage);
        Assert.Equal(InvoiceStatus.ReadyToSend, detail.Status);
        Assert.True(detail.IsReadyToSend);
    }

    [Fact]
    public async Task The_catalog_form_saves_a_product_into_the_selected_category()
    {
        // ProductCatalog is licensed and then enabled before the catalog screen is built.
        // SetEnabledAsync reports failure through IsError.
        _modules.SetLicensedModules([nameof(LorrenixModule.ProductCatalog)]);
        Assert.False((await _modules.SetEnabledAsync(LorrenixModule.ProductCatalog, true)).IsError);
        var screen = new CatalogViewModel(_sender);
        await Until(() => !screen.IsLoading);

        screen.NewCategoryCommand.Execute(null);
        var categoryForm = screen.CategoryForm!;
        categoryForm.Name = "Trattamenti";
        await categoryForm.SaveCommand.ExecuteAsync(null);
        await Until(() => screen.Categories.Count == 1);

        // The category is selected before NewProduct, and the test name relies on the product
        // being saved into it.
        screen.SelectedCategory = screen.Categories[0];
        screen.NewProductCommand.Execute(null);
        var form = screen.ProductForm!;
        form.Name = "Seduta osteopatica";
        form.Description = "Trattamento di 50 minuti";
        form.DefaultUnitPrice = 60m;
        await form.SaveCommand.ExecuteAsync(null);

        Assert.Null(form.ErrorMessage);
        Assert.Null(screen.ProductForm);
        var product = Assert.Single(screen.Products);
        Assert.Equal("Seduta osteopatica", product.Name);
        // The VAT rate was never set on the form, so 22 is the value the product gets by default.
        Assert.Equal(22m, product.VatRate);
    }
}
