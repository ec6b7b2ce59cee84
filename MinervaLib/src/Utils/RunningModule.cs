/*
 * Reports the version of the assembly holding this code, the process name and the folder of the
 * process's main executable.
 */
using MinervaLib.Common;
using System.Reflection;
using System.Diagnostics;
using System.IO;

namespace MinervaLib.Utils
{
    public class RunningModule
    {
        public static string Version(int numParts = 3)
        {
            string ver = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
            if (numParts > 1)
                ver += "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();
            if (numParts > 2)
                ver += "." + Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
            return ver;
        }

        public static string Name()
        {
            return Process.GetCurrentProcess().ProcessName;
        }

        public static string CurrentDirectory()
        {
            return System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }
    }
}
