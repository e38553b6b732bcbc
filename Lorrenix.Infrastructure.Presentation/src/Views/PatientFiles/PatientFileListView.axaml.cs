/*
 * Declares an empty user control for listing patient files.
 */
using Avalonia.Controls;

using Lorrenix.Application.Features.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public class PatientFileListView : UserControl
{
}
