namespace BrinerelCore.Platforms.Mac
{
    public static class Styles
    {
        /// <summary>
        /// Registers the platform's own styles, before the Application is created.
        /// </summary>
        public static void SetPlatformStyle()
        {
            // Password characters show as the bullet of the platform's secure text fields.
            Eto.Style.Add<PasswordBoxHandler>(null, handler => handler.Control.InvisibleChar = '\u2022');
        }
    }
}
