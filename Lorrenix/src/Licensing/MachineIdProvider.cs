using System.Security.Cryptography;
using System.Text;

namespace Lorrenix.Licensing.MachineId;

public interface IMachineIdProvider
{
    /// <summary>A stable id of this device; the same on every call and every start.</summary>
    string GetMachineId();
}

/// <summary>
/// Machine id from the operating system's own id (Windows MachineGuid, Linux machine-id), falling
/// back to the machine name; hashed with SHA-256 so the raw id never leaves the device.
/// </summary>
public sealed class MachineIdProvider : IMachineIdProvider
{
    private readonly Lazy<string> _id = new(Compute);

    public string GetMachineId() => _id.Value;

    private static string Compute()
    {
        var raw = ReadOsId();
        if (string.IsNullOrWhiteSpace(raw))
            raw = Environment.MachineName;
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes("lorrenix-machine:" + raw.Trim()));
        return Convert.ToHexString(hash);
    }

    private static string? ReadOsId()
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                return key?.GetValue("MachineGuid") as string;
            }

            foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                if (File.Exists(path))
                    return File.ReadAllText(path);
        }
        catch
        {
            // Falls back to the machine name.
        }
        return null;
    }
}
