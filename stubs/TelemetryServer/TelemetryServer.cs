// Stand-in for the telemetry server (which can't be had here): it receives the bundles that the agent's
// transmitter uploads, on this machine, and keeps each one as a file. Not the real service.
using System.Net;
using System.Text;

namespace TelemetryServer;

/// <summary>
/// Listens on a local prefix; each POST to <c>bundles/{transmissionId}</c> is stored as <c>{transmissionId}.json</c>
/// in the receive folder and answered with 201. While <see cref="Unavailable"/> is set it answers 503, as a server
/// that is down for maintenance would.
/// </summary>
public sealed class TelemetryServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _folder;
    private readonly Task _loop;

    public TelemetryServer(string prefix, string folder)
    {
        _folder = folder;
        Directory.CreateDirectory(folder);
        _listener.Prefixes.Add(prefix);
        _listener.Start();
        Prefix = prefix;
        _loop = Task.Run(LoopAsync);
    }

    public string Prefix { get; }

    public bool Unavailable { get; set; }

    /// <summary>
    /// The transmission ids of the bundles received so far.
    /// </summary>
    public IReadOnlyList<string> ReceivedBundles =>
        Directory.GetFiles(_folder, "*.json").Select(Path.GetFileNameWithoutExtension).ToList();

    public string ReadBundle(string transmissionId) => File.ReadAllText(Path.Combine(_folder, transmissionId + ".json"));

    private async Task LoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
            {
                return;
            }

            try
            {
                Handle(context);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    private void Handle(HttpListenerContext context)
    {
        var segments = context.Request.Url!.AbsolutePath.Trim('/').Split('/');
        if (context.Request.HttpMethod != "POST" || segments.Length < 2 || segments[^2] != "bundles" ||
            !Guid.TryParse(segments[^1], out var transmissionId))
        {
            context.Response.StatusCode = (int)HttpStatusCode.NotFound;
            return;
        }

        if (Unavailable)
        {
            context.Response.StatusCode = (int)HttpStatusCode.ServiceUnavailable;
            return;
        }

        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        var body = reader.ReadToEnd();
        if (body.Length == 0)
        {
            context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
            return;
        }

        File.WriteAllText(Path.Combine(_folder, transmissionId.ToString("B") + ".json"), body);
        context.Response.StatusCode = (int)HttpStatusCode.Created;
        Console.WriteLine($"{DateTimeOffset.Now:O} received bundle {transmissionId:B} ({body.Length} characters)");
    }

    public void Dispose()
    {
        _listener.Close();
        _loop.Wait(TimeSpan.FromSeconds(5));
    }

    /// <summary>
    /// <c>TelemetryServer [prefix] [folder]</c>; by default http://localhost:5087/telemetry/ and ./received.
    /// </summary>
    public static void Main(string[] args)
    {
        using var server = new TelemetryServer(args.Length > 0 ? args[0] : "http://localhost:5087/telemetry/",
            args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "received"));
        Console.WriteLine($"Telemetry server stand-in listening on {server.Prefix}; Ctrl+C ends it");
        using var ended = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; ended.Set(); };
        ended.Wait();
    }
}
