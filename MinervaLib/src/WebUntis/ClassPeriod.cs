/*
 * Builds one timetable entry from compact date and time strings, producing start and end DateTime
 * values on the same day plus the lesson text.
 */
using System;
using System.Collections.Generic;

namespace MinervaLib.WebUntis
{
	public class ClassPeriod
	{
		public DateTime StartTime { get; private set; }
		public DateTime EndTime { get; set; }
		public string LessonText { get; private set; }

		public List<string> ElementIds { get; private set; } = new List<string>();


		public ClassPeriod(string date, string startTime, string endTime, string lessonText)
		{
			try
			{
				int year, month, day, startHour, endHour, startMinute, endMinute;
				int.TryParse(date.Substring(0, 4), out year);
				int.TryParse(date.Substring(4, 2), out month);
				int.TryParse(date.Substring(6, 2), out day);
				// Times are hour digits followed by two minute digits, so "0745" gives hour "07"
				// and minutes "45" from index 2, while "745" gives hour "7" and minutes from index
				// 1.
				int.TryParse(startTime.Substring(0, startTime.Length == 4 ? 2 : 1), out startHour);
				int.TryParse(startTime.Substring((startTime.Length == 4 ? 2 : 1), 2), out startMinute);
				int.TryParse(endTime.Substring(0, endTime.Length == 4 ? 2 : 1), out endHour);
				int.TryParse(endTime.Substring((endTime.Length == 4 ? 2 : 1), 2), out endMinute);
				StartTime = new DateTime(year, month, day, startHour, startMinute, 0);
				EndTime = new DateTime(year, month, day, endHour, endMinute, 0);
				LessonText = lessonText;
			}
			catch (Exception e)
			{
				// A string too short for Substring, or a month of zero left by a failed parse,
				// throws and leaves the properties at their defaults.
				Console.WriteLine(e);
			}
		}
	}


}
