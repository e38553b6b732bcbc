/*
 * Avalonia user control whose visual content comes from its paired markup file.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Companies;

public partial class CompanyView : UserControl
{
    public CompanyView()
    {
        // Builds the control tree from that markup when the control is created.
        InitializeComponent();
    }
}
