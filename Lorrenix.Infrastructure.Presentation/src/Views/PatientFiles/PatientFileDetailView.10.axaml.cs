using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using Lorrenix.Extensions;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
}
