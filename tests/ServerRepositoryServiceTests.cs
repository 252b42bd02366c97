/*
 * Tests how ServerRepositoryService saves the server list to cockpit.json and seeds it from a
 * Settings.yaml beside the program, and how SettingsService reads the updater URL. Each test
 * deletes cockpit.json first so that it starts with no saved list. The assembly attribute turns
 * off parallel tests, since every test uses the same file paths.
 */
using System.IO;
using System.Linq;
using Xunit;
using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalriTra.Cockpit.Tests
{
    public class ServerRepositoryServiceTests
    {
        [Fact]
        public void KeepsTheServerListWithThePasswordOnlyEncoded()
        {
            File.Delete(Servers.CockpitJson);
            var repository = new ServerRepositoryService();
            var service = new ServiceInfo { ServiceName = "Plant", ServiceURL = Servers.PlanowUrl, UserId = "alice", Password = "alice-pw", ServerType = ServerType.PLANOW };

            repository.AddService(service);
            var stored = repository.LoadServices().Single();
            // The password reads back in plain text, but that text never appears in the saved
            // file.
            Assert.Equal("alice-pw", stored.Password);
            Assert.DoesNotContain("alice-pw", File.ReadAllText(Servers.CockpitJson));

            stored.ServiceName = "Plant A";
            repository.UpdateService(stored);
            Assert.Equal("Plant A", repository.LoadServices().Single().ServiceName);

            repository.RemoveService(stored);
            Assert.Empty(repository.LoadServices());
        }

        [Fact]
        public void TheFirstLoadSeedsTheListFromSettingsYamlBesideTheProgram()
        {
            File.Delete(Servers.CockpitJson);
            var yaml = SettingsService.GetApplicationFilePath("Settings.yaml");
            // The YAML lists two servers, each with a name, URL and type, along with an updater
            // URL.
            File.WriteAllText(yaml, "UpdaterUrl: http://127.0.0.1:5733/feed\nServers:\n  - name: Plant\n    url: http://plant\n    type: planow\n  - name: Yard\n    url: http://yard\n    type: pregare\n");
            try
            {
                var seeded = new ServerRepositoryService().LoadServices();

                Assert.Equal(new[] { ("Plant", ServerType.PLANOW), ("Yard", ServerType.PREGARE) }, seeded.Select(s => (s.ServiceName, s.ServerType)));
                Assert.Equal("http://127.0.0.1:5733/feed", SettingsService.GetUpdaterUrl());
                // Once the YAML is gone, two servers still load because the first load saved the
                // seeded list to cockpit.json, while the updater URL falls back to its built-in
                // default.
                File.Delete(yaml);
                Assert.Equal(2, new ServerRepositoryService().LoadServices().Count);
                Assert.Equal("https://updates.example/products/orario-cockpit", SettingsService.GetUpdaterUrl());
            }
            finally
            {
                // Removes both files even after a failed assertion, so later tests start from an
                // empty state.
                File.Delete(yaml);
                File.Delete(Servers.CockpitJson);
            }
        }
    }
}
