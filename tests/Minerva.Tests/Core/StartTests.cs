/*
 * Starts the built application as a separate process to check install mode and the sign-in window,
 * and checks that ProcessUpdater launches the updater. The apphost is located relative to the test
 * assembly's output folder. Waits poll on the test thread with a 60-second limit, and the window
 * check asks xdotool for a window with a given title belonging to the child's process id.
 */
using System.Diagnostics;
using Xunit;

namespace Minerva.Tests.Core
{
    /// <summary>
    /// The program's start through its built apphost (RunningModule reads the process's main module),
    /// and the external updater started by ProcessUpdater.
    /// </summary>
    public class StartTests
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The test output folder sits five levels below the repository root. The apphost is taken
        /// from the sibling project's bin folder, under the same configuration and framework folder
        /// names.
        /// </summary>
        static string AppHost()
        {
            var framework = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            string root = framework.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "ValriTecMac", "bin", framework.Parent.Name, framework.Name, "ValriTecMac");
        }

        /// <summary>
        /// Polls on the calling thread every 200 ms, and returns false once more than 60 seconds
        /// pass without the condition holding.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > Timeout)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        /// <summary>
        /// Returns sorted paths relative to the folder, so two trees compare equal regardless of
        /// where they sit or how files are enumerated.
        /// </summary>
        static string[] RelativeFiles(string folder)
        {
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(file => Path.GetRelativePath(folder, file)).Order().ToArray();
        }

        [Fact]
        public void InstallArgumentCopiesTheProgramAndExitsBeforeAnyWindow()
        {
            // The install target sits one level under a unique temporary folder, which the finally
            // block deletes as a whole.
            string target = Path.Combine(Path.GetTempPath(), "minerva-install-" + Guid.NewGuid().ToString("N"), "app");
            try
            {
                using var process = Process.Start(AppHost(), "-install=" + target);
                Assert.True(process.WaitForExit(Timeout), "the program did not exit in install mode");
                Assert.Equal(0, process.ExitCode);

                // The target must hold exactly the files of the apphost's folder, and the copied
                // apphost must match byte for byte.
                Assert.Equal(RelativeFiles(Path.GetDirectoryName(AppHost())), RelativeFiles(target));
                Assert.Equal(File.ReadAllBytes(AppHost()), File.ReadAllBytes(Path.Combine(target, "ValriTecMac")));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(target), true);
            }
        }

        [Fact]
        public void ProcessUpdaterStartsTheUpdaterWithProcessNameAndUpdateId()
        {
            string log = Path.Combine(AppContext.BaseDirectory, "AutoUpdater.log");
            string updateId = "update-" + Guid.NewGuid().ToString("N");
            // The expected log line is the current process name and the update id, separated by
            // one space.
            string expected = Process.GetCurrentProcess().ProcessName + " " + updateId;

            // After the call the test polls the log in the output folder for up to 60 seconds.
            AutoUpdater.ProcessUpdater.Run(updateId, "Linux");

            Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Contains(expected)),
                "AutoUpdater.log has no line \"" + expected + "\"");
        }

        [Fact]
        public void StartWithoutArgumentsShowsTheSignInWindow()
        {
            using var process = Process.Start(AppHost());
            try
            {
                // The wait also ends if the process exits, and the next assert tells that case
                // apart from a shown window.
                Assert.True(WaitFor(() => process.HasExited || WindowExists(process.Id, "Minerva: sign in")),
                    "no sign-in window appeared");
                Assert.False(process.HasExited, "the program ended before showing the sign-in window");
            }
            finally
            {
                // Passing true kills the whole process tree, and the wait makes sure it has ended
                // before the test finishes.
                process.Kill(true);
                process.WaitForExit();
            }
        }

        static bool WindowExists(int pid, string title)
        {
            // Arguments are added through ArgumentList, so the title with its colon and space
            // reaches xdotool as a single argument.
            var info = new ProcessStartInfo("xdotool") { RedirectStandardOutput = true };
            foreach (string arg in new[] { "search", "--all", "--pid", pid.ToString(), "--name", title })
                info.ArgumentList.Add(arg);
            using var xdotool = Process.Start(info);
            string output = xdotool.StandardOutput.ReadToEnd();
            xdotool.WaitForExit();
            // A match needs an exit code of zero and at least one window id printed.
            return xdotool.ExitCode == 0 && output.Trim().Length > 0;
        }
    }
}
