// Stand-in for the servers Minerva calls: one HTTPS host on 127.0.0.1:443 answering by Host header
// (melbetix.com, hektor.webuntis.com, elia.eus, gaur.university.example) and SMTP on 127.0.0.1:587 (smtp.gmail.com).
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Servers;

var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
var data = Path.Combine(stubs, "data");
var cert = X509Certificate2.CreateFromPemFile(Path.Combine(stubs, ".certs", "server.crt"), Path.Combine(stubs, ".certs", "server.key"));

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(cert));
    // Plain http only for the CA's revocation list that the certificate names (MailKit checks revocation).
    k.Listen(IPAddress.Loopback, 80);
});
var app = builder.Build();

app.MapGet("/stubs-ca.crl", () => Results.File(File.ReadAllBytes(Path.Combine(stubs, ".certs", "ca.crl")), "application/pkix-crl")).RequireHost("melbetix.com");
Melbetix.Map(app, data);
WebUntis.Map(app, data);
Elia.Map(app);
Gaur.Map(app, data);
Smtp.Start(cert, Path.Combine(stubs, ".mail"));

Directory.CreateDirectory(Path.Combine(stubs, ".run"));
File.WriteAllText(Path.Combine(stubs, ".run", "servers.pid"), Environment.ProcessId.ToString());
app.Run();

namespace Servers
{
    static class Web
    {
        /// <summary>A form field (POST) or else a query parameter; null when absent.</summary>
        public static async Task<string> Field(this HttpContext c, string name)
        {
            if (c.Request.HasFormContentType)
            {
                var form = await c.Request.ReadFormAsync();
                if (form.ContainsKey(name)) return form[name].ToString();
            }
            return c.Request.Query.ContainsKey(name) ? c.Request.Query[name].ToString() : null;
        }

        /// <summary>The session held by the named cookie, a new one (cookie set) when absent or unknown.</summary>
        public static T Session<T>(this HttpContext c, string cookie, Dictionary<string, T> sessions) where T : new()
        {
            lock (sessions)
            {
                if (c.Request.Cookies.TryGetValue(cookie, out var id) && sessions.TryGetValue(id, out var s)) return s;
                id = Guid.NewGuid().ToString("N");
                c.Response.Cookies.Append(cookie, id, new CookieOptions { Path = "/", Secure = true, HttpOnly = true });
                return sessions[id] = new T();
            }
        }
    }
}
