using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Modules;

/// <summary>
/// One entry of the module catalog: its name and description as shown, the modules it needs
/// enabled first and, when it has no licence of its own, the module whose licence covers it.
/// </summary>
public sealed record ModuleDescriptor(
    LorrenixModule Module,
    string DisplayName,
    string Description,
    IReadOnlyList<LorrenixModule>? RequiredModules = null,
    LorrenixModule? LicensedWith = null)
{
    public IReadOnlyList<LorrenixModule> RequiredModules { get; init; } = RequiredModules ?? [];
}
