/*
 * Builds a real DI container from NSubstitute fakes plus the handlers that AddSynaptrixHandlers
 * registers. It sends GetCustomerByIdQuery through the resolved ISender and checks that the
 * handler answers with the customer and that the audit service records the view exactly once.
 */
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Generated;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Synaptrix;

namespace Lorrenix.Tests.Application;

public class MediatorPipelineTests
{
    private readonly IAuditService _audit = Substitute.For<IAuditService>();
    private readonly IConsentService _consent = Substitute.For<IConsentService>();
    private readonly ICustomerRepository _customers = Substitute.For<ICustomerRepository>();
    private readonly IPatientClinicalProfileRepository _files = Substitute.For<IPatientClinicalProfileRepository>();

    private ISender Sender()
    {
        var modules = Substitute.For<IModuleRegistry>();
        // IsEnabled returns true for any module, so no module check stops the request.
        modules.IsEnabled(default).ReturnsForAnyArgs(true);
        var services = new ServiceCollection()
            .AddSingleton(_audit).AddSingleton(_consent).AddSingleton(_customers).AddSingleton(_files)
            .AddSingleton(modules)
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddSynaptrixHandlers();
        // The second call lets the Received(1) check below also cover a repeated registration: it
        // must still audit only once.
        services.AddSynaptrixHandlers();
        return services.BuildServiceProvider().GetRequiredService<ISender>();
    }

    [Fact]
    public async Task A_request_reaches_its_handler_and_its_success_is_audited_once()
    {
        var customer = Customer.CreatePerson(CustomerId.New(), PersonName.Create("Mario", "Rossi").Value).Value;
        _customers.GetByIdAsync(customer.Id, Arg.Any<CancellationToken>()).Returns(customer);

        var sender = Sender();
        var result = await sender.Send(new GetCustomerByIdQuery(customer.Id.ToString()));

        // The test expects ISender to resolve to the generated mediator after
        // AddSynaptrixHandlers.
        Assert.IsType<GeneratedMediator>(sender);
        Assert.Equal(customer.Id.ToString(), result.Value.Id);
        // Exactly one CustomerViewed record for this customer, with the three optional arguments
        // left null.
        await _audit.Received(1).RecordAsync(AuditActionType.CustomerViewed, customer.Id,
            Arg.Any<string?>(), null, null, null, Arg.Any<CancellationToken>());
    }
}
