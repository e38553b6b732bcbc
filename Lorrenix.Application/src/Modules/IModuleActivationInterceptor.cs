/*
 * Tells whether a module needs setup, and runs its activation, returning a bool.
 */
using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Modules;

public interface IModuleActivationInterceptor
{
    bool RequiresSetup(LorrenixModule module);
    Task<bool> RunActivationAsync(LorrenixModule module);
}
