/*
 * Builds the program's file system paths. Per-user folders hang off the "Minerva/" root from
 * AppDataFolder, while tool and data paths are joined to WorkingFolder by plain string
 * concatenation, so WorkingFolder needs a trailing separator. It also judges whether the running
 * directory can be written.
 */
using MinervaLib.Utils;
using System;
using System.IO;
using System.Linq;

namespace MinervaLib.Common
{
    public class Folders
    {
        public static string? WorkingFolder { get; set; } = null;

        /// <summary>
        /// No separator is inserted: a WorkingFolder of "C:/app/" and "x.txt" give "C:/app/x.txt".
        /// A null WorkingFolder returns filepath unchanged.
        /// </summary>
        public static string GetFilePathInWorkingFolder(string filepath)
        {
            if (WorkingFolder == null) return filepath;

            return WorkingFolder + filepath;
        }

        /// <summary>
        /// Tries local application data, then the user profile, then the current folder. The result
        /// always ends in "/Minerva/", which Windows path APIs accept alongside backslashes.
        /// </summary>
        public static string AppDataFolder()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (String.IsNullOrEmpty(path))
                path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); //ry https://stackoverflow.com/questions/49185749/environment-getfolderpathenvironment-specialfolder-applicationdata-gives-empt

            //If not found, just try with the current folder:
            if (String.IsNullOrEmpty(path))
                path = ".";

            return path + "/Minerva/";
        }

        public static string ConfigFolder
        {
            get
            {
                return AppDataFolder() + "Config/";
            }
        }

        public static string FontsFolder
        {
            get
            {
                return AppDataFolder() + "Fonts/";
            }
        }

        public static string TempFolder
        {
            get
            {
                return AppDataFolder() + "temp/";
            }
        }

        public static string TempUpdateFolder
        {
            get
            {
                return TempFolder + "Update/";
            }
        }

        /// <summary>
        /// When WorkingFolder is null, concatenation treats it as empty, leaving a relative path
        /// resolved against the process's current directory.
        /// </summary>
        public static string Parse_GhostScriptExe
        {
            get
            {
                return WorkingFolder + "../../bin/gs/gswin64c.exe";
            }
        }

        public static string Parse_PdfToTextExe
        {
            get
            {
                return WorkingFolder + "../../bin/pdftotext/pdftotext.exe";
            }
        }

        public static string ALLETO_DegreeData
        {
            get
            {
                return WorkingFolder + "../../data/veldevik-alleto/degree-subjects-lecturers.xml";
            }
        }

        public static void CreateFolderIfDoesntExist(string folder)
        {
            if (! Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Decides from the path alone, without trying a write. It returns false when the path
        /// contains ".zip" in any case, or on Windows when it starts with either Program Files
        /// folder; that prefix check is case-sensitive.
        /// </summary>
        public static bool CheckWritePermissionInCurrentFolder()
        {
            string currentLocation = RunningModule.CurrentDirectory();

            if (currentLocation.ToLower().Contains(".zip"))
                return false; //If zip, it will try to update it by default (we can't update zip)

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

                if (!String.IsNullOrEmpty(programFiles) && currentLocation.StartsWith(programFiles))
                {
                    return false;
                }
                else if (!String.IsNullOrEmpty(programFilesX86) && currentLocation.StartsWith(programFilesX86))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
