/*
 * Converts one week of timetable JSON, as Client.GetTimetable fetches it week by week, into
 * AgendaDay values. Every period of every element becomes a ClassPeriod, and a period whose start
 * time stayed at its default is dropped. The rest are sorted by start time and grouped by calendar
 * date, so each day holds its events in start order.
 */
using MinervaLib.Gaur;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MinervaLib.WebUntis
{
    public static class JsonParser
    {
        /// <summary>
        /// Reads the periods of data.result.data.elementPeriods, one list per element, into one
        /// AgendaDay per date, ordered by date and start time. Returns null when the text is not
        /// that JSON.
        /// </summary>
        public static List<AgendaDay>? ParseLecturersTimetableWeek(string json)
        {
            JObject? elementPeriods;
            try
            {
                // A missing path, or a token there that is not an object, gives null through the
                // as cast. Text that is not JSON, or JSON whose top level is not an object, throws
                // a JsonException, which is caught below.
                elementPeriods = JObject.Parse(json).SelectToken("data.result.data.elementPeriods") as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
            if (elementPeriods == null)
                return null;

            List<ClassPeriod> periods = new List<ClassPeriod>();
            foreach (var element in elementPeriods.Properties())
            {
                // Only object children of each element's value are read; anything else is skipped.
                foreach (var period in element.Value.Children<JObject>())
                {
                    // Missing fields are passed as "" rather than null.
                    ClassPeriod classPeriod = new ClassPeriod((string?)period["date"] ?? "", (string?)period["startTime"] ?? "", (string?)period["endTime"] ?? "", (string?)period["lessonText"] ?? "");
                    // A period whose date or times did not parse is left out.
                    if (classPeriod.StartTime == default)
                        continue;
                    // A period without an elements array gets no ids, and an item without an id
                    // adds "".
                    foreach (var item in period["elements"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                        classPeriod.ElementIds.Add((string?)item["id"] ?? "");
                    periods.Add(classPeriod);
                }
            }

            List<AgendaDay> days = new List<AgendaDay>();
            // OrderBy is stable and GroupBy keeps first-appearance order, so days come out by
            // date. For example, periods at Tue 10:00, Mon 12:00 and Mon 08:00 give Monday (08:00,
            // 12:00) and then Tuesday (10:00).
            foreach (var group in periods.OrderBy(p => p.StartTime).GroupBy(p => p.StartTime.Date))
            {
                AgendaDay day = new AgendaDay { Date = group.Key };
                foreach (var period in group)
                {
                    // Only hour and minute are kept, and the end time's date is not compared with
                    // the day.
                    day.Events.Add(new AgendaEvent
                    {
                        StartHour = new AgendaHourMinutes(period.StartTime.Hour, period.StartTime.Minute),
                        EndHour = new AgendaHourMinutes(period.EndTime.Hour, period.EndTime.Minute),
                        Description = period.LessonText
                    });
                }
                days.Add(day);
            }
            return days;
        }
    }
}
