namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

using Avalonia.Controls;

public partial class ResourceManagementView : UserControl;
