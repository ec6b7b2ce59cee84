// Stand-in for the elia.eus translator: CSRF-token page, sign-in, and a translation that returns the input text
// tagged with the target language ("[eu] text"); no translation engine is rebuilt. Like the real one, it only
// translates pairs with Basque on one side and answers an error for any other.
namespace Servers
{
    static class Elia
    {
        class Session { public string Token = Guid.NewGuid().ToString("N"); public bool SignedIn; }

        static readonly Dictionary<string, Session> Sessions = new();

        public static void Map(WebApplication app)
        {
            var g = app.MapGroup("/").RequireHost("elia.eus");

            g.MapGet("/itzultzailea", (HttpContext c) =>
            {
                var s = c.Session("sessionid", Sessions);
                return Results.Content($"<html><body><form method=\"post\"><input type=\"hidden\" name=\"csrfmiddlewaretoken\" value=\"{s.Token}\">"
                    + (s.SignedIn ? "<textarea name=\"input_text\"></textarea>" : "<a href=\"/saioa_hasi\">Saioa hasi</a>") + "</form></body></html>", "text/html; charset=utf-8");
            });

            g.MapPost("/saioa_hasi", async c =>
            {
                var s = c.Session("sessionid", Sessions);
                if (await c.Field("csrfmiddlewaretoken") != s.Token || string.IsNullOrEmpty(await c.Field("email")))
                {
                    c.Response.StatusCode = 403;
                    await c.Response.WriteAsync("CSRF verification failed or e-mail missing.");
                    return;
                }
                s.SignedIn = true;
                s.Token = Guid.NewGuid().ToString("N");
                c.Response.Redirect("/itzultzailea");
            });

            g.MapPost("/ajax/translate_string", async c =>
            {
                var s = c.Session("sessionid", Sessions);
                if (!s.SignedIn || await c.Field("csrfmiddlewaretoken") != s.Token)
                {
                    c.Response.StatusCode = 403;
                    await c.Response.WriteAsync("{\"error\":\"forbidden\"}");
                    return;
                }
                var target = await c.Field("target_language");
                if (target != "eu" && await c.Field("source_language") != "eu")
                {
                    c.Response.StatusCode = 400;
                    await c.Response.WriteAsync("{\"error\":\"unsupported language pair\"}");
                    return;
                }
                var html = string.Concat((await c.Field("input_text") ?? "").Split("\r\n").Select(l => $"<div>[{target}] {l}</div>"));
                await c.Response.WriteAsJsonAsync(new { translated_text = html });
            });

            g.MapGet("/ajax/active_glossaries_with_pair", () => Results.Json(Array.Empty<object>()));
        }
    }
}
