using ErrorOr;
using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Modules;

public interface IModuleRegistry
{
    bool IsEnabled(LorrenixModule module);
    bool IsLicensed(LorrenixModule module);
    IReadOnlyList<ModuleState> GetAll();
    /// <summary>
    /// Licensed modules are given as name strings, not as LorrenixModule values.
    /// </summary>
    void SetLicensedModules(IReadOnlyCollection<string> allowedModuleNames);
    /// <summary>
    /// Enabling or disabling can fail and report errors, while setting licences cannot.
    /// </summary>
    Task<ErrorOr<Success>> SetEnabledAsync(LorrenixModule module, bool enabled);
    event Action<LorrenixModule>? ModuleStateChanged;
    void Invalidate();
}
