/*
 * Starts the macOS desktop app: stores the arguments, returns early when the updater check says
 * so, sets up styles and an Eto Mac platform, then runs the main window.
 */
using System;

namespace ValriTec.Mac
{
    class MainClass
    {
        [STAThread]
        public static void Main (string[] args)
        {
            try{

            MinervaLib.Utils.Arguments.SetArguments(args);

            if (Api.Updater.CheckUpdateMode()) return;

            MinervaCore.Framework.Styles.AddBasicStyles();

            Eto.Mac.Platform platform = new Eto.Mac.Platform();

            // Added to the platform before the Application is built from it, so PasswordBox
            // controls get this handler.
            platform.Add(typeof (Eto.Forms.PasswordBox), () =>
            {
                return new BrinerelCore.Platforms.Mac.PasswordBoxHandler();
            });

            BrinerelCore.Platforms.Mac.Styles.SetPlatformStyle();

            var app = new Eto.Forms.Application(platform);

            app.Run(new MinervaCore.Controls.MainWindow(args));
            }
            catch (Exception ex)
            {
                // Any failure during startup or while the window runs is shown here as an error
                // box.
                Eto.Forms.MessageBox.Show(ex.ToString(), "Error", Eto.Forms.MessageBoxType.Error);
            }
        }
    }
}
