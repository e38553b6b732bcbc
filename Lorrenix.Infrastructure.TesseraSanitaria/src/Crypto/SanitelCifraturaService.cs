using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace Lorrenix.Infrastructure.TesseraSanitaria.Crypto;

/// <summary>
/// Cifra valori sensibili (Codice Fiscale, PIN) con la chiave pubblica RSA del
/// certificato SanitelCF.cer, incorporato come risorsa embedded,
/// usando il padding PKCS#1 v1.5.
/// </summary>
internal sealed class SanitelCifraturaService
{
    /// <summary>
    /// The certificate is read once per process; a failed load throws again on every later call
    /// through Value.
    /// </summary>
    private static readonly Lazy<RSA> _rsa = new(LoadRsa, LazyThreadSafetyMode.ExecutionAndPublication);

    public string Cifra(string valorePlain)
    {
        // Input is limited by the key size with PKCS#1 v1.5 (key bytes minus 11); longer values
        // make Encrypt throw.
        byte[] dati = Encoding.UTF8.GetBytes(valorePlain);
        return Convert.ToBase64String(_rsa.Value.Encrypt(dati, RSAEncryptionPadding.Pkcs1));
    }

    private static RSA LoadRsa()
    {
        Assembly assembly = typeof(SanitelCifraturaService).Assembly;
        string resourceName = "Lorrenix.Infrastructure.TesseraSanitaria.Crypto.SanitelCF.cer";

        using Stream stream = assembly.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException($"Certificato STS non trovato come risorsa embedded: {resourceName}");

        // Stream.Length assumes a seekable resource stream, which manifest resources are.
        byte[] rawData = new byte[stream.Length];
        stream.ReadExactly(rawData, 0, rawData.Length);

        using X509Certificate2 certificate = X509CertificateLoader.LoadCertificate(rawData);
        RSA publicRsa = certificate.GetRSAPublicKey()
            ?? throw new InvalidOperationException("Il certificato SanitelCF.cer non contiene una chiave RSA valida.");

        // I parametri pubblici vengono copiati in un RSA indipendente dal certificato,
        // che viene rilasciato al termine del metodo.
        RSA exportedRsa = RSA.Create();
        // Only the public parameters are exported, so this instance can encrypt but never decrypt.
        exportedRsa.ImportParameters(publicRsa.ExportParameters(includePrivateParameters: false));
        return exportedRsa;
    }
}
