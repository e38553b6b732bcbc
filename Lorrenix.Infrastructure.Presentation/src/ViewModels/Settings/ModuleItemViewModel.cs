/*
 * Represents one module row in the modules settings list. ToggleCommand treats the current
 * IsEnabled as the requested state. It sends that state either to the activation interceptor, for
 * modules that need setup, or to the registry. When setup is abandoned or the registry refuses, it
 * flips the flag back. Refresh recomputes IsEnabled, CanToggle, BlockedReason and CascadeWarning
 * from the full list of module states. The list is passed in, so a caller can refresh every row
 * from a single snapshot.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public partial class ModuleItemViewModel : ViewModelBase
{
    private readonly IModuleRegistry _registry;
    private readonly IModuleActivationInterceptor? _interceptor;
    /// <summary>
    /// True only while IsEnabled is being reverted in code; during that time ExecuteToggleAsync
    /// returns immediately.
    /// </summary>
    private bool _suppressToggle;

    public ModuleDescriptor Descriptor { get; }
    [ObservableProperty] public partial bool IsEnabled { get; set; }
    [ObservableProperty] public partial bool CanToggle { get; set; }
    [ObservableProperty] public partial string? BlockedReason { get; set; }
    [ObservableProperty] public partial string? CascadeWarning { get; set; }
    public bool IsDesktopOnly => Descriptor.Module == LorrenixModule.RemoteAccess;
    public IAsyncRelayCommand ToggleCommand { get; }

    public ModuleItemViewModel(
        ModuleDescriptor descriptor,
        bool isEnabled,
        IModuleRegistry registry,
        IModuleActivationInterceptor? interceptor = null)
    {
        Descriptor = descriptor;
        IsEnabled = isEnabled;
        _registry = registry;
        _interceptor = interceptor;

        ToggleCommand = new AsyncRelayCommand(ExecuteToggleAsync);

        // Refresh overwrites the isEnabled argument with the registry's state, or false if the
        // module is not listed.
        Refresh(registry.GetAll());
    }

    private async Task ExecuteToggleAsync()
    {
        if (_suppressToggle)
            return;

        // Only enabling a module that requires setup goes through the interceptor; this path
        // returns without calling SetEnabledAsync.
        if (IsEnabled && _interceptor is not null && _interceptor.RequiresSetup(Descriptor.Module))
        {
            var setupCompleted = await _interceptor.RunActivationAsync(Descriptor.Module);
            if (!setupCompleted)
            {
                _suppressToggle = true;
                // Abandoned setup turns the switch back off.
                IsEnabled = false;
                _suppressToggle = false;
            }
            return;
        }

        var result = await _registry.SetEnabledAsync(Descriptor.Module, IsEnabled);
        if (result.IsError)
        {
            _suppressToggle = true;
            // On a registry error the requested state is undone and the error text is shown as
            // BlockedReason.
            IsEnabled = !IsEnabled;
            _suppressToggle = false;
            BlockedReason = result.FirstError.Description;
        }
        else
        {
            BlockedReason = null;
        }
    }

    public void Refresh(IReadOnlyList<ModuleState> allStates)
    {
        ModuleState? state = allStates.FirstOrDefault(s => s.Descriptor.Module == Descriptor.Module);
        // A module with no entry in the states counts as disabled.
        IsEnabled = state?.IsEnabled ?? false;

        if (!IsEnabled)
        {
            // Check if any dependency is missing/disabled
            List<LorrenixModule> unmetDeps = Descriptor.RequiredModules
                .Where(dep => allStates.All(s => s.Descriptor.Module != dep || !s.IsEnabled))
                .ToList();

            if (unmetDeps.Count > 0)
            {
                CanToggle = false;
                var depNames = unmetDeps.Select(dep =>
                    allStates.FirstOrDefault(s => s.Descriptor.Module == dep)?.Descriptor.DisplayName ?? dep.ToString()).ToList();
                BlockedReason = $"Richiede: {string.Join(", ", depNames)}";
            }
            else
            {
                CanToggle = true;
                BlockedReason = null;
            }
        }
        else
        {
            CanToggle = true;
            BlockedReason = null;
        }

        // Cascade warning: if disabling this module would auto-disable dependents
        if (IsEnabled)
        {
            var dependents = allStates
                .Where(s => s.IsEnabled && s.Descriptor.RequiredModules.Contains(Descriptor.Module))
                .Select(s => s.Descriptor.DisplayName)
                .ToList();

            CascadeWarning = dependents.Count > 0
                ? $"Disattivando questo modulo verranno disattivati anche: {string.Join(", ", dependents)}"
                : null;
        }
    }
}
