/*
 * Builds a CockpitViewModel around a new ServerRepositoryService and the Uran control, and makes
 * it the window's data context. Window position, size, maximized state and sidebar width are
 * restored from user settings when the native window is created, and saved again on close. After
 * the first render the window starts the update check and the service load. The view model's
 * OnClosing can veto the close, and then nothing is saved. Collapsing the sidebar expander hides
 * the splitter and remembers the pane width so that expanding restores it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ZalriTra.Cockpit.Services;
using ZalriTra.Cockpit.WPF.Properties;
using ZalriTra.Cockpit.WPF.ViewModels;
using Serilog;
using System.Windows.Controls;
using System.Windows.Forms;

namespace ZalriTra.Cockpit.WPF
{
    /// <summary>
    /// Main window for the Cockpit
    /// </summary>
    public partial class MainWindow : Window
    {
        CockpitViewModel ViewModel;

        public MainWindow()
        {
            InitializeComponent();
            var serverRepositoryService = new ServerRepositoryService();
            // The view model receives Uran directly and is told of its size changes through
            // ResizeUran.
            ViewModel = new CockpitViewModel(serverRepositoryService, Uran);
            DataContext = ViewModel;
        }

        /// <summary>
        /// Restore settings from .config while loading Cockpit
        /// </summary>
        private void CockpitView_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                Top = Settings.Default.Top;
                Left = Settings.Default.Left;
                this.Height = Settings.Default.Height;
                this.Width = Settings.Default.Width;
                if (Settings.Default.Maximized)
                {
                    WindowState = WindowState.Maximized;
                }
                this.LeftPane.Width = new GridLength(Settings.Default.LeftPaneWidth, GridUnitType.Pixel);
            }
            catch (Exception ex)
            {
                // Any failure while reading or applying a stored value falls back to a 900x600
                // normal window at 100,100 with a 200-pixel pane. This overwrites any values
                // already applied before the failure.
                Log.Warning(ex, "Error restoring window settings");
                Top = 100;
                Left = 100;
                this.Width = 900;
                this.Height = 600;
                this.WindowState = WindowState.Normal;
                this.LeftPane.Width = new GridLength(200, GridUnitType.Pixel);
            }
        }

        private void CockpitView_ContentRendered(object sender, EventArgs e)
        {
            // ContentRendered fires after the window is first drawn, so these calls start once the
            // window is visible.
            ViewModel?.CheckForUpdate(false);
            ViewModel?.LoadServices();
        }

        /// <summary>
        /// Saving current Cockpit state into .config file
        /// </summary>
        private void CockpitView_Closing(object sender, CancelEventArgs e)
        {
            // Returning before the save keeps the stored settings unchanged when the close is
            // vetoed.
            if (!ViewModel.OnClosing())
            {
                //avoid closing window
                e.Cancel = true;
                return;
            }
            //restoring window size if maximized
            if (this.WindowState == WindowState.Maximized)
            {
                // While maximized, the normal-state bounds are taken from RestoreBounds. The next
                // start applies these bounds and then maximizes the window.
                Settings.Default.Top = RestoreBounds.Top;
                Settings.Default.Left = RestoreBounds.Left;
                Settings.Default.Height = RestoreBounds.Height;
                Settings.Default.Width = RestoreBounds.Width;
                Settings.Default.Maximized = true;
            }
            else
            {
                Settings.Default.Top = Top;
                Settings.Default.Left = Left;
                Settings.Default.Height = this.Height;
                Settings.Default.Width = this.Width;
                Settings.Default.Maximized = false;
            }
            // Only pixel widths are stored. While the sidebar is collapsed the pane is Auto, so
            // the previously saved width is kept.
            if (LeftPane.Width.IsAbsolute)
            {
                Settings.Default.LeftPaneWidth = LeftPane.Width.Value;
            }
            Settings.Default.Save();
        }

        private void Uran_Resize(object sender, EventArgs e)
        {
            ViewModel.ResizeUran();
        }

        //the expander (containing the sidebar) is going to redim when the Expander toogles
        GridLength lastWidth = GridLength.Auto;
        /// <summary>
        /// lastWidth holds the pane width from just before the last collapse. It starts as Auto, so
        /// expanding before any collapse sets the pane to Auto.
        /// </summary>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            lastWidth = LeftPane.Width;
            LeftPane.Width = GridLength.Auto;
            Splitter.Visibility = Visibility.Collapsed; //disable resizing
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            LeftPane.Width = lastWidth;
            if(Splitter!=null)
            {
                Splitter.Visibility = Visibility.Visible; //enable resizing
            }
        }
    }
}
