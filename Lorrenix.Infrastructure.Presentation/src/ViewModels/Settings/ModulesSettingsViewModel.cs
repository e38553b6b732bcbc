/*
 * Lists the registered modules as item view models built from the registry's current states. It
 * keeps them in step by handing fresh states to every item whenever the registry raises
 * ModuleStateChanged. Dispose detaches that handler.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Application.Modules;
using Lorrenix.Infrastructure.Presentation.Services;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public partial class ModulesSettingsViewModel : ViewModelBase, IDisposable
{
    private readonly IModuleRegistry _registry;
    private readonly IModuleActivationInterceptor? _interceptor;
    private readonly IAppInfoService _appInfo;

    public string DatabasePath => _appInfo.DatabasePath;

    [ObservableProperty]
    private ObservableCollection<ModuleItemViewModel> _modules = [];

    public ModulesSettingsViewModel(
        IModuleRegistry registry,
        IAppInfoService appInfo,
        IModuleActivationInterceptor? interceptor = null)
    {
        _registry = registry;
        _appInfo = appInfo;
        _interceptor = interceptor;
        LoadModules();
        // The subscription comes after the initial load. The handler ignores which module changed
        // and refreshes every item from the full state list.
        _registry.ModuleStateChanged += OnModuleStateChanged;
    }

    private void LoadModules()
    {
        var items = _registry.GetAll()
            .Select(s => new ModuleItemViewModel(s.Descriptor, s.IsEnabled, _registry, _interceptor))
            .ToList();
        // Assigning a new collection raises a change notification for Modules as a whole.
        Modules = new ObservableCollection<ModuleItemViewModel>(items);
    }

    private void OnModuleStateChanged(Domain.Modules.LorrenixModule module)
    {
        var states = _registry.GetAll();
        foreach (var item in Modules)
            item.Refresh(states);
    }

    public void Dispose()
    {
        _registry.ModuleStateChanged -= OnModuleStateChanged;
    }
}
