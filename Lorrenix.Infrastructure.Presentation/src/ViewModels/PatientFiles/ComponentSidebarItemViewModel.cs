using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

/// <summary>
/// View-model del singolo elemento della sidebar componenti anamnestici.
/// Il flag HasContent è bindato alla presenza di un AnamnesisComponentEntity per quel tipo,
/// IsSelected controlla l'evidenziazione, IsCritical il badge per i tre componenti clinici.
/// </summary>
public sealed partial class ComponentSidebarItemViewModel : ObservableObject
{
    /// <summary>Codice canonico del componente.</summary>
    public AnamnesisComponentCode Code { get; }

    /// <summary>Etichetta italiana mostrata nella sidebar.</summary>
    public string Title { get; }

    /// <summary>True se il componente appartiene ai tre fondamentali (badge "Critico").</summary>
    public bool IsCritical { get; }

    /// <summary>True se il componente ha righe persistite al momento (refresh dopo Save/Select).</summary>
    [ObservableProperty]
    private bool _hasContent;

    /// <summary>True quando il componente è quello correntemente visualizzato/editato.</summary>
    [ObservableProperty]
    private bool _isSelected;

    /// <summary>
    /// Code, Title and IsCritical are fixed for the item's lifetime. HasContent and IsSelected
    /// start false and are the only properties that notify the sidebar when they change.
    /// </summary>
    public ComponentSidebarItemViewModel(AnamnesisComponentCode code, string title, bool isCritical)
    {
        Code = code;
        Title = title;
        IsCritical = isCritical;
    }
}
