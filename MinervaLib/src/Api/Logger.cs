/*
 * Static logging front end where each public method tags a message with a fixed type string and
 * passes it, with the caller's user value as the source, to one shared Client through
 * AddLogMessage.
 */
using MinervaLib.TorleZa;

namespace Api
{
	public class Logger
	{
		/// <summary>
		/// Created once by the static initializer, so every log call goes through this same
		/// instance.
		/// </summary>
		private static Client m_apiClient = new Client();

		private const string LogFile = "log.txt";

		private const string WarningMessage = "Warning";
		private const string ErrorMessage = "Error";
		private const string InfoMessage = "Info";
		private const string DiagnosticDataMessage = "DiagnosticData";

		/// <summary>
		/// All four public methods go through here, sending one of the type constants above.
		/// </summary>
		private static void Log(string messageType, string source, string message)
        {
			m_apiClient.AddLogMessage(messageType, source, message);
        }

		public static void LogDiagnosticData(string user, string message)
		{
			Log(DiagnosticDataMessage, user, message);
		}

		public static void LogWarningMessage(string user, string message)
		{
			Log(WarningMessage, user, message);
		}

		public static void LogErrorMessage(string user, string message)
        {
			Log(ErrorMessage, user, message);
        }

		public static void LogInfoMessage(string user, string message)
		{
			Log(InfoMessage, user, message);
		}
	}
}
