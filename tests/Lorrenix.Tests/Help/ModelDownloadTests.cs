using System.Security.Cryptography;
using Lorrenix.Application.Help;
using Lorrenix.Infrastructure.Help;
using Lorrenix.Tests.StandIn;

namespace Lorrenix.Tests.Help;

[Collection(StandInCollection.Name)]
public sealed class ModelDownloadTests(StandInServer server) : IDisposable
{
    private readonly string _destination = Path.Combine(Directory.CreateTempSubdirectory("lorrenix-dl-").FullName, "model.gguf");

    public void Dispose() => Directory.Delete(Path.GetDirectoryName(_destination)!, recursive: true);

    private (Uri Url, string Sha256, byte[] Content) ServedModel()
    {
        var content = RandomNumberGenerator.GetBytes(300_000);
        var name = $"model-{Guid.NewGuid():N}.gguf";
        File.WriteAllBytes(Path.Combine(server.ModelsDir, name), content);
        return (new Uri($"{server.BaseUrl}/models/{name}"), Convert.ToHexString(SHA256.HashData(content)), content);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)] // no hash given: the one published beside the file is used
    public async Task A_model_whose_hash_matches_is_saved(bool hashGiven)
    {
        var (url, sha256, content) = ServedModel();
        var phases = new List<DownloadPhase>();

        var result = await new ModelDownloadService().DownloadFileAsync(url, _destination, hashGiven ? sha256 : null!,
            new SyncProgress(p => phases.Add(p.Phase)), CancellationToken.None);

        Assert.False(result.IsError);
        Assert.Equal(content, File.ReadAllBytes(_destination));
        Assert.Equal([DownloadPhase.Connecting, DownloadPhase.Downloading, DownloadPhase.Verifying, DownloadPhase.Completed], phases.Distinct());
    }

    [Fact]
    public async Task A_model_whose_hash_differs_is_refused_and_not_kept()
    {
        var (url, _, _) = ServedModel();

        var result = await new ModelDownloadService().DownloadFileAsync(url, _destination, new string('0', 64),
            new SyncProgress(_ => { }), CancellationToken.None);

        Assert.Equal("ModelDownload.ChecksumMismatch", result.FirstError.Code);
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(_destination)!));
    }

    private sealed class SyncProgress(Action<ModelDownloadProgress> report) : IProgress<ModelDownloadProgress>
    {
        public void Report(ModelDownloadProgress value) => report(value);
    }
}
