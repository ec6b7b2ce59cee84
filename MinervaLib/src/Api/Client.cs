/*
 * Wraps an HTTP service that stores shared grades records, reports, log messages, configuration
 * items and files, documents and user accounts, and also asks for the latest released program
 * version. Most methods follow the same path: build a GET or form POST through
 * MinervaLib.Utils.Http with this instance's cookie container, wait for a slot on the program-wide
 * ApiServer.MinTimeBetweenQueries, send it through the one HttpClient, then read the body as text
 * or bytes. The text is parsed by XmlParser, checked for an "Ok." prefix, or parsed as a Version.
 * Errors show up in different ways: the plain add, get and delete calls let exceptions escape,
 * while the others catch them, write LastError and return false or null. ForceHttpUse is static,
 * so it affects every instance whose calls go through FullApiUri.
 */
using MinervaLib.TorleZa;
using MinervaLib.Utils;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Api
{
	/// <summary>
	/// Wrapper class for the API published to control reports and grades records
	/// shared between users of the app (such as students in the same class).
	/// </summary>
	public class Client
	{
		/// <summary>
		/// Used only when the requested year is 0, to fetch records of all years.
		/// </summary>
		private const string ApiQueryAllGradesRecords = "https://melbetix.com/gaur-tools/api/get-grades.php";
		/// <summary>
		/// The {0} placeholder gets the year from string.Format, so year 2023 produces a query
		/// ending in "?year=2023".
		/// </summary>
		private const string ApiQueryGradesRecords = "https://melbetix.com/gaur-tools/api/get-grades.php?year={0}";
		private const string ApiAddGradesRecords = "https://melbetix.com/gaur-tools/api/add-grade.php";
		private const string ApiDeleteGradesRecords = "https://melbetix.com/gaur-tools/api/delete-grade.php";

		/// <summary>
		/// Retrieve defined reports. If year is 0, all reports are returned regardless of year.
		/// </summary>
		private const string ApiQueryAllReports = "https://melbetix.com/gaur-tools/api/get-reports.php";

		/// <summary>
		/// Retrieve defined reports for particular year.
		/// </summary>
		private const string ApiQueryReports = "https://melbetix.com/gaur-tools/api/get-reports.php?year={0}";

		/// <summary>
		/// Add/Update a report. The report contains the the year to which it belongs.
		/// </summary>
		private const string ApiAddReport = "https://melbetix.com/gaur-tools/api/add-report.php";

		/// <summary>
		/// Delete a report corresponding to a particular year.
		/// </summary>
		private const string ApiDeleteReport = "https://melbetix.com/gaur-tools/api/delete-report.php";
		private const string ApiAddLogEntry = "https://melbetix.com/gaur-tools/api/add-log-message.php";
		private const string ApiGetLogEntries = "https://melbetix.com/gaur-tools/api/get-log-messages.php";

		/// <summary>
		/// Update/Retrieve configuration items.
		/// </summary>
		private const string ApiAddConfigItem = "https://melbetix.com/gaur-tools/api/add-config-item.php";
		
		private const string ApiGetConfigItem = "https://melbetix.com/gaur-tools/api/get-config-item.php";

		// This is used to add several custom configuration files to be used by the software system.
		private const string ApiAddConfigData = "https://melbetix.com/gaur-tools/api/add-config-data.php";

		private const string ApiGetConfigData = "https://melbetix.com/gaur-tools/api/get-config-data.php";

		/// <summary>
		/// Names of the form fields and query keys. Each method posts only the subset it needs.
		/// </summary>
		public const string QueryParameterUser = "user";
		public const string QueryParameterEmail = "email";
		public const string QueryParameterPassword = "password";
		public const string QueryParameterLdapUser = "ldap";
		public const string QueryParameterYear = "year";
		public const string QueryParameterXml = "xml";
		public const string QueryParameterReportId = "reportId";
		public const string QueryParameterType = "type";
		public const string QueryParameterMessage = "message";
		public const string QueryParameterSource = "source";
		public const string QueryParameterId = "id";
		public const string QueryParameterContent = "content";
		public const string QueryParameterDataKey = "dataKey";
		public const string QueryParameterDataValue = "dataValue";
		public const string QueryParameterFileName = "filename";

		/// <summary>
		/// The same container goes to the handler and to every request builder, so cookies set by
		/// one response are sent with later requests from this instance.
		/// </summary>
		private CookieContainer m_cookies;
		private HttpClient m_client;

		/// <summary>
		/// ToString(ConfigItemId) maps these members to the keys sent to the server.
		/// NextYearDegreeSubjectLecturerInfo and Announcements have no constant and are sent under
		/// their member names.
		/// </summary>
		public enum ConfigItemId
		{
			DegreeSubjectLecturerInfo,
			AdditionalLecturers,
			NextYearDegreeSubjectLecturerInfo,
			CoordinationDegreeGroups,
			Coordinators,
			Exams,
			SchoolCalendar,
			Announcements,
		}

		private const string ItemIdDegreeSubjectLecturerInfo = "DegreeSubjectLecturerInfo";
		private const string ItemIdAdditionalLecturers = "AdditionalLecturers";
		private const string ItemIdCoordinationDegreeGroups = "CoordinationDegreeGroups";
		private const string ItemIdCoordinators = "Coordinators";
		private const string ItemIdExams = "Exams";
		/// <summary>
		/// The key sent for SchoolCalendar differs from the member name, so the enum name can't be
		/// used as the key here.
		/// </summary>
		private const string ItemIdSchoolCalendar = "SchoolCalendarV2";

		/// <summary>
		/// Only failures set this, and success never clears it, so after a later successful call it
		/// may still hold an older error.
		/// </summary>
		public string LastError { get; private set; }

		public Client()
		{
			m_cookies = new CookieContainer();
			// With redirects off, a redirect response is read as the result and not followed. GZip
			// and Deflate bodies are decompressed before any ReadAs call sees them.
			var handler = new HttpClientHandler
			{
				AllowAutoRedirect = false,
				CookieContainer = m_cookies,
				AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
			};
			m_client = new HttpClient(handler);
		}

		/// <summary>
		/// A static switch: setting it once changes the scheme for all instances and all later
		/// calls.
		/// </summary>
		public static bool ForceHttpUse { get; set; }

		private static string FullApiUri(string apiUri)
		{
			return ForceHttpUse ? apiUri.Replace("https://", "http://") : apiUri;
		}

		public async Task<List<GradesRecord>> GetGradesRecords(int year)
		{
			// A year of 0 selects the unfiltered query; any other value, including a negative one,
			// is formatted into the query string.
			var apiUrl = year == 0 ? FullApiUri(ApiQueryAllGradesRecords) : FullApiUri(string.Format(ApiQueryGradesRecords, year));
			var request = MinervaLib.Utils.Http.CreateGetRequest(apiUrl, m_cookies);
			// The wait comes before the send, so each call here reserves the next 50 ms slot that
			// all clients in the program share.
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			var responseString = await result.Content.ReadAsStringAsync();
			// The status code is not checked, so an error page body also goes to the parser.
			return XmlParser.ParseGradesRecords(responseString);
		}

		public async Task AddGradesRecords(List<GradesRecord> gradesRecords, string user, string email, int year)
		{
			// A null list returns before any request, so no query slot is used.
			if (gradesRecords == null) return;
			var apiUri = FullApiUri(ApiAddGradesRecords);
			// A year of 0 becomes the previous calendar year by local time: a call made during
			// 2025 posts "2024".
			var postParameters = new Dictionary<string, string>
			{
				{ QueryParameterUser, user },
				{ QueryParameterEmail, email },
				{ QueryParameterYear, year != 0 ? year.ToString() : (DateTime.Now.Year - 1).ToString() },
				{ QueryParameterXml, GradesRecord.ToXml(gradesRecords) }
			};
			var request = MinervaLib.Utils.Http.CreatePostRequest(apiUri, postParameters, m_cookies);
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			// The body is read and discarded, so a refusal from the server goes unnoticed unless
			// sending throws.
			_ = await result.Content.ReadAsStringAsync();
		}

		/// <summary>
		/// Request deletion of grades records. The operation will fail if the provided user is not the author.
		/// </summary>
		public async Task DeleteGradesRecords(string user, string email, int year)
		{
			// Unlike AddGradesRecords, the year is posted as given, 0 included.
			var apiUri = FullApiUri(ApiDeleteGradesRecords);
			var postParameters = new Dictionary<string, string>
			{
				{ QueryParameterUser, user },
				{ QueryParameterEmail, email },
				{ QueryParameterYear, year.ToString() }
			};
			var request = MinervaLib.Utils.Http.CreatePostRequest(apiUri, postParameters, m_cookies);
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			_ = await result.Content.ReadAsStringAsync();
		}

		public async Task<List<Report>> GetReports(int year)
		{
			// Chooses the query the same way GetGradesRecords does: 0 means all years.
			var apiUrl = year == 0 ? FullApiUri(ApiQueryAllReports) : FullApiUri(string.Format(ApiQueryReports, year));
			var request = MinervaLib.Utils.Http.CreateGetRequest(apiUrl, m_cookies);
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			var responseString = await result.Content.ReadAsStringAsync();
			return XmlParser.ParseReports(responseString);
		}

		/// <summary>
		/// Add a new report or override the one identified with the reportId. The operation will fail if the provided
		/// user is not the one who already created a report with the same reportId.
		/// </summary>
		public async Task AddReport(Report report)
		{
			// A null report returns without sending anything.
			if (report == null) return;
			var apiUri = FullApiUri(ApiAddReport);
			// The author, year, report id and type string come from the report itself, so the
			// server can tell which report to add or replace.
			var postParameters = new Dictionary<string, string>
			{
				{ QueryParameterUser, report.Author },
				{ QueryParameterYear, report.CourseYear.ToString() },
				{ QueryParameterReportId, report.ReportId() },
				{ QueryParameterType, Report.TypeAsString(report.ReportType) },
				{ QueryParameterXml, report.ToXml() }
			};
			var request = MinervaLib.Utils.Http.CreatePostRequest(apiUri, postParameters, m_cookies);
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			_ = await result.Content.ReadAsStringAsync();
		}

		/// <summary>
		/// Requests to delete a report. The operation will fail if another user than the original author attempts to do so.
		/// </summary>
		public async Task DeleteReport(Report report, int year)
		{
			if (report == null) return;
			var apiUri = FullApiUri(ApiDeleteReport);
			var postParameters = new Dictionary<string, string>
			{
				{ QueryParameterUser, report.Author },
				{ QueryParameterYear, report.CourseYear.ToString() },
				{ QueryParameterReportId, report.ReportId() },
				{ QueryParameterType, Report.TypeAsString(report.ReportType) }
			};
			var request = MinervaLib.Utils.Http.CreatePostRequest(apiUri, postParameters, m_cookies);
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			_ = await result.Content.ReadAsStringAsync();
		}

		public async Task AddLogMessage(string messageType, string source, string message)
		{
			var apiUri = FullApiUri(ApiAddLogEntry);
			var postParameters = new Dictionary<string, string>
			{
				{ QueryParameterType, messageType },
				{ QueryParameterSource, source },
				{ QueryParameterMessage, message }
			};
			var request = MinervaLib.Utils.Http.CreatePostRequest(apiUri, postParameters, m_cookies);
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			_ = await result.Content.ReadAsStringAsync();
		}

		private string ToString(ConfigItemId itemId)
		{
			// Members without a dedicated constant fall back to their enum name, so a new member
			// is sent under its own name unless a case is added here.
			return itemId switch
			{
				ConfigItemId.DegreeSubjectLecturerInfo => ItemIdDegreeSubjectLecturerInfo,
				ConfigItemId.AdditionalLecturers => ItemIdAdditionalLecturers,
				ConfigItemId.CoordinationDegreeGroups => ItemIdCoordinationDegreeGroups,
				ConfigItemId.Coordinators => ItemIdCoordinators,
				ConfigItemId.Exams => ItemIdExams,
				ConfigItemId.SchoolCalendar => ItemIdSchoolCalendar,
				_ => itemId.ToString()
			};
		}

		public async Task<string> GetConfigItem(ConfigItemId itemId, int courseYear)
		{
			var postParameters = new Dictionary<string, string>
			{
				{ QueryParameterId, ToString(itemId) },
				{ QueryParameterYear, courseYear.ToString() }
			};
			// The constant is used without FullApiUri, so ForceHttpUse has no effect on this call.
			var apiUri = ApiGetConfigItem;
			// The form body is encoded as UTF-8, unlike the calls that use the builder's default.
			var request = MinervaLib.Utils.Http.CreatePostRequest(apiUri, postParameters, m_cookies, Encoding.UTF8);
			await ApiServer.MinTimeBetweenQueries.Await();
			var response = await m_client.SendAsync(request);
			var result = await response.Content.ReadAsStringAsync();
			// HTML entities in the reply are decoded before returning, so "&amp;" comes back as
			// "&".
			return WebUtility.HtmlDecode(result);
		}

		public async Task AddConfigItem(ConfigItemId itemId, string xmlContent)
        {
			var postParameters = new Dictionary<string, string>();
			// No year is posted, unlike GetConfigItem, which sends the course year.
			postParameters[QueryParameterId] = ToString(itemId);
			postParameters[QueryParameterContent] = xmlContent;
			var apiUri = FullApiUri(ApiAddConfigItem);
			var request = MinervaLib.Utils.Http.CreatePostRequest(apiUri, postParameters, m_cookies);
			await ApiServer.MinTimeBetweenQueries.Await();
			var result = await m_client.SendAsync(request);
			_ = await result.Content.ReadAsStringAsync();
		}

		/// <summary>
		/// Makes at most two attempts. Only an HttpRequestException on the first attempt leads to a
		/// retry; any other exception, or any failure of the retry, returns null with LastError
		/// set.
		/// </summary>
		private async Task<string> SendPostQueryAndRetryIfFailed(string targetApiUri, Dictionary<string, string> postParameters)
        {
			string responseString = null;
			try
			{
				var request = MinervaLib.Utils.Http.CreatePostRequest(targetApiUri, postParameters, m_cookies);
				await ApiServer.MinTimeBetweenQueries.Await();
				var result = await m_client.SendAsync(request);
				responseString = await result.Content.ReadAsStringAsync();
			}
			catch (HttpRequestException e)
			{
				// Retry to mask minor Html Request errors.
				try
				{
					// This keeps the first error in LastError even when the retry succeeds.
					LastError = e.ToString();
					// The request is built again because HttpClient does not send the same
					// HttpRequestMessage twice. The retry also waits for a fresh query slot.
					var request = MinervaLib.Utils.Http.CreatePostRequest(targetApiUri, postParameters, m_cookies);
					await ApiServer.MinTimeBetweenQueries.Await();
					var result = await m_client.SendAsync(request);
					responseString = await result.Content.ReadAsStringAsync();
				}
				catch (Exception ex)
				{
					LastError = ex.ToString();
					return null;
				}
			}
			catch (Exception e)
			{
				LastError = e.ToString();
				return null;
			}
			return responseString;
		}

		public async Task<bool> AddConfigFile(string dataKey, string filename, bool bypassMaxFileSize = false)
		{
			try
			{
				// A missing file returns false without touching LastError.
				if (!File.Exists(filename))
					return false;
				var postParameters = new Dictionary<string, string>
				{
					{ QueryParameterDataKey, dataKey },
					{ QueryParameterFileName, CrossPlatform.GetFileName(filename) }
				};
				// No cookie container is passed to this builder, but cookies still flow through
				// the handler's container when PostAsync sends the request.
				var request = MinervaLib.Utils.Http.CreateUploadFileRequest(filename, postParameters);
				var response = await m_client.PostAsync(FullApiUri(ApiAddConfigData), request);
				var responseString = await response.Content.ReadAsStringAsync();
				// Success means the body starts with "Ok."; any other body is kept in LastError
				// for the caller.
				if (responseString != null && responseString.StartsWith("Ok."))
					return true;
				else
				{
					LastError = responseString;
					return false;
				}
			}
			catch (Exception e)
			{
				// An exception is only written to the console; LastError keeps its previous value.
				Console.WriteLine($"Unhandled exception uploading config file {filename}: {e}");
			}
			return false;
		}
		
		// Download a custom configuration file.
		public async Task<byte[]> GetConfigFile(string dataKey)
		{
			try
			{
				var postParameters = new Dictionary<string, string>
				{
					{ QueryParameterDataKey, dataKey }
				};
				var request = MinervaLib.Utils.Http.CreatePostRequest(FullApiUri(ApiGetConfigData), postParameters, m_cookies);
				await ApiServer.MinTimeBetweenQueries.Await();
				var response = await m_client.SendAsync(request);
				// Any 2xx status returns the raw bytes. Other statuses return null and leave
				// LastError as it was.
				if (response.IsSuccessStatusCode)
					return await response.Content.ReadAsByteArrayAsync();
			}
			catch (Exception)
			{
				LastError = "Error querying config file " + dataKey;
			}
			return null;
		}
		
		// Construct a URL that points to the right program version and platform.
		// There is no API request being submitted to the server.
		public static string GetDownloadLink(string program)
        {
            string platform;
            // macOS is checked first, then Linux; any other system, including an unrecognised one,
            // gets "windows". For program "X" on Linux the link ends in
            // "?program=X&platform=linux".
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                platform = "mac";
            else if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                platform = "linux";
            else
                platform = "windows";
            // The program name is appended without escaping, so characters such as '&' would split
            // the query.
            string url = "https://melbetix.com/releases/latest.php?program=" + program;
            if (platform != null)
                url += "&platform=" + platform;
            return url;
        }

        private const string ApiGetLatestVersion = "https://melbetix.com/releases/latest-version.php";
		private const string ApiGetLatest = "https://melbetix.com/releases/latest.php";
		private const string QueryParameterProgram = "program";
		private const string QueryParameterPlatform = "platform";
		/// <summary>
		/// Each check runs on its own, so a later match would overwrite an earlier one. If none
		/// matches, no platform key is added.
		/// </summary>
		private void AddPlatformParameter(ref Dictionary<string, string> postParameters)
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				postParameters[QueryParameterPlatform] = "windows";
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
				postParameters[QueryParameterPlatform] = "mac";
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
				postParameters[QueryParameterPlatform] = "linux";
		}

		public async Task<Version> GetProgramLastVersion(string programId)
		{
			var postParameters = new Dictionary<string, string>
			{
				{ QueryParameterProgram, programId }
			};
			var apiUri = ApiGetLatestVersion;
			AddPlatformParameter(ref postParameters);
			// Goes through the retrying sender, so one transient HttpRequestException does not
			// lose the version check.
			var responseString = await SendPostQueryAndRetryIfFailed(apiUri, postParameters);
			// A null or unparseable reply gives 0.0.0: a body of "1.4.2" yields 1.4.2, and an
			// error text yields 0.0.0. Callers can compare against 0.0.0 to treat the reply as
			// unknown.
			if (responseString != null && Version.TryParse(responseString, out var version))
				return version;
			return new Version(0, 0, 0);
		}

		private const string ApiUrlUpdateDocument = "https://melbetix.com/gaur-tools/api/add-document.php";
		private const string ApiUrlGetDocument = "https://melbetix.com/gaur-tools/api/get-document.php";

		/// <summary>
		/// Uploads the file under the given year and data key. Success and failure are reported the
		/// same way as in AddConfigFile.
		/// </summary>
		public async Task<bool> UpdateDocument(int year, string filename, string dataKey = "Reports")
		{
			try
			{
				if (!File.Exists(filename))
					return false;
				var postParameters = new Dictionary<string, string>
				{
					{ QueryParameterYear, year.ToString() },
					{ QueryParameterFileName, CrossPlatform.GetFileName(filename) },
					{ QueryParameterDataKey, dataKey }
				};
				var request = MinervaLib.Utils.Http.CreateUploadFileRequest(filename, postParameters);
				await ApiServer.MinTimeBetweenQueries.Await();
				// The address is used without FullApiUri, so ForceHttpUse does not apply here.
				var response = await m_client.PostAsync(ApiUrlUpdateDocument, request);
				var responseString = await response.Content.ReadAsStringAsync();
				if (IsSuccess(responseString))
					return true;
				else
				{
					LastError = responseString;
					return false;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine($"Unhandled exception using MelbetixAPI: {e}");
			}
			return false;
		}
		/// <summary>
		/// A null body or any other prefix counts as failure.
		/// </summary>
		private bool IsSuccess(string responseString) => responseString != null && responseString.StartsWith("Ok.");

		public async Task<byte[]> GetDocument(int year, string dataKey = "Reports")
		{

			try
			{
				var postParameters = new Dictionary<string, string>
				{
					{ QueryParameterYear, year.ToString() },
					{ QueryParameterDataKey, dataKey }
				};
				var request = MinervaLib.Utils.Http.CreatePostRequest(ApiUrlGetDocument, postParameters, m_cookies);
				await ApiServer.MinTimeBetweenQueries.Await();
				var response = await m_client.SendAsync(request);
				// Only status 200 is accepted, so other 2xx replies such as 204 return null,
				// unlike GetConfigFile, which accepts any success code.
				if (response.StatusCode == HttpStatusCode.OK)
					return await response.Content.ReadAsByteArrayAsync();
			}
			catch (Exception e)
			{
				Console.WriteLine($"Unhandled exception using MelbetixAPI: {e}");
			}
			return null;
		}

		private const string ApiValidatePassword = "https://melbetix.com/gaur-tools/api/validate-password.php";
		private const string ApiAddUser = "https://melbetix.com/gaur-tools/api/add-user.php";
		private const string ApiResetPassword = "https://melbetix.com/gaur-tools/api/reset-password.php";

		/// <summary>
		/// Attempt to validate that the user is registered and has the right to access the system.
		/// </summary>
		public async Task<bool> ValidateUserPassword(string userId, string password)
		{
			try
			{
				// The user id and password are posted as UTF-8 form fields. This request is sent
				// without waiting for the shared query interval.
				var request = MinervaLib.Utils.Http.CreatePostRequest(
					ApiValidatePassword,
					new Dictionary<string, string>
					{{ QueryParameterUser, userId }, { QueryParameterPassword, password }},
					m_cookies,
					Encoding.UTF8);
				var response = await m_client.SendAsync(request);
				var responseString = await response.Content.ReadAsStringAsync();
				// Any reply not starting with "Ok." is stored in LastError so it can be shown to
				// the user.
				if (responseString.StartsWith("Ok."))
					return true;
				else
				{
					LastError = responseString;
					return false;
				}
			}
			catch
			{
				// The bare catch replaces any exception with a fixed message, so the original
				// exception details are lost.
				LastError = "Error validating Minerva user";
				return false;
			}
		}

		/// <summary>
		/// Attempt to register a new user with the given password.
		/// </summary>
		public async Task<bool> AddUser(string userId, string password)
		{
			try
			{
				// Built the same way as ValidateUserPassword; only the endpoint differs.
				var request = MinervaLib.Utils.Http.CreatePostRequest(
					ApiAddUser,
					new Dictionary<string, string>
					{{ QueryParameterUser, userId }, { QueryParameterPassword, password }},
					m_cookies,
					Encoding.UTF8);
				var response = await m_client.SendAsync(request);
				var responseString = await response.Content.ReadAsStringAsync();
				if (responseString.StartsWith("Ok."))
					return true;
				else
				{
					LastError = responseString;
					return false;
				}
			}
			catch (Exception ex)
			{
				LastError = "Error registering Minerva user";
				// Unlike ValidateUserPassword, the exception is also printed to the console.
				Console.WriteLine(ex);
				return false;
			}
		}

		/// <summary>
		/// Request a password reset for the user.
		/// </summary>
		public async Task<bool> ResetPassword(string userId)
		{
			try
			{
				// Only the user id is posted; the reply is judged by the same "Ok." prefix.
				var request = MinervaLib.Utils.Http.CreatePostRequest(
					ApiResetPassword,
					new Dictionary<string, string>
					{{ QueryParameterUser, userId }},
					m_cookies,
					Encoding.UTF8);
				var response = await m_client.SendAsync(request);
				var responseString = await response.Content.ReadAsStringAsync();
				if (responseString.StartsWith("Ok."))
					return true;
				else
				{
					LastError = responseString;
					return false;
				}
			}
			catch (Exception ex)
			{
				LastError = "Error resetting Minerva password";
				Console.WriteLine(ex);
				return false;
			}
		}
	}
}
