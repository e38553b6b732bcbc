/*
 * Enumerates three states; Form comes first, so it is the default value.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

public enum CollectConsentFlowState
{
    Form,
    WaitingSigner,
    Completed
}
