/*
 * Rewrites every separator in a path to the current platform's: backslashes become slashes on a
 * Unix platform, and slashes become backslashes elsewhere.
 */
using System;

namespace MinervaLib.Utils
{
    public class Path
    {
        public static string ForceSystemFolderCharacter(string filepath)
        {
            if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
            {
                return filepath.Replace("\\", "/");
            }
            else
            {
                return filepath.Replace("/", "\\");
            }
        }
    }
}
