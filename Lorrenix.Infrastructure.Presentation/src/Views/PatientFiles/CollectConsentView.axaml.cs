using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

/// <summary>
/// Interaction logic for CollectConsentView.axaml
/// </summary>
public partial class CollectConsentView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CollectConsentView"/> class.
    /// </summary>
    public CollectConsentView()
    {
        // Loads the XAML layout; named controls from CollectConsentView.axaml stay null until this
        // has run.
        InitializeComponent();
    }
}
