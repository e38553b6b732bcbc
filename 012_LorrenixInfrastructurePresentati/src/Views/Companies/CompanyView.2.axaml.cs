using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Companies;

public partial class CompanyView : UserControl
{
}
