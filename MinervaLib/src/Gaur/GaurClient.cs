using MinervaLib.Utils;
using System.Net;

namespace MinervaLib.Gaur
{
	/// <summary>
	/// Client for the university's academic system GAUR. It holds one cookie session; Connect must
	/// succeed before the guides are queried.
	/// </summary>
	public class GaurClient
	{
		private const string LoginUri = "https://gaur.university.example/login";
		private const string GuidesUri = "https://gaur.university.example/guides";

		private CookieContainer m_cookies;
		private HttpClient m_client;

		public string ErrorMessage { get; private set; } = null;

		public GaurClient()
		{
			m_cookies = new CookieContainer();
			var handler = new HttpClientHandler()
			{
				AllowAutoRedirect = false,
				CookieContainer = m_cookies,
				AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
			};
			m_client = new HttpClient(handler);
		}

		/// <summary>
		/// The server answers "Ok." on success; any other answer is kept in ErrorMessage.
		/// </summary>
		public async Task<bool> Connect(string user, string password)
		{
			var parameters = new Dictionary<string, string>
			{
				{ "user", user },
				{ "password", password }
			};
			var request = Http.CreatePostRequest(LoginUri, parameters, m_cookies);
			var answer = await Http.SafeReadAsync(await m_client.SendAsync(request));
			if (answer.StartsWith("Ok."))
			{
				ErrorMessage = null;
				return true;
			}
			ErrorMessage = answer;
			return false;
		}

		/// <summary>
		/// The subject's guide of the current guide year, or null when GAUR has none.
		/// </summary>
		public async Task<SubjectGuide?> QuerySubjectGuides(string degreeCode, string subjectId, int centerCode)
		{
			var parameters = new Dictionary<string, string>
			{
				{ "degree", degreeCode },
				{ "subject", subjectId },
				{ "center", centerCode.ToString() },
				{ "year", Dates.CurrentSubjectGuideYear().ToString() }
			};
			var request = Http.CreateGetRequest(Http.FormUriWithGetParameters(GuidesUri, parameters), m_cookies);
			var response = await m_client.SendAsync(request);
			if (!response.IsSuccessStatusCode)
				return null;
			return SubjectGuide.FromXml(await Http.SafeReadAsync(response));
		}
	}
}
