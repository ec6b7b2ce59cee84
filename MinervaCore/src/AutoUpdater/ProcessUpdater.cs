/*
 * Launches a separate updater executable with two arguments, the current process name and the
 * update id, then returns without waiting for it to finish. On platforms other than Unix it starts
 * the executable by its bare file name, with output redirected and no window. On Unix it runs the
 * executable through mono, using a path built from the application base directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace AutoUpdater
{
    public class ProcessUpdater
    {
        public static void Run(string programUpdateId, string platform)
        {
            // The process name may be null here, and an empty string is passed in its place so the
            // argument count stays at two.
            string processName = Process.GetCurrentProcess()?.ProcessName;
            using Process proc = new Process();
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                proc.StartInfo.FileName = "AutoUpdater.exe";
                proc.StartInfo.ArgumentList.Add(processName ?? string.Empty);
                proc.StartInfo.ArgumentList.Add(programUpdateId ?? string.Empty);
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
            }
            else
            {
                // AppContext.BaseDirectory usually ends with a separator, which GetDirectoryName
                // drops, so the next line adds one back; "/opt/app/" becomes "/opt/app", then
                // "/opt/app/AutoUpdater.exe".
                var applicationDirectory = Path.GetDirectoryName(AppContext.BaseDirectory);
                string fileName = applicationDirectory + Path.DirectorySeparatorChar + "AutoUpdater.exe";
                Console.WriteLine("mono " + fileName + " " + processName + " " + programUpdateId + "...");

                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = "mono"
                };
                startInfo.ArgumentList.Add(fileName);
                startInfo.ArgumentList.Add(processName ?? string.Empty);
                startInfo.ArgumentList.Add(programUpdateId ?? string.Empty);
                // Dispose only releases this side's handle, and the started updater keeps running.
                Process.Start(startInfo)?.Dispose();
            }
        }
    }
}
