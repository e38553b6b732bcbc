/*
 * Four pairing states; Broadcasting is zero, so a new field starts there.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.RemoteAccess;

public enum LanPairingState
{
    Broadcasting,
    RequestReceived,
    Accepted,
    Error
}
