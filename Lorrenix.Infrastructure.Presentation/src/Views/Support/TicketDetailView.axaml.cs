/*
 * Code-behind of the ticket detail control; the constructor loads its markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Support;

public partial class TicketDetailView : UserControl
{
    public TicketDetailView()
    {
        InitializeComponent();
    }
}
