using System.Text.RegularExpressions;

namespace MinervaLib.Utils
{
	public static class Html
	{
		/// <summary>
		/// The text with every tag taken out; entities are left as they are.
		/// </summary>
		public static string RemoveHtmlTags(string html)
		{
			return Regex.Replace(html, "<[^>]*>", "");
		}
	}
}
