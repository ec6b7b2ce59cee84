using MinervaLib.Utils;

namespace Api
{
	public static class Updater
	{
		/// <summary>
		/// In install or update mode, copies the program's folder into the target folder and returns
		/// true, so the caller stops before any window is created.
		/// </summary>
		public static bool CheckUpdateMode()
		{
			if (!Arguments.InstallMode)
				return false;

			string sourceFolder = RunningModule.CurrentDirectory();
			foreach (string file in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
			{
				string target = System.IO.Path.Combine(Arguments.InstallTargetFolder, System.IO.Path.GetRelativePath(sourceFolder, file));
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
				File.Copy(file, target, true);
			}
			return true;
		}
	}
}
