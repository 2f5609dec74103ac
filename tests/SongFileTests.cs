/*
 * Drives the song and settings screens of the running game the way the pad would, and checks what
 * lands in the SelbeVex save folder. Tests build an editing song with NewSong and call Game1
 * methods on the game thread through GameHost. Press runs a menu item's action with its argument,
 * and Do and WaitForList hold each step until the file-list thread has filled the folder list.
 * Results are read straight from disk with Stored, LoadFiles or File.Exists, and alerts are found
 * in the message list by reflection. The tests share the game's state and save folder, so each one
 * sets up the song, folder and settings it relies on.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace selbevex.Tests
{
    public class SongFileTests
    {
        /// <summary>
        /// All song paths below resolve under the SelbeVex folder of the test save root; shared and
        /// received songs sit in subfolders of it.
        /// </summary>
        static readonly string Root = Path.Combine(GameHost.SaveRoot, "SelbeVex");

        // A 4-block song at 120 BPM with one loop at block 3 of channel 2, made the editing song.
        static void NewSong(string name, int loop)
        {
            GameHost.Run(g =>
            {
                SongData s = new SongData();
                s.InitValues();
                s.Name = name;
                s.Author = "Tester";
                s.Blurb = "bl";
                s.BPM = 120;
                s.Block[3, 2].packNumber = 0;
                s.Block[3, 2].loopNumber = loop;
                s.Block[3, 2].sliceNumber = 1;
                // After this the details strings in these tests count the song as 3 Blocks, the
                // index of its one placed block.
                s.DoSongEnd();
                Game1.MasterSong = s;
                // Saves then remember the song and save the settings, which lets alerts show.
                Game1.rememberSong = true;
            });
        }

        /// <summary>
        /// Deletes the named files under Root where present, so a test starts without a copy from
        /// an earlier run; a name may include a subfolder.
        /// </summary>
        static void Remove(params string[] files)
        {
            foreach (string f in files)
            {
                if (File.Exists(Path.Combine(Root, f))) File.Delete(Path.Combine(Root, f));
            }
        }

        /// <summary>
        /// Reads a stored song straight from disk into a new SongData, so checks see the file's
        /// content and not the editing song.
        /// </summary>
        static SongData Stored(string file)
        {
            using (FileStream s = File.OpenRead(Path.Combine(Root, file))) return new SongData().LoadSong(s);
        }

        // Runs a Game1 method on the game thread, then waits for the file-list thread it may start.
        static void Do(string method, params object[] args)
        {
            GameHost.Run(g => GameHost.Call(method, args));
            WaitForList();
        }

        static void WaitForList()
        {
            // The list is ready once mxfiles is no longer negative; being in the DemoSongs folder
            // also ends the wait without any count.
            GameHost.WaitFor(() => Game1.mxfiles >= 0 || Game1.currentDirectory == "DemoSongs", 20);
        }

        // Runs the action of the shown menu, pop-up or dialog item with this text, as A on it does;
        // waits for the item while the menu is rebuilt, and with lists for the file-list thread it starts.
        static void Press(string text, bool lists = false)
        {
            GameHost.WaitFor(() => GameHost.Run(g =>
            {
                // Mode 3 shows the full-screen menu; any other mode is read through the
                // context-menu arrays, which pop-ups and dialogs use too.
                bool big = Game1.currentmode == 3;
                string[] texts = GameHost.Get<string[]>(big ? "menuText" : "contextmenuText");
                // The count field holds the last item's index, hence the + 1; the search stops
                // there so text beyond the shown items is not matched.
                int i = Array.IndexOf(texts, text, 0, GameHost.Get<int>(big ? "menuItemCount" : "MaxMenuItems") + 1);
                // Returning false makes WaitFor try again, as the menu may still be rebuilding
                // after the last press.
                if (i < 0) return false;
                short arg = GameHost.Get<short[]>(big ? "menuArg" : "contextmenuArg")[i];
                GameHost.Get<MenuAction[]>(big ? "MenuFunction" : "ContextMenuFunction")[i](arg);
                return true;
            }), 10);
            // Two frames let the game draw and react to the new menu before the next check.
            GameHost.Frames(2);
            if (lists) WaitForList();
        }

        static bool Alerted(string headline)
        {
            // Messaging keeps its alerts in a private static field, reached by reflection; each
            // entry's public headline field is compared as text.
            IEnumerable list = (IEnumerable)typeof(Messaging).GetField("messageList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return list.Cast<object>().Any(m => (string)m.GetType().GetField("headline").GetValue(m) == headline);
        }

        [Fact]
        public void FirstRunWithoutSettingsShowsWelcomeAndLoadsDemo1()
        {
            GameHost.ToEditor();
            NewSong("Mine", 1);
            // With the settings file removed, the next settings load takes the first-run path.
            Remove("setD1.sav");
            GameHost.Run(g =>
            {
                // The welcome is shown once a session; clearing its seen flag lets this load show
                // it again.
                GameHost.Get<bool[]>("contextmenu_popup_have_seen_this_session")[40] = false;
                GameHost.Call("DoLoadSettings");
            });
            // The load opens the welcome as menu 141 and replaces the editing song with the first
            // demo.
            Assert.Equal("Welcome to selbevex", GameHost.Get<string>("menutitle"));
            Assert.Equal(141, GameHost.Get<short>("NMScurrentmenu"));
            Assert.Equal("Demo Song 1", Game1.MasterSong.Name);
            Press("Close");
            // Closing the welcome returns to the editor, mode 1.
            Assert.Equal(1, Game1.currentmode);
        }

        [Fact]
        public void ToggledOptionAndSettingsAreSavedAndReadBack()
        {
            // The defaults that the saved settings differ from, and that the test leaves behind.
            void Defaults()
            {
                Game1.rememberSong = true;
                GameHost.Set("crosshair", false);
                GameHost.Set("vlramp", 1f);
                Game1.currentDirectory = "";
                GameHost.Get<bool[]>("contextmenu_popup_dont_show")[49] = false;
            }
            GameHost.ToEditor();
            try
            {
                GameHost.Run(g =>
                {
                    // Values that differ from the defaults, so reading them back can only come
                    // from the saved file.
                    Game1.rememberSong = true;
                    GameHost.Set("crosshair", true);
                    GameHost.Set("vlramp", 1.5f);
                    Game1.currentDirectory = "SharedSongs";
                    GameHost.Get<bool[]>("contextmenu_popup_dont_show")[49] = true;
                    // Toggling turns rememberSong from true to false and saves the settings
                    // together with the values set above.
                    GameHost.Call("ToggleRememberSong", 0);
                    // The defaults then overwrite those values in memory, and the flag marks the
                    // settings as loaded before, so the load below must restore them from the
                    // file.
                    Defaults();
                    GameHost.Set("alreadyloadedsettingsonce", true);
                    GameHost.Call("DoLoadSettings");
                });
                Assert.False(Game1.rememberSong);
                Assert.True(GameHost.Get<bool>("crosshair"));
                Assert.Equal(1.5f, GameHost.Get<float>("vlramp"));
                Assert.Equal("SharedSongs", Game1.currentDirectory);
                Assert.True(GameHost.Get<bool[]>("contextmenu_popup_dont_show")[49]);
                Assert.True(GameHost.Get<bool>("settingsloaded"));
            }
            finally
            {
                GameHost.Run(g =>
                {
                    Defaults();
                    // Writes the defaults back to the settings file so later tests and runs do not
                    // start from the toggled values.
                    Game1.DoSaveSettings();
                });
            }
        }

        [Fact]
        public void CrashSaveLoadsBackAsTheRememberedSongOnNextSettingsLoad()
        {
            GameHost.ToEditor();
            NewSong("Crashed Tune", 4);
            GameHost.Run(g =>
            {
                Game1.rememberSong = true;
                Game1.currentDirectory = "";
                // The song and settings as a crash leaves them (job 4's run test sees the crash write them).
                Game1.saveDevice.Save("SelbeVex", "Crash.EZ5", Game1.MasterSong.SaveSong);
                // The settings now remember Crash.EZ5 in the root folder.
                Game1.rememberFilename = "Crash.EZ5";
                Game1.DoSaveSettings();
                // The next start.
                Game1.MasterSong.ClearSong();
                Game1.rememberFilename = "";
                // Clearing the flag makes this load count as the first of the session, when the
                // remembered song is read back.
                GameHost.Set("alreadyloadedsettingsonce", false);
                GameHost.Call("DoLoadSettings");
            });
            Assert.Equal("Crashed Tune", Game1.MasterSong.Name);
            Assert.Equal(4, Game1.MasterSong.Block[3, 2].loopNumber);
            // The length comes from the loaded file: 3, the block index of the one placed loop.
            Assert.Equal(3, Game1.MasterSong.SongLength);
            Assert.Equal("Crash.EZ5", Game1.rememberFilename);
        }

        [Fact]
        public void SongInfoShowsAuthorNameLengthTempoAndBlurb()
        {
            NewSong("Info Tune", 1);
            GameHost.Run(g =>
            {
                GameHost.Call("ShowMenu", 20);
                GameHost.Call("ShowSongInfo", 0);
            });
            // The details text is built from the editing song: author and name from NewSong, the
            // tempo of 120 and the blurb last.
            string text = GameHost.Get<string>("popuptext");
            Assert.Equal("Song Details", GameHost.Get<string>("menutitle"));
            Assert.Contains(": Tester", text);
            Assert.Contains(": Info Tune", text);
            Assert.Contains("Length: 0m 05s", text);
            Assert.Contains("Tempo: 120 Beats Per Minute", text);
            Assert.EndsWith("bl", text);
            // Closing returns to the menu the details were opened from, 20.
            Press("Close");
            Assert.Equal(20, GameHost.Get<short>("NMScurrentmenu"));
        }

        [Fact]
        public void BlurbEditorStoresTheTypedText()
        {
            NewSong("Blurb Tune", 1);
            GameHost.Run(g =>
            {
                GameHost.Call("ShowMenu", 20);
                GameHost.Call("ShowSongBlurbEditor", 0);
            });
            // The editor starts from the song's current blurb; setting textEntry directly takes
            // the place of typing.
            Assert.Equal("bl", GameHost.Get<string>("textEntry"));
            GameHost.Set("textEntry", "fresh notes");
            Press("Save");
            Assert.Equal("fresh notes", Game1.MasterSong.Blurb);
            Assert.Equal(20, GameHost.Get<short>("NMScurrentmenu"));
        }

        [Fact]
        public void ClearSongEmptiesGridTitlesAndMutes()
        {
            NewSong("Full Tune", 1);
            GameHost.Run(g =>
            {
                // A muted channel, so the test can see that clearing the song also unmutes it.
                GameHost.Get<bool[]>("channelMuted")[2] = true;
                GameHost.Call("ShowMenu", 20);
                GameHost.Call("ShowSongClearConfirmation", 0);
            });
            Press("Yes, Clear this song");
            // The cleared name is translated string 23, and block 3 of channel 2 loses its pack,
            // reading -1.
            Assert.Equal(Game1.Translate(23), Game1.MasterSong.Name);
            Assert.Equal("", Game1.MasterSong.Author);
            Assert.Equal("", Game1.MasterSong.Blurb);
            Assert.Equal(-1, Game1.MasterSong.Block[3, 2].packNumber);
            Assert.False(GameHost.Get<bool[]>("channelMuted")[2]);
            Assert.Equal(1, Game1.currentmode);
        }

        [Fact]
        public void SavedSongIsListedWithDetailsLoadsBackAndIsGoneAfterDelete()
        {
            // Removes a copy from an earlier run so the save does not stop at the question for a
            // taken name.
            Remove("Round Trip.EZ5");
            NewSong("Old Name", 5);
            GameHost.Run(g =>
            {
                GameHost.Call("ShowMenu", 6);
                GameHost.Call("ShowSongNameEditor", 0);
            });
            Assert.Equal("Old Name", GameHost.Get<string>("textEntry"));
            // The '!' is dropped from the file name, giving Round Trip.EZ5; the song is checked
            // under the name Round Trip after loading too.
            GameHost.Set("textEntry", "Round Trip!");
            Press("Save", true);
            Assert.True(File.Exists(Path.Combine(Root, "Round Trip.EZ5")));
            Assert.Equal("Round Trip.EZ5", Game1.rememberFilename);
            // The part before ± is the list title and the part after is the blurb line; [0:07] is
            // (3 + 1) blocks × 1997.6 ms = 7990 ms, floored to whole seconds.
            EZStorage.DirObject listed = new SongUtilities().LoadFiles(Game1.saveDevice, "").Single(f => f.Filename == "Round Trip.EZ5");
            Assert.Equal("(Tester) Round Trip±[0:07] 120 BPM 3 Blocks,bl", listed.Details);

            Do("SetFolder", 0);
            // Folder 0 is the root folder; the song is cleared after listing so the load below
            // must come from the file.
            GameHost.Run(g => Game1.MasterSong.ClearSong());
            Assert.Equal("[0:07] 120 BPM 3 Blocks,bl", Game1.fileListPrettyBlurb[Array.IndexOf(Game1.fileList, "Round Trip.EZ5")]);
            // Pressing a song's title opens its menu of actions.
            Press("(Tester) Round Trip");
            Press("Load Song");
            Assert.Equal("Round Trip", Game1.MasterSong.Name);
            Assert.Equal(5, Game1.MasterSong.Block[3, 2].loopNumber);
            Assert.Equal(1, Game1.currentmode);

            Do("SetFolder", 0);
            Press("(Tester) Round Trip");
            Press("Delete Song");
            // Confirms the delete with the item whose text is translated string 29.
            Press(Game1.Translate(29), true);
            Assert.False(File.Exists(Path.Combine(Root, "Round Trip.EZ5")));
            // Only the first mxfiles entries of fileList are checked, as that is how many songs
            // the list holds.
            Assert.DoesNotContain("Round Trip.EZ5", Game1.fileList.Take(Game1.mxfiles));
        }

        [Fact]
        public void SavingUnderAStoredNameAsksAndOverwriteSongReplacesIt()
        {
            NewSong("Twice", 1);
            // Stores the first version, with loop 1, under the name Twice.
            Do("DoSaveGame", "Twice");
            NewSong("Twice", 2);
            GameHost.Run(g =>
            {
                GameHost.Call("ShowMenu", 6);
                GameHost.Call("ShowSongNameEditor", 0);
            });
            GameHost.Set("textEntry", "Twice");
            // The name is taken, so Save asks first, with title string 34; pressing string 35
            // returns to menu 6 and leaves the stored loop 1 as it was.
            Press("Save");
            Assert.Equal(Game1.Translate(34), GameHost.Get<string>("menutitle"));
            Press(Game1.Translate(35), true);
            Assert.Equal(1, Stored("Twice.EZ5").Block[3, 2].loopNumber);
            Assert.Equal(6, GameHost.Get<short>("NMScurrentmenu"));

            Do("SetFolder", 0);
            Press("(Tester) Twice");
            // Overwrite Song, once confirmed, writes the editing song with loop 2 over the stored
            // file.
            Press("Overwrite Song");
            Press(Game1.Translate(29), true);
            Assert.Equal(2, Stored("Twice.EZ5").Block[3, 2].loopNumber);
            Assert.Equal("Twice", Game1.MasterSong.Name);
        }

        [Fact]
        public void CopyToSharedNeedsDetailsAndUnShareDeletesTheCopy()
        {
            Remove("SharedSongs/Shared One.EZ5", "SharedSongs/No Details.EZ5");
            NewSong("Shared One", 1);
            Do("DoSaveGame", "Shared One");
            // Written through saveDevice directly, not through DoSaveGame, so the file has no
            // details recorded and lists under its file name.
            GameHost.Run(g => Game1.saveDevice.Save("SelbeVex", "No Details.EZ5", Game1.MasterSong.SaveSong));
            Do("SetFolder", 0);
            Press("(Tester) Shared One");
            Press("Copy to shared folder");
            Assert.True(File.Exists(Path.Combine(Root, "SharedSongs", "Shared One.EZ5")));
            Press("No Details.EZ5");
            Press("Copy to shared folder");
            // The copy is refused with an alert and no file is written to the shared folder.
            Assert.True(GameHost.Run(g => Alerted("Cant copy-No details")));
            Assert.False(File.Exists(Path.Combine(Root, "SharedSongs", "No Details.EZ5")));

            // Folder 2 lists SharedSongs; UnShare removes only the shared copy and keeps the root
            // one.
            Do("SetFolder", 2);
            Press("(Tester) Shared One");
            Press("UnShare Song");
            Press(Game1.Translate(29), true);
            Assert.False(File.Exists(Path.Combine(Root, "SharedSongs", "Shared One.EZ5")));
            Assert.True(File.Exists(Path.Combine(Root, "Shared One.EZ5")));
        }

        [Fact]
        public void FolderWithoutFilesListsNoFiles()
        {
            string received = Path.Combine(Root, "ReceivedSongs");
            // Deleting the folder makes the empty case one where the folder does not exist at all.
            if (Directory.Exists(received)) Directory.Delete(received, true);
            Do("SetFolder", 1);
            Assert.Equal("Received Files", Game1.currentDirectoryPretty);
            // Frames let the menu be rebuilt from the new list before it is read.
            GameHost.Frames(3);
            string[] items = GameHost.Run(g => GameHost.Get<string[]>("menuText").Take(GameHost.Get<int>("menuItemCount") + 1).ToArray());
            Assert.Equal(new[] { "Song Manager", "No Files" }, items);
        }

        [Fact]
        public void DemoFolderLoadsDemo1AndDemo2()
        {
            // Folder 3 is DemoSongs, whose demos load from their own menu items.
            Do("SetFolder", 3);
            Press("Load Demo 2");
            Assert.Equal("Demo Song 2", Game1.MasterSong.Name);
            Assert.Equal(1, Game1.currentmode);
            Do("SetFolder", 3);
            Press("Load Demo 1");
            Assert.Equal("Demo Song 1", Game1.MasterSong.Name);
        }

        [Fact]
        public void RebuildFolderKeepsDetailsAndPullInHistoricNeedsItsFolder()
        {
            NewSong("Kept", 1);
            Do("DoSaveGame", "Kept");
            GameHost.Run(g =>
            {
                Game1.currentDirectory = "";
                // Rebuilding the root folder alerts Rebuilt, and the listing afterwards still
                // carries the saved song's details.
                GameHost.Call("FixFolder", 0);
                Assert.True(Alerted("Rebuilt"));
                // PullInHistoric throws when the folder it reads is missing under the test save
                // root.
                Assert.Throws<DirectoryNotFoundException>(() => GameHost.Call("PullInHistoric", 0));
            });
            Assert.StartsWith("(Tester) Kept±", new SongUtilities().LoadFiles(Game1.saveDevice, "").Single(f => f.Filename == "Kept.EZ5").Details);
        }

        [Fact]
        public void WideScreenToggleRebuildsTheBackBuffer()
        {
            GameHost.ToEditor();
            bool wide = GameHost.Get<bool>("widescreen");
            try
            {
                GameHost.Run(g => GameHost.Call("ToggleWideScreen", 0));
                Assert.True(GameHost.Get<bool>("changeGFXmode"));
                // Once the game applies the new mode the back buffer width becomes 1360 when
                // widescreen turns on and 1024 when it turns off, and the flag is cleared.
                GameHost.WaitFor(() => GameHost.Run(g => g.GraphicsDevice.PresentationParameters.BackBufferWidth) == (wide ? 1024 : 1360), 20);
                Assert.False(GameHost.Get<bool>("changeGFXmode"));
            }
            finally
            {
                // Toggles back to the starting mode and waits until it is applied.
                GameHost.Run(g => GameHost.Call("ToggleWideScreen", 0));
                GameHost.WaitFor(() => !GameHost.Get<bool>("changeGFXmode"), 20);
            }
        }

        [Fact]
        public void SaveNameKeepsAllowedCharactersOfTheFirst30AndRefusesNone()
        {
            NewSong("x", 1);
            GameHost.Run(g => GameHost.Call("ShowSongNameEditor", 0));
            // Of the first 30 characters, ':', '#' and 'ü' are dropped and letters, digits,
            // spaces, '_' and '-' are kept, so the name ends at 'p' and 'qrst' is cut.
            GameHost.Set("textEntry", "Tune: #1 ü_x-yabcdefghijklmnopqrst");
            Press("Save", true);
            Assert.True(File.Exists(Path.Combine(Root, "Tune 1 _x-yabcdefghijklmnop.EZ5")));
            Remove("Tune 1 _x-yabcdefghijklmnop.EZ5");

            GameHost.Run(g => GameHost.Call("ShowSongNameEditor", 0));
            // Nothing in '!?:' is kept, so the submit is refused.
            GameHost.Set("textEntry", "!?:");
            GameHost.Run(g =>
            {
                GameHost.Call("SaveSongSubmit", 0);
                // The refusal raises alert string 46, stays on menu 141 and writes no file named
                // .EZ5.
                Assert.True(Alerted(Game1.Translate(46)));
            });
            Assert.Equal(141, GameHost.Get<short>("NMScurrentmenu"));
            Assert.False(File.Exists(Path.Combine(Root, ".EZ5")));
        }

        [Fact]
        public void SongDetailsFloorsMinutesPadsSecondsAndFillsDefaults()
        {
            SongData song = new SongData();
            song.InitValues();
            song.Name = "N";
            song.Author = "A";
            // A tempo of 0 shows as 98 BPM, and an empty blurb as No song blurb.
            song.BPM = 0;
            song.SongLength = 48;
            // The time counts SongLength + 1 blocks of 2446 ms each: 49 × 2446 = 119854 ms,
            // floored to 1:59.
            Assert.Equal("(A) N±[1:59] 98 BPM 48 Blocks,No song blurb", song.SongDetails());
            song.SongLength = 24;
            song.Blurb = "b";
            // 25 × 2446 = 61150 ms gives 1 minute and 1 second, with the seconds padded to two
            // digits.
            Assert.Equal("(A) N±[1:01] 98 BPM 24 Blocks,b", song.SongDetails());
        }
    }
}
