// Stand-in for the external AutoUpdater.exe that AutoUpdater.ProcessUpdater starts with mono:
// appends its two arguments as a line to AutoUpdater.log beside itself, and exits.
using System;
using System.IO;
using System.Reflection;

class AutoUpdater
{
	static void Main(string[] args)
	{
		string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		File.AppendAllText(Path.Combine(folder, "AutoUpdater.log"), string.Join(" ", args) + Environment.NewLine);
	}
}
