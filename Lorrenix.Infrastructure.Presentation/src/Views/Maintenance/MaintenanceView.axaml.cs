/*
 * Code-behind for an Avalonia user control whose constructor only loads the layout defined in its
 * paired markup file.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Styling;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls.Documents;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Avalonia.Controls.Templates;
namespace Lorrenix.Infrastructure.Presentation.Views.Maintenance;

public partial class MaintenanceView : UserControl
{
    public MaintenanceView()
    {
        // InitializeComponent builds the control's visual tree from that markup, so it has to run
        // before anything here touches child controls.
        this.InitializeComponent();
    }
}
