/*
 * Opens folders, files and URLs with the host system's default handlers, and normalizes path
 * separators. Each opener catches every exception and returns the started Process or null, so null
 * means nothing was launched.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MinervaLib.Utils;

/// <summary>
/// Quick-fixing cross-platform functionality that is currently part of the WebView library
/// </summary>
public class CrossPlatform
{
	public static Process? OpenFolder(string folderPath)
	{
		try
		{
			// Separators are normalized first. A folder is only opened on Windows, through
			// explorer.exe; on other platforms, or when the directory is missing, the method falls
			// through to null.
			folderPath = ForceSystemFolderCharacter(folderPath);
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				if (Directory.Exists(folderPath))
					return Process.Start(new ProcessStartInfo() { Arguments = folderPath, FileName = "explorer.exe" });
			}
		}
		catch (Exception)
		{
		}
		return null;
	}
	
	public static Process? OpenFile(string filePath)
	{
		try
		{
			if (File.Exists(filePath))
			{
				// UseShellExecute lets the OS choose the application registered for the file's
				// type.
				return Process.Start(new ProcessStartInfo() { FileName = filePath, UseShellExecute = true });
            }
		}
		catch (Exception)
		{
		}
		return null;
	}

	public static Process? OpenBrowser(string url)
	{
		Process? p = null;

		try
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				p = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
			}
			else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
			{
				// Linux and macOS hand the URL to xdg-open or open; on any other platform p stays
				// null.
				p = Process.Start("xdg-open", url);
			}
			else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
			{
				p = Process.Start("open", url);
			}
		}
		catch (Exception)
		{
		}

		return p;
	}

	public static string ForceSystemFolderCharacter(string filepath)
	{
		// On Unix every backslash becomes a slash, elsewhere every slash becomes a backslash:
		// "a/b\c" becomes "a\b\c" on Windows.
		if (Environment.OSVersion.Platform == PlatformID.Unix)
			return filepath.Replace("\\", "/");
		return filepath.Replace("/", "\\");
	}

	public static string GetFileName(string filepath)
	{
		if (string.IsNullOrEmpty(filepath))
			return filepath;
		
		var lastBackslashPosition = filepath.LastIndexOf('\\');
		// The later of the two separator kinds wins, so "dir\sub/file.txt" gives "file.txt", and a
		// name without a separator is returned unchanged.
		var lastSeparatorPosition = Math.Max(filepath.LastIndexOf('/'), lastBackslashPosition);
		if (lastSeparatorPosition < 0)
			return filepath;
		return filepath.Substring(lastSeparatorPosition + 1);
	}

	public static bool ContainsPathToFile(string filename)
	{
		if (string.IsNullOrEmpty(filename))
			return false;
		return filename.Contains("\\") || filename.Contains("/");
	}

}
