/*
 * Hosts one Eto Gtk application on a dedicated background thread and marshals every UI step to it.
 * Results are returned and failures rethrown on the caller's thread. The Lazy starts the
 * application on the first Run, and the UI collection definition keeps the test classes that use
 * it from running in parallel.
 */
using System.Runtime.ExceptionServices;
using Eto.Forms;
using Xunit;

namespace Minerva.Tests.Core
{
    /// <summary>
    /// One Eto Application (Gtk platform) on a dedicated UI thread, started once on first use.
    /// Every UI step goes through Run, which executes it on that thread and rethrows its exception here.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs Start once, even when the first calls are
        /// concurrent; if Start throws, the exception is cached and rethrown on every later access.
        /// </summary>
        static readonly Lazy<Application> s_application = new Lazy<Application>(Start);

        static Application Start()
        {
            Application application = null;
            Exception error = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                try
                {
                    application = new Application(new Eto.GtkSharp.Platform());
                    // Initialized signals that the application is ready, and Run then keeps this
                    // thread in the main loop for the rest of the test process.
                    application.Initialized += (sender, e) => ready.Set();
                    application.Run();
                }
                catch (Exception ex)
                {
                    error = ex;
                    // The event is set on failure too, so the waiting caller does not hang; the
                    // caller then rethrows the captured error with its original stack.
                    ready.Set();
                }
            });
            // A background thread does not keep the test host alive once the tests finish.
            thread.IsBackground = true;
            thread.Name = "Eto UI";
            thread.Start();
            ready.Wait();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return application;
        }

        public static void Run(Action action)
        {
            Run<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T Run<T>(Func<T> func)
        {
            var application = s_application.Value;
            T result = default;
            ExceptionDispatchInfo error = null;
            // Invoke blocks until the delegate has run on the UI thread. Exceptions are caught
            // there so they do not escape into the main loop, and are rethrown here.
            application.Invoke(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
            });
            error?.Throw();
            return result;
        }
    }

    /// <summary>
    /// Test classes in this collection never run in parallel with each other or with any other
    /// collection.
    /// </summary>
    [CollectionDefinition("UI", DisableParallelization = true)]
    public class UiCollection
    {
    }
}
