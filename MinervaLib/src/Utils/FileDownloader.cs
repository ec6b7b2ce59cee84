/*
 * Downloads a URL into a cache file only when that file is absent, and returns false only when no
 * content arrives.
 */
using System.Net;

namespace MinervaLib.Utils;

public static class FileDownloader
{
	public static async Task<bool> Download(string url, string cachedFilename)
	{
		if (File.Exists(cachedFilename))
			return true;

		var content = await Http.DownloadFile(url, null, new CookieContainer(), null, null);
		if (content == null)
			return false;

		File.WriteAllBytes(cachedFilename, content);
		return true;
	}
}
