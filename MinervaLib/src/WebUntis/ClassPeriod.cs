using System;
using System.Collections.Generic;

namespace MinervaLib.WebUntis
{
	/// <summary>
	/// One lesson on a single day, with start and end sharing the same date.
	/// </summary>
	public class ClassPeriod
	{
		public DateTime StartTime { get; private set; }
		public DateTime EndTime { get; set; }
		public string LessonText { get; private set; }

		public List<string> ElementIds { get; private set; } = new List<string>();


		/// <summary>
		/// Date is "yyyyMMdd" and times are "Hmm" or "HHmm"; "20240902" with "815" and "1000" gives
		/// 08:15 to 10:00.
		/// </summary>
		public ClassPeriod(string date, string startTime, string endTime, string lessonText)
		{
			try
			{
				// Failed parses leave zero, which makes the DateTime constructor throw; the catch
				// then leaves the properties at their defaults and ElementIds empty.
				int year, month, day, hour1, hour2, minute1, minute2;
				int.TryParse(date.Substring(0, 4), out year);
				int.TryParse(date.Substring(4, 2), out month);
				int.TryParse(date.Substring(6, 2), out day);
				int.TryParse(startTime.Substring(0, startTime.Length == 4 ? 2 : 1), out hour1);
				int.TryParse(startTime.Substring((startTime.Length == 4 ? 2 : 1), 2), out minute1);
				int.TryParse(endTime.Substring(0, endTime.Length == 4 ? 2 : 1), out hour2);
				int.TryParse(endTime.Substring((endTime.Length == 4 ? 2 : 1), 2), out minute2);
				StartTime = new DateTime(year, month, day, hour1, minute1, 0);
				EndTime = new DateTime(year, month, day, hour2, minute2, 0);
				LessonText = lessonText;
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}
	}


}
