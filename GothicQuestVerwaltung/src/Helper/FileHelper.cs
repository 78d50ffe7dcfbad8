using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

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
            return File.ReadAllText(inPath, GothicDataHelper.Encoding);
        }

        public static byte[] LoadBinaryFile(string inPath)
        {
            return File.ReadAllBytes(Path.Combine(Settings.Instance().GothicPath, inPath));
        }

        /// <summary>
        /// Starts the configured editor with the file; a relative path is resolved against the
        /// game folder.
        /// </summary>
        public static void OpenDaedalusFileInEditor(string inPath)
        {
            if (inPath != null)
            {
                inPath = Path.Combine(Settings.Instance().GothicPath, inPath);
            }
            Process.Start(Settings.Instance().DefaultDeadalusEditor, "\"" + inPath + "\"");
        }

        /// <summary>
        /// Writes the writer's memory stream to name.csv in the temp folder and opens it.
        /// </summary>
        public static void WriteAndOpenCsvFile(StreamWriter inWriter, string inName)
        {
            inWriter.Flush();
            var tmpPath = Path.Combine(Path.GetTempPath(), inName + ".csv");
            File.WriteAllBytes(tmpPath, ((MemoryStream)inWriter.BaseStream).ToArray());
            Process.Start(tmpPath);
        }

        /// <summary>
        /// The first folder, the root or one below it, whose path ends in inSubPath. Both kinds of
        /// separator are accepted; case counts only when inCaseSensitive is set. Null when none
        /// exists.
        /// </summary>
        public static string FindPath(string inRootPath, string inSubPath, bool inCaseSensitive)
        {
            var tmpSubPath = Path.DirectorySeparatorChar + inSubPath.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
            var tmpComparison = inCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return new[] { inRootPath }.Concat(Directory.EnumerateDirectories(inRootPath, "*", SearchOption.AllDirectories))
                .FirstOrDefault(inItem => inItem.TrimEnd(Path.DirectorySeparatorChar).EndsWith(tmpSubPath, tmpComparison));
        }
    }
}
