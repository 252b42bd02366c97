/*
 * Resolves a per-server download folder under the user's local application data, creating it on
 * first use, and builds a file path inside it that defaults to download.kzd.
 */
using System;
using System.IO;

namespace ZalriTra.Cockpit.Services
{
    class FolderService
    {
        internal static DirectoryInfo GetDownloadFolder(string serverId)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"ZALRITRA\OrarioCockpit", serverId);
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return new DirectoryInfo(path);
        }

        internal static FileInfo MakeDownloadFilePath(string serverId, string filename="download.kzd")
        {
            return new FileInfo(Path.Combine(GetDownloadFolder(serverId).FullName, filename));
        }

    }
}
