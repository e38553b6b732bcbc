// Stands in for the outside servers Lorrenix talks to: one program on 127.0.0.1 with one route
// group per server. Start: dotnet run --project stubs/Servers -- --urls http://127.0.0.1:5080
// (ASPNETCORE_URLS works too; without either it listens on http://127.0.0.1:5080).
using Lorrenix.Stubs.Servers;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");

var app = builder.Build();

// Files served by the model download: --models-dir <dir>, else LORRENIX_STUB_MODELS_DIR, else ./models.
var modelsDir = app.Configuration["models-dir"]
    ?? Environment.GetEnvironmentVariable("LORRENIX_STUB_MODELS_DIR")
    ?? Path.Combine(Directory.GetCurrentDirectory(), "models");

app.MapVendorServer();
app.MapVendorSupport();
app.MapGoogleOAuth();
app.MapGoogleCalendar();
app.MapTesseraSanitaria();
app.MapFatturaElettronicaApi();
app.MapModelDownload(modelsDir);

app.Run();
