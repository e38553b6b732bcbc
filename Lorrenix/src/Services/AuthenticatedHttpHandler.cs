namespace Lorrenix.Services;

/// <summary>
/// DelegatingHandler that adds a Bearer token to every outgoing HTTP request.
/// When a 401 is received the session is refreshed once and the request retried.
/// Thread-safe: concurrent 401s will only trigger one refresh.
/// </summary>
public sealed class AuthenticatedHttpHandler : DelegatingHandler
{
    private readonly TokenSession _session;
    private readonly Func<CancellationToken, Task<bool>> _tryRefresh;
    /// <summary>
    /// A single permit, so at most one refresh runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _refreshLock = new(1, 1);

    public AuthenticatedHttpHandler(
        TokenSession session,
        Func<CancellationToken, Task<bool>> tryRefresh)
        : base(new HttpClientHandler())
    {
        _session = session;
        _tryRefresh = tryRefresh;
    }

    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        CancellationToken ct)
    {
        // Buffer content before send — it can only be consumed once.
        if (request.Content is not null)
            await request.Content.LoadIntoBufferAsync(ct);

        // Proactively refresh the access token when it's about to expire.
        if (!_session.IsTokenFresh)
            await RefreshWithLockAsync(ct);

        SetBearer(request);
        var response = await base.SendAsync(request, ct);

        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
        {
            // Only one retry is made, and a second 401 is returned as is. If the refresh fails,
            // the first 401 response goes back to the caller.
            if (await RefreshWithLockAsync(ct))
            {
                // Dispose the old response before sending again.
                response.Dispose();
                // A new message is sent rather than the one already used. It shares the Content
                // buffered at the start, so the body can be read again.
                var retry = CloneRequest(request);
                SetBearer(retry);
                response = await base.SendAsync(retry, ct);
            }
        }

        return response;
    }

    private async Task<bool> RefreshWithLockAsync(CancellationToken ct)
    {
        // If cancelled while waiting, this throws before the try, so no permit that was never
        // taken is released.
        await _refreshLock.WaitAsync(ct);
        try
        {
            // Double-check: another thread may have refreshed while we waited.
            if (_session.IsTokenFresh)
                return true;

            // True lets the caller retry with the new token.
            return await _tryRefresh(ct);
        }
        finally
        {
            _refreshLock.Release();
        }
    }

    private void SetBearer(HttpRequestMessage request)
    {
        // Assigning replaces any Authorization copied by CloneRequest. With no token the header is
        // removed, not left stale.
        request.Headers.Authorization =
            _session.AccessToken is { } token
                ? new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token)
                : null;
    }

    private static HttpRequestMessage CloneRequest(HttpRequestMessage source)
    {
        var clone = new HttpRequestMessage(source.Method, source.RequestUri)
        {
            Content = source.Content,
            Version = source.Version,
            VersionPolicy = source.VersionPolicy
        };
        // Request headers are copied unvalidated. Content headers travel with the shared Content.
        foreach (var header in source.Headers)
            clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
        foreach (var opt in source.Options)
            clone.Options.TryAdd(opt.Key, opt.Value);
        return clone;
    }
}
