// Plain stand-in for the Squirrel.Windows update framework, which is not served here: only the
// members CockpitUpdateManager calls. It reads the RELEASES list at the feed (a folder or a URL)
// for the newest full package, and installs it by unpacking the package's lib/net45/ files into
// app-<version>/ beside Update.exe. No delta packages, shortcuts, restart or removal of old versions.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NuGet;

namespace Squirrel
{
    public class UpdateManager : IDisposable
    {
        private readonly string feed;

        /// <summary>
        /// The newest full package that the last CheckForUpdate found, which UpdateApp installs.
        /// </summary>
        private ReleaseEntry newest;

        public UpdateManager(string urlOrPath)
        {
            feed = urlOrPath.TrimEnd('/', '\\');
        }

        /// <summary>
        /// An installed app runs from a version folder that has Update.exe beside it.
        /// </summary>
        public bool IsInstalledApp => File.Exists(Path.Combine(InstallRoot, "Update.exe"));

        private static string InstallRoot => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));

        private async Task<byte[]> Fetch(string name)
        {
            if (Uri.TryCreate(feed, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                using var http = new HttpClient();
                return await http.GetByteArrayAsync(feed + "/" + name);
            }
            return File.ReadAllBytes(Path.Combine(feed, name));
        }

        public async Task<UpdateInfo> CheckForUpdate()
        {
            var releases = System.Text.Encoding.UTF8.GetString(await Fetch("RELEASES"));
            // Each line is "<sha1> <name>-<version>-full.nupkg <size>"; delta packages are left out.
            newest = Regex.Matches(releases, @"[^\s]+-(\d+(?:\.\d+){1,3})-full\.nupkg")
                .Cast<Match>()
                .Select(m => new ReleaseEntry { Version = new SemanticVersion(m.Groups[1].Value), Filename = m.Value })
                .OrderBy(e => e.Version.Version)
                .LastOrDefault();
            var current = new SemanticVersion(Assembly.GetEntryAssembly().GetName().Version.ToString());
            return new UpdateInfo { CurrentlyInstalledVersion = new ReleaseEntry { Version = current }, FutureReleaseEntry = newest };
        }

        public async Task UpdateApp()
        {
            var entry = (newest ?? (await CheckForUpdate()).FutureReleaseEntry) ?? throw new InvalidOperationException("RELEASES names no full package.");
            var target = Path.Combine(InstallRoot, "app-" + entry.Version);
            using var zip = new ZipArchive(new MemoryStream(await Fetch(entry.Filename)));
            foreach (var file in zip.Entries.Where(e => e.FullName.StartsWith("lib/net45/") && e.Name != ""))
            {
                var path = Path.Combine(target, file.FullName.Substring("lib/net45/".Length));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                file.ExtractToFile(path, true);
            }
        }

        public void Dispose()
        {
        }
    }

    public class UpdateInfo
    {
        public ReleaseEntry CurrentlyInstalledVersion { get; set; }
        public ReleaseEntry FutureReleaseEntry { get; set; }
    }

    public class ReleaseEntry
    {
        public SemanticVersion Version { get; set; }
        public string Filename { get; set; }
    }
}

namespace NuGet
{
    public class SemanticVersion
    {
        private readonly string text;

        public SemanticVersion(string version)
        {
            text = version;
            Version = new Version(version.Split('-')[0]);
        }

        public Version Version { get; }

        public static bool operator <(SemanticVersion a, SemanticVersion b) => a.Version < b.Version;

        public static bool operator >(SemanticVersion a, SemanticVersion b) => a.Version > b.Version;

        public override string ToString() => text;
    }
}
