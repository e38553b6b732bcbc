/*
 * Checks what the persistence layer stores and reads back, using commands and queries sent through
 * the mediator of containers built by PersistenceHost. Several tests close a container and open a
 * new one over the same folder, so a passing assertion after reopening shows the data came from
 * the encrypted files and not from memory. SeedAsync creates the data set shared by the reopen
 * test and the backup test. Each instance owns one host, and Dispose deletes its folder.
 */
using System.Security.Cryptography;
using ErrorOr;
using Lorrenix.Application;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Appointments.Commands.CreateAppointmentResource;
using Lorrenix.Application.Appointments.Queries.GetAppointmentById;
using Lorrenix.Application.Catalog.Categories.Commands.CreateCategory;
using Lorrenix.Application.Catalog.Products.Commands.CreateProduct;
using Lorrenix.Application.Catalog.Products.Queries.GetProductsByCategory;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using Lorrenix.Application.Operators.Commands.LoginOperator;
using Lorrenix.Application.PatientFiles.Commands.OpenPatientFile;
using Lorrenix.Application.Privacy.Commands.AddConsentItem;
using Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.Privacy.Queries.GetAuditEntries;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Tests.Persistence;

public sealed class PersistenceTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance per test, so every test starts from an empty folder and a new
    /// company id.
    /// </summary>
    private readonly PersistenceHost _host = new();

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// Awaits a mediator send, fails with the first error's description on error, and otherwise
    /// returns the value.
    /// </summary>
    private static async Task<T> Ok<T>(ValueTask<ErrorOr<T>> sent)
    {
        var result = await sent;
        Assert.False(result.IsError, result.IsError ? result.FirstError.Description : null);
        return result.Value;
    }

    /// <summary>A customer, an invoice with a line and a payment, and a product, all saved through commands.</summary>
    private static async Task<(string CustomerId, string InvoiceId, Guid CategoryId)> SeedAsync(ISender sender, string companyId)
    {
        var customer = await Ok(sender.Send(new CreatePersonCustomerCommand("Mario", "Rossi", FiscalCode: "RSSMRA80A01H501U")));
        // The blank fourth argument is the invoice number; as the sequence test shows, a blank
        // number takes the next number of the invoice year.
        var invoice = await Ok(sender.Send(new CreateInvoiceCommand(companyId, customer.Id, "Invoice", "", new DateOnly(2025, 3, 10))));
        // Quantity 2 at a unit price of 60 gives the line total of 120 checked after reopening;
        // the payment below covers exactly that.
        await Ok(sender.Send(new AddInvoiceLineCommand(invoice.Id, 1, "Seduta osteopatica", 2, 60m, 0m, VatNature: "N4")));
        await Ok(sender.Send(new AddInvoicePaymentCommand(invoice.Id, "Cash", 120m, PaidDate: new DateOnly(2025, 3, 10))));
        var category = await Ok(sender.Send(new CreateCategoryCommand("Trattamenti")));
        // Default unit price 60 and a default duration of 45; the reopen test reads both back.
        await Ok(sender.Send(new CreateProductCommand(category.Id, "Seduta", "Seduta singola", "h", 60m, "EUR", 0m, "N4", null, "S1", 45)));
        return (customer.Id, invoice.Id, category.Id);
    }

    [Fact]
    public async Task Data_saved_through_commands_is_read_back_after_the_files_are_reopened()
    {
        (string CustomerId, string InvoiceId, Guid CategoryId) seeded;
        // ProductCatalog is switched on only in this first container; the reopened one passes no
        // modules.
        await using (var sp = await _host.OpenAsync(enable: LorrenixModule.ProductCatalog))
            seeded = await SeedAsync(sp.GetRequiredService<ISender>(), _host.CompanyId.ToString());

        // A second container over the same folder and key; everything asserted below is read from
        // the files.
        await using var reopened = await _host.OpenAsync();
        var sender = reopened.GetRequiredService<ISender>();

        var customer = await Ok(sender.Send(new GetCustomerByIdQuery(seeded.CustomerId)));
        Assert.Equal("Mario Rossi", customer.DisplayName);
        Assert.Equal("RSSMRA80A01H501U", customer.BillingInfo!.FiscalCode);

        var invoice = await Ok(sender.Send(new GetInvoiceByIdQuery(seeded.InvoiceId)));
        // This is the first invoice of its year, so the number is 1, a slash and that year.
        Assert.Equal("1/2025", invoice.Number);
        Assert.Equal(seeded.CustomerId, invoice.CustomerId);
        var line = Assert.Single(invoice.Lines);
        // The stored line total is quantity × unit price: 2 × 60 = 120.
        Assert.Equal(("Seduta osteopatica", 2m, 120m), (line.Description, line.Quantity, line.LineTotal.Amount));
        var payment = Assert.Single(invoice.Payments);
        Assert.Equal((120m, new DateOnly(2025, 3, 10)), (payment.Amount.Amount, payment.PaidDate));

        // The module switch is stored per company, so the catalog is still on after reopening.
        var product = Assert.Single(await Ok(sender.Send(new GetProductsByCategoryQuery(seeded.CategoryId))));
        // The product comes back with its category's name attached, along with its stored price
        // and duration.
        Assert.Equal(("Seduta", 60m, 45, "Trattamenti"), (product.Name, product.DefaultUnitPrice, product.DefaultDurationMinutes, product.CategoryName));
    }

    [Fact]
    public async Task The_files_are_encrypted_and_another_key_cannot_open_them()
    {
        // The container is disposed before the file bytes are read, which closes the databases.
        await using (var sp = await _host.OpenAsync())
            await Ok(sp.GetRequiredService<ISender>().Send(new CreatePersonCustomerCommand("Giulia", "Bianchi")));

        // Exactly one company database exists under the folder; Single fails if there are none or
        // several.
        var companyFile = Directory.GetFiles(_host.Dir, "lorrenix.db", SearchOption.AllDirectories).Single();
        // -1 means the surname's UTF-8 bytes occur nowhere in the company file.
        Assert.Equal(-1, File.ReadAllBytes(companyFile).AsSpan().IndexOf("Bianchi"u8));

        // A random key derives different database keys; opening must fail with
        // CryptographicException or a subtype before any container is returned.
        await Assert.ThrowsAnyAsync<CryptographicException>(() => _host.OpenAsync(RandomNumberGenerator.GetBytes(32)));
    }

    [Fact]
    public async Task Invoice_numbers_follow_a_stored_sequence_per_year_and_an_explicit_number_is_kept()
    {
        var company = _host.CompanyId.ToString();
        await using (var sp = await _host.OpenAsync())
        {
            var sender = sp.GetRequiredService<ISender>();
            // A blank number draws from a per-year sequence: 1 and then 2 within one year, and 1
            // again for the next year.
            Assert.Equal("1/2025", (await Ok(sender.Send(new CreateInvoiceCommand(company, "", "Invoice", "", new DateOnly(2025, 1, 5))))).Number);
            // A whitespace-only number is handled like a blank one.
            Assert.Equal("2/2025", (await Ok(sender.Send(new CreateInvoiceCommand(company, "", "Invoice", " ", new DateOnly(2025, 2, 5))))).Number);
            Assert.Equal("1/2026", (await Ok(sender.Send(new CreateInvoiceCommand(company, "", "Invoice", "", new DateOnly(2026, 1, 5))))).Number);
            // An explicit number is trimmed and kept as given. It does not advance the sequence,
            // as the next automatic number that year after reopening is 3, not 4.
            Assert.Equal("A-7", (await Ok(sender.Send(new CreateInvoiceCommand(company, "", "Invoice", " A-7 ", new DateOnly(2025, 3, 5))))).Number);
            // An unknown type name is rejected with the Invoice.Type error code.
            Assert.Equal("Invoice.Type", (await sender.Send(new CreateInvoiceCommand(company, "", "Bolla", "", new DateOnly(2025, 3, 5)))).FirstError.Code);
        }

        await using var reopened = await _host.OpenAsync();
        // The counter was stored: two automatic numbers were drawn for that year before reopening,
        // so the next is 3.
        Assert.Equal("3/2025", (await Ok(reopened.GetRequiredService<ISender>()
            .Send(new CreateInvoiceCommand(company, "", "Invoice", "", new DateOnly(2025, 4, 5))))).Number);
    }

    [Fact]
    public async Task Customers_are_found_deleted_and_refused_by_id_in_the_store()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        var kept = await Ok(sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi")));
        var gone = await Ok(sender.Send(new CreatePersonCustomerCommand("Luca", "Neri")));

        // After this delete, a second delete and a lookup by id both report NotFound as an error
        // result rather than throwing.
        await Ok(sender.Send(new DeleteCustomerCommand(gone.Id)));

        Assert.Equal(ErrorType.NotFound, (await sender.Send(new DeleteCustomerCommand(gone.Id))).FirstError.Type);
        Assert.Equal(ErrorType.NotFound, (await sender.Send(new GetCustomerByIdQuery(gone.Id))).FirstError.Type);
        // The list holds only the kept customer, so the delete removed nothing else.
        Assert.Equal(kept.Id, Assert.Single(await Ok(sender.Send(new GetAllCustomersQuery()))).Id);
    }

    [Fact]
    public async Task An_appointment_without_end_takes_its_duration_from_the_stored_product_or_resources()
    {
        // ProductCatalog and Appointments are both switched on for this container.
        await using var sp = await _host.OpenAsync(enable: [LorrenixModule.ProductCatalog, LorrenixModule.Appointments]);
        var sender = sp.GetRequiredService<ISender>();
        var category = await Ok(sender.Send(new CreateCategoryCommand("Trattamenti")));
        var product = await Ok(sender.Send(new CreateProductCommand(category.Id, "Seduta", "Seduta singola", "h", 60m, "EUR", 0m, "N4", null, "S1", 45)));
        // The third argument is the resource's own duration: 30 for the room here, 50 for the bed
        // below.
        var room = await Ok(sender.Send(new CreateAppointmentResourceCommand("Studio 1", ResourceType.Space, 30)));
        var bed = await Ok(sender.Send(new CreateAppointmentResourceCommand("Lettino", ResourceType.Equipment, 50)));
        // A fixed start with its own +2 hour offset, so the expected end doesn't depend on the
        // machine's time zone.
        var start = new DateTimeOffset(2025, 5, 6, 9, 0, 0, TimeSpan.FromHours(2));

        // No end is given. The product's 45 wins over the room's 30, so the stored end is 45
        // minutes after the start.
        var id = await Ok(sender.Send(new CreateAppointmentCommand("Mario Rossi", null, null, null, null, start, null, null, product.Id, [room])));
        var stored = await Ok(sender.Send(new GetAppointmentByIdQuery(id)));
        Assert.Equal(start.AddMinutes(45), stored.End);
        Assert.Equal("Studio 1", Assert.Single(stored.Resources).Name);

        // No end and no product, and two resources with different durations (30 and 50), so no
        // single duration can be chosen and creation fails.
        var conflicting = await sender.Send(new CreateAppointmentCommand("Mario Rossi", null, null, null, null, start, null, null, null, [room, bed]));
        Assert.Equal("Appointment.UnresolvableDuration", conflicting.FirstError.Code);

        // With Appointments switched off, even an appointment with an explicit end fails with the
        // module-disabled code.
        Assert.False((await sp.GetRequiredService<Lorrenix.Application.Modules.IModuleRegistry>().SetEnabledAsync(LorrenixModule.Appointments, false)).IsError);
        var disabled = await sender.Send(new CreateAppointmentCommand("Mario Rossi", null, null, null, null, start, start.AddHours(1), null, null, []));
        Assert.Equal("Appointments.ModuleDisabled", disabled.FirstError.Code);
    }

    [Fact]
    public async Task An_audited_request_is_stored_and_a_clinical_request_waits_for_the_clinical_consent()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        // Activating the operators module with a code and logging in as admin with the same code
        // gives later audit entries an operator id.
        await Ok(sender.Send(new ActivateOperatorsModuleCommand("4821")));
        await Ok(sender.Send(new LoginOperatorCommand(OperatorId.Admin.Value, "4821")));
        var modules = sp.GetRequiredService<Lorrenix.Application.Modules.IModuleRegistry>();
        Assert.False((await modules.SetEnabledAsync(LorrenixModule.DataPrivacy, true)).IsError);
        Assert.False((await modules.SetEnabledAsync(LorrenixModule.PatientFiles, true)).IsError);

        var patient = await Ok(sender.Send(new CreatePersonCustomerCommand("Sara", "Gialli")));
        // Creating the customer already wrote one audit entry, attributed to the logged-in admin.
        var audit = await Ok(sender.Send(new GetAuditEntriesQuery(CustomerId: patient.Id)));
        var created = Assert.Single(audit.Items);
        Assert.Equal((AuditActionType.CustomerCreated, "Sara Gialli", OperatorId.Admin.Value), (created.Action, created.CustomerDisplayName, created.OperatorId));

        // Without a recorded clinical-file consent, opening the patient file is refused with a
        // MissingConsent code.
        var refused = await sender.Send(new OpenPatientFileCommand(patient.Id, ProfessionalProfile.Osteopata));
        Assert.Equal("PatientFile.MissingConsent", refused.FirstError.Code);

        var item = await Ok(sender.Send(new AddConsentItemCommand(ConsentTreatmentCategory.ClinicalFile, "Cartella clinica", "Dati di salute", true)));
        // Records a positive decision for the new ClinicalFile item only, and that alone lets the
        // next open succeed.
        await Ok(sender.Send(new RecordCustomerConsentCommand(patient.Id, "CheckIn", [new ConsentDecisionInput(item.Id, true)])));
        var file = await Ok(sender.Send(new OpenPatientFileCommand(patient.Id, ProfessionalProfile.Osteopata)));
        Assert.Equal(patient.Id, file.PatientCustomerId);

        var actions = (await Ok(sender.Send(new GetAuditEntriesQuery(CustomerId: patient.Id)))).Items.Select(e => e.Action);
        // Sorted with Order, so the check doesn't depend on the query's ordering; exactly three
        // actions are present, so the refused open wrote no entry.
        Assert.Equal([AuditActionType.CustomerCreated, AuditActionType.ConsentCollected, AuditActionType.PatientFileOpened], actions.Order());
    }

    [Fact]
    public async Task A_company_backup_imported_into_another_installation_gives_the_same_data_back()
    {
        // The zip is written inside the host's folder, so Dispose removes it as well.
        var zip = Path.Combine(_host.Dir, "backup.zip");
        (string CustomerId, string InvoiceId, Guid CategoryId) seeded;
        await using (var sp = await _host.OpenAsync(enable: LorrenixModule.ProductCatalog))
        {
            seeded = await SeedAsync(sp.GetRequiredService<ISender>(), _host.CompanyId.ToString());
            // Exported while the seeding container is still open.
            await sp.GetRequiredService<IBackupService>().ExportCompanyAsync(zip);
        }

        // Another device: another folder and key, same company id (as synced from the server).
        using var other = new PersistenceHost(_host.CompanyId);
        // The import runs through this host's container and key, and the reads below show the data
        // is readable with them.
        await using var restored = await other.OpenAsync();
        Assert.False((await restored.GetRequiredService<IBackupService>().ImportAsync(zip)).IsError);

        var sender = restored.GetRequiredService<ISender>();
        Assert.Equal("Mario Rossi", Assert.Single(await Ok(sender.Send(new GetAllCustomersQuery()))).DisplayName);
        var invoice = await Ok(sender.Send(new GetInvoiceByIdQuery(seeded.InvoiceId)));
        // The number and the line and payment counts match what SeedAsync created.
        Assert.Equal(("1/2025", 1, 1), (invoice.Number, invoice.Lines.Count, invoice.Payments.Count));
        // The per-year sequence arrived with the backup: the seed used number 1 for that year, so
        // the next invoice gets 2.
        Assert.Equal("2/2025", (await Ok(sender.Send(new CreateInvoiceCommand(_host.CompanyId.ToString(), "", "Invoice", "", new DateOnly(2025, 6, 1))))).Number);
    }
}
