// Stand-in for melbetix.com: the Minerva web API (/gaur-tools/api/*.php), the releases (/releases/) and the PDF logo.
using System.Net;
using System.Xml.Linq;

namespace Servers
{
    static class Melbetix
    {
        record Stored(string Author, string Xml);
        record GradesSet(string User, List<string> Records);

        static readonly Dictionary<(string Type, int Year, string Id), Stored> Reports = new();
        static readonly Dictionary<(int Year, string Email), GradesSet> Grades = new();
        static readonly Dictionary<string, string> ConfigItems = new();
        static readonly Dictionary<string, (string Name, byte[] Bytes)> ConfigData = new();
        static readonly Dictionary<(string Year, string Key), (string Name, byte[] Bytes)> Documents = new();
        static readonly Dictionary<string, string> Users = new();
        static readonly List<XElement> Log = new();
        static readonly object Lock = new();

        /// <summary>The id Minerva gives a report (Report.ReportId()), from the attributes of its XML.</summary>
        static string ReportId(XElement r)
        {
            string A(string n) => (string)r.Attribute(n);
            return A("Type") switch
            {
                "SubjectReport" => A("DegreeGroup") + "-" + A("Subject"),
                "CourseReport" => A("Degree") + "-" + A("Course"),
                "CourseCoordinationMeeting" => "Meeting-" + A("Degree") + "-" + A("Course") + "-" + A("Id"),
                "DegreeCoordinationMeeting" => "Meeting-" + A("Degree") + "-" + A("Id"),
                _ => A("Degree")
            };
        }

        static int Year(string s) => int.TryParse(s, out var y) ? y : 0;

        public static void Map(WebApplication app, string data)
        {
            foreach (var r in XElement.Load(Path.Combine(data, "reports.xml")).Elements("Report"))
                Reports[((string)r.Attribute("Type"), (int)r.Attribute("Year"), ReportId(r))] = new((string)r.Attribute("Author"), r.ToString(SaveOptions.DisableFormatting));
            foreach (var g in XElement.Load(Path.Combine(data, "grades.xml")).Elements("GradesRecords"))
                Grades[((int)g.Attribute("Year"), (string)g.Attribute("Email"))] = new((string)g.Attribute("User"),
                    g.Elements("GradesRecord").Select(e => e.ToString(SaveOptions.DisableFormatting)).ToList());
            foreach (var f in Directory.GetFiles(Path.Combine(data, "config")))
                ConfigItems[Path.GetFileNameWithoutExtension(f)] = File.ReadAllText(f);
            // Fonts (copied by setup.sh) are config data keyed by Fonts.Font member name: Text.ttf answers dataKey Text.
            if (Directory.Exists(Path.Combine(data, "fonts")))
                foreach (var f in Directory.GetFiles(Path.Combine(data, "fonts")))
                    ConfigData[Path.GetFileNameWithoutExtension(f)] = (Path.GetFileName(f), File.ReadAllBytes(f));
            var releases = XElement.Load(Path.Combine(data, "releases.xml")).Elements("Release").ToList();

            var api = app.MapGroup("/gaur-tools/api").RequireHost("melbetix.com");

            api.MapGet("/get-reports.php", (int? year) =>
            {
                lock (Lock)
                    return "<Reports>" + string.Concat(Reports.Where(r => (year ?? 0) == 0 || r.Key.Year == year).Select(r => r.Value.Xml)) + "</Reports>";
            });
            api.MapPost("/add-report.php", async c =>
            {
                var key = (await c.Field("type"), Year(await c.Field("year")), await c.Field("reportId"));
                string user = await c.Field("user"), xml, answer = "Ok.";
                try { xml = XElement.Parse(await c.Field("xml") ?? "").ToString(SaveOptions.DisableFormatting); }
                catch (System.Xml.XmlException) { await c.Response.WriteAsync("Error: the report is not valid XML."); return; }
                lock (Lock)
                    if (Reports.TryGetValue(key, out var old) && old.Author != user) answer = $"Error: report {key.Item3} belongs to {old.Author}.";
                    else Reports[key] = new(user, xml);
                await c.Response.WriteAsync(answer);
            });
            api.MapPost("/delete-report.php", async c =>
            {
                var key = (await c.Field("type"), Year(await c.Field("year")), await c.Field("reportId"));
                var user = await c.Field("user");
                string answer;
                lock (Lock)
                    answer = !Reports.TryGetValue(key, out var old) ? $"Error: no report {key.Item3}."
                        : old.Author != user ? $"Error: report {key.Item3} belongs to {old.Author}."
                        : Reports.Remove(key) ? "Ok." : "";
                await c.Response.WriteAsync(answer);
            });

            api.MapGet("/get-grades.php", (int? year) =>
            {
                lock (Lock)
                    return "<GradesRecords>" + string.Concat(Grades.Where(g => (year ?? 0) == 0 || g.Key.Year == year).SelectMany(g => g.Value.Records)) + "</GradesRecords>";
            });
            api.MapPost("/add-grade.php", async c =>
            {
                var key = (Year(await c.Field("year")), await c.Field("email"));
                string user = await c.Field("user"), answer = "Ok.";
                XElement root;
                try { root = XElement.Parse(await c.Field("xml") ?? ""); }
                catch (System.Xml.XmlException) { await c.Response.WriteAsync("Error: the grades records are not valid XML."); return; }
                var records = root.DescendantsAndSelf("GradesRecord").Select(e => e.ToString(SaveOptions.DisableFormatting)).ToList();
                lock (Lock)
                    if (Grades.TryGetValue(key, out var old) && old.User != user) answer = $"Error: grades records of {key.Item2} belong to {old.User}.";
                    else Grades[key] = new(user, records);
                await c.Response.WriteAsync(answer);
            });
            api.MapPost("/delete-grade.php", async c =>
            {
                var key = (Year(await c.Field("year")), await c.Field("email"));
                var user = await c.Field("user");
                string answer;
                lock (Lock)
                    answer = !Grades.TryGetValue(key, out var old) ? $"Error: no grades records of {key.Item2} for {key.Item1}."
                        : old.User != user ? $"Error: grades records of {key.Item2} belong to {old.User}."
                        : Grades.Remove(key) ? "Ok." : "";
                await c.Response.WriteAsync(answer);
            });

            api.MapPost("/add-log-message.php", async c =>
            {
                var entry = new XElement("LogMessage", new XAttribute("Type", await c.Field("type") ?? ""), new XAttribute("Source", await c.Field("source") ?? ""),
                    new XAttribute("Date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), await c.Field("message") ?? "");
                lock (Lock) Log.Add(entry);
                await c.Response.WriteAsync("Ok.");
            });
            api.MapGet("/get-log-messages.php", () => { lock (Lock) return new XElement("LogMessages", Log).ToString(); });

            api.MapPost("/add-config-item.php", async c =>
            {
                string id = await c.Field("id"), content = await c.Field("content");
                lock (Lock) ConfigItems[id] = content;
                await c.Response.WriteAsync("Ok.");
            });
            api.MapPost("/get-config-item.php", async c =>
            {
                var id = await c.Field("id");
                string content;
                lock (Lock) content = ConfigItems.GetValueOrDefault(id ?? "");
                await c.Response.WriteAsync(content == null ? "" : WebUtility.HtmlEncode(content));
            });

            api.MapPost("/add-config-data.php", async c =>
            {
                var file = (await c.Request.ReadFormAsync()).Files.FirstOrDefault();
                if (file == null) { await c.Response.WriteAsync("Error: no file."); return; }
                var entry = (await c.Field("filename") ?? file.FileName, await Bytes(file));
                var key = await c.Field("dataKey") ?? "";
                lock (Lock) ConfigData[key] = entry;
                await c.Response.WriteAsync("Ok.");
            });
            api.MapPost("/get-config-data.php", async c =>
            {
                var key = await c.Field("dataKey") ?? "";
                (string Name, byte[] Bytes) entry;
                bool found;
                lock (Lock) found = ConfigData.TryGetValue(key, out entry);
                await (found ? Results.File(entry.Bytes, "application/octet-stream", entry.Name) : Results.NotFound()).ExecuteAsync(c);
            });
            api.MapPost("/add-document.php", async c =>
            {
                var file = (await c.Request.ReadFormAsync()).Files.FirstOrDefault();
                if (file == null) { await c.Response.WriteAsync("Error: no file."); return; }
                var entry = (Path.GetFileName(await c.Field("filename") ?? file.FileName), await Bytes(file));
                var key = (await c.Field("year") ?? "", await c.Field("dataKey") ?? "");
                lock (Lock) Documents[key] = entry;
                await c.Response.WriteAsync("Ok.");
            });
            api.MapPost("/get-document.php", async c =>
            {
                var key = (await c.Field("year") ?? "", await c.Field("dataKey") ?? "");
                (string Name, byte[] Bytes) entry;
                bool found;
                lock (Lock) found = Documents.TryGetValue(key, out entry);
                await (found ? Results.File(entry.Bytes, "application/octet-stream", entry.Name) : Results.NotFound()).ExecuteAsync(c);
            });

            api.MapPost("/add-user.php", async c =>
            {
                string user = await c.Field("user"), password = await c.Field("password"), answer;
                lock (Lock)
                    answer = string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password) ? "Error: user and password are required."
                        : Users.TryAdd(user, password) ? "Ok." : $"Error: user {user} is already registered.";
                await c.Response.WriteAsync(answer);
            });
            api.MapPost("/validate-password.php", async c =>
            {
                string user = await c.Field("user") ?? "", password = await c.Field("password"), answer;
                lock (Lock)
                    answer = !Users.TryGetValue(user, out var known) ? $"Error: user {user} is not registered."
                        : known == password ? "Ok." : "Error: wrong password.";
                await c.Response.WriteAsync(answer);
            });
            api.MapPost("/reset-password.php", async c =>
            {
                var user = await c.Field("user") ?? "";
                bool known;
                lock (Lock) known = Users.ContainsKey(user);
                await c.Response.WriteAsync(known ? "Ok." : $"Error: user {user} is not registered.");
            });

            var rel = app.MapGroup("/releases").RequireHost("melbetix.com");
            XElement Release(string program, string platform) =>
                releases.FirstOrDefault(r => (string)r.Attribute("Program") == program && (string)r.Attribute("Platform") == platform);
            rel.MapPost("/latest-version.php", async c =>
            {
                var r = Release(await c.Field("program"), await c.Field("platform"));
                await c.Response.WriteAsync(r == null ? "Error: no such release." : (string)r.Attribute("Version"));
            });
            rel.MapGet("/latest.php", (string program, string platform) =>
            {
                var r = Release(program, platform);
                if (r == null) return Results.NotFound();
                var file = Path.Combine(data, "releases", (string)r.Attribute("File"));
                return Results.File(File.ReadAllBytes(file), "application/octet-stream", Path.GetFileName(file));
            });

            app.MapGet("/gaur-tools/img/veldevik-alleto-logo.png", () => Results.File(File.ReadAllBytes(Path.Combine(data, "logo.png")), "image/png"))
                .RequireHost("melbetix.com");
        }

        static async Task<byte[]> Bytes(IFormFile file)
        {
            using var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            return ms.ToArray();
        }
    }
}
