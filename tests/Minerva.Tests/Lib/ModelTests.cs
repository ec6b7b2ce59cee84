/*
 * Tests the report and grades-record XML round trips, the edit and outdated date rules, report
 * statuses, coordination lookups and chronograms, with no server involved. Several tests load
 * three small XML documents into the shared CoordinationData singleton and then read it back. For
 * that reason the class runs serially within the CoordinationData collection.
 */
using MinervaLib.TorleZa;
using MinervaLib.Utils;
using Xunit;
using static MinervaLib.Utils.CoordinationDates;

namespace Minerva.Tests.Lib;

/// <summary>
/// Reports, grades records, coordination data, rules and chronograms, with no server.
/// </summary>
[Collection("CoordinationData")]
public class ModelTests
{
	/// <summary>
	/// Three degrees: D1 has four subjects across courses 1 and 4, with lecturers only on S1 and S2
	/// (two on S2). D2 repeats S1 and S4, and D3 holds only S1 under a different center code.
	/// </summary>
	private const string Degrees =
		"<Degrees>" +
		"<Degree Id=\"D1\" NameCas=\"Grado en Informática\" NameEus=\"Informatika Gradua\" CampusCas=\"Bilbao\" CampusEus=\"Bilbo\" CenterCas=\"Escuela\" CenterEus=\"Eskola\" Code=\"GINF\" CenterCode=\"345\" NumCourses=\"4\">" +
		"<Subject Id=\"S1\" Course=\"1\" NameCas=\"Programación\" NameEus=\"Programazioa\" Annual=\"false\" Semester=\"1\"><Lecturer Email=\"a@u.example\" Name=\"Ana\"/></Subject>" +
		"<Subject Id=\"S2\" Course=\"1\" NameCas=\"Redes\" NameEus=\"Sareak\" Annual=\"false\" Semester=\"2\"><Lecturer Email=\"b@u.example\" Name=\"Bea\"/><Lecturer Email=\"a@u.example\" Name=\"Ana\"/></Subject>" +
		"<Subject Id=\"S4\" Course=\"4\" NameCas=\"Proyecto\" NameEus=\"Proiektua\" Annual=\"true\" Semester=\"0\"/>" +
		"<Subject Id=\"S5\" Course=\"4\" NameCas=\"Robótica\" NameEus=\"Robotika\" Annual=\"false\" Semester=\"1\"/>" +
		"</Degree>" +
		"<Degree Id=\"D2\" NameCas=\"Grado en Datos\" NameEus=\"Datu Gradua\" Code=\"GDAT\" CenterCode=\"345\" NumCourses=\"4\">" +
		"<Subject Id=\"S1\" Course=\"1\" NameCas=\"Programación\" NameEus=\"Programazioa\" Annual=\"false\" Semester=\"1\"/>" +
		"<Subject Id=\"S4\" Course=\"4\" NameCas=\"Proyecto\" NameEus=\"Proiektua\" Annual=\"true\" Semester=\"0\"/>" +
		"</Degree>" +
		"<Degree Id=\"D3\" NameCas=\"Grado en Física\" NameEus=\"Fisika Gradua\" Code=\"GFIS\" CenterCode=\"346\" NumCourses=\"4\">" +
		"<Subject Id=\"S1\" Course=\"1\" NameCas=\"Programación\" NameEus=\"Programazioa\" Annual=\"false\" Semester=\"1\"/>" +
		"</Degree></Degrees>";

	/// <summary>
	/// G1 groups D1 and D2 with one administrator and a course-1 coordinator; G2 holds D3 alone.
	/// </summary>
	private const string Groups =
		"<DegreeGroups>" +
		"<DegreeGroup Id=\"G1\" NameCas=\"Informática\" NameEus=\"Informatika\" Coordinator=\"a@u.example\"><Degree Id=\"D1\"/><Degree Id=\"D2\"/>" +
		"<Administrator Email=\"admin@u.example\"/><CourseCoordinator Course=\"1\" Email=\"b@u.example\"/></DegreeGroup>" +
		"<DegreeGroup Id=\"G2\" NameCas=\"Física\" NameEus=\"Fisika\" Coordinator=\"c@u.example\"><Degree Id=\"D3\"/></DegreeGroup>" +
		"</DegreeGroups>";

	/// <summary>
	/// Lists subject coordinators per group, course coordinators for D1 courses 1 and 4 and for D2
	/// course 1, and a degree coordinator for D1 only.
	/// </summary>
	private const string Coordinators =
		"<Coordinators>" +
		"<Subject Id=\"S1\" DegreeGroup=\"G1\" Lecturer=\"a@u.example\"/><Subject Id=\"S2\" DegreeGroup=\"G1\" Lecturer=\"b@u.example\"/>" +
		"<Subject Id=\"S1\" DegreeGroup=\"G2\" Lecturer=\"c@u.example\"/>" +
		"<Course Degree=\"D1\" Course=\"1\" Lecturer=\"c@u.example\"/><Course Degree=\"D1\" Course=\"4\" Lecturer=\"b@u.example\"/>" +
		"<Course Degree=\"D2\" Course=\"1\" Lecturer=\"a@u.example\"/><Degree Id=\"D1\" Lecturer=\"a@u.example\"/>" +
		"</Coordinators>";

	/// <summary>
	/// Loads the three documents into the shared singleton and returns it; the assertions that
	/// follow depend on its contents matching these documents.
	/// </summary>
	private static CoordinationData Load()
	{
		CoordinationData.Instance.LoadXml(Degrees, Groups, Coordinators);
		return CoordinationData.Instance;
	}

	[Fact]
	public void EveryReportTypeKeepsItsInfoAndDataThroughXml()
	{
		// One report of each of the five types, with differing authors, course years and numbers,
		// so a field mixed up in parsing shows as a mismatch.
		var reports = new List<Report>
		{
			new SubjectReport("a@u.example", "G1", "S1", 2024),
			new CourseReport("b@u.example", 2, "D1", 2025),
			new DegreeReport("c@u.example", "D2", 2023),
			new CourseCoordinationMeeting("a@u.example", 3, "D1", 2025, 7),
			new DegreeCoordinationMeeting("b@u.example", "D2", 2025, 4),
		};
		foreach (var report in reports)
		{
			// Markup characters, quotes, an ampersand and a non-ASCII letter must come back
			// unchanged, and an empty value must stay present and empty.
			report.Data["text"] = "<b>Tom & \"Jerry\"</b> 'ñ'";
			report.Data["empty"] = "";
		}

		// The ToXml fragments are concatenated inside a Reports root and parsed back in order.
		var parsed = XmlParser.ParseReports("<Reports>" + string.Concat(reports.Select(r => r.ToXml())) + "</Reports>");

		Assert.Equal(reports.Count, parsed.Count);
		for (int i = 0; i < reports.Count; i++)
		{
			Assert.Equal(reports[i].GetType(), parsed[i].GetType());
			Assert.Equal(reports[i].ReportType, parsed[i].ReportType);
			Assert.Equal(reports[i].Author, parsed[i].Author);
			Assert.Equal(reports[i].CourseYear, parsed[i].CourseYear);
			Assert.Equal(reports[i].ReportId(), parsed[i].ReportId());
			Assert.Equal(reports[i].ReportInfoAsXml(), parsed[i].ReportInfoAsXml());
			Assert.Equal(reports[i].Data, parsed[i].Data);
			// A key that was never set reads as null from Data instead of throwing.
			Assert.Null(parsed[i].Data["missing"]);
		}
		var subjectReport = Assert.IsType<SubjectReport>(parsed[0]);
		Assert.Equal(("G1", "S1"), (subjectReport.DegreeGroupId, subjectReport.SubjectCode));
		// Find matches on both group and subject, so the same subject under G2 finds nothing.
		Assert.Same(subjectReport, SubjectReport.Find(parsed, "G1", "S1"));
		Assert.Null(SubjectReport.Find(parsed, "G2", "S1"));
		// An empty string parses to an empty list.
		Assert.Empty(XmlParser.ParseReports(""));
	}

	[Fact]
	public void GradesRecordsKeepTheirFieldsThroughXml()
	{
		// The ampersand in a subject name and a time two seconds before midnight check escaping
		// and that the time of day survives.
		var records = new List<GradesRecord>
		{
			new(new GradesRecord.GradesRecordId("Programación & Lab", "Grado en Informática", 2024), new DateTime(2025, 2, 3, 10, 0, 0), 40, 35, 30),
			new(new GradesRecord.GradesRecordId("Redes", "Grado en Datos", 2023), new DateTime(2024, 7, 1, 23, 59, 58), 12, 10, 9),
		};

		var parsed = XmlParser.ParseGradesRecords(GradesRecord.ToXml(records));

		Assert.Equal(records.Count, parsed.Count);
		for (int i = 0; i < records.Count; i++)
		{
			Assert.Equal((records[i].Id.Subject, records[i].Id.Degree, records[i].Id.Year), (parsed[i].Id.Subject, parsed[i].Id.Degree, parsed[i].Id.Year));
			Assert.Equal((records[i].DateModified, records[i].Enrolled, records[i].Presented, records[i].Passed),
				(parsed[i].DateModified, parsed[i].Enrolled, parsed[i].Presented, parsed[i].Passed));
		}
	}

	[Theory]
	[InlineData(Report.Type.SubjectReport, 11, 30, 12, 1)]
	[InlineData(Report.Type.CourseReport, 12, 14, 12, 15)]
	[InlineData(Report.Type.DegreeReport, 12, 21, 12, 22)]
	public void ReportsAreEditableUntilTheirLastDayOfTheFollowingCourse(Report.Type type, int lastMonth, int lastDay, int closedMonth, int closedDay)
	{
		// Each row selects one report kind's rule; the rows differ only in the last editable day
		// within the following course.
		Func<int, DateTime, bool> canEdit = type switch
		{
			Report.Type.SubjectReport => CanEditSubjectReport,
			Report.Type.CourseReport => CanEditCourseReport,
			_ => CanEditDegreeReport,
		};
		// Traced for course year N: closed on 31 August of N and open from 1 September of N. Still
		// open at 23:00 on 31 August of N+1 and on the row's last day at 18:30. Closed on the
		// row's next day. A course year two years back is already closed.
		Assert.False(canEdit(2024, new DateTime(2024, 8, 31)));
		Assert.True(canEdit(2024, new DateTime(2024, 9, 1)));
		Assert.True(canEdit(2024, new DateTime(2025, 8, 31, 23, 0, 0)));
		Assert.True(canEdit(2024, new DateTime(2025, lastMonth, lastDay, 18, 30, 0)));
		Assert.False(canEdit(2024, new DateTime(2025, closedMonth, closedDay)));
		Assert.False(canEdit(2023, new DateTime(2025, 9, 1)));
	}

	[Fact]
	public void GradesRecordIsOutdatedAfterEachExamPeriodUntilUpdated()
	{
		// Only the modification time varies; the id and counts are fixed.
		GradesRecord Modified(int year, int month, int day) => new(new GradesRecord.GradesRecordId("S", "D", 2024), new DateTime(year, month, day), 1, 1, 1);

		// A null record counts as outdated.
		Assert.True(IsGradesRecordOutdated(null, new DateTime(2025, 3, 1)));
		Assert.False(IsGradesRecordOutdated(Modified(2025, 2, 3), new DateTime(2025, 10, 1)));
		Assert.False(IsGradesRecordOutdated(Modified(2024, 10, 1), new DateTime(2025, 1, 15)));
		// Traced pairs: a record modified late in January is outdated by February. One modified
		// early in February stays current through May but is outdated by late June. A late-June
		// update is current at the end of June and outdated again in July.
		Assert.True(IsGradesRecordOutdated(Modified(2025, 1, 20), new DateTime(2025, 2, 10)));
		Assert.False(IsGradesRecordOutdated(Modified(2025, 2, 3), new DateTime(2025, 5, 10)));
		Assert.True(IsGradesRecordOutdated(Modified(2025, 2, 3), new DateTime(2025, 6, 20)));
		Assert.False(IsGradesRecordOutdated(Modified(2025, 6, 25), new DateTime(2025, 6, 30)));
		Assert.True(IsGradesRecordOutdated(Modified(2025, 6, 25), new DateTime(2025, 7, 10)));
	}

	[Fact]
	public void StatusesFollowReportsRecordsAndDueMonths()
	{
		var data = Load();
		// In the loaded degrees S1 is a first-semester subject and S2 a second-semester one.
		Subject firstSemester = data.SubjectsById["S1"], secondSemester = data.SubjectsById["S2"];
		var reports = new List<Report> { new SubjectReport("a@u.example", "G1", "S1", 2025), new CourseReport("c@u.example", 1, "D1", 2025) };

		// G1 finds its S1 report and is Completed, while G2 has none and is already Due.
		Assert.Equal(Status.Completed, CheckSubjectReportStatus(reports, "G1", firstSemester, 1));
		Assert.Equal(Status.Due, CheckSubjectReportStatus(reports, "G2", firstSemester, 1));
		// S2 has no report, and its status turns from NotYetDue at 4 to Due at 5.
		Assert.Equal(Status.NotYetDue, CheckSubjectReportStatus(reports, "G1", secondSemester, 4));
		Assert.Equal(Status.Due, CheckSubjectReportStatus(reports, "G1", secondSemester, 5));

		var courses = data.CoordinatedCourses;
		Assert.Equal(Status.Completed, CheckCourseReportStatus(reports, courses.Single(c => c.DegreeId == "D1" && c.Course == 1), 2));
		// D2 course 1 has no course report, so it is NotYetDue at 5 and Due at 6. D1 is the only
		// coordinated degree and has no degree report.
		Assert.Equal(Status.NotYetDue, CheckCourseReportStatus(reports, courses.Single(c => c.DegreeId == "D2"), 5));
		Assert.Equal(Status.Due, CheckCourseReportStatus(reports, courses.Single(c => c.DegreeId == "D2"), 6));
		Assert.Equal(Status.Due, CheckDegreeReportStatus(reports, data.CoordinatedDegrees.Single(), 6));

		// The record names S1's subject and D2's degree by their names. D2 belongs to G1, so G1 is
		// Completed, while G2, holding only D3, is Due.
		var records = new List<GradesRecord> { new(new GradesRecord.GradesRecordId("Programación", "Grado en Datos", 2024), new DateTime(2025, 2, 3), 1, 1, 1) };
		Assert.Equal(Status.Completed, CheckSubjectGradesReportsStatus(records, "G1", firstSemester, 3));
		Assert.Equal(Status.Due, CheckSubjectGradesReportsStatus(records, "G2", firstSemester, 3));
		Assert.Equal(Status.NotYetDue, CheckSubjectGradesReportsStatus(records, "G1", secondSemester, 5));
	}

	[Fact]
	public void CoordinationDataAnswersExceptionsAndMeetingAttendants()
	{
		var data = Load();

		// D2 is listed under G1 in the groups document.
		Assert.Equal("G1", data.DegreeGroupIdFromDegree("D2"));
		// The center code attribute comes back as a number.
		Assert.Equal(("GINF", 345), (data.DegreeCode("D1"), data.CenterCode("D1")));
		Assert.Equal(4, data.SubjectCourseInDegreeGroup("G1", "S4"));
		// Degrees come back in document order.
		Assert.Equal(new[] { "D1", "D2", "D3" }, data.DegreesFromSubject("S1").Select(d => d.Id));
		// One guide per lecturer of each subject, in document order: S2 yields two, and subjects
		// without lecturers yield none.
		Assert.Equal(new[] { "D1/S1/a@u.example", "D1/S2/b@u.example", "D1/S2/a@u.example" },
			data.LecturerSubjectGuides.Select(g => $"{g.Degree}/{g.Subject.Id}/{g.LecturerEmail}"));
		// The groups document gives the course-1 coordinator only by email, so the name must come
		// from the lecturer entries of the degrees document.
		Assert.Equal("Bea", data.DegreeGroupsById["G1"].CourseCoordinators[1].Name);

		// S5 is D1's only course-4 subject found in no other degree; D3 has no course-4 subject at
		// all.
		Assert.Equal(new[] { "S5" }, CoordinationExceptions.LastYearDegreeSpecificOptionalSubjects("D1"));
		Assert.Empty(CoordinationExceptions.LastYearDegreeSpecificOptionalSubjects("D3"));
		// S4 appears in both of G1's degrees, while S2 appears only in D1.
		Assert.True(CoordinationExceptions.IsCommonSubject("G1", "S4"));
		Assert.False(CoordinationExceptions.IsCommonSubject("G1", "S2"));
		// Follows the coordinators document: S2 has a G1 entry and none for G2.
		Assert.True(CoordinationExceptions.IsSubjectCoordinatedInDegreeGroup("G1", "S2"));
		Assert.False(CoordinationExceptions.IsSubjectCoordinatedInDegreeGroup("G2", "S2"));

		// D1 course 1 is taught by the lecturers of S1 and S2, each listed once. D1 has no
		// course-2 subjects, so that meeting has no attendants.
		Assert.Equal(new[] { "a@u.example", "b@u.example" }, new CourseCoordinationMeeting("x", 1, "D1", 2025, 1).Attendants());
		Assert.Empty(new CourseCoordinationMeeting("x", 2, "D1", 2025, 1).Attendants());
		// The course 1 coordinator teaches no subject, so only the course 4 one attends.
		Assert.Equal(new[] { "b@u.example" }, new DegreeCoordinationMeeting("x", "D1", 2025, 1).Attendants());
	}

	[Fact]
	public void ChronogramListsThePreviousYearEventsOfEachSubjectOfTheCourse()
	{
		var data = Load();
		var report = new SubjectReport("a@u.example", "G1", "S1", 2024);
		// The event keys end in a running number, and each name pairs with the weeks entry of the
		// same number.
		report.Data["event-name-2-3-1-1"] = "Examen parcial";
		report.Data["event-weeks-2-3-1-1"] = "5-6";
		report.Data["event-name-2-3-1-2"] = "Proyecto";
		report.Data["event-weeks-2-3-1-2"] = "10";
		// The blank third name ends the list, so the fourth event after the gap is never read.
		report.Data["event-name-2-3-1-3"] = " ";
		report.Data["event-name-2-3-1-4"] = "After a gap";
		report.Data["event-weeks-2-3-1-4"] = "12";
		// A G2 report with matching keys must not appear in the chronogram of a G1 course.
		var otherGroup = new SubjectReport("c@u.example", "G2", "S2", 2024);
		otherGroup.Data["event-name-2-3-1-1"] = "Not this group";
		otherGroup.Data["event-weeks-2-3-1-1"] = "1";

		var chronogram = new Chronogram(data.CoordinatedCourses.Single(c => c.DegreeId == "D1" && c.Course == 1), new List<Report> { otherGroup, report });

		// One section per subject of D1 course 1, in document order. S2 has no G1 report, so its
		// section is empty.
		Assert.Equal(new[] { "S1", "S2" }, chronogram.Sections.Select(s => s.Subject.Id));
		Assert.Equal(new[] { "Examen parcial (5-6)", "Proyecto (10)" }, chronogram.Sections[0].Events.Select(e => $"{e.Name} ({e.Weeks})"));
		Assert.Empty(chronogram.Sections[1].Events);
	}

	[Fact]
	public void CommaNumberKeepsAFractionLongerThanAnInt()
	{
		// The fourteen fraction digits exceed the int range, and the parsed value must match to 12
		// decimal places.
		Assert.Equal(3.14159265358979, Numbers.ParseRealNumberWithComma("3,14159265358979"), 12);
	}

	[Fact]
	public void AuthorNamesMatchByTheirLeadingPartsAndABlankNameMatchesNone()
	{
		// A name with a hyphenated surname matches its shorter leading form, while an empty name
		// matches nothing.
		Assert.True(Names.MatchAuthorNames("Pepa Serrano-Campos", "Pepa Serrano"));
		Assert.False(Names.MatchAuthorNames("", "Pepa Serrano"));
	}
}
