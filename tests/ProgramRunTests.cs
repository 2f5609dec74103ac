using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace selbevex.Tests
{
    /// <summary>
    /// The program run as its user runs it: its own process on this X display, driven with keys
    /// sent by xdotool to the gamepad stand-in, and watched through screenshots.
    /// </summary>
    public class ProgramRunTests
    {
        static string Run(string file, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>Share of near-white pixels where "start selbevex+" of "Press back to start selbevex+" is drawn.</summary>
        static double StartTextWhiteness()
        {
            string mean = Run("sh", "-c \"import -window root png:- | convert png:- -crop 210x18+640+56 +repage -colorspace Gray -threshold 90% -format '%[fx:mean]' info:\"");
            return double.Parse(mean, System.Globalization.CultureInfo.InvariantCulture);
        }

        static void Key(string key)
        {
            // Held long enough for a frame to see it even on a busy machine.
            Run("xdotool", "keydown " + key + " sleep 0.4 keyup " + key);
            Thread.Sleep(1500);
        }

        /// <summary>
        /// Jobs 1, 3 and 48: the program starts to "Press back to start", Back on the pad (F9)
        /// chooses the pad and leaves that screen for the main menu; Up to Quit, A, and A on Yes
        /// quit: the credits roll once and the process exits with code 0.
        /// </summary>
        [Fact]
        public void StartChooseThePadWithBackThenQuitEndsTheProcess()
        {
            string saveRoot = Path.Combine(GameHost.SaveRoot, "run");
            Directory.CreateDirectory(Path.Combine(saveRoot, "SelbeVex"));
            // Settings saved by the program itself, so the first-run welcome stays away.
            GameHost.Run(g => Game1.DoSaveSettings());
            File.Copy(Path.Combine(GameHost.SaveRoot, "SelbeVex", Game1.settingsfilename), Path.Combine(saveRoot, "SelbeVex", Game1.settingsfilename), true);

            ProcessStartInfo start = new ProcessStartInfo("dotnet", "selbevex.dll") { WorkingDirectory = AppContext.BaseDirectory };
            start.Environment["SELBEVEX_SAVE_ROOT"] = saveRoot;
            using (Process program = Process.Start(start))
            {
                try
                {
                    GameHost.WaitFor(() => StartTextWhiteness() > 0.05, 120);
                    Key("F9");
                    GameHost.WaitFor(() => StartTextWhiteness() < 0.005, 20);

                    Key("Up");
                    Key("F1");
                    Key("F1");
                    Assert.True(program.WaitForExit(300000), "the program did not exit");
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    if (!program.HasExited) program.Kill();
                }
            }
        }
    }
}
