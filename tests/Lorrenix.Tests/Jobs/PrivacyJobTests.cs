/*
 * Runs privacy workflows on PersistenceHost's encrypted databases. One test drives an erasure
 * request through PrivacyHubViewModel's requests tab. The other checks an e-signature request
 * whose server side is an NSubstitute IPrivacySignatureServerClient, which the host registers into
 * every container it opens. Each test opens and disposes its own container, and the host deletes
 * the folder in Dispose.
 */
using ErrorOr;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus;
using Lorrenix.Application.Privacy.Commands.RequestPrivacySignature;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Application.Privacy.Queries.GetSignatureRequestsForCustomer;
using Lorrenix.Domain.Privacy;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;

namespace Lorrenix.Tests.Jobs;

public sealed class PrivacyJobTests : IDisposable
{
    /// <summary>
    /// The host's Register hook adds this instance as a singleton, so the handlers resolve this
    /// very substitute and its configured replies.
    /// </summary>
    private readonly IPrivacySignatureServerClient _server = Substitute.For<IPrivacySignatureServerClient>();
    private readonly PersistenceHost _host;

    public PrivacyJobTests() => _host = new PersistenceHost { Register = sc => sc.AddSingleton(_server) };

    public void Dispose() => _host.Dispose();

    private static async Task<T> Ok<T>(ValueTask<ErrorOr<T>> sent)
    {
        var result = await sent;
        Assert.False(result.IsError, result.IsError ? result.FirstError.Description : null);
        return result.Value;
    }

    [Fact]
    public async Task An_erasure_request_is_tracked_extended_and_pseudonymises_the_customer()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        var customer = await Ok(sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi", FiscalCode: "VRDNNA85C41H501Q")));
        var tab = new PrivacyHubViewModel(sender).Requests;
        // Forty days back, so the request is already past its deadline when it is created.
        var receivedOn = DateTime.Today.AddDays(-40);

        tab.NewCustomerId = customer.Id;
        tab.NewRequestType = DataSubjectRequestType.Erasure;
        tab.NewReceivedOn = receivedOn;
        // Creates the request from the New* fields; on success CreateError stays null and the
        // request is the only row.
        await tab.CreateCommand.ExecuteAsync(null);
        Assert.Null(tab.CreateError);
        var row = Assert.Single(tab.Requests);
        Assert.True(row.IsOverdue);

        await row.ExtendDeadlineCommand.ExecuteAsync(null);
        // Extending moves the deadline to three months after the receipt date. The list is read
        // again here, not through the old row.
        Assert.Equal(DateOnly.FromDateTime(receivedOn).AddMonths(3), Assert.Single(tab.Requests).Deadline);
        // Takes the row again from tab.Requests, because the earlier reference may no longer be in
        // the list.
        await tab.Requests[0].PseudonymizeCommand.ExecuteAsync(null);

        Assert.Null(tab.Requests[0].StatusError);
        // After pseudonymisation, the customer's display name is the fixed replacement text
        // instead of the person's name.
        Assert.Equal("INTERESSATO RIMOSSO", (await Ok(sender.Send(new GetCustomerByIdQuery(customer.Id)))).DisplayName);
    }

    [Fact]
    public async Task A_signature_request_the_server_reports_expired_is_stored_as_expired()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        var customer = await Ok(sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi")));
        var id = Guid.NewGuid();
        // Any initiation succeeds and returns a signing link and the id that GetStatusAsync is set
        // up for below.
        _server.InitiateAsync(default, default!, default!, default!, default).ReturnsForAnyArgs((true, null, "https://sign.example/s", id));
        _server.GetStatusAsync(id, Arg.Any<CancellationToken>())
            .Returns((true, null, new PrivacySignatureStatusDto(id, "Expired", false, DateTimeOffset.Now, null)));

        await Ok(sender.Send(new RequestPrivacySignatureCommand(customer.Id, Guid.NewGuid(), "Anna Verdi", "anna@example.it", null)));
        // The status check is keyed by the id the server issued, not by the customer, and must
        // store the reported status.
        await Ok(sender.Send(new CheckPrivacySignatureStatusCommand(id)));

        var stored = Assert.Single(await Ok(sender.Send(new GetSignatureRequestsForCustomerQuery(customer.Id))));
        Assert.Equal("Expired", stored.Status);
    }
}
