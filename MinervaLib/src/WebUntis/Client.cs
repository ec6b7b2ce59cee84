/*
 * Logs in to a web timetable service over HTTP and downloads a whole course year of weekly
 * timetables. One HttpClient and CookieContainer serve every request, so the session cookies
 * gathered in Connect carry into GetTimetable. Connect must succeed first, because it also fills
 * the department, role and person ids that the weekly URL is built from.
 */
using MinervaLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace MinervaLib.WebUntis
{
	public class Client
	{
		private CookieContainer m_cookies;
		private HttpClientHandler m_httpClientHandler;
		private HttpClient m_client;
		private bool m_bConnected = false;

		private int m_departmentId, m_roleId, m_userGroupId, m_userId;


		/// <summary>
		/// Month and day are written without zero padding, the role id is sent as the element type
		/// and the person id as the element id.
		/// </summary>
		private string RequestUriWeekTimetable(DateTime startTime)
			=> $"https://hektor.webuntis.com/WebUntis/api/public/timetable/weekly/data?elementType={m_roleId}&elementId={m_userId}&date={startTime.Year}-{startTime.Month}-{startTime.Day}&formatId=53&filter.departmentId={m_departmentId}";

		public string ErrorMessage { get; private set; } = null;

		public Client()
		{
			m_cookies = new CookieContainer();
			// Automatic redirects are off so that Connect can follow them itself with the shared
			// cookie container.
			m_httpClientHandler = new HttpClientHandler()
			{
				AllowAutoRedirect = false,
				CookieContainer = m_cookies,
				AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
			};
			m_client = new HttpClient(m_httpClientHandler);
		}

		public async Task<bool> Connect(string username, string password)
		{
			var request = Http.CreateGetRequest("https://hektor.webuntis.com/WebUntis/?school=ALLETO#/basic/main", m_cookies);
			var response = await m_client.SendAsync(request);
			var html = await Http.SafeReadAsync(response);

			var data = new Dictionary<string, string>()
			{
				{ "school", "alleto" },
				{ "j_username", username },
				{ "j_password", password },
				{ "token", "" }
			};
			request = Http.CreatePostRequest("https://hektor.webuntis.com/WebUntis/j_spring_security_check", data, m_cookies);
			response = await m_client.SendAsync(request);
			// Each redirect becomes a new GET, and a relative Location is made absolute by
			// prefixing the host. The loop stops at the first non-redirect response, whose body is
			// checked below.
			while (Http.IsRedirection(response))
			{
				string redirectTo;
				if (!response.Headers.Location.ToString().StartsWith("http"))
				{
					redirectTo = "https://hektor.webuntis.com" + response.Headers.Location.ToString();
				}
				else
				{
					redirectTo = response.Headers.Location.ToString();
				}
				request = Http.CreateGetRequest(redirectTo, m_cookies);
				response = await m_client.SendAsync(request);
			}

			html = await Http.SafeReadAsync(response);

			if (string.IsNullOrEmpty(html))
				return false;

			if (html.Contains("Invalid user name and/or password"))
			{
				// ErrorMessage is set only for this case, and other failures leave it as it was.
				ErrorMessage = "Invalid user name and/or password";
				return false;
			}

			string pattern = "\"departmentId\":(\\d+),\"roleId\":(\\d+),\"userGroupId\":(\\d+),\"personId\":(\\d+)" ;
			Match match = Regex.Match(html, pattern);
			// The four ids come from JSON embedded in the page, and success needs both a pattern
			// match and all four values parsing as integers.
			m_bConnected = match.Success ? (int.TryParse(match.Groups[1].Value, out m_departmentId)
				&& int.TryParse(match.Groups[2].Value, out m_roleId)
					&& int.TryParse(match.Groups[3].Value, out m_userGroupId)
					&& int.TryParse (match.Groups[4].Value, out m_userId) ): false;
			return m_bConnected;
		}

		public async Task<List<Gaur.AgendaDay>?> GetTimetable(int year = 0)
		{
			if (year == 0)
				year = Utils.Dates.CurrentCourseYear();
			var start = new DateTime(year, 9, 1);
			// Moves to the Monday of that week: a Wednesday (3) goes back two days, while a Sunday
			// (0) subtracts minus one day and lands on the following Monday.
			start -= TimeSpan.FromDays((int)start.DayOfWeek - 1);
			var endDateTime = new DateTime(year + 1, 7, 31);
			List<Gaur.AgendaDay> agenda = new List<Gaur.AgendaDay>();
			var weekStart = start;
			while (weekStart < endDateTime)
			{
				var request = Http.CreateGetRequest(RequestUriWeekTimetable(weekStart), m_cookies);
				var response = await m_client.SendAsync(request);
				var html = await Http.SafeReadAsync(response);
				var weekTimetable = JsonParser.ParseLecturersTimetableWeek(html);
				// Weeks whose response does not parse are skipped, and the loop goes on to the
				// next week.
				if (weekTimetable != null)
					agenda.AddRange(weekTimetable);
				weekStart += TimeSpan.FromDays(7);
			}
			return agenda;
		}

	}
}
