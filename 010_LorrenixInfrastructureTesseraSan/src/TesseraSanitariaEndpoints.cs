namespace Lorrenix.Infrastructure.TesseraSanitaria;

/// <summary>
/// Endpoint STS per gli interscambi SOAP commercialisti.
/// </summary>
internal static class TesseraSanitariaEndpoints
{
    const string TestBase = "https://invioSS730pTest.sanita.finanze.it";
    const string ProdBase = "https://invioSS730p.sanita.finanze.it";

    /// <summary>
    /// The environment is chosen per call from settings.IsTest, so switching between test and
    /// production needs no restart.
    /// </summary>
    public static string InvioAsincrono(bool isTest) =>
        (isTest ? TestBase : ProdBase) +
        "/InvioTelematicoSS730pMtomWeb/InvioTelematicoSS730pMtomPort";

    /// <summary>
    /// Test and production share the same path; only the host differs.
    /// </summary>
    public static string EsitoInvio(bool isTest) =>
        (isTest ? TestBase : ProdBase) +
        "/EsitoStatoInviiWEB/EsitoInvioDatiSpesa730Service";

    public static string DettaglioErrori(bool isTest) =>
        (isTest ? TestBase : ProdBase) +
        "/EsitoStatoInviiWEB/DettaglioErrori730Service";
}
