// Stand-in for Eto.Mac.Platform of Eto.Platform.Mac64 (not served; macOS only): the Gtk platform does the work.
namespace Eto.Mac
{
	public class Platform : Eto.GtkSharp.Platform
	{
	}
}
