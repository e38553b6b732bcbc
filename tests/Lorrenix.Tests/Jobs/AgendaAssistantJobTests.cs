/*
 * Runs features behind module licensing end to end. Each test signs in against the StandInServer
 * and builds App's post-login container, with the local-model services supplied through
 * App.PlatformExtraServices. It then selects a new company, licenses every module, switches on
 * those the test names, and drives the view models that MainViewModel's navigation opens.
 * Assistant tools run through an AgentToolDispatcher bound to the same company. The chat service
 * is an NSubstitute substitute, and its recorded calls show what the assistant sent to the model.
 */
using ErrorOr;
using Lorrenix.Application.Agent;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Appointments.Commands.CreateAppointmentResource;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Help;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Modules;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Agent;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;
using Lorrenix.Infrastructure.Presentation.ViewModels.RemoteAccess;
using Lorrenix.Licensing.MachineId;
using Lorrenix.Services;
using Lorrenix.Tests.StandIn;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;
using static Lorrenix.Tests.Wait;

namespace Lorrenix.Tests.Jobs;

/// <summary>
/// Agenda, assistant and remote-access jobs behind the licence wall: App's post-login container
/// after sign-in on the stand-in, the modules licensed by the test, the pages opened from
/// MainViewModel. The local model is a substitute (none ships).
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class AgendaAssistantJobTests : IDisposable
{
    /// <summary>
    /// Folder that XDG_CONFIG_HOME points at during the test; removed in Dispose.
    /// </summary>
    private readonly string _configHome = Directory.CreateTempSubdirectory("lorrenix-agenda-").FullName;
    private readonly string? _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly CompanyId _companyId = CompanyId.New();
    /// <summary>
    /// Reports the model as ready and answers every chat with an empty stream, so sending completes
    /// with no reply text; its received calls are read afterwards.
    /// </summary>
    private readonly IAgentChatService _chat = Substitute.For<IAgentChatService>();
    /// <summary>
    /// Set by OpenAsync and disposed in Dispose, so tests never dispose it themselves; it stays
    /// null when a test fails before building it.
    /// </summary>
    private ServiceProvider? _services;

    public AgendaAssistantJobTests(StandInServer standIn)
    {
        Environment.SetEnvironmentVariable("LORRENIX_LICENSE_SERVER_URL", standIn.BaseUrl);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        _chat.Availability.Returns(LlmAvailability.Ready);
        // ReturnsForAnyArgs makes the default! arguments irrelevant; they only give the call its
        // shape.
        _chat.ChatAsync(default!, default!, default!, default!, default).ReturnsForAnyArgs(AsyncEnumerable.Empty<AgentChatChunk>());
    }

    public void Dispose()
    {
        _services?.Dispose();
        // PlatformExtraServices is static, so it is cleared to keep these substitutes out of
        // containers that later tests build.
        App.PlatformExtraServices = null;
        Environment.SetEnvironmentVariable("LORRENIX_LICENSE_SERVER_URL", null);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
        try { Directory.Delete(_configHome, recursive: true); } catch (IOException) { }
    }

    /// <summary>
    /// Awaits a mediator send and, on error, fails with the first error's description; otherwise
    /// returns the value.
    /// </summary>
    private static async Task<T> Ok<T>(ValueTask<ErrorOr<T>> sent)
    {
        var result = await sent;
        Assert.False(result.IsError, result.IsError ? result.FirstError.Description : null);
        return result.Value;
    }

    /// <summary>Signed in, the company selected, the given modules licensed and on, the main window's view model.</summary>
    private async Task<(ISender Sender, MainViewModel Main)> OpenAsync(params LorrenixModule[] enable)
    {
        var session = new TokenSession();
        Assert.True((await new LicenseServerClient(session, new LicenseServerSettings())
            .LoginAsync($"studio.{Guid.NewGuid():N}@example.it", "segreta-1")).Ok);
        // What Program (Lorrenix.Desktop) adds at start: the local model service, here a substitute.
        App.PlatformExtraServices = sc =>
        {
            sc.AddSingleton(Substitute.For<ILlmGeneratorService>());
            sc.AddSingleton(_chat);
        };
        // Built after the hook is set, so both substitutes are registered in this container.
        _services = (ServiceProvider)App.BuildPostLoginServices(session, new MachineIdProvider());
        await _services.GetRequiredService<ICompanyRepository>().SaveAsync(Company.Create(_companyId));
        var sender = _services.GetRequiredService<ISender>();
        await Ok(sender.Send(new SetSelectedCompanyCommand(_companyId.ToString())));
        var modules = _services.GetRequiredService<IModuleRegistry>();
        // Licenses every module name first, then switches on only the ones passed in; each switch
        // must succeed.
        modules.SetLicensedModules(Enum.GetNames<LorrenixModule>());
        foreach (var module in enable)
            Assert.False((await modules.SetEnabledAsync(module, true)).IsError);

        var main = _services.GetRequiredService<MainViewModel>();
        // The main view model picks up the selected company asynchronously, so this waits, with a
        // limit of 300, until it shows the new id.
        await Until(() => main.SelectedCompany?.Id == _companyId.ToString(), 300);
        return (sender, main);
    }

    /// <summary>
    /// Navigates to appointments, requires the page to be the weekly planner, and loads it
    /// explicitly so its days are filled before the test reads them.
    /// </summary>
    private static async Task<WeeklyPlannerViewModel> PlannerAsync(MainViewModel main)
    {
        main.NavigateToAppointmentsCommand.Execute(null);
        var planner = Assert.IsType<WeeklyPlannerViewModel>(main.CurrentPage);
        await planner.InitializeAsync();
        return planner;
    }

    [Fact]
    public async Task An_appointment_with_two_providers_shows_once_in_its_day_and_in_the_assistants_search()
    {
        var (sender, main) = await OpenAsync(LorrenixModule.Appointments);
        // Two service-provider resources; both ids go onto the single appointment created below.
        List<Guid> providers = [await Ok(sender.Send(new CreateAppointmentResourceCommand("Dott. Rossi", ResourceType.ServiceProvider))),
            await Ok(sender.Send(new CreateAppointmentResourceCommand("Dott.ssa Neri", ResourceType.ServiceProvider)))];
        // Taken from today's date at 10:00 local time, and the planner is opened without choosing
        // a week.
        var start = new DateTimeOffset(DateTime.Today.AddHours(10));
        await Ok(sender.Send(new CreateAppointmentCommand("Mario Bianchi", null, null, null, null, start, start.AddHours(1), null, null, providers)));

        var planner = await PlannerAsync(main);

        // The predicate form of Single requires the appointment to appear exactly once across all
        // days, although two providers are linked to it.
        Assert.Single(planner.Days.SelectMany(d => d.Appointments), a => a.Subject.DisplayName == "Mario Bianchi");
        // The dispatcher reads the company id through the lambda. With an empty argument set the
        // search has no filters, and the answer text begins with the count found.
        var answer = await new AgentToolDispatcher(sender, () => _companyId.ToString()).ExecuteAsync("search_appointments", new Dictionary<string, string>(), default);
        Assert.StartsWith("Trovati 1 ", answer);
    }

    [Fact]
    public async Task With_privacy_on_the_detail_of_a_customer_without_consent_collects_it()
    {
        var (sender, main) = await OpenAsync(LorrenixModule.Appointments, LorrenixModule.Operators, LorrenixModule.DataPrivacy);
        var customer = await Ok(sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi")));
        var start = new DateTimeOffset(DateTime.Today.AddHours(9));
        // The appointment is linked to the new customer by id and has no resources.
        await Ok(sender.Send(new CreateAppointmentCommand("Anna Verdi", null, null, customer.Id, null, start, start.AddHours(1), null, null, [])));
        var planner = await PlannerAsync(main);

        // Opens the only appointment; the next line expects this to fill
        // planner.AppointmentDetail.
        planner.OpenAppointmentCommand.Execute(planner.Days.SelectMany(d => d.Appointments).Single());
        var detail = planner.AppointmentDetail!;
        // The button shows because no consent has been recorded for this customer yet.
        Assert.True(detail.ShowConsentButton);
        await detail.MarkConsentCollectedCommand.ExecuteAsync(null);

        Assert.Null(detail.ErrorMessage);
        // Reloading rereads the stored appointments, so ConsentCollected reflects what was saved
        // rather than the open detail's own state.
        await planner.InitializeAsync();
        Assert.True(planner.Days.SelectMany(d => d.Appointments).Single().ConsentCollected);
    }

    [Fact]
    public async Task The_agent_tool_create_invoice_draft_creates_a_draft_of_the_offered_type()
    {
        var (sender, _) = await OpenAsync();
        var customer = await Ok(sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi")));

        // Tool arguments arrive as strings. The type code given here must come back as a
        // credit-note draft for this customer.
        var answer = await new AgentToolDispatcher(sender, () => _companyId.ToString()).ExecuteAsync("create_invoice_draft",
            new Dictionary<string, string> { ["customer_id"] = customer.Id, ["type"] = "TD04", ["date"] = "2026-05-24" }, default);

        Assert.StartsWith("Bozza fattura creata", answer);
        // Exactly one invoice exists afterwards, so the tool created one draft and nothing else.
        var draft = Assert.Single(await Ok(sender.Send(new GetAllInvoicesQuery())));
        Assert.Equal((InvoiceType.CreditNote, InvoiceStatus.Draft, customer.Id), (draft.Type, draft.Status, draft.CustomerId));
    }

    [Fact]
    public async Task The_assistant_sends_the_question_with_the_guide_passages_that_answer_it()
    {
        var (_, main) = await OpenAsync(LorrenixModule.AiAgent);
        // The help index builds in the background; waiting for IsReady ensures the guide search
        // has passages to attach.
        var help = _services!.GetRequiredService<IHelpSearchService>();
        await Until(() => help.IsReady);

        main.NavigateToAgentChatCommand.Execute(null);
        var chat = Assert.IsType<AgentChatViewModel>(main.CurrentPage);
        chat.Input = "Come si esporta un backup dei dati?";
        await chat.SendCommand.ExecuteAsync(null);

        // Takes the third argument of the only ChatAsync call, the text sent to the model; Single
        // also checks that the model was called once.
        var sent = (string)_chat.ReceivedCalls().Single(c => c.GetMethodInfo().Name == nameof(IAgentChatService.ChatAsync)).GetArguments()[2]!;
        // The guide passages come first, inside a <guida> block, and the passage about exporting a
        // backup must be among them.
        Assert.StartsWith("<guida>", sent);
        Assert.Contains("Esportare un backup", sent);
    }

    [Fact]
    public async Task A_new_company_offers_remote_access_on_port_7433_with_a_five_minute_heartbeat()
    {
        var (_, main) = await OpenAsync(LorrenixModule.Operators, LorrenixModule.RemoteAccess);

        main.NavigateToRemoteAccessCommand.Execute(null);
        var page = Assert.IsType<RemoteAccessSettingsViewModel>(main.CurrentPage);

        // The page fills in asynchronously, so the test waits for a non-empty app key before
        // reading the port.
        await Until(() => page.AppKeyDisplay is { Length: > 0 }, 300);
        Assert.Equal(7433, page.LocalPort);
        // The settings stored for the new company carry a heartbeat interval of 5 minutes.
        Assert.Equal(5, (await _services!.GetRequiredService<IRemoteAccessSettingsStore>().GetOrCreateAsync()).HeartbeatIntervalMinutes);
    }
}
