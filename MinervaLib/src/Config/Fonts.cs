/*
 * Keeps font files cached in the fonts folder and downloads each one from the API client's config
 * files the first time it is needed. Filenames maps each Font value to its local file name,
 * LocalFontFile joins that name to Folders.FontsFolder, and DownloadFont fills that path.
 */
using Api;
using MinervaLib.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MinervaLib.Config
{
    public class Fonts
    {
        public enum Font
        {
            Code,
            Text,
            BoldText,
            ItalicText,
            SuperboldText
        }

        public static string DefaultFontFamily = "Segoe UI";

        public static Dictionary<Font, string> Filenames = new Dictionary<Font, string>()
        {
            { Font.Code, "code.ttf" },
            { Font.Text, "text.ttf" },
            { Font.BoldText, "text-bold.ttf" },
            { Font.ItalicText, "text-italic.ttf" },
            { Font.SuperboldText, "text-superbold.ttf" }
        };

        /// <summary>
        /// Returns null only for a Font value missing from Filenames, which is public and mutable.
        /// </summary>
        public static string? LocalFontFile(Font font)
        {
            if (Filenames.ContainsKey(font))
                return Folders.FontsFolder + Filenames[font];
            else return null;
        }

        /// <summary>
        /// Returns the local path without contacting the server when the file already exists,
        /// whatever its contents. Returns null for a null client, an unknown font, a null download
        /// or any exception, and logs the exception.
        /// </summary>
        public static async Task<string?> DownloadFont(Api.Client apiClient, Font font)
        {
            if (apiClient == null)
                return null;

            try
            {
                if (!Filenames.ContainsKey(font))
                {
                    return null;
                }

                Folders.CreateFolderIfDoesntExist(Folders.FontsFolder);

                string localFilename = LocalFontFile(font)!;

                if (File.Exists(localFilename))
                {
                    return localFilename;
                }

                // The server file is requested by the enum member name, for example "BoldText".
                byte[]? bytes = await apiClient.GetConfigFile(font.ToString());
                if (bytes == null) return null;

                File.WriteAllBytes(localFilename, bytes);

                if (File.Exists(localFilename))
                {
                    return localFilename;
                }
            }
            catch (Exception ex)
            {
                Api.Logger.LogErrorMessage("N/A", $"Error downloading font file {font}: {ex.Message}");
            }

            return null;

        }

        /// <summary>
        /// Downloads run one after another and their results are ignored, so one failure does not
        /// stop the rest.
        /// </summary>
        public static async Task DownloadFonts(Api.Client apiClient)
        {
            await DownloadFont(apiClient, Fonts.Font.Text);
            await DownloadFont(apiClient, Fonts.Font.BoldText);
            await DownloadFont(apiClient, Fonts.Font.ItalicText);
            await DownloadFont(apiClient, Fonts.Font.Code);
            await DownloadFont(apiClient, Fonts.Font.SuperboldText);
        }
    }
}
