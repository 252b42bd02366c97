/*
 * Reads and writes the cockpit settings as indented UTF-8 JSON in a folder under the user's
 * application data, creating that folder whenever its path is requested. On the first load, when
 * no JSON file exists, the server list is seeded from a Settings.yaml file beside the executable
 * and written out at once. Later loads read the JSON. The same YAML file also supplies the updater
 * address, with a built-in default.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using ZalriTra.Cockpit.Models;
using YamlDotNet.RepresentationModel;

namespace ZalriTra.Cockpit.Services
{
    public class SettingsService
    {
        const string SettingsFileName = "cockpit.json";

        public SettingsService()
        {
        }

        /// <summary>
        /// Creates the folder as a side effect, so callers can write to the returned path directly.
        /// </summary>
        internal static string GetSettingsFilePath(string filename = SettingsFileName)
        {
            string specialFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string appFolder = Path.Combine(specialFolder, "ZALRITRA\\OrarioCockpit");
            if (Directory.Exists(appFolder) == false)
            {
                Directory.CreateDirectory(appFolder);
            }
            return Path.Combine(appFolder, filename);
        }

        /// <summary>
        /// Resolves files next to the running assembly, not in the user's folder.
        /// </summary>
        public static string GetApplicationFilePath(string filename)
        {
            return Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), filename);
        }

        public CockpitSettings LoadSettings()
        {

            string settingsFile = GetSettingsFilePath(SettingsFileName);
            if (File.Exists(settingsFile))
            {
                var json = File.ReadAllText(settingsFile);
                CockpitSettings settings = JsonSerializer.Deserialize<CockpitSettings>(json);
                return settings;
            }
            // Seeding writes the file at once, even when the YAML yields an empty list, so the
            // YAML server list is not consulted again while the JSON file exists.
            var cockpitSettings = new CockpitSettings();
            var initialServices = LoadInitialServices();
            cockpitSettings.Services = initialServices;
            SaveSettings(cockpitSettings);
            return cockpitSettings;
        }

        public void SaveSettings(CockpitSettings settings)
        {
            var settingsString = JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true });
            string settingsFile = GetSettingsFilePath(SettingsFileName);
            File.WriteAllText(settingsFile, settingsString, Encoding.UTF8);
        }

        /// <summary>
        /// A missing file, or any read or parse failure (logged as a warning), gives an empty list.
        /// </summary>
        internal List<ServiceInfo> LoadInitialServices()
        {
            string file = GetApplicationFilePath("Settings.yaml");
            Log.Information("LoadInitialServices from {file}", file);
            try
            {
                if (File.Exists(file) == false)
                {
                    return new List<ServiceInfo>();
                }
                using var reader = new StreamReader(file, Encoding.UTF8);
                var yamlStream = new YamlStream();
                yamlStream.Load(reader);
                // With two or more YAML documents the second one is used, otherwise the first;
                // e.g. a file with three documents reads Documents[1].
                int d = (yamlStream.Documents.Count >= 2) ? 1 : 0;
                var servers = yamlStream.Documents[d].RootNode["Servers"] as YamlSequenceNode;
                // Each entry gets a new GUID, and its user id and password stay empty. Any type
                // other than planow, such as a misspelling, becomes PREGARE.
                return servers.Children.Select(c => new ServiceInfo()
                {
                    Id = System.Guid.NewGuid().ToString(),
                    ServiceName = c["name"].ToString(),
                    ServiceURL = c["url"].ToString(),
                    ServerType = (c["type"].ToString() == "planow") ? ServerType.PLANOW : ServerType.PREGARE,
                }).ToList();
            }
            catch (Exception e)
            {
                Log.Warning(e, $"Failed to read {file}");
            }
            return new List<ServiceInfo>();
        }

        /// <summary>
        /// Reads UpdaterUrl from the same document that LoadInitialServices uses. It falls back to
        /// the default when the file is missing or reading fails.
        /// </summary>
        public static string GetUpdaterUrl()
        {
            string defaultUrl = "https://updates.example/products/orario-cockpit";
            string file = GetApplicationFilePath("Settings.yaml");
            try
            {
                if (File.Exists(file) == false)
                {
                    return defaultUrl;
                }
                using var reader = new StreamReader(file, Encoding.UTF8);
                var yamlStream = new YamlStream();
                yamlStream.Load(reader);
                int d = (yamlStream.Documents.Count >= 2) ? 1 : 0;
                return yamlStream.Documents[d].RootNode["UpdaterUrl"].ToString();
            }
            catch (Exception e)
            {
                Log.Warning(e, $"Failed to read {file}");
            }
            return defaultUrl;
        }
    }
}
