/*
 * Checks how AppointmentDurationResolver chooses an appointment length from a product, the chosen
 * resources and the module default, using NSubstitute fakes. The constructor sets the settings
 * store to a 50-minute default and the product to 40 minutes. Each test builds a fresh resolver
 * and registers resources under random ids. _modules is never configured, so any bool it returns
 * is false, which the first test's name reads as the catalog being off.
 */
using Lorrenix.Application.Appointments;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Catalog;
using NSubstitute;

namespace Lorrenix.Tests.Application;

public class AppointmentDurationResolverTests
{
    private readonly IModuleRegistry _modules = Substitute.For<IModuleRegistry>();
    private readonly IProductRepository _products = Substitute.For<IProductRepository>();
    private readonly IAppointmentResourceRepository _resources = Substitute.For<IAppointmentResourceRepository>();
    private readonly IAppointmentsModuleSettingsStore _settings = Substitute.For<IAppointmentsModuleSettingsStore>();
    private readonly Guid _productId = Guid.NewGuid();

    public AppointmentDurationResolverTests()
    {
        _settings.GetAsync(Arg.Any<CancellationToken>())
            .Returns(new AppointmentsModuleSettingsDto("Seduta", 50, PlannerGroupingMode.None));
        var product = Product.Create(new ProductId(_productId), null, "Trattamento", "Seduta", null, null, 22, null, null, null,
            defaultDurationMinutes: 40).Value;
        _products.FindByIdAsync(new ProductId(_productId), Arg.Any<CancellationToken>()).Returns(product);
    }

    private AppointmentDurationResolver Resolver() => new(_modules, _products, _resources, _settings);

    /// <summary>
    /// Registers a resource with the given default minutes, where null means none, under a new id
    /// and returns that id so it can be passed straight to ResolveAsync.
    /// </summary>
    private Guid Resource(int? minutes)
    {
        var id = Guid.NewGuid();
        _resources.FindByIdAsync(new AppointmentResourceId(id), Arg.Any<CancellationToken>())
            .Returns(AppointmentResource.Create(new AppointmentResourceId(id), "Studio", ResourceType.Space, minutes));
        return id;
    }

    [Fact]
    public async Task With_the_catalog_off_agreeing_resources_decide()
    {
        // Two resources at 30 plus one without a value give 30, not the product's 40. A resource
        // with no minutes does not count as a disagreement.
        Assert.Equal(30, await Resolver().ResolveAsync(_productId, [Resource(30), Resource(30), Resource(null)]));
    }

    [Fact]
    public async Task Conflicting_resources_give_no_duration_and_none_give_the_default()
    {
        // Resources at 30 and 45 disagree, so the expected result is null rather than the
        // 50-minute default. A lone resource without minutes falls back to the settings value of
        // 50.
        Assert.Null(await Resolver().ResolveAsync(null, [Resource(30), Resource(45)]));
        Assert.Equal(50, await Resolver().ResolveAsync(null, [Resource(null)]));
    }
}
