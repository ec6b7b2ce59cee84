using System.Text.RegularExpressions;
using MinervaLib.Gaur;
using MinervaLib.TorleZa;

namespace MinervaLib.Utils;

public class Dates
{
	public const int MinervaFirstCourseYear = 2019;

	private const int CourseStartMonth = 9;
	private const int SubjectGuidesStartMonth = 3;

	public static DateTime MinDate => new DateTime(1970, 1, 1);

	public static DateTime MaxDate => DateTime.Now - TimeSpan.FromDays(1);

	public static void CorrectDate(DateTime date, out DateTime fixedDate)
	{
		if (date < MinDate)
		{
			fixedDate = MinDate;
		}
		else if (date > MaxDate)
		{
			fixedDate = MaxDate;
		}
		else fixedDate = date;
	}

	public static void CorrectDateRange(DateTime startDate, DateTime endDate, out DateTime fixedStartDate, out DateTime fixedEndDate)
	{
		// Fix end date
		if (endDate < MinDate)
			fixedEndDate = MinDate;
		else if (endDate > MaxDate)
			fixedEndDate = MaxDate;
		else
			fixedEndDate = endDate;

		// Fix start date
		if (startDate > MaxDate)
			fixedStartDate = MaxDate;
		else if (startDate < MinDate)
			fixedStartDate = MinDate;
		else
			fixedStartDate = startDate;

		// Ensure end > start and at least at 1 day distance
		if (fixedEndDate < fixedStartDate || (fixedEndDate - fixedStartDate).TotalDays < 1)
			fixedEndDate = fixedStartDate + TimeSpan.FromDays(1);
	}

	public static DateTime UnsetDateTime => new DateTime(); // 1 January 0001

	public static int UnsetYear => UnsetDateTime.Year;
	public static int UnsetMonth => UnsetDateTime.Month;
	public static int UnsetDay => UnsetDateTime.Day;

	public static bool IsUnset(DateTime date)
	{
		return date == UnsetDateTime;
	}

	public static bool IsSet(DateTime date)
	{
		return date != UnsetDateTime;
	}

	public static string AsDdMmYyyyFormat(DateTime date, string delimiter = "/")
	{
		if (Dates.IsSet(date))
		{
			return date.Day.ToString("D2") + delimiter +
			       date.Month.ToString("D2") + delimiter +
			       date.Year.ToString("D4");
		}
		else // obviously wrong but at least it is near too
		{
			return "01" + delimiter + "01" + delimiter + "2000";
		}
	}

	public static DateTime FromDdMmYyyyString(string? dateTimeString, string delimiter = "/")
	{
		if (dateTimeString == null) return new DateTime();

		// Regular expression to match the dd/mm/yyyy format
		string pattern = @"(\d+)" + delimiter +  @"(\d+)" + delimiter + @"(\d{4})";

		// Use Regex.Match to find the match in the DateTimeString
		Match match = Regex.Match(dateTimeString, pattern);

		if (match.Success)
		{
			// Get the day, month, and year from the matched groups
			int.TryParse(match.Groups[3].Value, out var year);
			int.TryParse(match.Groups[2].Value, out var month);
			int.TryParse(match.Groups[1].Value, out var day);

			return new DateTime(year, month, day);
		}
		else
		{
			return DateTime.MinValue;
		}
	}

	public static int YearFromDataString(string publicationData)
	{
		// 29 Enero 2015
		var m = Regex.Match(publicationData, @"(\d+) (\w+) (\d+)");
		if (m.Success && int.TryParse(m.Groups[1].Value, out var d) && int.TryParse(m.Groups[3].Value, out var year))
			return year;

		// Junio 30 2016
		m = Regex.Match(publicationData, @"(\w+) (\d+) (\d+)");
		if (m.Success && int.TryParse(m.Groups[2].Value, out d) && int.TryParse(m.Groups[3].Value, out year))
			return year;

		// Marzo 2014
		m = Regex.Match(publicationData, @"(\w+) (\d+)");
		if (m.Success && int.TryParse(m.Groups[2].Value, out year))
			return year;

		// 2017
		if (int.TryParse(publicationData, out year))
			return year;

		return 0;
	}

	public static DateTime FromString(string dateTimeString)
	{
		// Regular expression to match the yyyy-mm-dd hh:mm:ss format
		string pattern = @"(\d{4})-(\d{2})-(\d{2}) (\d{2}):(\d{2}):(\d{2})";

		// Use Regex.Match to find the match in the DateTimeString
		Match match = Regex.Match(dateTimeString, pattern);

		if (match.Success)
		{
			// Get the day, month, year, hour, minute, and second from the matched groups
			int.TryParse(match.Groups[1].Value, out var year);
			int.TryParse(match.Groups[2].Value, out var month);
			int.TryParse(match.Groups[3].Value, out var day);
			int.TryParse(match.Groups[4].Value, out var hour);
			int.TryParse(match.Groups[5].Value, out var minute);
			int.TryParse(match.Groups[6].Value, out var second);

			return new DateTime(year, month, day, hour, minute, second);
		}
		else
		{
			return DateTime.MinValue;
		}
	}

	public static string AsDdMmYyyyFormat(int day, int month, int year, string delimiter = "/") // 01/02/2022
	{
		return day.ToString("D2") + delimiter + month.ToString("D2") + delimiter + year.ToString("D4");
	}
	
	public static int DurationInMonths(DateTime startTime, DateTime endTime)
	{
		if (Dates.IsUnset(startTime) || Dates.IsUnset(endTime))
			return 0;
		return DurationInMonths(startTime.Month, startTime.Year, endTime.Month, endTime.Year);
	}

	public static int DurationInMonths(int startMonth, int startYear, int endMonth, int endYear)
	{
		return ((endYear - startYear) * 12) + endMonth - startMonth;
	}

	public static void CalculateEndDate(int startMonth, int startYear, int durationInMonths, out int endMonth, out int endYear)
	{
		var durationInYears = (int)Math.Floor((double)durationInMonths / 12);
		var yearlessMonthsDuration = durationInMonths % 12;

		endYear = startYear + durationInYears;
		endMonth = startMonth + yearlessMonthsDuration;
		if (endMonth > 12)
		{
			endYear = endYear + 1;
			endMonth = endMonth % 12;
		}
	}
	
	public static int MonthAsNumber(string monthName)
	{
		switch (monthName.ToLower())
		{
			case "january":
			case "enero":
			case "urtarrila":
			case "ene": return 1;
			
			case "february":
			case "febrero":
			case "otsaila":
			case "feb": return 2;
			
			case "march":
			case "marzo":
			case "martxoa":
			case "mar": return 3;
			
			case "april":
			case "abril":
			case "apirila":
			case "abr": return 4;

			case "may":
			case "mayo":
			case "maiatza": return 5;
			
			case "june":
			case "junio":
			case "ekaina":
			case "jun": return 6;

			case "july":
			case "julio":
			case "uztaila":
			case "jul": return 7;

			case "august":
			case "agosto":
			case "abuztua":
			case "ago": return 8;

			case "september":
			case "septiembre":
			case "setiembre":
			case "iraila":
			case "sep": return 9;

			case "october":
			case "octubre":
			case "urria":
			case "oct": return 10;

			case "november":
			case "noviembre":
			case "azaroa":
			case "nov": return 11;

			case "december":
			case "diciembre":
			case "abendua":
			case "dic": return 12;
			
			default: return 0;
		}        
	}
	
	public static bool ParseDateString(string date, out int day, out int month, out int year, char delimiter = '/')
	{
		// Regular expression to match the yyyy/mm/dd format
		string pattern1 = @"(\d{4})" + delimiter + @"(\d+)" + delimiter + @"(\d+)";
		Match match1 = Regex.Match(date, pattern1);
		if (match1.Success)
		{
			// Get the day, month, and year from the matched groups
			int.TryParse(match1.Groups[1].Value, out year);
			int.TryParse(match1.Groups[2].Value, out month);
			int.TryParse(match1.Groups[3].Value, out day);

			if (year > 1000 && year < 2200 && month > 0 && month <= 12 && day >= 1 && day < 32)
				return true;
		}
		
		// Regular expression to match the dd/mm/yyyy format
		string pattern2 = @"(\d+)" + delimiter + @"(\d+)" + delimiter + @"(\d{4})";
		Match match2 = Regex.Match(date, pattern2);
		if (match2.Success)
		{
			// Get the day, month, and year from the matched groups
			int.TryParse(match2.Groups[1].Value, out day);
			int.TryParse(match2.Groups[2].Value, out month);
			int.TryParse(match2.Groups[3].Value, out year);

			if (year > 1000 && year < 2200 && month >= 0 && month <= 12 && day >= 1 && day < 32) // ehmm leap year we wont tackle it now // 0's or > 31,28,30,31 are still ambiguous so we should never trust this for sorting lists...
				return true;
		}
		
		day = 0;
		month = 0;  
		year = 0;  
		return false;
	}
	
	public static bool DoPeriodsOverlap(DateTime startDatePeriod1, DateTime endDatePeriod1, DateTime startDatePeriod2, DateTime endDatePeriod2)
	{
		// We don't scan ongoing courses yet.
		if (Dates.IsUnset(endDatePeriod1))
			return endDatePeriod2 > startDatePeriod1;

		return
			(startDatePeriod2 >= startDatePeriod1 && startDatePeriod2 <= endDatePeriod1) ||
			(startDatePeriod2 <= startDatePeriod1 && endDatePeriod2 >= startDatePeriod1);
	}

	/// <summary> 15/09/{year} - 15/12/{year} => {year}.1. Course starts mid-september. Usually first lesson is the 15th of September.</summary>
	public static int CurrentCourseYear()
	{
		return System.DateTime.Now.Month < CourseStartMonth ? System.DateTime.Now.Year - 1 : System.DateTime.Now.Year;
	}

	public static int CurrentGradesCourseYear()
	{
		return System.DateTime.Now.Year - 1;
	}

	/// <summary> Subject guides of a year start in March; before that, the previous year applies. </summary>
	public static int CurrentSubjectGuideYear()
	{
		return System.DateTime.Now.Month < SubjectGuidesStartMonth ? System.DateTime.Now.Year - 1 : System.DateTime.Now.Year;
	}
	
	/// <summary> A given date to what course year does it belong to. Date param is usually DateTime.Now </summary>
	public static int CourseYear(DateTime date)
	{
		// This is how Gaur identifies courses. All events in the agenda of a course should have the same course year too!!!
		return ( date.Month >= CourseStartMonth) ? date.Year : date.Year - 1; // 2017·2018 is from september 2017 to july 2018 (included)
	}
	
	public static int CourseYearFromAgendaEvents(List<AgendaDay> agenda)
	{
		int year = DateTime.Now.Year;
		if(agenda.Count > 0)
			year = agenda[0].Date.Month >= CourseStartMonth ? agenda[0].Date.Year : agenda[0].Date.Year - 1;
		return year;
	}

	public static string DateAsDdMmYyyyFormat(int day, int month, int year, string delimiter = "/") // 01/02/2022
	{
		return day.ToString("D2") + delimiter + month.ToString("D2") + delimiter + year.ToString("D4");
	}
	
	public static int CalculateDurationInMonths(int startMonth, int startYear, int endMonth, int endYear)
	{
		return ((endYear - startYear) * 12) + endMonth - startMonth;
	}

	// 0 in Month and Year to represent "until now"
	public static bool DoPeriodsOverlap(int startMonth1, int startYear1, int endMonth1, int endYear1, int startMonth2, int startYear2, int endMonth2, int endYear2)
	{
		var startDatePeriod1 = new DateTime(startYear1, startMonth1, 1);
		var startDatePeriod2 = new DateTime(startYear2, startMonth2, 1);
		var endDatePeriod2 = new DateTime(endYear2, endMonth2, 28); // only to compute the end of its month

		if (endMonth1 == 0 &&  endYear1 == 0)
			return endDatePeriod2 > startDatePeriod1;
		
		var endDatePeriod1 = new DateTime(endYear1, endMonth1, 28); // only to compute the end of its month

		return
			(startDatePeriod2 >= startDatePeriod1 && startDatePeriod2 <= endDatePeriod1) ||
			(startDatePeriod2 <= startDatePeriod1 && endDatePeriod2 >= startDatePeriod1);
	}
}
