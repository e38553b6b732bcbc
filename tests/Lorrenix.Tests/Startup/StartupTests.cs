/*
 * Points the licence client at StandInServer through LORRENIX_LICENSE_SERVER_URL and redirects
 * XDG_CONFIG_HOME to a temp folder; the constructor sets both and Dispose undoes them around every
 * test. Each test signs in against that server, and most then build the container with
 * App.BuildPostLoginServices and exercise one piece of it. Those pieces are the licence sync and
 * wall, the resolution of every registered service, the import of an invoice received through the
 * vendor, and the operator kept across company loads in MainViewModel. App.PlatformExtraServices
 * is a static hook, so the tests that set it clear it in finally.
 */
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using Lorrenix.Application.Agent;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Help;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using Lorrenix.Application.Operators.Commands.LoginOperator;
using Lorrenix.Application.PurchaseInvoices.Commands;
using Lorrenix.Application.PurchaseInvoices.Queries;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Lorrenix.Infrastructure.Help;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.License;
using Lorrenix.Infrastructure.Presentation.ViewModels.Login;
using Lorrenix.Licensing;
using Lorrenix.Licensing.MachineId;
using Lorrenix.Licensing.Model;
using Lorrenix.Services;
using Lorrenix.Tests.InvoiceXml;
using Lorrenix.Tests.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Synaptrix;

namespace Lorrenix.Tests.Startup;

/// <summary>
/// The start of the program as App runs it: sign-in against the stand-in vendor server, then the
/// post-login container, the licence check and the licence wall. The user's data goes to a
/// temporary config folder.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class StartupTests : IDisposable
{
    /// <summary>
    /// A fresh config folder and a fresh email for each test instance, so no test sees another
    /// test's sign-in or files.
    /// </summary>
    private readonly string _configHome = Directory.CreateTempSubdirectory("lorrenix-startup-").FullName;
    /// <summary>
    /// Saved so that Dispose can restore the earlier value, which may be null, instead of leaving
    /// the temp path set.
    /// </summary>
    private readonly string? _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string _email = $"studio.{Guid.NewGuid():N}@example.it";

    public StartupTests(StandInServer standIn)
    {
        // Environment variables are process-wide. xUnit runs the tests of one collection one at a
        // time, so these settings do not overlap within StandInCollection.
        Environment.SetEnvironmentVariable("LORRENIX_LICENSE_SERVER_URL", standIn.BaseUrl);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("LORRENIX_LICENSE_SERVER_URL", null);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
        try { Directory.Delete(_configHome, recursive: true); } catch (IOException) { }
    }

    /// <summary>
    /// Asserts that the sign-in succeeded, using the returned error as the message, and returns the
    /// session the client filled.
    /// </summary>
    private async Task<TokenSession> SignedInSessionAsync()
    {
        var session = new TokenSession();
        var (ok, error) = await new LicenseServerClient(session, new LicenseServerSettings()).LoginAsync(_email, "segreta-1");
        Assert.True(ok, error);
        return session;
    }

    [Fact]
    public async Task SignIn_FillsTheSession_AndWithoutPasswordTheCommandCannotRun()
    {
        var session = new TokenSession();
        var vm = new LoginViewModel(new LicenseServerClient(session, new LicenseServerSettings()));
        var succeeded = false;
        vm.LoginSucceeded += () => succeeded = true;

        vm.Email = _email;
        // With an email but no password, LoginCommand cannot execute. Setting the password enables
        // it.
        Assert.False(vm.LoginCommand.CanExecute(null));

        vm.Password = "segreta-1";
        Assert.True(vm.LoginCommand.CanExecute(null));
        await vm.LoginCommand.ExecuteAsync(null);

        Assert.True(succeeded);
        Assert.Null(vm.ErrorMessage);
        Assert.True(session.IsAuthenticated);
        Assert.True(session.IsTokenFresh);
        Assert.NotNull(session.RefreshToken);
        Assert.Equal(_email, session.UserId);
        Assert.Equal(_email, session.UserEmail);
    }

    [Fact]
    public async Task SignIn_WithAnotherPassword_ShowsTheServerMessage_AndLeavesNoSession()
    {
        // The email first signs in with the right password, and only then is the different one
        // tried.
        await SignedInSessionAsync();
        var session = new TokenSession();
        var vm = new LoginViewModel(new LicenseServerClient(session, new LicenseServerSettings()))
        {
            Email = _email,
            Password = "sbagliata"
        };
        var succeeded = false;
        vm.LoginSucceeded += () => succeeded = true;

        await vm.LoginCommand.ExecuteAsync(null);

        Assert.False(succeeded);
        Assert.False(string.IsNullOrWhiteSpace(vm.ErrorMessage));
        Assert.False(session.IsAuthenticated);
    }

    [Fact]
    public async Task AfterSignIn_TheLicenceCheckAnswersNotLicensed_AndTheWallShowsIt()
    {
        var session = await SignedInSessionAsync();
        // Cast to ServiceProvider so the container is disposed at the end of the test.
        using var services = (ServiceProvider)App.BuildPostLoginServices(session, new MachineIdProvider());
        var licence = services.GetRequiredService<ILicenseService>();

        var status = await licence.SyncAsync();

        // For this user the sync is expected to answer NoLicense, with no allowed modules and no
        // current licence.
        Assert.Equal(LicenseVerificationResult.NoLicense, status);
        Assert.Empty(licence.AllowedModules);
        Assert.Null(licence.CurrentLicense);

        var wall = new LicenseWallViewModel(licence, status);
        var activated = false;
        wall.LicenseActivated += () => activated = true;
        Assert.Equal("Nessuna licenza trovata", wall.StatusTitle);

        // A retry that still finds no licence leaves LicenseActivated unraised and shows the check
        // feedback instead.
        await wall.RetryCommand.ExecuteAsync(null);

        Assert.False(activated);
        Assert.Equal("Nessuna licenza valida trovata. Riprova dopo aver contattato il rivenditore.", wall.CheckFeedback);
    }

    [Fact]
    public async Task AHandWrittenLicenceFile_IsRefusedByTheSignatureCheck()
    {
        var session = await SignedInSessionAsync();
        var machine = new MachineIdProvider();
        using var services = (ServiceProvider)App.BuildPostLoginServices(session, machine);
        // The licence file is written next to the database, whose folder comes from
        // IAppInfoService.
        var userDir = Path.GetDirectoryName(
            services.GetRequiredService<Lorrenix.Infrastructure.Presentation.Services.IAppInfoService>().DatabasePath)!;
        // The payload is well formed and carries this machine's id, while the signature is 64
        // random bytes. This makes the signature the part expected to fail.
        var payload = JsonSerializer.Serialize(new
        {
            licenseId = Guid.NewGuid(), companyId = "", machineId = machine.GetMachineId(),
            validUntilYear = 2099, issuedAt = DateTimeOffset.UtcNow, allowedModules = new[] { "Operators" }
        });
        await File.WriteAllTextAsync(Path.Combine(userDir, "license.json"), JsonSerializer.Serialize(new SignedLicense
        {
            PayloadJson = payload,
            Signature = Convert.ToBase64String(RandomNumberGenerator.GetBytes(64))
        }));

        var status = await services.GetRequiredService<ILicenseService>().SyncAsync();

        Assert.Equal(LicenseVerificationResult.SignatureInvalid, status);
    }

    [Fact]
    public async Task ThePostLoginContainer_ResolvesMainViewModel_AndEveryServiceAppRegisters()
    {
        var session = await SignedInSessionAsync();
        List<ServiceDescriptor> registered = [];
        // The hook also takes a snapshot of every descriptor present when it runs.
        App.PlatformExtraServices = sc =>
        {
            // What Program (Lorrenix.Desktop) adds at start: the local model service behind help and agent chat.
            sc.AddSingleton<ILlmGeneratorService>(_ => new LlamaHelpGeneratorService(
                LlmModelCatalog.SuggestForAvailableRam(), _configHome, NullLogger<LlamaHelpGeneratorService>.Instance));
            // The agent chat service resolves to the same singleton, so the cast needs that
            // instance to implement IAgentChatService.
            sc.AddSingleton<IAgentChatService>(sp => (IAgentChatService)sp.GetRequiredService<ILlmGeneratorService>());
            registered = sc.ToList();
        };
        try
        {
            using var services = (ServiceProvider)App.BuildPostLoginServices(session, new MachineIdProvider());

            Assert.NotNull(services.GetRequiredService<MainViewModel>());
            // NotEmpty shows that the hook ran and captured registrations.
            Assert.NotEmpty(registered);
            // Open generic definitions such as ILogger<> cannot be resolved by GetService, so they
            // are skipped. Distinct checks a type registered several times only once.
            foreach (var type in registered.Select(d => d.ServiceType).Where(t => !t.IsGenericTypeDefinition).Distinct())
                Assert.True(services.GetService(type) is not null, $"{type} is not resolved");
        }
        finally
        {
            // The hook is static, so leaving it set would carry over into later tests.
            App.PlatformExtraServices = null;
        }
    }

    [Fact]
    public async Task ThePostLoginContainer_ImportsAnInvoiceReceivedThroughTheVendor_WithSupplierLinesAndTotalsFromItsXml()
    {
        var session = await SignedInSessionAsync();
        // A raw client to the vendor at the URL the settings give the app, authenticated with the
        // session's bearer token.
        using var vendor = new HttpClient { BaseAddress = new Uri(new LicenseServerSettings().ServerUrl) };
        vendor.DefaultRequestHeaders.Authorization = new("Bearer", session.AccessToken);
        (await vendor.PostAsJsonAsync("/api/users/me/companies", new { name = "Studio Verdi", vatNumber = "01234567897" })).EnsureSuccessStatusCode();
        using var services = (ServiceProvider)App.BuildPostLoginServices(session, new MachineIdProvider());
        // The company created on the vendor for this user is brought into the local repository by
        // the sync, and the next line requires it to be the only one.
        await services.GetRequiredService<ICompanySyncService>().SyncAsync();
        var company = Assert.Single((await services.GetRequiredService<ICompanyRepository>().GetAllAsync()).Value);
        var sender = services.GetRequiredService<ISender>();
        Assert.False((await sender.Send(new SetSelectedCompanyCommand(company.Id.ToString()))).IsError);
        (await vendor.PostAsync($"/api/invoices/receive/{company.CloudId}",
            new StringContent(FatturaXmlTests.Xml(FatturaXmlTests.Fee("7/B"))))).EnsureSuccessStatusCode();

        // Posting the XML to the company's cloud id gives the vendor one invoice for it, and the
        // import is expected to report a count of 1.
        Assert.Equal(1, (await sender.Send(new ImportPurchaseInvoicesCommand(company.Id.ToString(), "FatturaLorrenix"))).Value);

        var summary = Assert.Single((await sender.Send(new GetPurchaseInvoicesQuery(company.Id.ToString(), null, null, null))).Value);
        var invoice = (await sender.Send(new GetPurchaseInvoiceDetailQuery(summary.Id))).Value;
        Assert.Equal("Mario Rossi", invoice.SupplierName);
        Assert.Equal(["Seduta osteopatica", "Kinesio tape"], invoice.Lines.Select(l => l.Description));
        Assert.Equal(170.00m, invoice.TaxableAmount);
        // The import also stores the supplier as the only customer, carrying the VAT number from
        // the XML.
        var supplier = Assert.Single((await sender.Send(new GetAllCustomersQuery())).Value);
        Assert.Equal("IT01234567890", supplier.BillingInfo!.VatNumber);
    }

    /// <summary>On the UI thread, as App runs the main view model.</summary>
    [Fact]
    public Task ThePinSignedOperator_StaysAfterTheMainWindowsFirstCompanyLoad_AndASwitchOfCompanyLogsOut() => Views.ViewsTestApp.Run(async () =>
    {
        var session = await SignedInSessionAsync();
        App.PlatformExtraServices = sc => sc.AddSingleton<ILlmGeneratorService>(_ => new LlamaHelpGeneratorService(
            LlmModelCatalog.SuggestForAvailableRam(), _configHome, NullLogger<LlamaHelpGeneratorService>.Instance));
        try
        {
            await using var services = (ServiceProvider)App.BuildPostLoginServices(session, new MachineIdProvider());
            var sender = services.GetRequiredService<ISender>();
            CompanyId first = CompanyId.New(), second = CompanyId.New();
            // Licensing every module lets the operators module be activated in both companies.
            services.GetRequiredService<IModuleRegistry>().SetLicensedModules(Enum.GetNames<LorrenixModule>());
            // Collaboratori switched on in both companies; the first one is selected at the PIN login.
            foreach (var company in new[] { second, first })
            {
                await services.GetRequiredService<ICompanyRepository>().SaveAsync(Company.Create(company));
                Assert.False((await sender.Send(new SetSelectedCompanyCommand(company.ToString()))).IsError);
                Assert.False((await sender.Send(new ActivateOperatorsModuleCommand("4821"))).IsError);
            }
            // Signs in the admin by id with the PIN set at activation.
            Assert.False((await sender.Send(new LoginOperatorCommand(OperatorId.Admin.Value, "4821"))).IsError);
            var current = services.GetRequiredService<ICurrentOperatorContext>();

            // As App.OpenMainWindow after the PIN login: a new main view model loads the companies.
            var main = services.GetRequiredService<MainViewModel>();
            var selectionHandled = false;
            // The |= keeps the flag set once the IsOperatorsModuleEnabled notification arrives,
            // which the test takes as the sign that company selection has been handled.
            main.PropertyChanged += (_, e) => selectionHandled |= e.PropertyName == nameof(MainViewModel.IsOperatorsModuleEnabled);
            await UiWait.Until(() => selectionHandled);
            Assert.Equal("Amministratore", current.Current?.Name);

            // A refresh of the list after a sync keeps the same company, and the operator with it.
            selectionHandled = false;
            // The flag was reset just before, so this wait sees the notification from the refresh,
            // which keeps the same company selected.
            await main.RefreshAfterSyncAsync();
            await UiWait.Until(() => selectionHandled);
            Assert.Equal("Amministratore", current.Current?.Name);

            // Choosing the other company must clear the current operator, and UiWait polls until
            // it does.
            main.SelectedCompany = main.AvailableCompanies.Single(c => c.Id == second.ToString());
            await UiWait.Until(() => current.Current is null);
        }
        finally
        {
            App.PlatformExtraServices = null;
        }
        return true;
    });
}
