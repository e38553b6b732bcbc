/*
 * Pairs a module descriptor with its enabled and licensed flags.
 */
using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Modules;

public sealed record ModuleState(
    ModuleDescriptor Descriptor,
    bool IsEnabled,
    bool IsLicensed);
