/*
 * Exports calendars and subject reports to PDF, signs PDFs with a certificate file or a
 * certificate in the user's store, and parses timetable JSON and splits text into sentence chunks.
 * Export tests first call InstallFonts so the exporter finds text fonts on disk without
 * downloading them. Signing tests build a PDF with MakePdf and a self-signed certificate with
 * MakeCertificate, then AssertSignatureVerifies reads the signed file's /ByteRange and /Contents
 * and verifies the CMS signature with BouncyCastle. Every output goes to a uniquely named temp
 * file.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using MinervaLib.Calendar;
using MinervaLib.Certificates;
using MinervaLib.Common;
using MinervaLib.Config;
using MinervaLib.Export;
using MinervaLib.Gaur;
using MinervaLib.TorleZa;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Minerva.Tests.Lib;

/// <summary>
/// PDF export of calendars and subject reports, PDF signing, and the WebUntis and Elia parsers.
/// </summary>
public class PdfTests
{
	/// <summary>
	/// Serialises the check-then-copy in InstallFonts so concurrent callers don't copy the same
	/// font file at once.
	/// </summary>
	private static readonly object FontsLock = new();

	/// <summary>
	/// Path in the temp folder named with a full GUID, so tests never overwrite each other's
	/// output.
	/// </summary>
	private static string TempPath(string extension) =>
		System.IO.Path.Combine(System.IO.Path.GetTempPath(), "minerva-" + Guid.NewGuid().ToString("N") + extension);

	/// <summary>
	/// Puts Debian's DejaVu fonts where Fonts.DownloadFonts leaves the downloaded ones.
	/// </summary>
	private static void InstallFonts()
	{
		lock (FontsLock)
		{
			Folders.CreateFolderIfDoesntExist(Folders.FontsFolder);
			var sources = new Dictionary<Fonts.Font, string>
			{
				{ Fonts.Font.Text, "DejaVuSans.ttf" },
				{ Fonts.Font.BoldText, "DejaVuSans-Bold.ttf" },
				{ Fonts.Font.ItalicText, "DejaVuSans-Oblique.ttf" },
			};
			foreach (var (font, file) in sources)
			{
				// Copies only missing files, so fonts already placed there, downloaded or copied
				// earlier, are kept; the source files must exist at that system path.
				if (!File.Exists(Fonts.LocalFontFile(font)))
					File.Copy("/usr/share/fonts/truetype/dejavu/" + file, Fonts.LocalFontFile(font)!, true);
			}
		}
	}

	/// <summary>
	/// Flattens the outline tree depth first, each title coming before the titles of its children.
	/// </summary>
	private static IEnumerable<string> OutlineTitles(PdfSharp.Pdf.PdfOutlineCollection outlines) =>
		outlines.SelectMany(outline => OutlineTitles(outline.Outlines).Prepend(outline.Title));

	/// <summary>
	/// Opens in Import mode only to count pages.
	/// </summary>
	private static int PageCount(string pdf) =>
		PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount;

	/// <summary>
	/// One day holding one event from the given start to the given end time.
	/// </summary>
	private static AgendaDay Day(DateTime date, int startHour, int startMinutes, int endHour, int endMinutes, string description) =>
		new AgendaDay
		{
			Date = date,
			Events = { new AgendaEvent { StartHour = new AgendaHourMinutes(startHour, startMinutes), EndHour = new AgendaHourMinutes(endHour, endMinutes), Description = description } }
		};

	[Fact]
	public void CalendarHasOnePageForEachWeekWithEvents()
	{
		InstallFonts();
		// Events fall on days 0 and 1 of the first week and on day 18 of the third; the second
		// week has none, so the 21-day range gives 2 pages, not 3.
		var monday = new DateTime(2025, 9, 15);
		var timetable = new List<AgendaDay>
		{
			// Overlapping lessons on two days make cells that span several rows.
			Day(monday, 8, 0, 10, 0, "Teoría"),
			Day(monday.AddDays(1), 9, 0, 11, 0, "Prácticas"),
			Day(monday.AddDays(18), 12, 0, 13, 30, "Tutorías"),
		};
		var pdf = TempPath(".pdf");

		Assert.True(CalendarPdfExporter.Export(pdf, timetable, monday, monday.AddDays(21), "lecturer@university.example"));
		Assert.Equal(2, PageCount(pdf));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void SubjectReportIsExportedWhetherOrNotItHoldsEveryKey(bool complete)
	{
		InstallFonts();
		var report = new SubjectReport("lecturer@university.example", "G1", "26001", 2025);
		report.Data["subject-eval-number-1"] = "60";
		report.Data["fullfillment-degree"] = nameof(FullfillmentDegree.High);
		report.Data["event-name-2-3-1-1"] = "Examen {parcial}";
		report.Data["event-weeks-2-3-1-1"] = "5-6";
		if (complete)
		{
			// Fills the evaluation numbers 2 to 9, which with number 1 makes nine.
			for (int i = 2; i <= 9; i++)
				report.Data[$"subject-eval-number-{i}"] = "5";
			foreach (var key in new[] { "fulfillment-degree-text", "coordination-changes-lecturers", "coordination-changes-horizontal",
				"coordination-changes-vertical", "evaluation-analysis", "attendance-percentage", "attendance-analysis", "results-analysis",
				"textarea-2-1-1", "textarea-2-1-2", "textarea-2-1-3", "textarea-2-1-4", "textarea-2-2" })
				report.Data[key] = "Primera línea.\nSegunda línea.";
		}
		var pdf = TempPath(".pdf");

		Assert.True(ReportPdfExporter.Export(report, pdf));
		Assert.True(PageCount(pdf) >= 1);
		var titles = OutlineTitles(PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Outlines).ToList();
		// Exactly one outline entry has this title and at least one ends with " Otros", in both
		// cases.
		Assert.Single(titles, title => title.EndsWith(" Programa / Orden de temas / Contenidos"));
		Assert.Contains(titles, title => title.EndsWith(" Otros"));
		// Export returns false when given a CourseReport instead of a SubjectReport.
		Assert.False(ReportPdfExporter.Export(new CourseReport("lecturer@university.example", 2, "D1", 2025), TempPath(".pdf")));
	}

	/// <summary>
	/// A one-paragraph PDF saved to a temp file, used as the input to both signing tests.
	/// </summary>
	private static string MakePdf()
	{
		InstallFonts();
		var pdf = new MinervaLib.PdfDocument(useAutoNumbering: false);
		pdf.StartParagraph();
		pdf.AddTextToLastParagraph("Documento a firmar");
		var filename = TempPath(".pdf");
		pdf.Save(filename);
		return filename;
	}

	/// <summary>
	/// PdfSigner takes the friendly name from the CN, and only from subjects holding eight digits and a letter.
	/// </summary>
	private static X509Certificate2 MakeCertificate(string commonName)
	{
		using var rsa = RSA.Create(2048);
		// The serial number holds eight digits and a letter, which the signer needs in order to
		// take the CN as the friendly name.
		var request = new CertificateRequest($"CN={commonName}, SERIALNUMBER=12345678Z, C=ES", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		// Valid from one day before now, so small clock differences don't make the certificate not
		// yet valid.
		using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
		// Reloading from PFX gives a certificate that owns its private key after rsa and the
		// temporary certificate are disposed, and Exportable lets callers export it again as PFX.
		return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx, "secret"), "secret", X509KeyStorageFlags.Exportable);
	}

	/// <summary>
	/// Checks the CMS signature in /Contents over the bytes /ByteRange names, which must reach the end of the file.
	/// </summary>
	private static void AssertSignatureVerifies(string signedPdf)
	{
		byte[] bytes = File.ReadAllBytes(signedPdf);
		string text = Encoding.Latin1.GetString(bytes);
		var match = Regex.Match(text, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]");
		Assert.True(match.Success);
		// ByteRange [a b c d] names the signed parts [a, a+b) and [c, c+d); for [0 100 16486 500]
		// the file must be 16986 bytes and the hex signature fills bytes 100 to 16485.
		int[] range = Enumerable.Range(1, 4).Select(i => int.Parse(match.Groups[i].Value)).ToArray();
		Assert.Equal(bytes.Length, range[2] + range[3]);

		byte[] signedBytes = bytes[range[0]..(range[0] + range[1])].Concat(bytes[range[2]..(range[2] + range[3])]).ToArray();
		// The gap between the two ranges is the hex string with its angle brackets.
		byte[] signature = Convert.FromHexString(text[(range[0] + range[1])..range[2]].Trim('<', '>'));
		// The hex string is padded with zeros after the signature's DER object.
		var contentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(new Org.BouncyCastle.Asn1.Asn1InputStream(signature).ReadObject());
		var cms = new CmsSignedData(new CmsProcessableByteArray(signedBytes), contentInfo);
		var signer = cms.GetSignerInfos().GetSigners().Single();
		// Verifies against the certificate in the CMS whose id matches the one signer.
		Assert.True(signer.Verify(cms.GetCertificates().EnumerateMatches(signer.SignerID).Single()));
	}

	[Fact]
	public void SignWithCertFileSignsAndRefusesAWrongPassword()
	{
		var pdf = MakePdf();
		var pfx = TempPath(".pfx");
		using (var certificate = MakeCertificate("Ane Lecturer"))
			File.WriteAllBytes(pfx, certificate.Export(X509ContentType.Pfx, "secret"));
		var signed = TempPath(".pdf");
		var signer = new PdfSigner();

		Assert.True(signer.SignWithCertFile(pdf, signed, pfx, "secret", 1, 0.1, 0.1, 0.3, 0.1));
		AssertSignatureVerifies(signed);
		// The same inputs with the wrong PFX password make the signing return false.
		Assert.False(signer.SignWithCertFile(pdf, TempPath(".pdf"), pfx, "wrong", 1, 0.1, 0.1, 0.3, 0.1));
	}

	[Fact]
	public void SignWithSmartCardUsesTheStoreCertificateWithThatName()
	{
		var pdf = MakePdf();
		// A random suffix keeps this certificate's name unique in the user's store, so the name
		// lookup finds only it.
		string name = "Ane Lecturer " + Guid.NewGuid().ToString("N")[..8];
		using var certificate = MakeCertificate(name);
		using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
		store.Open(OpenFlags.ReadWrite);
		store.Add(certificate);
		try
		{
			var signer = new PdfSigner();
			var signed = TempPath(".pdf");

			Assert.True(signer.SignWithSmartCard(pdf, signed, name, 1, 0.5, 0.9, 0.4, 0.1));
			AssertSignatureVerifies(signed);
			// A name no certificate carries fails, with the error text checked below.
			Assert.False(signer.SignWithSmartCard(pdf, TempPath(".pdf"), name + " X", 1, 0.5, 0.9, 0.4, 0.1));
			Assert.Equal("Not found selected certificate", signer.LastError);
		}
		finally
		{
			// Runs even when an assertion fails, so the test certificate doesn't stay in the
			// user's store.
			store.Remove(certificate);
		}
	}

	[Fact]
	public void WebUntisWeekGivesOneDayForEachDateInOrder()
	{
		const string json = """
			{"data":{"result":{"data":{"elementPeriods":{"41":[
			{"date":20250916,"startTime":900,"endTime":1050,"lessonText":"Prácticas","elements":[{"type":2,"id":7}]},
			{"date":20250915,"startTime":1100,"endTime":1230,"lessonText":"Tutorías","elements":[]},
			{"date":20250915,"startTime":815,"endTime":1000,"lessonText":"Teoría","elements":[{"type":2,"id":7}]}]}}}}}
			""";

		var days = MinervaLib.WebUntis.JsonParser.ParseLecturersTimetableWeek(json)!;

		Assert.Equal(new[] { new DateTime(2025, 9, 15), new DateTime(2025, 9, 16) }, days.Select(d => d.Date));
		Assert.Equal(new[] { "08:15-10:00 Teoría", "11:00-12:30 Tutorías" }, days[0].Events.Select(e => $"{e.StartHour}-{e.EndHour} {e.Description}"));
		Assert.Equal("09:00", days[1].Events.Single().StartHour.ToString());
		// Input that isn't JSON gives null instead of throwing.
		Assert.Null(MinervaLib.WebUntis.JsonParser.ParseLecturersTimetableWeek("<html>Session expired</html>"));
	}

	[Theory]
	[InlineData("A b. C d.", 2, new[] { "A b.", " C d." })]
	[InlineData("One two.\nThree four five.\n\nSix", 3, new[] { "One two.\nThree four five.\n\n", "Six" })]
	[InlineData("Uno dos tres", 1, new[] { "Uno dos tres" })]
	public void SplitBySentencesCutsAfterSentenceEndsOnceEnoughWords(string source, int minWords, string[] expected)
	{
		var chunks = MinervaLib.Elia.Utils.SplitBySentences(source, minWords);

		Assert.Equal(expected, chunks);
		// Joining the chunks must give back the source exactly, so no character is dropped or
		// added.
		Assert.Equal(source, string.Concat(chunks));
	}
}
