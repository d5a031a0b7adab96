// Stand-in for the Evbelio mail server (EvbelioService.svc, EvbelioPublicKeys.svc), which cannot be
// had here: a small ASP.NET Core program that does the server's work in memory with the project's
// own Evbelio.Mail code. Where the real server would send an SMS or a push, it prints the line.
using Evbelio.Mail;
using Evbelio.Server;
using Evbelio.Mail.Transport;
using Newtonsoft.Json;

var app = WebApplication.Create(args);
var server = new MailServer();

app.MapGet("/", () => Results.Content(
    "<html><body><h1>Evbelio Mail</h1><p>Signed, end-to-end encrypted mail between phone numbers.</p>" +
    "<p>This is the Evbelio mail service.</p></body></html>", "text/html"));

app.MapGet("/Htmlpage.aspx", () => Results.Content(
    "<html><body><h1>Confirm</h1><button type=\"button\" onclick=\"invokeCSharpAction('confirmed')\">Confirm</button>" +
    "</body></html>", "text/html"));

app.MapGet("/EvbelioPublicKeys.svc/GetServerIds", () => Results.Content(
    JsonConvert.SerializeObject(new TransportResult { ResultString = server.Profile.ProfileJson(), Success = true }), "application/json"));

app.MapPost("/EvbelioService.svc/{method}", (string method, HttpRequest request) => server.Handle(method, request));

app.Run();
