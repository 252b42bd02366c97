using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace ZalriTra.Cockpit.Tests
{
    /// <summary>
    /// Takes the place of the local editor the program embeds: each launch reads the downloaded
    /// file and starts a real short process whose exit ends the editing.
    /// </summary>
    class Editor
    {
        public List<(string Content, object Target, string Title, bool IsEditing, Process Process, FileInfo File)> Launches { get; } = new();

        public Process Launch(FileInfo kzd, object target, string title, bool isEditing)
        {
            var process = Process.Start(new ProcessStartInfo("sleep", "1") { UseShellExecute = false });
            process.EnableRaisingEvents = true;
            Launches.Add((File.ReadAllText(kzd.FullName), target, title, isEditing, process, kzd));
            return process;
        }

        /// <summary>
        /// Waits until the condition holds, for at most five seconds.
        /// </summary>
        public static async Task Eventually(Func<Task<bool>> condition)
        {
            for (int i = 0; i < 50 && !await condition(); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(await condition());
        }

        public static FileInfo TempFile(string content)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, content);
            return new FileInfo(path);
        }
    }
}
