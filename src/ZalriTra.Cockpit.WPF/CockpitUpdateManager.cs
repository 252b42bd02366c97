/*
 * Checks a Squirrel update feed and can install a newer release of the running application.
 * CheckForUpdate skips builds that are not installed and sets the view model's UpdateAvailable
 * flag by comparing versions. It prompts only when the call is forced or the AutomaticUpdate
 * setting is on. Declining the prompt turns AutomaticUpdate off, so later unforced checks stay
 * silent. Errors inside the check are logged and not rethrown.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using ZalriTra.Cockpit.Services;
using ZalriTra.Cockpit.WPF.Properties;
using ZalriTra.Cockpit.WPF.ViewModels;
using Serilog;
using Squirrel;
using ZalriTra.Cockpit.WPF.Commands;

namespace ZalriTra.Cockpit.WPF
{
    public class CockpitUpdateManager
    {
        public async Task CheckForUpdate(Window owner, CockpitViewModel model, bool forced = false)
        {
            // Runs before the try below, so a failure to read the URL is not caught and reaches
            // the caller.
            var manifestUrl = SettingsService.GetUpdaterUrl();
            try
            {
                using var mgr = new UpdateManager(manifestUrl);
                if (!mgr.IsInstalledApp)
                {
                    Log.Information("Skipping update check, this is not an installed application.");
                    return;
                }

                var info = await mgr.CheckForUpdate();

                if (info == null)
                {
                    model.UpdateAvailable = false;
                    return;
                }

                var current = info.CurrentlyInstalledVersion?.Version ?? new NuGet.SemanticVersion("0.0.0.0");
                var latest = info.FutureReleaseEntry?.Version ?? new NuGet.SemanticVersion("0.0.0.0");

                Log.Information("Currently installed: " + current);
                Log.Information("Latest version: " + latest);

                model.UpdateAvailable = current < latest;

                if (forced || Settings.Default.AutomaticUpdate)
                {
                    if (model.UpdateAvailable)
                    {
                        var message = string.Format(Resources.AskUpdateSelf, latest);

                        if (MessageBox.Show(owner, message, Resources.UpdateAvailable, MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                            MessageBoxResult.Yes)
                        {
                            await mgr.UpdateApp();
                            // The running process keeps its current version, hence the notice that
                            // the update applies after a restart.
                            MessageBox.Show(owner, Resources.UpdateTakeEffectAfterRestart, Resources.UpdateInstalled, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            // The setting is only changed in memory here; it is written when
                            // Settings.Default.Save runs, as on main window close.
                            Settings.Default.AutomaticUpdate = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Information("Could not check for updates: " + ex.ToString());
            }
        }
    }
}
