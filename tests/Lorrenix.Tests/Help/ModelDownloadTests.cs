/*
 * Tests ModelDownloadService against model files written into the StandInServer models directory,
 * which the server serves over HTTP. ServedModel writes 300,000 random bytes under a unique name
 * and returns the file's URL, its SHA-256 in hex and the content. The tests cover a matching hash,
 * whether given or looked up; a wrong hash that leaves nothing behind; and the AI settings page
 * finishing a download on the Avalonia UI thread through ViewsTestApp.
 */
using System.Security.Cryptography;
using Lorrenix.Application.Help;
using Avalonia.Threading;
using Lorrenix.Infrastructure.Help;
using Lorrenix.Infrastructure.Presentation.ViewModels.Settings;
using Lorrenix.Tests.StandIn;
using Lorrenix.Tests.Views;
using NSubstitute;

namespace Lorrenix.Tests.Help;

[Collection(StandInCollection.Name)]
public sealed class ModelDownloadTests(StandInServer server) : IDisposable
{
    /// <summary>
    /// Each test instance downloads into its own temp directory, and Dispose removes that directory
    /// with everything in it.
    /// </summary>
    private readonly string _destination = Path.Combine(Directory.CreateTempSubdirectory("lorrenix-dl-").FullName, "model.gguf");

    public void Dispose() => Directory.Delete(Path.GetDirectoryName(_destination)!, recursive: true);

    private (Uri Url, string Sha256, byte[] Content) ServedModel()
    {
        var content = RandomNumberGenerator.GetBytes(300_000);
        // A unique name for each call stops tests that share the server from fetching each other's
        // files.
        var name = $"model-{Guid.NewGuid():N}.gguf";
        File.WriteAllBytes(Path.Combine(server.ModelsDir, name), content);
        // Convert.ToHexString gives uppercase hex, 64 characters for a SHA-256 digest.
        return (new Uri($"{server.BaseUrl}/models/{name}"), Convert.ToHexString(SHA256.HashData(content)), content);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)] // no hash given: the one published beside the file is used
    public async Task A_model_whose_hash_matches_is_saved(bool hashGiven)
    {
        var (url, sha256, content) = ServedModel();
        var phases = new List<DownloadPhase>();

        // null! gets past the non-nullable parameter so the path without a hash can be tested.
        var result = await new ModelDownloadService().DownloadFileAsync(url, _destination, hashGiven ? sha256 : null!,
            new SyncProgress(p => phases.Add(p.Phase)), CancellationToken.None);

        Assert.False(result.IsError);
        Assert.Equal(content, File.ReadAllBytes(_destination));
        // Progress is reported many times within a phase, so Distinct reduces the list to the
        // phases in order: connect, download, verify, complete.
        Assert.Equal([DownloadPhase.Connecting, DownloadPhase.Downloading, DownloadPhase.Verifying, DownloadPhase.Completed], phases.Distinct());
    }

    [Fact]
    public async Task A_model_whose_hash_differs_is_refused_and_not_kept()
    {
        var (url, _, _) = ServedModel();

        // A 64-character hex string that does not match the served file's hash.
        var result = await new ModelDownloadService().DownloadFileAsync(url, _destination, new string('0', 64),
            new SyncProgress(_ => { }), CancellationToken.None);

        Assert.Equal("ModelDownload.ChecksumMismatch", result.FirstError.Code);
        // The directory ends up empty, so neither the final file nor a partial file is kept after
        // a mismatch.
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(_destination)!));
    }

    [Fact]
    public Task A_finished_download_in_the_AI_settings_shows_its_finish_message() => ViewsTestApp.Run(async () =>
    {
        var (url, sha256, _) = ServedModel();
        // The catalog's base address is read once per process, so the variant is pointed at the stand-in here.
        var variant = LlmModelCatalog.All[0] with { DownloadUrl = url, ExpectedSha256 = sha256 };
        var selection = Substitute.For<ILlmModelSelectionService>();
        selection.AllVariants.Returns([variant]);
        selection.SavedVariant.Returns(variant);
        // The substituted selection service offers only this variant and maps it to the test's
        // destination path.
        selection.GetModelPath(variant).Returns(_destination);
        var page = new AiSettingsViewModel(selection, Substitute.For<ILlmGeneratorService>(), new ModelDownloadService(), new ModelDownloadTracker());

        // After the command completes, RunJobs drains the queued dispatcher work so the status
        // properties show the finished state.
        await page.DownloadModelCommand.ExecuteAsync(null);
        Dispatcher.UIThread.RunJobs();

        Assert.False(page.IsDownloading);
        Assert.Equal("Download completato. Riavvia l'app per attivare il modello.", page.DownloadStatusText);
        return true;
    });

    /// <summary>
    /// Report invokes the callback inline. Unlike Progress&lt;T&gt;, it posts nothing to a
    /// synchronization context, so the phases list is complete when the download returns.
    /// </summary>
    private sealed class SyncProgress(Action<ModelDownloadProgress> report) : IProgress<ModelDownloadProgress>
    {
        public void Report(ModelDownloadProgress value) => report(value);
    }
}
