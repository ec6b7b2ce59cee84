// Stand-in for WebUntis (hektor.webuntis.com): session cookie, form sign-in, and each teacher's weekly timetable
// computed from the weekly lesson pattern in stubs/data/webuntis.xml.
using System.Globalization;
using System.Text.Json;
using System.Xml.Linq;

namespace Servers
{
    /// <summary>
    /// Serves a timetable rebuilt on each request from a fixed weekly lesson pattern, where
    /// WebUntis returns the lessons a school has stored: a lesson counts on every matching weekday
    /// between its From and To month-days unless a holiday range covers that day, and a course year
    /// running September to August decides the calendar year of each month-day, so "03-10" in
    /// course year 2024 is 10 March 2025.
    /// </summary>
    static class WebUntis
    {
        class Session { public XElement User; public bool Failed; }

        static readonly Dictionary<string, Session> Sessions = new();

        /// <summary>A "MM-dd" day of the course year starting in September of courseYear.</summary>
        static DateTime Day(string monthDay, int courseYear)
        {
            var d = DateTime.ParseExact(monthDay, "MM-dd", CultureInfo.InvariantCulture);
            return new DateTime(d.Month >= 9 ? courseYear : courseYear + 1, d.Month, d.Day);
        }

        static bool Within(XElement e, DateTime day, int courseYear) =>
            day >= Day((string)e.Attribute("From"), courseYear) && day <= Day((string)e.Attribute("To"), courseYear);

        public static void Map(WebApplication app, string data)
        {
            var root = XElement.Load(Path.Combine(data, "webuntis.xml"));
            var g = app.MapGroup("/WebUntis").RequireHost("hektor.webuntis.com");

            g.MapGet("/", (HttpContext c) =>
            {
                var s = c.Session("JSESSIONID", Sessions);
                var body = s.User != null
                    ? $"<html><body><script>var config = {{\"departmentId\":{s.User.Attribute("DepartmentId").Value},\"roleId\":{s.User.Attribute("RoleId").Value},\"userGroupId\":{s.User.Attribute("UserGroupId").Value},\"personId\":{s.User.Attribute("PersonId").Value}}};</script></body></html>"
                    : "<html><body>" + (s.Failed ? "<div class=\"error\">Invalid user name and/or password</div>" : "")
                        + "<form method=\"post\" action=\"/WebUntis/j_spring_security_check\"><input name=\"j_username\"><input type=\"password\" name=\"j_password\"></form></body></html>";
                return Results.Content(body, "text/html; charset=utf-8");
            });

            g.MapPost("/j_spring_security_check", async c =>
            {
                var s = c.Session("JSESSIONID", Sessions);
                string school = await c.Field("school"), user = await c.Field("j_username"), password = await c.Field("j_password");
                s.User = string.Equals(school, (string)root.Attribute("School"), StringComparison.OrdinalIgnoreCase)
                    ? root.Elements("User").FirstOrDefault(u => (string)u.Attribute("Name") == user && (string)u.Attribute("Password") == password)
                    : null;
                s.Failed = s.User == null;
                c.Response.Redirect("/WebUntis/?school=" + school);
            });

            g.MapGet("/api/public/timetable/weekly/data", (HttpContext c, string elementId, string date) =>
            {
                var s = c.Session("JSESSIONID", Sessions);
                if (s.User == null)
                    return Results.Json(new { data = (object)null, error = new { message = "not authenticated" } }, statusCode: 403);
                var person = root.Elements("User").FirstOrDefault(u => (string)u.Attribute("PersonId") == elementId);
                if (!DateTime.TryParseExact(date, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || person == null)
                    return Results.Json(new { data = (object)null, error = new { message = "invalid element or date" } }, statusCode: 400);

                var monday = day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
                var periods = new List<object>();
                for (var d = monday; d < monday.AddDays(7); d = d.AddDays(1))
                {
                    int courseYear = d.Month >= 9 ? d.Year : d.Year - 1;
                    if (root.Elements("Holiday").Any(h => Within(h, d, courseYear))) continue;
                    foreach (var l in person.Elements("Lesson").Where(l => (int)l.Attribute("Day") == (int)d.DayOfWeek && Within(l, d, courseYear)))
                        periods.Add(new
                        {
                            date = int.Parse(d.ToString("yyyyMMdd")),
                            startTime = (int)l.Attribute("Start"),
                            endTime = (int)l.Attribute("End"),
                            lessonText = (string)l.Attribute("Text"),
                            elements = new[] { new { type = 2, id = int.Parse(elementId) }, new { type = 4, id = (int)l.Attribute("Room") } }
                        });
                }
                var elementPeriods = new Dictionary<string, List<object>> { [elementId] = periods };
                return Results.Content(JsonSerializer.Serialize(new { data = new { result = new { data = new { elementPeriods } } } }), "application/json; charset=utf-8");
            });
        }
    }
}
