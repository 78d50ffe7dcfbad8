using GothicQuestVerwaltung.Model;
using System.Collections.Generic;
using System.IO;

namespace GothicQuestVerwaltung.Helper
{
    public static class FileHelper
    {
        public static void ClearAllCurrentData()
        {
        }
        /// <summary>
        /// Yields paths relative to the root, files first, then each subfolder recursively, joined
        /// with a backslash.
        /// </summary>
        public static IEnumerable<string> GetAllRelativeFilePaths(string inRootPath)
        {
            foreach (var tmpFile in Directory.EnumerateFiles(inRootPath))
            {
                yield return Path.GetFileName(tmpFile);
            }
            foreach (var tmpPath in Directory.EnumerateDirectories(inRootPath))
            {
                string tmpCurrentFolder = Path.GetFileName(tmpPath);
                foreach (var tmpFile in GetAllRelativeFilePaths(tmpPath))
                {
                    yield return tmpCurrentFolder + @"\" + tmpFile;
                }
            }
        }
        public static string LoadTextFile(string inPath)
        {
            // Relative paths are resolved against the configured game folder.
            inPath = Path.Combine(Settings.Instance().GothicPath, inPath);
            return File.ReadAllText(inPath);
        }
    }
}
