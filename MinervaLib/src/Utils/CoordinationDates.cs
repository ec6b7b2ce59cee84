using MinervaLib.TorleZa;

namespace MinervaLib.Utils;

public class CoordinationDates
{
	/// <summary> Reports can be created during the current academic year </summary>
	public static bool CanEditSubjectReport(int reportCourseYear, DateTime when)
	{
		var currentCourseYear = Dates.CourseYear(when);

		if (reportCourseYear == currentCourseYear)
			return true;
		
		// Extra time if not done at end of course
		if (reportCourseYear + 1 == currentCourseYear && when.Date <= new DateTime(reportCourseYear + 1, 11, 30))
			return true;

		return false;
	}
	
	/// <summary> Syllabi can be edited up to 14th December of this year in the following academic year </summary>
	public static bool CanEditCourseReport(int reportCourseYear, DateTime when)
	{
		var currentCourseYear = Dates.CourseYear(when);

		if (reportCourseYear == currentCourseYear)
			return true;

		// Extra time if not done at end of course
		if (reportCourseYear + 1 == currentCourseYear && when.Date <= new DateTime(reportCourseYear + 1, 12, 14))
			return true;

		return false;
	}

	public static bool CanEditDegreeReport(int reportCourseYear, DateTime when)
	{
		var currentCourseYear = Dates.CourseYear(when);

		if (reportCourseYear == currentCourseYear)
			return true;

		// Extra time if not done at end of course
		if (reportCourseYear + 1 == currentCourseYear && when.Date <= new DateTime(reportCourseYear + 1, 12, 21))
			return true;

		return false;
	}
	
	public static bool IsGradesRecordOutdated(GradesRecord? gradesRecord, DateTime date)
	{
		if (gradesRecord == null)
			return true;

		// Courses are updated that same year
		if (Dates.CourseYear(date) > Dates.CourseYear(gradesRecord.DateModified))
			return false;

		// Main exams
		if ((date.Month > 7 && date.Month < 12) || date.Month == 1)
			return false;

		if (date.Month >= 7)
		{
			if (gradesRecord.DateModified.Month < 7)
				return true;
		}

		// June exams, deadline: from 20/06 to 07/07
		if (date.Month >= 6) // Just after exams day 19/06. Deadline for teachers is 30/06 each year
		{
			if (gradesRecord.DateModified.Month < 6)
				return true;
		}

		// 28/01 publication, 02/02 deadline, 11/02 resolution (rehacer)
		if (date.Month >= 2)
		{
			if (gradesRecord.DateModified.Month < 2) // the grades of the courses ending in year 2 and semester 0 are updated on february following their date modified. A course ending in April 2025 is updated February 2026
				return true;
		}
		
		return false;
	}

	public static bool IsSubjectReportDue(Subject subject, int month)
	{
		if (!subject.Annual && subject.Semester == 1)
			return month >= 1; // ?????? teachers se quedan ya sin el privilegio de editar las pautas

		return month >= 5;
	} 
	
	private static bool IsCourseReportDue(int month)
	{
		return month > 5;
	}

	public static Status CheckSubjectReportStatus(List<Report> reports, string degreeGroupId, Subject subject, int month)
	{
		var report = SubjectReport.Find(reports, degreeGroupId, subject.Id);
		if (report != null)
			return Status.Completed;

		if (!IsSubjectReportDue(subject, month))
			return Status.NotYetDue;

		return Status.Due;
	}

	public static Status CheckCourseReportStatus(List<Report> reports, CoordinatedCourse coordinatedCourse, int month)
	{
		var report = CourseReport.Find(reports, coordinatedCourse.DegreeId, coordinatedCourse.Course);
		if (report != null)
			return Status.Completed;

		if (!IsCourseReportDue(month))
			return Status.NotYetDue;

		return Status.Due;
	}
	
	public static Status CheckDegreeReportStatus(List<Report> reports, CoordinatedDegree coordinatedDegree, int month)
	{
		var report = DegreeReport.Find(reports, coordinatedDegree.DegreeId);
		if (report != null)
			return Status.Completed;

		if (!IsCourseReportDue(month))
			return Status.NotYetDue;

		return Status.Due;
	}

	private static bool IsGradeRecordDue(Subject subject, int month)
	{
		if (!subject.Annual && subject.Semester == 1)
			return month > 2; // ?????? teachers se quedan ya sin el privilegio de editar las notas

		return month > 5;
	}
	
	public static Status CheckSubjectGradesReportsStatus(List<GradesRecord> gradesRecords, string degreeGroupId, Subject subject, int month)
	{
		var subjectGradesRecords = gradesRecords.FindAll((record) => { return Names.AllWordsOrInitials(record.Id.Subject, subject.NameCas) || Names.AllWordsOrInitials(record.Id.Subject, subject.NameEus); });

		foreach (var record in subjectGradesRecords)
		{
			if (CoordinationData.Instance.DegreeIdByName.ContainsKey(record.Id.Degree))
			{
				var degreeId = CoordinationData.Instance.DegreeIdByName[record.Id.Degree];
				if (CoordinationData.Instance.DegreeGroupIdFromDegree(degreeId) == degreeGroupId)
					return Status.Completed;
			}
		}

		if (!IsGradeRecordDue(subject, month))
			return Status.NotYetDue;

		return Status.Due;
	}
	
	public enum Status
	{
		Completed = 0,
		Due = 1,
		NotYetDue = 2,
		Unset = 3,
	}
}
