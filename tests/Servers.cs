using System;
using System.Diagnostics;
using System.IO;

namespace ZalriTra.Cockpit.Tests
{
    /// <summary>
    /// Where the stand-in servers listen (handed in by tests/run.sh) and where the settings live.
    /// </summary>
    static class Servers
    {
        public static string PlanowUrl => Environment.GetEnvironmentVariable("PLANOW_URL") ?? "http://127.0.0.1:5731";

        public static string PregareUrl => Environment.GetEnvironmentVariable("PREGARE_URL") ?? "http://127.0.0.1:5732";

        public static string CockpitJson => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZALRITRA\\OrarioCockpit", "cockpit.json");
    }
}
