// Hosts the app's Razor components with interactive server rendering, antiforgery checks and
// static assets.
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<paths.App>().AddInteractiveServerRenderMode();

app.Run();
