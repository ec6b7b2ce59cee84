/*
 * Builds text fragments as either HTML tags or plain-text equivalents, chosen by each method's
 * useHtml flag. A document is composed by concatenating StartDocument, headers, paragraphs and
 * list items, then EndDocument, all with the same flag.
 */
namespace MinervaLib.Utils;

public class Format
{
	public static string Bold(string name, bool useHtml)
	{
		// The opening tag is followed by a space, so "x" becomes "<b> x</b>".
		if (useHtml)
			return $"<b> {name}</b>";
		return name;
	}

	public static string Italics(string text, bool useHtml)
	{
		if (useHtml)
			return $"<i> {text}</i>" + LineBreak(useHtml);
		return $"{text}" + LineBreak(useHtml);
	}
	
	public static string TextLine(string text, bool useHtml)
	{
		return $"{text}" + LineBreak(useHtml);
	}

	public static string LineBreak(bool useHtml)
	{
		if (useHtml)
			return "<br/>";
		return "\n";
	}

	public static string Header(string text, int level, bool useHtml)
	{
		string opentag = null;
		string closetag = null;

		if (useHtml)
		{
			opentag= "<h" + level.ToString() + ">";
			closetag = "</h" + level.ToString() + ">";
		}
		else
		{
			opentag = "\n";
			// In plain text a header gets one leading newline and level-1 trailing ones, so level
			// 3 gives "\n" + text + "\n\n". At level 1 closetag stays null, which concatenation
			// treats as empty.
			for (int l = 1; l < level; l++)
				closetag += "\n";
		}

		return opentag + text + closetag;
	}

	public static string Link(string href, string text, bool useHtml) // <a href="...">...</a>
	{
		if (useHtml)
			return "<a href=\"" + href + "\">" + text + "</a>";
		return $"{text}";
	}
	
	public static string Paragraph(string text, bool useHtml)
	{
		string opentag = null;
		string closetag = null;

		if (useHtml)
		{
			opentag = "<p>";
			closetag = "</p>";
		}
		else
		{
			closetag = "\n";
		}

		return opentag + text + closetag;
	}

	public static string StartList(bool useHtml)
	{
		if (useHtml)
			return "<ul>";
		// Plain-text lists have no markers. StartList and CloseList return null, and ListItem
		// returns the bare text with no line break.
		return null;
	}

	public static string CloseList(bool useHtml)
	{
		if (useHtml)
			return "</ul>";
		return null;
	}

	public static string ListItem(string text, bool useHtml)
	{
		if (useHtml)
			return "<li>" + text + "</li>";
		return $"{text}";
	}

	public static string StartDocument(string title, bool useHtml)
	{
		if (useHtml)
			return String.Format("<!DOCTYPE html><html><head><title>{0}</title></head><body>", title);
		return $"{title}\n\n";
	}

	public static string EndDocument(bool useHtml)
	{
		if (useHtml)
			return "</body></html>";
		return "";
	}
}
