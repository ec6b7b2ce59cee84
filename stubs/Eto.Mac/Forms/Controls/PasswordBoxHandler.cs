// Stand-in for Eto.Mac.Forms.Controls.PasswordBoxHandler of Eto.Platform.Mac64 (not served; macOS only): the Gtk handler does the work.
namespace Eto.Mac.Forms.Controls
{
	public class PasswordBoxHandler : Eto.GtkSharp.Forms.Controls.PasswordBoxHandler
	{
	}
}
