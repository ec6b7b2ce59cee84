namespace BrinerelCore.Platforms.Mac
{
    /// <summary>
    /// The handler every PasswordBox is built with (registered on the platform in MainClass).
    /// </summary>
    public class PasswordBoxHandler : Eto.Mac.Forms.Controls.PasswordBoxHandler
    {
    }
}
