/*
 * Gives the temp folder used for report files, and deletes a folder's files matching a pattern,
 * doing nothing when the folder is absent.
 */
using System.IO;

namespace FTM.Shared
{
    public static class FileUtils
    {
        public static string TempDirectory => Path.Combine(Path.GetTempPath(), "SyncErrorLogReporter");

        public static void DeleteFiles(string directory, string searchPattern)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(directory, searchPattern))
            {
                File.Delete(file);
            }
        }
    }
}
