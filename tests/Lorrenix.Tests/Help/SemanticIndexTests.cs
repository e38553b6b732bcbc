/*
 * Drives the semantic index job by hand inside the post-login container instead of waiting out its
 * start delay. The test signs in against the StandInServer, opens a container with the company
 * selected, and calls the job's non-public scan and queue steps through reflection. The license
 * server URL and XDG_CONFIG_HOME point at per-instance values and are restored in Dispose. The
 * collection attribute puts this class in StandInServer's collection, and xUnit never runs tests
 * of one collection in parallel, which matters because environment variables are process-wide.
 */
using System.Reflection;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.Queries.SemanticSearchCustomers;
using Lorrenix.Domain.Companies;
using Lorrenix.Licensing;
using Lorrenix.Licensing.MachineId;
using Lorrenix.Services;
using Lorrenix.Tests.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Tests.Help;

/// <summary>
/// The semantic index job in the post-login container, past its start delay: the scan queues the
/// records saved earlier with no vector, the repositories queue what is saved meanwhile, the queue
/// loop stores the vectors and the semantic customer search ranks by them.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class SemanticIndexTests : IDisposable
{
    /// <summary>
    /// Temporary folder that XDG_CONFIG_HOME points at while the test runs, so configuration
    /// written during sign-in stays out of the real user folder; it is deleted in Dispose.
    /// </summary>
    private readonly string _configHome = Directory.CreateTempSubdirectory("lorrenix-index-").FullName;
    /// <summary>
    /// The value before the test, put back in Dispose; if it was null, the variable is removed
    /// again.
    /// </summary>
    private readonly string? _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    /// <summary>
    /// One session is filled by the login and passed to every container OpenCompanyAsync builds, so
    /// both containers act as the same signed-in user.
    /// </summary>
    private readonly TokenSession _session = new();
    /// <summary>
    /// Fixed for the instance, so the second OpenCompanyAsync reopens the same company and the
    /// customer already stored in it.
    /// </summary>
    private readonly CompanyId _companyId = CompanyId.New();

    public SemanticIndexTests(StandInServer standIn)
    {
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
    /// Builds a fresh post-login container, saves the company record only when it is absent (the
    /// second call finds the one saved by the first), and selects it. The caller owns the returned
    /// provider and must dispose it.
    /// </summary>
    private async Task<(ServiceProvider Services, ISender Sender)> OpenCompanyAsync()
    {
        var services = (ServiceProvider)App.BuildPostLoginServices(_session, new MachineIdProvider());
        var companies = services.GetRequiredService<ICompanyRepository>();
        if (!await companies.ExistsAsync(_companyId))
            await companies.SaveAsync(Company.Create(_companyId));
        var sender = services.GetRequiredService<ISender>();
        Assert.False((await sender.Send(new SetSelectedCompanyCommand(_companyId.ToString()))).IsError);
        return (services, sender);
    }

    /// <summary>
    /// Invokes a non-public instance method of the job by name, passing only the token. The named
    /// method must take a single CancellationToken and return a Task, or the cast or the Invoke
    /// call throws.
    /// </summary>
    private static Task Run(EmbeddingBackgroundService index, string step, CancellationToken ct) =>
        (Task)typeof(EmbeddingBackgroundService).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(index, [ct])!;

    [Fact]
    public async Task Customers_saved_before_and_after_the_start_scan_get_vectors_and_are_found_by_meaning()
    {
        // A new mailbox name on each run keeps accounts apart on the shared server.
        Assert.True((await new LicenseServerClient(_session, new LicenseServerSettings())
            .LoginAsync($"studio.{Guid.NewGuid():N}@example.it", "segreta-1")).Ok);
        // An earlier session closed before its index job ran: the queued item is gone with it.
        var (earlier, earlierSender) = await OpenCompanyAsync();
        // Saved in the first container before any scan has run, so only the start scan in the
        // second container can queue it.
        var bakery = (await earlierSender.Send(new CreateCompanyCustomerCommand("Panificio Il Forno del Pane"))).Value.Id;
        await earlier.DisposeAsync();

        var (services, sender) = await OpenCompanyAsync();
        await using var _ = services;
        var index = services.GetRequiredService<EmbeddingBackgroundService>();
        // The scan runs before the queue loop starts, so it only fills the queue. The garage
        // created next is queued by the repository, not by the scan.
        await Run(index, "ScanCurrentCompanyAsync", CancellationToken.None);
        var garage = (await sender.Send(new CreateCompanyCustomerCommand("Autofficina Meccanica Riparazione Auto"))).Value.Id;
        using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        // Started but not awaited: the loop keeps running until the token is cancelled, either by
        // the code below or by the 60-second timeout.
        var loop = Run(index, "ProcessQueueAsync", stop.Token);

        // A customer with no vector yet is left out of the results.
        var query = new SemanticSearchCustomersQuery("forno pane", K: 2);
        // Polls every 50 ms until both customers have vectors. If the 60-second timeout fires
        // first, Task.Delay throws and the test fails.
        while ((await sender.Send(query)).Value.Count < 2)
            await Task.Delay(50, stop.Token);
        await stop.CancelAsync();
        // The loop must end with OperationCanceledException, which shows it was still running
        // until the token stopped it.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => loop);

        // Order matters: the bakery, whose name shares the query's words, must rank first and the
        // garage second. With K: 2, both come back once both have vectors.
        Assert.Equal([bakery, garage], (await sender.Send(query)).Value.Select(c => c.Id));
    }
}
