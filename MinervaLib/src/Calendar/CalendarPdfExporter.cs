/*
 * Turns a list of agenda days into a PDF timetable with one table per Monday-to-Friday week, from
 * start until end, and skips weeks that hold no agenda days. Export walks the range seven days at
 * a time and collects each week's days with EventDaysInWeek. It then writes a header and a dated
 * column row, and steps through time slots, adding a row only where some weekday's event starts or
 * ends. Events are placed by exact matches on calendar date and on hour and minute, and each
 * starting event's cell spans the count from NumSlotsWithEvents. FontManager maps PdfSharp
 * typeface requests to local font files.
 */
using MinervaLib.Utils;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace MinervaLib.Calendar
{
    public static class CalendarPdfExporter
    {
        /// <summary>
        /// These are public and mutable, so a change affects every later export. ThemeColor1 fills
        /// the weekday header row, ThemeColor2 fills events whose description contains "tutor" in
        /// any letter case, and ThemeColor3 fills all other events.
        /// </summary>
        public static Color ThemeColor1 = Color.FromArgb(239, 175, 25);
        public static Color ThemeColor2 = Color.FromArgb(165, 203, 175);
        public static Color ThemeColor3 = Color.FromArgb(208, 217, 168);

        /// <summary>
        /// Looks only at the day whose calendar date matches date, ignoring time of day, and
        /// returns the first event in list order whose start equals the slot exactly. An event
        /// starting between boundaries, such as 8:15 with 30-minute slots, is never found and gets
        /// no cell. Returns null when nothing matches.
        /// </summary>
        private static Gaur.AgendaEvent? EventStartingAt(List<Gaur.AgendaDay> agendaDays, DateTime date, Gaur.AgendaHourMinutes slotStartTime)
        {
            foreach(var day in agendaDays)
            {
                if(day.Date.Year == date.Year
                    && day.Date.Month == date.Month
                    && day.Date.Day == date.Day)
                {
                    foreach(var evt in day.Events)
                    {
                        if (evt.StartHour.Hour == slotStartTime.Hour
                            && evt.StartHour.Minutes == slotStartTime.Minutes)
                            return evt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same date match as EventStartingAt but compares end times. Export uses it only
        /// to decide whether a slot needs a row.
        /// </summary>
        private static Gaur.AgendaEvent? EventEndingAt(List<Gaur.AgendaDay> agendaDays, DateTime date, Gaur.AgendaHourMinutes slotStartTime)
        {
            foreach (var day in agendaDays)
            {
                if (day.Date.Year == date.Year
                    && day.Date.Month == date.Month
                    && day.Date.Day == date.Day)
                {
                    foreach (var evt in day.Events)
                    {
                        if (evt.EndHour.Hour == slotStartTime.Hour
                            && evt.EndHour.Minutes == slotStartTime.Minutes)
                            return evt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first event on the matching date that Intersects a window starting at
        /// slotStartTime, one minute shorter than the slot, or null.
        /// </summary>
        private static Gaur.AgendaEvent? EventIntersectingAt(List<Gaur.AgendaDay> agendaDays, DateTime date, Gaur.AgendaHourMinutes slotStartTime, int slotDurationInMinutes)
        {
            foreach (var day in agendaDays)
            {
                if (day.Date.Year == date.Year
                    && day.Date.Month == date.Month
                    && day.Date.Day == date.Day)
                {
                    foreach (var evt in day.Events)
                    {
                        if (evt.Intersects(slotStartTime, slotDurationInMinutes - 1)) //minus one? 10 events => 10 minutes, not 11 => non-intersecting with start time at 11:00
                            return evt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts one for the event itself plus one for each later slot boundary before its end
        /// where another event starts or ends. Every weekday in the list is searched, not only this
        /// date's; weekend days have no column, so no row is written for their boundaries.
        /// </summary>
        private static int NumSlotsWithEvents(List<Gaur.AgendaDay> agendaDays, DateTime date, Gaur.AgendaEvent currentEvent, int slotDurationInMinutes)
        {
            int num = 1;
            // A separate value is built so that stepping it with AddMinutes below leaves
            // currentEvent.StartHour unchanged.
            Gaur.AgendaHourMinutes hour = new Gaur.AgendaHourMinutes(currentEvent.StartHour.Hour, currentEvent.StartHour.Minutes);
            hour.AddMinutes(slotDurationInMinutes);


            #pragma warning disable CS8602, CS8604 // Possible dereference of a null reference.

            // Example with 30-minute slots: an event from 9:00 to 11:00 checks 9:30, 10:00 and
            // 10:30. If another weekday event starts at 10:00 and nothing starts or ends at the
            // other two times, the result is 2.
            while (hour.IsBefore(currentEvent.EndHour))
            {
                bool found = false;

                foreach (var day in agendaDays)
                {
                    // Stops after the first match, so a boundary adds at most one however many
                    // events share it.
                    if (found)
                        break;
                    if (day.Date.DayOfWeek == DayOfWeek.Saturday || day.Date.DayOfWeek == DayOfWeek.Sunday)
                        continue;

                    foreach (var evt in day.Events)
                    {
                        if (evt == currentEvent)
                            continue;

                        if ((evt.StartHour.Hour == hour.Hour
                            && evt.StartHour.Minutes == hour.Minutes
                            ||
                            evt.EndHour.Hour == hour.Hour
                            && evt.EndHour.Minutes == hour.Minutes))
                        {
                            num += 1;
                            found = true;
                            break;
                        }
                    }
                }
                hour.AddMinutes(slotDurationInMinutes);
            }

            return (num);
        }

        /// <summary>
        /// Keeps days dated on or after weekStart and less than seven days later, weekend days
        /// included. With weekStart at Monday 00:00 that is Monday through Sunday. Dates are
        /// compared with their time of day.
        /// </summary>
        private static List<Gaur.AgendaDay> EventDaysInWeek(List<Gaur.AgendaDay> agendaDays, DateTime weekStart)
        {
            List<Gaur.AgendaDay> eventDays = new List<Gaur.AgendaDay>();
            foreach (var day in agendaDays)
            {
                if (day.Date >= weekStart && (day.Date - weekStart).TotalDays < 7)
                    eventDays.Add(day);
            }
            return eventDays;
        }

        /// <summary>
        /// Returns true once the file is saved and false if any step throws, logging only the
        /// exception message. Progress is the page counter over 52, clamped to 0..100, so page 26
        /// reports 50. It then reports 90 just before saving and 100 after.
        /// </summary>
        public static bool Export(string filename, List<Gaur.AgendaDay> timetable, DateTime start, DateTime end, string userEmail, Action<int>? onProgressUpdate = null, int timeUnitInMinutes = 30, int firstHour = 8, int lastHour = 19)
        {
            try
            {
                PdfDocument pdf = new PdfDocument(useAutoNumbering: true);
                pdf.SetProperties("Calendar", "Minerva", userEmail, $"Calendar created with Minerva v{ RunningModule.Version() }");
                DateTime date = start;
                int currentPage = 1;

                #pragma warning disable CS8620 // Argument cannot be used for parameter due to differences in the nullability of reference types.


                // Only the week's start is compared with end, so the last week is drawn whole even
                // when it reaches past end.
                while (date < end)
                {
                    if(onProgressUpdate != null)
                    {
                        onProgressUpdate(Math.Max(0, Math.Min(100, (int)(100 * currentPage / (double)52))));
                    }

                    List<Gaur.AgendaDay> eventDays = EventDaysInWeek(timetable, date);

                    // An empty week still advances currentPage, so progress moves on and the next
                    // week that has days starts a new page.
                    if (eventDays.Count == 0)
                    {
                        date += TimeSpan.FromDays(7);
                        currentPage++;
                        continue;
                    }

                    if (currentPage != 1)
                        pdf.StartNewPage();


                    pdf.StartHeader(1);

                    pdf.AddTextToLastParagraph("Semana del " + Dates.AsDdMmYyyyFormat(date, "/") + " al " + Dates.AsDdMmYyyyFormat(date + TimeSpan.FromDays(4), "/"), alignment: 0);

                    pdf.StartParagraph();

                    // Five equal-width columns. The labels assume start falls on a Monday, because
                    // column j always shows date plus j days under the jth weekday name.
                    pdf.AddTable(new List<double>() { 3, 3, 3, 3, 3 });

                    pdf.AddRow(new List<string> { "Lunes", "Martes", "Miércoles", "Jueves", "Viernes" },
                              new List<string> { Dates.AsDdMmYyyyFormat(date, "/") ?? "", Dates.AsDdMmYyyyFormat(date + TimeSpan.FromDays(1), "/") ?? "", Dates.AsDdMmYyyyFormat(date + TimeSpan.FromDays(2), "/") ?? "", Dates.AsDdMmYyyyFormat(date + TimeSpan.FromDays(3), "/") ?? "", Dates.AsDdMmYyyyFormat(date + TimeSpan.FromDays(4), "/") ?? "" },
                                      null, null, new List<Color> { ThemeColor1, ThemeColor1, ThemeColor1, ThemeColor1, ThemeColor1 },
                                              "SecondaryText");
                    // Slot times are minutes since midnight and the last hour is included. With
                    // the defaults 8, 19 and 30, the loop visits 23 slots from 8:00 to 19:00; for
                    // i = 570 the split gives 9:30.
                    for (int i = firstHour * 60; i <= lastHour * 60; i += timeUnitInMinutes)
                    {
                        bool someoneStartsHere = false;
                        bool someoneEndsHere = false;

                        List<string> descriptions = new List<string>();
                        List<string> timeRanges = new List<string>();
                        List<int> colSpan = new List<int>();
                        List<Color> cellColor = new List<Color>() { };

                        int currentHour = (int)Math.Floor((i / 60.0));
                        int currentMinute = i % 60;

                        // Each column adds exactly one entry to each of the four lists, which
                        // keeps them index-aligned with the five columns. A column with no event
                        // starting here gets a zero span, empty texts and a transparent color.
                        for(int j = 0; j < 5; j++)
                        {
                            Gaur.AgendaEvent? evt = EventStartingAt(eventDays, date + TimeSpan.FromDays(j), new Gaur.AgendaHourMinutes(currentHour, currentMinute));
                            if(evt != null)
                            {
                                int numSlots = NumSlotsWithEvents(eventDays, date + TimeSpan.FromDays(j), evt, timeUnitInMinutes);

                                colSpan.Add(numSlots);
                                descriptions.Add(evt.Description);
                                timeRanges.Add(evt.StartHour.ToString() + " - " + evt.EndHour.ToString());
                                if (evt.Description.ToLower().Contains("tutor"))
                                {
                                    cellColor.Add(ThemeColor2);
                                }
                                else
                                {
                                    cellColor.Add(ThemeColor3);
                                }
                                someoneStartsHere = true;
                            }
                            else
                            {
                                // An ending event only marks the slot as a boundary; it adds no
                                // cell content.
                                evt = EventEndingAt(eventDays, date + TimeSpan.FromDays(j), new Gaur.AgendaHourMinutes(currentHour, currentMinute));
                                if(evt != null)
                                {
                                    someoneEndsHere = true;
                                }

                                
                                colSpan.Add(0);
                                descriptions.Add("");
                                timeRanges.Add("");
                                cellColor.Add(Color.Transparent);
                            }
                        }

                        // Slots with no start or end in any column produce no row. That is why a
                        // starting event spans the boundary count from NumSlotsWithEvents rather
                        // than its number of slots.
                        if(someoneStartsHere || someoneEndsHere)
                        pdf.AddRow(descriptions, timeRanges, firstColumnCellText: null, colSpan, cellColor, "SecondaryText");
                    }

                    date += TimeSpan.FromDays(7);
                    currentPage++;
                }

                if(onProgressUpdate != null)
                {
                    onProgressUpdate(90);
                }

                pdf.Save(filename);

                if (onProgressUpdate != null)
                {
                    onProgressUpdate(100);
                }
                return true;
                
            }
            catch(Exception e)
            {
                Api.Logger.LogErrorMessage("N/A", e.Message);
                return false;
            }
            
        }
    }

    /// <summary>
    /// Ignores the requested family name. Bold takes precedence over italic, so a bold italic
    /// request gets the bold file. The null-forgiving operators rely on each Font used here having
    /// an entry in Fonts.Filenames.
    /// </summary>
    class FontManager : PdfSharp.Fonts.IFontResolver
    {
        string FontFile(string familyName, bool isBold, bool isItalic)
        {
            if (isBold)
                return Config.Fonts.LocalFontFile(Config.Fonts.Font.BoldText)!;
            else if (isItalic)
                return Config.Fonts.LocalFontFile(Config.Fonts.Font.ItalicText)!;
            else
                return Config.Fonts.LocalFontFile(Config.Fonts.Font.Text)!;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // The resolved face name is the local file path itself, which PdfSharp later passes
            // back to GetFont.
            return new FontResolverInfo(FontFile(familyName, isBold, isItalic));
        }

        /// <summary>
        /// Reads the whole font file into memory, or returns null when the path does not exist.
        /// </summary>
        public byte[]? GetFont(string fontFile)
        {
            if (File.Exists(fontFile))
                return File.ReadAllBytes(fontFile);

            return null;
        }
    }
}
