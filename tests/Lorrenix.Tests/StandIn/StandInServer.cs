/*
 * Starts the Lorrenix.Stubs.Servers assembly with dotnet as a child process on a loopback port
 * that was free beforehand, passing it the URL and the models folder. It then polls until the
 * server answers HTTP. xUnit creates one instance for all test classes in StandInCollection and
 * calls DisposeAsync after them, which kills the process tree and deletes the models folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Lorrenix.Tests.StandIn;

/// <summary>
/// Runs the stand-in servers (stubs/Servers, built through the test project's reference) on a free
/// 127.0.0.1 port for the tests of one collection, and stops it afterwards.
/// </summary>
public sealed class StandInServer : IAsyncLifetime
{
    /// <summary>
    /// Null until InitializeAsync starts the process. DisposeAsync handles the null case.
    /// </summary>
    private Process? _process;

    /// <summary>http://127.0.0.1:port, no trailing slash.</summary>
    public string BaseUrl { get; private set; } = "";

    /// <summary>The folder whose files the stand-in serves under /models/ (with their .sha256).</summary>
    public string ModelsDir { get; } = Directory.CreateTempSubdirectory("lorrenix-models-").FullName;

    public async Task InitializeAsync()
    {
        // Port 0 asks the OS for any free port. The listener is stopped right away so the child
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        BaseUrl = $"http://127.0.0.1:{port}";

        var dll = FindServersDll();
        // Redirecting output needs UseShellExecute false. The working directory is the DLL's own
        // folder.
        var start = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = Path.GetDirectoryName(dll)!,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(dll);
        start.ArgumentList.Add("--urls");
        start.ArgumentList.Add(BaseUrl);
        start.ArgumentList.Add("--models-dir");
        start.ArgumentList.Add(ModelsDir);
        _process = Process.Start(start)!;
        // Empty handlers together with BeginOutputReadLine and BeginErrorReadLine keep both pipes
        // drained, so the child does not block on a full buffer.
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();

        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
        // GetAsync does not throw on an error status, so any HTTP response means the server is
        // listening. Connection failures and the 2 s client timeout are retried every 200 ms for
        // up to 30 s.
        for (var deadline = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < deadline;)
        {
            // If the child exits, this fails at once with its exit code instead of waiting out the
            // deadline.
            if (_process.HasExited) throw new InvalidOperationException($"Stand-in exited with {_process.ExitCode}.");
            try
            {
                await http.GetAsync(BaseUrl + "/");
                return;
            }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            await Task.Delay(200);
        }
        throw new TimeoutException("Stand-in did not start listening within 30 s.");
    }

    public async Task DisposeAsync()
    {
        if (_process is { HasExited: false })
        {
            _process.Kill(entireProcessTree: true);
            await _process.WaitForExitAsync();
        }
        _process?.Dispose();
        try { Directory.Delete(ModelsDir, recursive: true); } catch (IOException) { }
    }

    /// <summary>The newest Lorrenix.Stubs.Servers.dll under stubs/Servers/bin of this repository.</summary>
    private static string FindServersDll()
    {
        // Walks up from the test binaries' folder through each ancestor until one has
        // stubs/Servers/bin with the DLL in any subfolder. When several builds exist, the copy
        // written most recently wins.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            var bin = Path.Combine(dir.FullName, "stubs", "Servers", "bin");
            if (!Directory.Exists(bin)) continue;
            var dll = Directory.GetFiles(bin, "Lorrenix.Stubs.Servers.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault();
            if (dll is not null) return dll;
        }
        throw new FileNotFoundException("stubs/Servers is not built (Lorrenix.Stubs.Servers.dll).");
    }
}

/// <summary>
/// Test classes marked with this collection name share the single StandInServer instance.
/// </summary>
[CollectionDefinition(Name)]
public sealed class StandInCollection : ICollectionFixture<StandInServer>
{
    public const string Name = "StandIn";
}
