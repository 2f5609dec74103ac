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

        /// <summary>Share of near-white pixels of the screen in the crop (WxH+X+Y).</summary>
        static double Whiteness(string crop)
        {
            string mean = Run("sh", "-c \"import -window root png:- | convert png:- -crop " + crop + " +repage -colorspace Gray -threshold 90% -format '%[fx:mean]' info:\"");
            return double.Parse(mean, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Where "start selbevex+" of "Press back to start selbevex+" is drawn.</summary>
        static double StartTextWhiteness()
        {
            return Whiteness("210x18+640+56");
        }

        static void Key(string key)
        {
            // Held long enough for a frame to see it even on a busy machine.
            Run("xdotool", "keydown " + key + " sleep 0.4 keyup " + key);
            Thread.Sleep(1500);
        }

        /// <summary>
        /// Starts the program on a save root of its own, with settings saved by the program itself
        /// (so the first-run welcome stays away) that remember the song file named.
        /// </summary>
        static Process StartProgram(string name, string rememberedFile)
        {
            string saveRoot = Path.Combine(GameHost.SaveRoot, name);
            Directory.CreateDirectory(Path.Combine(saveRoot, "SelbeVex"));
            GameHost.Run(g =>
            {
                bool remember = Game1.rememberSong;
                string file = Game1.rememberFilename, directory = Game1.currentDirectory;
                Game1.rememberSong = rememberedFile != "";
                Game1.rememberFilename = rememberedFile;
                Game1.currentDirectory = "";
                Game1.DoSaveSettingsNew(File.Create(Path.Combine(saveRoot, "SelbeVex", Game1.settingsfilename)));
                Game1.rememberSong = remember;
                Game1.rememberFilename = file;
                Game1.currentDirectory = directory;
            });
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "selbevex.dll") { WorkingDirectory = AppContext.BaseDirectory };
            start.Environment["SELBEVEX_SAVE_ROOT"] = saveRoot;
            return Process.Start(start);
        }

        /// <summary>
        /// Jobs 1, 3 and 48: the program starts to "Press back to start", Back on the pad (F9)
        /// chooses the pad and leaves that screen for the main menu; Up to Quit, A, and A on Yes
        /// quit: the process exits with code 0 without waiting out the credits.
        /// </summary>
        [Fact]
        public void StartChooseThePadWithBackThenQuitEndsTheProcess()
        {
            using (Process program = StartProgram("run", ""))
            {
                try
                {
                    GameHost.WaitFor(() => StartTextWhiteness() > 0.05, 120);
                    Key("F9");
                    GameHost.WaitFor(() => StartTextWhiteness() < 0.005, 20);

                    Key("Up");
                    Key("F1");
                    Key("F1");
                    Assert.True(program.WaitForExit(15000), "the program did not exit");
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    if (!program.HasExited) program.Kill();
                }
            }
        }

        /// <summary>
        /// Job 4: with the pad plugged in, a remembered song that cannot be read throws at the
        /// settings load; the song is saved and remembered as Crash.EZ5, the crash screen shows
        /// "selbevex+ has crashed" and Back ends the process with code 0.
        /// </summary>
        [Fact]
        public void CrashSavesTheSongShowsTheCrashScreenAndBackEndsTheProcess()
        {
            string folder = Path.Combine(GameHost.SaveRoot, "crash", "SelbeVex");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Crashy.EZ5"), "Crashy\nme\nabc\n");
            using (Process program = StartProgram("crash", "Crashy.EZ5"))
            {
                try
                {
                    Run("xdotool", "search --sync --pid " + program.Id);
                    Key("F9");
                    GameHost.WaitFor(() => File.Exists(Path.Combine(folder, "Crash.EZ5")), 120);
                    GameHost.WaitFor(() => File.ReadAllText(Path.Combine(folder, Game1.settingsfilename)).Contains("\nCrash.EZ5\n"), 10);
                    GameHost.WaitFor(() => program.HasExited || Whiteness("180x16+300+176") > 0.05, 30);
                    Assert.False(program.HasExited, "the program ended with code " + (program.HasExited ? program.ExitCode : 0));

                    Key("F9");
                    Assert.True(program.WaitForExit(15000), "the crash screen did not exit");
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
