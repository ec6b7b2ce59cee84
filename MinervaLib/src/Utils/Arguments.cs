namespace MinervaLib.Utils;

/// <summary>
/// This class is used to handle the arguments passed to the program when it is executed. 
/// 
/// With the installation mode enabled, the program will install itself in the desired directory. 
/// 
/// With the update mode enabled, the program will update itself in the desired directory.
/// </summary>
public class Arguments
{
	public const string ArgPrefixInstall = "-install=";
	public const string ArgPrefixUpdate = "-update=";
	public const string ArgPrefixForceUpdate = "-force-update";

	public static bool InstallMode = false;
	public static string? InstallTargetFolder = null;

	public static bool ForceUpdate = false;

	public static void SetArguments(string[] args)
	{
		foreach (var arg in args)
		{
			// Format: -install="SOURCE_DIRECTORY"
			if (arg == ArgPrefixForceUpdate)
				ForceUpdate = true;
			else if (arg.StartsWith(ArgPrefixInstall))
			{
				InstallMode = true;
				InstallTargetFolder = arg.Substring(ArgPrefixInstall.Length).Trim('"');
			}
			else if (arg.StartsWith(ArgPrefixUpdate))
			{
				InstallMode = true;
				InstallTargetFolder = arg.Substring(ArgPrefixUpdate.Length).Trim('"');
			}
		}
	}
}
