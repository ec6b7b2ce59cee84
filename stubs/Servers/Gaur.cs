// Stand-in for GAUR (gaur.university.example), the academic system: sign-in with a session cookie and the subject
// guides of stubs/data/gaur.xml, answered for a degree code and center that teach the subject.
using System.Xml.Linq;

namespace Servers
{
    static class Gaur
    {
        class Session { public string User; }

        static readonly Dictionary<string, Session> Sessions = new();

        public static void Map(WebApplication app, string data)
        {
            var root = XElement.Load(Path.Combine(data, "gaur.xml"));
            var g = app.MapGroup("/").RequireHost("gaur.university.example");

            g.MapPost("/login", async c =>
            {
                var s = c.Session("GAURSESSION", Sessions);
                string user = await c.Field("user"), password = await c.Field("password");
                var known = root.Elements("User").Any(u => (string)u.Attribute("Name") == user && (string)u.Attribute("Password") == password);
                s.User = known ? user : null;
                await c.Response.WriteAsync(known ? "Ok." : "Error: invalid user name or password.");
            });

            g.MapGet("/guides", (HttpContext c, string degree, string subject, string center, int year) =>
            {
                if (c.Session("GAURSESSION", Sessions).User == null)
                    return Results.Text("Error: not signed in.", statusCode: 401);
                var taught = root.Elements("Degree").Any(d => (string)d.Attribute("Code") == degree && (string)d.Attribute("Center") == center
                    && ((string)d.Attribute("Subjects")).Split(' ').Contains(subject));
                var guide = root.Elements("SubjectGuide").FirstOrDefault(s => (string)s.Attribute("Subject") == subject);
                if (!taught || guide == null)
                    return Results.NotFound();
                // The stored guide stands for the subject's guide of whichever year is asked for.
                guide = new XElement(guide);
                guide.SetAttributeValue("Year", year);
                return Results.Content(guide.ToString(), "application/xml; charset=utf-8");
            });
        }
    }
}
