using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The crash report as a player meets it: the built game, in its own process (disposing a Game shuts SDL down for the
    /// whole process), throws while it loads, and Program.Main shows the report in the ExceptionCatcher's window, a second
    /// Game made after the first is disposed.
    /// </summary>
    public class CrashReportTests
    {
        [Fact]
        public void AGameThatThrowsShowsItsReportInTheCatchersWindow()
        {
            // Climbs from the test's output folder to the game's build output; the test runs that
            // built dll in a process of its own.
            string game = Path.GetFullPath(Path.Combine("..", "..", "..", "..", "..", "003_Solar2", "bin", "Debug", "net10.0"));
            // A fresh folder for each run, so no earlier run's files can change the outcome.
            string folder = Path.Combine(Path.GetTempPath(), "crash-" + Guid.NewGuid().ToString("N"));

            // Main reads the language files from its working folder; a line that is not key=text makes it throw.
            Directory.CreateDirectory(Path.Combine(folder, "Languages"));
            // The first line is the language name; the second has no '=', which is the line that
            // makes Main throw.
            File.WriteAllText(Path.Combine(folder, "Languages", "en.txt"), "en\nno equals sign\n");

            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(game, "Solar2.dll") + "\"")
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            // Points the game's user data into the same temp folder, so whatever it writes there
            // is deleted with it.
            start.Environment["XDG_DATA_HOME"] = folder;

            StringBuilder output = new StringBuilder();
            using (ManualResetEventSlim reported = new ManualResetEventSlim())
            using (Process process = Process.Start(start))
            {
                // OutputDataReceived runs on another thread than the asserts, so every use of the
                // builder takes its lock.
                process.OutputDataReceived += (sender, line) =>
                {
                    lock (output)
                    {
                        output.AppendLine(line.Data);
                    }
                    // Data is null once the stream ends.
                    if (line.Data != null && line.Data.StartsWith("--- Stack Trace ---"))
                        reported.Set();
                };
                process.BeginOutputReadLine();
                try
                {
                    // The report is printed, then the catcher's window stays until a key is pressed.
                    Assert.True(reported.Wait(TimeSpan.FromMinutes(2)), output.ToString());
                    // Still running after ten seconds shows the catcher's window waits for a key
                    // rather than letting the process exit.
                    Assert.False(process.WaitForExit(10000), output.ToString());
                    lock (output)
                    {
                        Assert.Contains("expected key=text", output.ToString());
                    }
                    // The report goes to standard output; no log.txt is written into the working
                    // folder.
                    Assert.False(File.Exists(Path.Combine(folder, "log.txt")));
                }
                finally
                {
                    // The catcher's window never closes by itself, so the process is killed before
                    // its folder is deleted.
                    if (!process.HasExited)
                        process.Kill();
                    process.WaitForExit();
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
