using System.Net;
using System.Text;

namespace MinervaLib.Utils
{
	/// <summary>
	/// Builds the requests the web clients send. Cookies travel through the CookieContainer that
	/// each client gave to its HttpClientHandler, so the builders add no Cookie header themselves.
	/// </summary>
	public static class Http
	{
		public static HttpRequestMessage CreateGetRequest(string uri, CookieContainer cookies)
		{
			return new HttpRequestMessage(HttpMethod.Get, uri);
		}

		public static HttpRequestMessage CreatePostRequest(string uri, Dictionary<string, string> parameters, CookieContainer cookies,
			Encoding? encoding = null, Dictionary<string, string>? additionalHeaders = null)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, uri)
			{
				Content = new SafeFormUrlEncodedContent(parameters, encoding)
			};
			if (additionalHeaders != null)
			{
				foreach (var header in additionalHeaders)
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			return request;
		}

		/// <summary>
		/// A multipart form holding each parameter and the file's bytes as "file".
		/// </summary>
		public static HttpContent CreateUploadFileRequest(string filename, Dictionary<string, string> parameters)
		{
			var content = new MultipartFormDataContent();
			foreach (var parameter in parameters)
				content.Add(new StringContent(parameter.Value), parameter.Key);
			content.Add(new ByteArrayContent(File.ReadAllBytes(filename)), "file", System.IO.Path.GetFileName(filename));
			return content;
		}

		/// <summary>
		/// The response's body as text, or "" when it can't be read.
		/// </summary>
		public static async Task<string> SafeReadAsync(HttpResponseMessage response)
		{
			try
			{
				return await response.Content.ReadAsStringAsync();
			}
			catch
			{
				return "";
			}
		}

		public static bool IsRedirection(HttpResponseMessage response)
		{
			int status = (int)response.StatusCode;
			return status >= 300 && status < 400;
		}

		public static string FormUriWithGetParameters(string uri, Dictionary<string, string> parameters)
		{
			return uri + "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
		}

		/// <summary>
		/// GETs the url, or POSTs the parameters when there are any; the body's bytes, or null when
		/// the server answers an error or can't be reached.
		/// </summary>
		public static async Task<byte[]?> DownloadFile(string url, Dictionary<string, string>? postParameters, CookieContainer cookies,
			Encoding? encoding, Dictionary<string, string>? additionalHeaders)
		{
			try
			{
				var handler = new HttpClientHandler
				{
					CookieContainer = cookies,
					AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
				};
				using var client = new HttpClient(handler);
				var request = postParameters != null
					? CreatePostRequest(url, postParameters, cookies, encoding)
					: CreateGetRequest(url, cookies);
				if (additionalHeaders != null)
				{
					foreach (var header in additionalHeaders)
						request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				using var response = await client.SendAsync(request);
				if (!response.IsSuccessStatusCode)
					return null;
				return await response.Content.ReadAsByteArrayAsync();
			}
			catch
			{
				return null;
			}
		}
	}
}
