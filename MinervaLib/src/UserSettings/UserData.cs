using MinervaLib.Common;
using MinervaLib.Utils;

namespace MinervaLib.UserSettings
{
    /// <summary>
    /// Values remembered for the user between sessions, kept in the config folder.
    /// </summary>
    public class UserData
    {
        public enum DataKey
        {
            WebUntisUser,
            UserEmail,
        }

        private static string FileName => Folders.ConfigFolder + "UserData.xml";

        private readonly Dictionary<string, string> m_data;

        public UserData()
        {
            m_data = KeyValueData.Load(FileName) ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Stores the value and saves every value to the file.
        /// </summary>
        public void SetValue(DataKey key, string value)
        {
            m_data[key.ToString()] = value;
            Folders.CreateFolderIfDoesntExist(Folders.ConfigFolder);
            KeyValueData.Save(FileName, m_data);
        }

        /// <summary>
        /// The stored value, or null when none is stored.
        /// </summary>
        public string? GetValue(DataKey key)
        {
            return m_data.TryGetValue(key.ToString(), out string value) ? value : null;
        }
    }
}
