// Plain stand-in for the Squirrel.Windows update framework, which is not served here: only the
// members CockpitUpdateManager calls. It reads the RELEASES list at the feed (a folder or a URL)
// for the newest version; it installs nothing.
using System;
using System.IO;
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

        public UpdateManager(string urlOrPath)
        {
            feed = urlOrPath.TrimEnd('/', '\\');
        }

        /// <summary>
        /// An installed app runs from a version folder that has Update.exe beside it.
        /// </summary>
        public bool IsInstalledApp => File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Update.exe"));

        public async Task<UpdateInfo> CheckForUpdate()
        {
            string releases;
            if (Uri.TryCreate(feed, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                using var http = new HttpClient();
                releases = await http.GetStringAsync(feed + "/RELEASES");
            }
            else
            {
                releases = File.ReadAllText(Path.Combine(feed, "RELEASES"));
            }
            // Each line is "<sha1> <name>-<version>-full.nupkg <size>"; delta packages are left out.
            var newest = Regex.Matches(releases, @"-(\d+(?:\.\d+){1,3})-full\.nupkg")
                .Cast<Match>()
                .Select(m => new ReleaseEntry { Version = new SemanticVersion(m.Groups[1].Value) })
                .OrderBy(e => e.Version.Version)
                .LastOrDefault();
            var current = new SemanticVersion(Assembly.GetEntryAssembly().GetName().Version.ToString());
            return new UpdateInfo { CurrentlyInstalledVersion = new ReleaseEntry { Version = current }, FutureReleaseEntry = newest };
        }

        public Task UpdateApp()
        {
            throw new NotSupportedException("This stand-in installs no release.");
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
