using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

public partial class ResourceManagementView : UserControl
{
    /// <summary>
    /// Code-behind for the resource management screen; layout comes from the matching AXAML file.
    /// </summary>
    public ResourceManagementView()
    {
        // Must run before any named controls are accessed.
        InitializeComponent();
        // Rows come from the code-built templates: archive/restore for spaces and equipment, plus
        // edit for providers, and the removable availability slots of the provider being edited.
        SpacesList.ItemTemplate = EquipmentList.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildResourceItem());
        ProvidersList.ItemTemplate = ResourceRowTemplate;
        AvailabilityList.ItemTemplate = new FuncDataTemplate<object>((_, _) => (Control)AvailabilitySlotTemplates.BuildAvailabilitySlot(null!));
    }
}
