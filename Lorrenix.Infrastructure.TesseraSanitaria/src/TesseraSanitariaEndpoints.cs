namespace Lorrenix.Infrastructure.TesseraSanitaria;

/// <summary>
/// Endpoint STS per gli interscambi SOAP commercialisti.
/// </summary>
internal static class TesseraSanitariaEndpoints
{
    const string TestBase = "https://invioSS730pTest.sanita.finanze.it";
    const string ProdBase = "https://invioSS730p.sanita.finanze.it";

    /// <summary>
    /// LORRENIX_STS_BASE_URL, when set, replaces both hosts (e.g. a stand-in on 127.0.0.1).
    /// </summary>
    static string Base(bool isTest) =>
        Environment.GetEnvironmentVariable("LORRENIX_STS_BASE_URL") is { Length: > 0 } url
            ? url.TrimEnd('/')
            : isTest ? TestBase : ProdBase;

    /// <summary>
    /// The environment is chosen per call from settings.IsTest, so switching between test and
    /// production needs no restart.
    /// </summary>
    public static string InvioAsincrono(bool isTest) =>
        Base(isTest) +
        "/InvioTelematicoSS730pMtomWeb/InvioTelematicoSS730pMtomPort";

    /// <summary>
    /// Test and production share the same path; only the host differs.
    /// </summary>
    public static string EsitoInvio(bool isTest) =>
        Base(isTest) +
        "/EsitoStatoInviiWEB/EsitoInvioDatiSpesa730Service";

    public static string DettaglioErrori(bool isTest) =>
        Base(isTest) +
        "/EsitoStatoInviiWEB/DettaglioErrori730Service";
}
