/*
 * Works out an appointment's default length in minutes by trying three sources in order: the
 * product, then the selected resources, then the module-wide settings. The product is checked only
 * when the product catalog module is enabled. If two or more resources have different defaults,
 * the result is null and the settings are not consulted.
 */
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;
using Lorrenix.Application.Modules;


namespace Lorrenix.Application.Appointments;

public sealed class AppointmentDurationResolver : IAppointmentDurationResolver
{
    private readonly IModuleRegistry _modules;
    private readonly IProductRepository _products;
    private readonly IAppointmentResourceRepository _resources;
    private readonly IAppointmentsModuleSettingsStore _settings;

    public AppointmentDurationResolver(
        IModuleRegistry modules,
        IProductRepository products,
        IAppointmentResourceRepository resources,
        IAppointmentsModuleSettingsStore settings)
    {
        _modules = modules;
        _products = products;
        _resources = resources;
        _settings = settings;
    }

    /// <summary>
    /// Examples: resources with defaults 30, 30 and none give 30; resources with 30 and 45 give
    /// null; resources with no defaults fall through to the settings value. An empty resource list
    /// goes straight to the settings.
    /// </summary>
    public async Task<int?> ResolveAsync(Guid? productId, IReadOnlyList<Guid> resourceIds, CancellationToken ct = default)
    {
        // A product's own default beats any resource value. An unknown product, or a product with
        // no default, falls through to the resource step.
        if (productId is not null && _modules.IsEnabled(LorrenixModule.ProductCatalog))
        {
            var product = await _products.FindByIdAsync(new ProductId(productId.Value), ct);
            if (product?.DefaultDurationMinutes is { } productDuration)
                return productDuration;
        }

        if (resourceIds.Count > 0)
        {
            var durations = new List<int>();
            foreach (var resourceId in resourceIds)
            {
                // Each resource is loaded one at a time. Ids that match nothing, or resources with
                // no default, add nothing to the list.
                var resource = await _resources.FindByIdAsync(new AppointmentResourceId(resourceId), ct);
                if (resource?.DefaultDurationMinutes is { } resourceDuration)
                    durations.Add(resourceDuration);
            }

            // Distinct collapses equal values, so several resources that share 30 minutes count as
            // agreement and not as a conflict.
            var distinct = durations.Distinct().ToList();
            if (distinct.Count == 1)
                return distinct[0];

            // When resource defaults disagree, the method returns null on purpose instead of
            // falling back to the settings default.
            if (distinct.Count > 1)
                return null;
        }

        // Reached only when there is no product duration and no resource default at all.
        var settings = await _settings.GetAsync(ct);
        return settings.DefaultDurationMinutes;
    }
}
