/*
 * Sets up a daily rolling file log, kept for 31 files, when the application object is built. It
 * then allows one running instance by taking a named system mutex at startup. OnExit releases the
 * mutex only if this process acquired it.
 */
using System.Windows;
using Serilog;
using System.Text.Json;
using ZalriTra.Cockpit.Models;
using System.IO;
using ZalriTra.Cockpit.WPF.Properties;
using System.Threading;

namespace ZalriTra.Cockpit.WPF
{
    public partial class App : Application
    {
        private const string MutexName = "ZalriTra.Cockpit.WPF";

        private static readonly Mutex Mutex = new Mutex(false, MutexName);
        static bool _hasHandle = false;

        public App()
        {
            Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .WriteTo.File("logs/cockpit.log", rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31)
            .CreateLogger();

            Log.Information("Application Started");
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // A zero timeout makes this a non-blocking test: true means this process now owns the
            // mutex, and false means another process holds it, so base startup is skipped.
            _hasHandle = Mutex.WaitOne(0, false);

            if (!_hasHandle)
            {
                MessageBox.Show(ZalriTra.Cockpit.WPF.Properties.Resources.MultipleInstanceError, ZalriTra.Cockpit.WPF.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }
            else
            {
                base.OnStartup(e);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_hasHandle)
            {
                Mutex.ReleaseMutex();
            }
            Mutex.Close();
            base.OnExit(e);
        }
    }
}
