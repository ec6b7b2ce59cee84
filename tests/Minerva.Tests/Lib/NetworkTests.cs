/*
 * Exercises the program's network clients end to end: the report, grades, config, document and
 * user calls of Api.Client, release lookup and download, remote logging, font download,
 * coordination data, the timetable client, the translation client, GaurClient, notification mail,
 * logo download and the local redirect listener. Each test builds its own client and gives what it
 * stores a key from Unique, so runs that share the server state don't see each other's rows. The
 * CoordinationData collection keeps these tests from running at the same time as other classes in
 * that collection, because some of them load the shared CoordinationData.Instance.
 */
using System.Net;
using MinervaLib.Common;
using MinervaLib.TorleZa;
using MinervaLib.Utils;
using Xunit;

namespace Minerva.Tests.Lib;

/// <summary>
/// The program's web, mail and download clients against the stand-ins that stubs/setup.sh starts.
/// </summary>
[Collection("CoordinationData")]
public class NetworkTests
{
	/// <summary>
	/// Year under which every report, record, document and coordination item in these tests is
	/// stored and read back.
	/// </summary>
	private const int Year = 2025;
	// What stubs/data holds.
	private const string Lecturer = "jon.larrea@university.example";

	/// <summary>
	/// Prefix followed by the first 12 hex digits of a new GUID, so keys, subjects and names differ
	/// between tests and between runs.
	/// </summary>
	private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..12];

	/// <summary>
	/// Walks up from the test binary's folder until one holds Minerva.sln, so the test must run
	/// from inside the repository tree.
	/// </summary>
	private static string RepoFolder()
	{
		var folder = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(System.IO.Path.Combine(folder.FullName, "Minerva.sln")))
			folder = folder.Parent;
		return folder.FullName;
	}

	/// <summary>
	/// Writes the bytes to a uniquely named .bin file in the temp folder and returns its path, for
	/// the upload calls that take a filename.
	/// </summary>
	private static string TempFile(byte[] content)
	{
		var filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Unique("minerva-") + ".bin");
		File.WriteAllBytes(filename, content);
		return filename;
	}

	/// <summary>
	/// The intruder's add and delete use the author's degree and year but a different author, and
	/// both are ignored: the stored report keeps the first author and comment, no other year sees
	/// it, and only the author's own delete removes it.
	/// </summary>
	[Fact]
	public async Task ReportIsStoredByYearAndOnlyItsAuthorReplacesOrDeletesIt()
	{
		var client = new Api.Client();
		var degree = Unique("D");
		var report = new CourseReport("author@university.example", 2, degree, Year);
		report.Data["comments"] = "first";
		await client.AddReport(report);
		var intruder = new CourseReport("intruder@university.example", 2, degree, Year);
		intruder.Data["comments"] = "second";
		await client.AddReport(intruder);
		await client.DeleteReport(intruder, Year);

		var stored = CourseReport.Find(await client.GetReports(Year), degree, 2);
		Assert.Equal("author@university.example", stored.Author);
		Assert.Equal("first", stored.Data["comments"]);
		Assert.Null(CourseReport.Find(await client.GetReports(Year + 1), degree, 2));

		await client.DeleteReport(report, Year);
		Assert.Null(CourseReport.Find(await client.GetReports(Year), degree, 2));
	}

	[Fact]
	public async Task GradesRecordsAreStoredByYearAndOnlyTheirAuthorReplacesOrDeletesThem()
	{
		var client = new Api.Client();
		var subject = Unique("S");
		var email = Unique("e") + "@university.example";
		// Builds a one-record list whose only varying field is Passed, so the value read back (30
		// or 1) shows which author's upload was kept.
		List<GradesRecord> Records(int passed) =>
			new() { new GradesRecord(new GradesRecord.GradesRecordId(subject, "Grado", Year), new DateTime(2025, 2, 3, 10, 0, 0), 40, 35, passed) };
		await client.AddGradesRecords(Records(30), "author", email, Year);
		await client.AddGradesRecords(Records(1), "intruder", email, Year);
		// Same email, different author name: this delete must leave the author's records in place.
		await client.DeleteGradesRecords("intruder", email, Year);

		Assert.Equal(30, (await client.GetGradesRecords(Year)).Single(r => r.Id.Subject == subject).Passed);
		Assert.DoesNotContain(await client.GetGradesRecords(Year + 1), r => r.Id.Subject == subject);

		await client.DeleteGradesRecords("author", email, Year);
		Assert.DoesNotContain(await client.GetGradesRecords(0), r => r.Id.Subject == subject);
	}

	/// <summary>
	/// Five awaits leave four intervals, so at 50 ms each at least 200 ms must pass; the check
	/// allows 190 ms for timer rounding.
	/// </summary>
	[Fact]
	public async Task QueriesWaitTheMinimumIntervalBetweenThem()
	{
		var watch = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < 5; i++)
			await Api.ApiServer.MinTimeBetweenQueries.Await();
		// 50 ms apart; a few ms of timer rounding allowed.
		Assert.True(watch.ElapsedMilliseconds >= 4 * 50 - 10);
	}

	[Fact]
	public async Task ConfigItemKeepsMarkupCharacters()
	{
		var client = new Api.Client();
		// Mixes escaped entities with a bare ampersand, so the exact equality after the round trip
		// shows the item is neither escaped nor unescaped on the way.
		var content = $"<Announcements><Item Id=\"{Unique("a")}\">Q&amp;A: 3 &lt; 4 &gt; 2 & more</Item></Announcements>";
		await client.AddConfigItem(Api.Client.ConfigItemId.Announcements, content);
		Assert.Equal(content, await client.GetConfigItem(Api.Client.ConfigItemId.Announcements, Year));
	}

	[Fact]
	public async Task ConfigFileAndDocumentAreUploadedAndDownloaded()
	{
		var client = new Api.Client();
		// A GUID plus a zero byte, 255, a line feed and a carriage return, bytes that a text-mode
		// or encoding change in transit would alter.
		var bytes = Guid.NewGuid().ToByteArray().Concat(new byte[] { 0, 255, 10, 13 }).ToArray();
		var filename = TempFile(bytes);
		var key = Unique("k");

		Assert.True(await client.AddConfigFile(key, filename));
		Assert.Equal(bytes, await client.GetConfigFile(key));
		// A key never uploaded gives null rather than an empty array.
		Assert.Null(await client.GetConfigFile(Unique("missing")));

		Assert.True(await client.UpdateDocument(Year, filename, key));
		Assert.Equal(bytes, await client.GetDocument(Year, key));
		// Documents are kept per year, so the same key under the next year has none.
		Assert.Null(await client.GetDocument(Year + 1, key));
	}

	[Fact]
	public async Task UserIsAddedValidatedAndReset()
	{
		var client = new Api.Client();
		var user = Unique("user");
		Assert.False(await client.ValidateUserPassword(user, "pw-1"));
		Assert.True(await client.AddUser(user, "pw-1"));
		Assert.False(await client.AddUser(user, "pw-2"));
		Assert.True(await client.ValidateUserPassword(user, "pw-1"));
		Assert.False(await client.ValidateUserPassword(user, "pw-2"));
		Assert.NotEmpty(client.LastError);
		Assert.True(await client.ResetPassword(user));
		Assert.False(await client.ResetPassword(Unique("nobody")));
	}

	[Fact]
	public async Task LatestReleaseVersionAndFile()
	{
		Assert.Equal(new Version(1, 4, 2), await new Api.Client().GetProgramLastVersion("Minerva"));
		// An unknown program yields version 0.0.0 rather than null.
		Assert.Equal(new Version(0, 0, 0), await new Api.Client().GetProgramLastVersion("Unknown"));

		var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Unique("release-"));
		using var download = new HttpClientDownloadWithProgress(Api.Client.GetDownloadLink("Minerva"), folder);
		long downloaded = 0;
		// Keeps the byte count from the last progress event, so the equality with the file length
		// below shows the final event reports the whole file.
		download.ProgressChanged += (total, bytes, percent) => downloaded = bytes;
		var saved = await download.Download();
		// The saved name comes from the server's answer, not from the download link.
		Assert.Equal(System.IO.Path.Combine(folder, "Minerva-1.4.2-linux.txt"), saved);
		Assert.Equal(new FileInfo(saved).Length, downloaded);
		Assert.True(downloaded > 0);
		// With no Content-Disposition, the file takes the URL's name.
		using var logo = new HttpClientDownloadWithProgress(MinervaLib.Export.ReportPdfExporter.VeldevikAlletoLogoUrl, folder);
		Assert.Equal(System.IO.Path.Combine(folder, "veldevik-alleto-logo.png"), await logo.Download());
	}

	[Fact]
	public async Task LoggerMessageReachesTheServer()
	{
		var message = Unique("log message ");
		Api.Logger.LogWarningMessage("tester", message);
		string log = "";
		// Polls up to 50 times, 100 ms apart (about 5 seconds), since the message may reach the
		// server after LogWarningMessage returns; a failed download counts as an empty log and the
		// loop goes on.
		for (int i = 0; i < 50 && !log.Contains(message); i++)
		{
			await Task.Delay(100);
			var bytes = await MinervaLib.Utils.Http.DownloadFile("https://melbetix.com/gaur-tools/api/get-log-messages.php", null, new CookieContainer(), null, null);
			log = bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes);
		}
		Assert.Contains(message, log);
	}

	[Fact]
	public async Task FontsAreDownloadedIntoTheFontsFolder()
	{
		// Deleting these two files forces DownloadFonts to fetch them, while the files of other
		// fonts may already be present.
		var client = new Api.Client();
		// The PDF tests install and use the text fonts; only fonts no PDF uses are removed here.
		var missing = new[] { MinervaLib.Config.Fonts.Font.Code, MinervaLib.Config.Fonts.Font.SuperboldText };
		Folders.CreateFolderIfDoesntExist(Folders.FontsFolder);
		foreach (var font in missing)
			File.Delete(MinervaLib.Config.Fonts.LocalFontFile(font));
		await MinervaLib.Config.Fonts.DownloadFonts(client);
		foreach (var font in MinervaLib.Config.Fonts.Filenames.Keys)
			Assert.True(File.Exists(Folders.FontsFolder + MinervaLib.Config.Fonts.Filenames[font]));
		foreach (var font in missing)
			Assert.Equal(await client.GetConfigFile(font.ToString()), File.ReadAllBytes(MinervaLib.Config.Fonts.LocalFontFile(font)));
	}

	[Fact]
	public async Task CoordinationDataLoadsTheThreeConfigItems()
	{
		// Load fills the shared singleton, which the following lookups read.
		await CoordinationData.Instance.Load(new Api.Client(), Year);
		var data = CoordinationData.Instance;
		Assert.Equal("GINFOR20", data.DegreeCode("IIG-GII-GA"));
		Assert.Equal(345, data.CenterCode("IIG-GII-GA"));
		Assert.Equal("Jon Larrea", data.LecturerByEmail[Lecturer].Name);
		Assert.Equal("INFMAT", data.DegreeGroupIdFromDegree("IIG-GII-GA"));
		Assert.Contains(data.CoordinatedSubjects, s => s.SubjectId == "26001" && s.DegreeGroupId == "INFMAT" && s.LecturerId == Lecturer);
	}

	[Fact]
	public async Task WebUntisSignsInAndReadsTheTimetable()
	{
		var wrong = new MinervaLib.WebUntis.Client();
		Assert.False(await wrong.Connect("jlarrea", "wrong password"));
		Assert.Equal("Invalid user name and/or password", wrong.ErrorMessage);

		var client = new MinervaLib.WebUntis.Client();
		Assert.True(await client.Connect("jlarrea", "Untis-Larrea-26"));
		var days = await client.GetTimetable(Year);
		// Monday lessons run from 8 September to 22 January, Christmas holidays aside.
		var mondays = days.Where(d => d.Events.Any(e => e.Description.Contains("Cálculo - Grado en Ingeniería Informática"))).ToList();
		Assert.Equal(new DateTime(2025, 9, 8), mondays.First().Date);
		Assert.Equal(new DateTime(2026, 1, 19), mondays.Last().Date);
		// Count, first and last date together pin the weekly lessons, with the holiday weeks
		// skipped.
		Assert.Equal(18, mondays.Count);
		var lesson = mondays[0].Events.Single(e => e.Description.Contains("Cálculo"));
		// The first lesson's start and end are compared as one tuple of hours and minutes.
		Assert.Equal((8, 15, 10, 0), (lesson.StartHour.Hour, lesson.StartHour.Minutes, lesson.EndHour.Hour, lesson.EndHour.Minutes));
	}

	[Fact]
	public async Task EliaTranslatesLongTextInTwoChunks()
	{
		// Chunks hold at least 400 words: 60 sentences of 10 words make two.
		var text = string.Concat(Enumerable.Repeat("Esta es una frase de prueba bastante larga del traductor. ", 60));
		var progress = new List<double>();
		// 600 words with chunks of at least 400 close the first chunk after sentence 40 and leave
		// 200 words for a second; progress is reported before the first chunk and after each one,
		// giving 0, 0.5 and 1.
		var translation = await new MinervaLib.Elia.Client().TranslateString(text, Language.Castellano, Language.Euskera, progress.Add);
		Assert.Equal(new List<double> { 0, 0.5, 1 }, progress);
		// Two chunks give two prefixes, and the 60 occurrences of the sentence show no text was
		// lost or repeated.
		Assert.Equal(2, translation.Split("[eu] ").Length - 1);
		Assert.Equal(60, translation.Split("frase de prueba").Length - 1);
		// Each line break, a blank line's too, reaches the translator as one it keeps.
		Assert.Equal("[eu] Uno.\n[eu] \n[eu] Dos.\n", await new MinervaLib.Elia.Client().TranslateString("Uno.\n\nDos.", Language.Castellano, Language.Euskera));
		// A chunk the translator refuses fails the translation.
		Assert.Null(await new MinervaLib.Elia.Client().TranslateString("Hello.", Language.English, Language.Castellano));
	}

	[Fact]
	public async Task GaurSignsInAndQueriesSubjectGuides()
	{
		var wrong = new MinervaLib.Gaur.GaurClient();
		Assert.False(await wrong.Connect("jlarrea", "wrong password"));
		Assert.StartsWith("Error", wrong.ErrorMessage);
		Assert.Null(await wrong.QuerySubjectGuides("GINFOR20", "26001", 345));

		var client = new MinervaLib.Gaur.GaurClient();
		Assert.True(await client.Connect("jlarrea", "Gaur-Larrea-26"));
		var guide = await client.QuerySubjectGuides("GINFOR20", "26001", 345);
		Assert.Equal(("26001", "Cálculo", 2), (guide.SubjectId, guide.SubjectName, guide.Sections.Count));
		Assert.Null(await client.QuerySubjectGuides("GINFOR20", "26013", 345));
	}

	[Fact]
	public void NotificationIsSentOnce()
	{
		// A unique subject keeps mails from earlier runs out of the match below.
		var subject = Unique("[Minerva] test ");
		var body = "Cuerpo del mensaje " + subject;
		MinervaLib.Email.AutomaticEmails.SendNotification("lecturer@university.example", body, subject);
		// The identical second call must not produce a second mail.
		MinervaLib.Email.AutomaticEmails.SendNotification("lecturer@university.example", body, subject);

		// Reads the saved .eml files under stubs/.mail in the repository and keeps those that
		// contain this subject.
		var mails = Directory.GetFiles(System.IO.Path.Combine(RepoFolder(), "stubs", ".mail"), "*.eml")
			.Where(f => File.ReadAllText(f).Contains(subject)).ToList();
		Assert.Single(mails);
		Assert.Contains(body, File.ReadAllText(mails[0]));
	}

	[Fact]
	public async Task ExportedSubjectReportShowsTheLogo()
	{
		var client = new Api.Client();
		await MinervaLib.Config.Fonts.DownloadFonts(client);
		await CoordinationData.Instance.Load(client, Year);
		var filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Unique("report-") + ".pdf");
		Assert.True(MinervaLib.Export.ReportPdfExporter.Export(new SubjectReport(Lecturer, "INFMAT", "26001", Year), filename));
		// The stand-in's logo is 240 x 80 pixels.
		Assert.Matches(@"/Subtype\s*/Image[^>]*/Width 240\s*/Height 80", System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(filename)));
	}

	[Fact]
	public async Task FileDownloaderSavesTheLogoAndFailsOnMissingFile()
	{
		var folder = System.IO.Path.GetTempPath();
		var target = System.IO.Path.Combine(folder, Unique("logo-") + ".png");
		Assert.True(await FileDownloader.Download(MinervaLib.Export.ReportPdfExporter.VeldevikAlletoLogoUrl, target));
		// The first four bytes must be the PNG signature: 0x89 followed by the letters P, N and G.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(target)[..4]);
		// A URL with nothing behind it makes Download return false.
		Assert.False(await FileDownloader.Download("https://melbetix.com/gaur-tools/img/missing.png", target + ".missing"));
	}

	[Fact]
	public async Task RedirectListenerReceivesOneBrowserRequest()
	{
		var listener = new HttpRedirectListener("Done", "Failed");
		Assert.True(listener.Start());
		using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		// The favicon's answer ends, so the redirect can follow on the same connection.
		Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync($"http://localhost:{listener.Port}/favicon.ico")).StatusCode);
		var answer = await http.PostAsync($"http://localhost:{listener.Port}/callback?code=abc", new StringContent("token=xyz"));
		// Waits up to 5 for the listener to take the callback before its state is read.
		await listener.WaitForResponse(5);
		Assert.True(listener.IsResponded);
		Assert.EndsWith("/callback?code=abc", listener.Url);
		// Response holds the request body, while Url keeps the path and query.
		Assert.Equal("token=xyz", listener.Response);
		Assert.Contains("Done", await answer.Content.ReadAsStringAsync());
	}
}
