using System;
using selbevex;

namespace Xbox360Game4
{
    static class Program
    {
        static void Main(string[] args) {
            const Boolean RunMe = true;

            if (RunMe) {//Test mode, use debug catcher
                //Keep GL loaded for the whole process: the crash game reuses the GL entry points the first game loaded
                foreach (string gl in new[] { "libGL.so.1", "libEGL.so.1", "libGLdispatch.so.0" }) { System.Runtime.InteropServices.NativeLibrary.TryLoad(gl, out _); }
                try {
                    using (Game1 game = new Game1()) { game.Components.Add(new KeyboardGamePad(game)); game.Run(); }
                } catch (Exception e) {
                    //The handling in Game1.cs should have taken care of it, just trap and die here
                    if (Game1.quitGame == true) { return; }

                    //save crash EZ5
					string out_filename = Game1.saveDeviceBuildPath("SelbeVex","Crash.EZ5");
                    // The in-memory song is written to Crash.EZ5, and its path is stored in
                    // rememberFilename before the settings are saved.
                    Game1.saveDevice.Save("SelbeVex", out_filename, Game1.MasterSong.SaveSong);
                    Game1.rememberFilename = out_filename;
                    Game1.DoSaveSettings();

                    // This starts only after the first game has been disposed, so the two never
                    // run at once.
                    using (CrashDebugGame game2 = new CrashDebugGame(e)) { game2.Components.Add(new KeyboardGamePad(game2)); game2.Run(); }
                }
            } else {//Live mode, no debug catcher
                using (Game1 game3 = new Game1()) { game3.Run(); }
            }
        }
    }
}
