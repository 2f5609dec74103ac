/*
 * Holds part of the game class: settings persistence, song-file helpers, a multi-line text editor
 * with a cursor, and encoding of song data into a playback queue. Settings are written by
 * DoSaveSettingsNew and read by DoLoadSettings as one value per line, so both methods must keep
 * the same field order. Text entry keeps its buffer in textEntry, with 'ɮ' as the line separator
 * and textEntryPos as the cursor. UpdateKeyboard edits that buffer, and the WordWrap-based helpers
 * convert between buffer offsets and wrapped line and column positions. playmorsecode,
 * GenerateBinary and GetBinary build strings; the first two also set the shared Morse_* fields and
 * raise Morse_play.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;

using EZStorage;

namespace selbevex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Converts text to International Morse Code, puts a space before each letter's dots and
        /// dashes, and starts the Morse playback state from its first character.
        /// </summary>
        public void playmorsecode(string text)
        {
            string code = "";
            for (int i = 0; i < text.Length; i++)
            {
                // Letters are upper-cased, so case doesn't matter. Any character without a case,
                // such as punctuation, adds nothing to the code.
                switch (text.Substring(i, 1).ToUpper())
                {
                    case "A": code += " .-"; break;
                    case "B": code += " -..."; break;
                    case "C": code += " -.-."; break;
                    case "D": code += " -.."; break;
                    case "E": code += " ."; break;
                    case "F": code += " ..-."; break;
                    case "G": code += " --."; break;
                    case "H": code += " ...."; break;
                    case "I": code += " .."; break;
                    case "J": code += " .---"; break;
                    case "K": code += " -.-"; break;
                    case "L": code += " .-.."; break;
                    case "M": code += " --"; break;
                    case "N": code += " -."; break;
                    case "O": code += " ---"; break;
                    case "P": code += " .--."; break;
                    case "Q": code += " --.-"; break;
                    case "R": code += " .-."; break;
                    case "S": code += " ..."; break;
                    case "T": code += " -"; break;
                    case "U": code += " ..-"; break;
                    case "V": code += " ...-"; break;
                    case "W": code += " .--"; break;
                    case "X": code += " -..-"; break;
                    case "Y": code += " -.--"; break;
                    case "Z": code += " --.."; break;
                    case "0": code += " -----"; break;
                    case "1": code += " .----"; break;
                    case "2": code += " ..---"; break;
                    case "3": code += " ...--"; break;
                    case "4": code += " ....-"; break;
                    case "5": code += " ....."; break;
                    case "6": code += " -...."; break;
                    case "7": code += " --..."; break;
                    case "8": code += " ---.."; break;
                    case "9": code += " ----."; break;
                    // A space in the text adds one more space on top of the separators, so word
                    // gaps come out longer than letter gaps.
                    case " ": code += " "; break;
                }
            }
            // These are the same player fields that GenerateBinary resets. Clearing the counter
            // and character index makes playback start at the beginning of the new string.
            Morse_Played_This_Char = false;
            Morse_play = true;
            Morse_Current_Char = 0;
            Morse_Counter = 0;
            // The code is prefixed with eight spaces before playback. For example, "SOS" becomes
            // eight spaces followed by " ... --- ...".
            Morse_String = "        " + code;
        }

        /// <summary>
        /// Visual effects are only set in play mode with currentmode 99. Blur follows the global VU
        /// level, while rotation and zoom are held at their neutral values.
        /// </summary>
        public void DoVis()
        {
            if (playMode && currentmode == 99)
            {
                blurFactor = 0;
                // Blur stays 0 unless the VU level is positive. The level is converted to a byte,
                // so it must fit the range 0 to 255.
                if (globalVU > 0f) { blurFactor = Convert.ToByte(globalVU); }
                rotfactor = 0f;
                zoomfactor = 1f;
            }
        }

        /// <summary>
        /// Stops playback and all ten cue slots, then reads the settings file from the SelbeVex
        /// storage container. It applies a change of screen width, loads the remembered song on the
        /// first load only, and then loads the demo song file.
        /// </summary>
        public void DoLoadSettings()
        {
            // The flag is raised and the thread paused briefly before anything is read. The flag
            // is only lowered again once the settings have been applied.
            currentsavingsettings = true;
            Thread.Sleep(50);
            bool wantWidescreen = widescreen;
            playMode = false;
            // Cue slots 0 to 9 are stopped immediately, both here and after loading, so no sound
            // keeps playing across the reload.
            for (int i = 0; i <= 9; i++)
            {
                if (currentlyPlaying[i] != null) { currentlyPlaying[i].Stop(AudioStopOptions.Immediate); }
            }
            // If no settings file exists, the welcome routine runs and the method returns early.
            // The settings, screen mode and songs are then left as they were.
            if (!saveDevice.FileExists("SelbeVex", saveDeviceBuildPath("SelbeVex", settingsfilename)))
            {
                WelcomeToSelbevex();
                return;
            }
            // Each ReadLine takes the next value in the exact order DoSaveSettingsNew writes it.
            // Adding, removing or reordering a field in one method without the other shifts every
            // later value.
            Stream stream = saveDevice.LoadStream("SelbeVex", saveDeviceBuildPath("SelbeVex", settingsfilename));
            StreamReader reader = new StreamReader(stream);
            currentDirectory = reader.ReadLine();
            currentDirectoryPretty = reader.ReadLine();
            wantWidescreen = Convert.ToBoolean(reader.ReadLine());
            StartAsMenu = Convert.ToBoolean(reader.ReadLine());
            AuditionOnSelect = Convert.ToBoolean(reader.ReadLine());
            // Floats are parsed with the invariant culture, as they are written, so a saved "0.5"
            // reads back the same under any system locale.
            mastervolume = Convert.ToSingle(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat);
            currentautoline = Convert.ToInt16(reader.ReadLine());
            // A stored automation line above 16 is reset to 0, so a value from a different
            // setup can't select a line out of range.
            if (currentautoline > 16) { currentautoline = 0; }
            volumerampmode = Convert.ToInt16(reader.ReadLine());
            crosshair = Convert.ToBoolean(reader.ReadLine());
            timeReplacesNumbers = Convert.ToBoolean(reader.ReadLine());
            showloopnames = Convert.ToBoolean(reader.ReadLine());
            rememberSong = Convert.ToBoolean(reader.ReadLine());
            rememberFilename = Convert.ToString(reader.ReadLine());
            onlyShowActiveAutomation = Convert.ToBoolean(reader.ReadLine());
            ec_userid = reader.ReadLine();
            ec_authcode = reader.ReadLine();
            linepop = Convert.ToBoolean(reader.ReadLine());
            loopsong = Convert.ToBoolean(reader.ReadLine());
            SmallMenu = Convert.ToBoolean(reader.ReadLine());
            FastMenu = Convert.ToBoolean(reader.ReadLine());
            showloopsinvis = Convert.ToBoolean(reader.ReadLine());
            showtitleinvis = Convert.ToBoolean(reader.ReadLine());
            vlramp = Convert.ToSingle(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat);
            // The 50 context-menu suppression flags come last, one per line, and fill indexes 0 to
            // 49.
            for (int i = 0; i < 50; i++)
            {
                contextmenu_popup_dont_show[i] = Convert.ToBoolean(reader.ReadLine());
            }
            reader.Close();
            stream.Close();
            EZSetAlert(Translate(58), "and have been applied", AlertTypes.disk);
            settingsloaded = true;
            cursX = 0;
            playMode = false;
            for (int i = 0; i <= 9; i++)
            {
                if (currentlyPlaying[i] != null) { currentlyPlaying[i].Stop(AudioStopOptions.Immediate); }
            }
            currentMenuPos = 1;
            menuDisplay = false;
            // The back buffer is only changed when the stored width differs from the current one.
            // Widescreen uses a width of 1360 and scroll offset 8, otherwise 1024 and 5, with the
            // height fixed at 768 and windowed mode.
            if (widescreen != wantWidescreen)
            {
                widescreen = wantWidescreen;
                if (widescreen)
                {
                    graphics.PreferredBackBufferWidth = 1360;
                    rightEdge = 1360;
                    scrolloffset = 8;
                }
                else
                {
                    graphics.PreferredBackBufferWidth = 1024;
                    rightEdge = 1024;
                    scrolloffset = 5;
                }
                graphics.PreferredBackBufferHeight = 768;
                graphics.IsFullScreen = false;
                IsFixedTimeStep = true;
                Thread.Sleep(100);
                changeGFXmode = true;
                // On displays shorter than 600 pixels, the graphics-change counter starts at -250
                // instead of its usual value.
                if (graphics.GraphicsDevice.DisplayMode.Height < 600) { changegfxctr = -250; }
            }
            currentsavingsettings = false;
            loadingSettings = false;
            // alreadyloadedsettingsonce limits the remembered song to the first settings load.
            // Later reloads keep whatever song is open.
            if (!alreadyloadedsettingsonce && rememberSong)
            {
                DoLoadGame(rememberFilename);
                MasterSong.CleanSong();
                MasterSong.DoSongEnd();
            }
            // This opens "C/demo1.txt" relative to the working directory on every call and hands
            // the stream to LoadSong. It throws if the file cannot be opened.
            using (FileStream demoStream = new FileStream("C/demo1.txt", FileMode.Open, FileAccess.Read))
            {
                MasterSong.LoadSong(demoStream);
            }
            alreadyloadedsettingsonce = true;
        }

        /// <summary>
        /// Copies one saved song to another name by saving the open song as "temp", loading and
        /// resaving the source under the destination name, then reloading "temp". Each DoSaveGame
        /// call also changes mode, refreshes the file list and, with rememberSong set, rewrites the
        /// settings.
        /// </summary>
        public void CheapCopy(string source, string destination)
        {
            DoSaveGame("temp");
            DoLoadGame(source);
            DoSaveGame(destination);
            DoLoadGame("temp");
        }

        /// <summary>
        /// Loads each "*.EZ5old" file, saves it again through DoSaveGame's naming rules, and
        /// deletes the old file. avoidpopups is raised for the whole batch.
        /// </summary>
        public void ImportSongs(int dummy)
        {
            avoidpopups = true;
            // The file list is taken once before the loop, so files saved during the loop are not
            // visited again.
            string[] oldFiles = saveDevice.GetFiles("SelbeVex", "*.EZ5old");
            foreach (string file in oldFiles)
            {
                DoLoadGame(file);
                DoSaveGame(file);
                saveDevice.Delete("SelbeVex", file);
            }
            avoidpopups = false;
        }

        /// <summary>
        /// Deletes every "*.EZ5old" file in the container without loading it, with popups
        /// suppressed during the loop.
        /// </summary>
        public void DeleteOldSongs(int dummy)
        {
            avoidpopups = true;
            string[] oldFiles = saveDevice.GetFiles("SelbeVex", "*.EZ5old");
            foreach (string file in oldFiles)
            {
                saveDevice.Delete("SelbeVex", file);
            }
            avoidpopups = false;
        }

        /// <summary>
        /// Hands DoSaveSettingsNew to the storage device as the write callback, so the file layout
        /// is defined entirely by that method. Then clears avoidpopups.
        /// </summary>
        public static void DoSaveSettings()
        {
            saveDevice.Save("SelbeVex", settingsfilename, new FileAction(DoSaveSettingsNew));
            avoidpopups = false;
        }

        /// <summary>
        /// Returns the seven-line window of a 'ɮ'-separated text that contains the cursor line,
        /// moving OSKscrolloffset just far enough to keep that line visible.
        /// </summary>
        public string ScrollControl(string inputString)
        {
            string result = "";
            string[] lines = inputString.Split('ɮ');
            int cursorLine = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("│")) { cursorLine = i; }
            }
            if (cursorLine < OSKscrolloffset) { OSKscrolloffset = cursorLine; }
            if (cursorLine > OSKscrolloffset + 6) { OSKscrolloffset = cursorLine - 6; }
            int lastLine = OSKscrolloffset + 7;
            if (lastLine > lines.Length) { lastLine = lines.Length; }
            // Every returned line, including the last, is followed by a 'ɮ'. Near the end of the
            // text fewer than seven lines may come back.
            for (int i = OSKscrolloffset; i < lastLine; i++)
            {
                result = result + lines[i] + "ɮ";
            }
            return result;
        }

        /// <summary>
        /// Processes one frame of keyboard input into textEntry at textEntryPos. This covers new
        /// characters, arrow movement, caps lock, Enter and Backspace. The kb_button_* flags act as
        /// one-shot virtual buttons and are cleared when used.
        /// </summary>
        public void UpdateKeyboard()
        {
            if (textEntry == null) { textEntry = ""; }
            // Spaces on either side of a line separator are removed before editing, so buffer
            // offsets stay in step with the wrapped text, which is trimmed the same way.
            textEntry = textEntry.Replace(" ɮ", "ɮ");
            textEntry = textEntry.Replace("ɮ ", "ɮ");
            bool shifted = newState.IsKeyDown(Keys.RightShift) || newState.IsKeyDown(Keys.LeftShift) || capsLock;
            string newKeys = "";
            string heldKeys = "";
            // Each held key is turned into its character with the current shift, caps lock and
            // chatpad modifiers.
            foreach (Keys key in newState.GetPressedKeys())
            {
                heldKeys += GetSpecKey(key, shifted, newState.IsKeyDown(Keys.ChatPadGreen), newState.IsKeyDown(Keys.ChatPadOrange));
            }
            // A character is only typed on the frame it first appears among the held characters.
            // Holding a key therefore types it once, and a character already held from another key
            // is not typed again.
            for (int i = 0; i < heldKeys.Length; i++)
            {
                string keyChar = heldKeys.Substring(i, 1);
                if (!PreviousKeys.Contains(keyChar)) { newKeys += keyChar; }
            }
            // Text queued in kb_inkey_string is added after the new key characters, and the queue
            // is emptied so it is inserted only once.
            newKeys += kb_inkey_string;
            kb_inkey_string = "";
            PreviousKeys = heldKeys;
            // The up and down arrows go through the wrapped-line helpers. Left and right move by
            // one offset, with right capped at one past the end of the buffer.
            if (KeypressTest(Keys.Up) || kb_button_up)
            {
                kb_button_up = false;
                moveTextEditUp();
            }
            if (KeypressTest(Keys.Down) || kb_button_down)
            {
                kb_button_down = false;
                moveTextEditDown();
            }
            if (KeypressTest(Keys.Left) || kb_button_left)
            {
                kb_button_left = false;
                textEntryPos--;
            }
            if (KeypressTest(Keys.Right) || kb_button_right)
            {
                kb_button_right = false;
                textEntryPos++;
                if (textEntryPos > textEntry.Length + 1) { textEntryPos--; }
            }
            kb_button_left = false;
            kb_button_right = false;
            if (KeypressTest(Keys.CapsLock)) { capsLock = !capsLock; }
            if (KeypressTest(Keys.Enter) || kb_button_enter)
            {
                // Enter replaces everything typed this frame with a single line separator.
                newKeys = "ɮ";
                kb_button_enter = false;
            }
            // Backspace rebuilds the buffer without the character just before the cursor and moves
            // the cursor back one. At the start of the buffer nothing is removed.
            if (KeypressTest(Keys.Back) || kb_button_backspace)
            {
                kb_button_backspace = false;
                string remaining = BeforeCursor();
                if (remaining.Length > 0) { remaining = remaining.Substring(0, remaining.Length - 1); }
                remaining += AfterCursor();
                textEntry = remaining;
                textEntryPos--;
            }
            // Typed characters are inserted at the split that BeforeCursor and AfterCursor make,
            // and the cursor moves past them.
            if (newKeys != "")
            {
                textEntry = BeforeCursor() + newKeys + AfterCursor();
                textEntryPos += newKeys.Length;
                // Positions 0 and 1 both split the buffer before its first character. When the
                // cursor lands on 1 it is moved to 2, so it ends up after the inserted text. For
                // example, an empty buffer at position 0 plus "a" gives "a" with position 2.
                if (textEntryPos == 1) { textEntryPos = 2; }
            }
            // Backspace or Left at the start can make the position negative, so it is clamped to 0
            // last.
            if (textEntryPos < 0) { textEntryPos = 0; }
        }

        public int GetCursorVertPos()
        {
            if (textEntryPos > 0 && textEntryPos > textEntry.Length + 1)
            {
                textEntryPos = textEntry.Length + 1;
            }
            string wrapped = WordWrap(textEntry);
            // A trailing separator is added if missing, then spaces next to separators are
            // trimmed, matching what UpdateKeyboard does to the buffer.
            if (Right(wrapped, 1) != "ɮ") { wrapped += "ɮ"; }
            wrapped = wrapped.Replace(" ɮ", "ɮ");
            wrapped = wrapped.Replace("ɮ ", "ɮ");
            // When the cursor is at or past the end of the wrapped text, nothing is cut and the
            // last line is returned.
            if (textEntryPos < wrapped.Length) { wrapped = wrapped.Substring(0, textEntryPos); }
            string[] lines = wrapped.Split('ɮ');
            return lines.Length - 1;
        }

        public int ConvertVertPosToStringPos(int VertPos)
        {
            string wrapped = textEntry;
            wrapped = wrapped.Replace(" ɮ", "ɮ");
            wrapped = wrapped.Replace("ɮ ", "ɮ");
            wrapped = WordWrap(wrapped);
            wrapped = wrapped.Replace(" ɮ", "ɮ");
            wrapped = wrapped.Replace("ɮ ", "ɮ");
            string[] lines = wrapped.Split('ɮ');
            int position = 0;
            int length = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                // A VertPos below 0 or past the last line never matches, so the result is 0.
                if (i == VertPos) { position = length; }
                length += lines[i].Length + 1;
            }
            return position;
        }

        /// <summary>
        /// Returns the zero-based column of textEntryPos within its wrapped line. For example,
        /// position 5 in "abcɮdef" is 'e', which gives column 1.
        /// </summary>
        public int GetPosOnLine()
        {
            int result = 0;
            string wrapped = textEntry;
            wrapped = wrapped.Replace(" ɮ", "ɮ");
            wrapped = wrapped.Replace("ɮ ", "ɮ");
            wrapped = WordWrap(wrapped);
            wrapped = wrapped.Replace(" ɮ", "ɮ");
            wrapped = wrapped.Replace("ɮ ", "ɮ");
            int column = -1;
            for (int i = 0; i < wrapped.Length; i++)
            {
                column++;
                if (i == textEntryPos) { result = column; }
                // The column restarts after each separator. A position at or past the end of the
                // wrapped text never matches, so the result stays 0.
                if (wrapped.Substring(i, 1) == "ɮ") { column = -1; }
            }
            return result;
        }

        /// <summary>
        /// Moves to the same column on the line above. On the top line the line start comes back as
        /// 0, so the cursor moves to that column offset from the beginning of the buffer.
        /// </summary>
        public void moveTextEditUp()
        {
            int line = GetCursorVertPos();
            int column = GetPosOnLine();
            textEntryPos = ConvertVertPosToStringPos(line - 1) + column;
        }

        public void moveTextEditDown()
        {
            int line = GetCursorVertPos();
            int column = GetPosOnLine();
            textEntryPos = ConvertVertPosToStringPos(line + 1) + column;
            // A line start of 0 below the first line means there was no next line, so an offset of
            // 0 is taken to mean the end of the buffer and the cursor moves there.
            if (textEntryPos == 0 && line > 0) { textEntryPos = textEntry.Length + 1; }
        }

        /// <summary>
        /// Returns the part of the buffer before index textEntryPos - 1. Positions 0 and 1 give "",
        /// and any position past the end gives the whole buffer.
        /// </summary>
        public string BeforeCursor()
        {
            if (textEntry == null) { textEntry = ""; }
            if (textEntryPos - 1 > 0)
            {
                if (textEntryPos - 1 < textEntry.Length) { return textEntry.Substring(0, textEntryPos - 1); }
                return textEntry;
            }
            return "";
        }

        /// <summary>
        /// Returns the part of the buffer from index textEntryPos - 1 onward. It mirrors
        /// BeforeCursor, so joining the two always rebuilds the full buffer.
        /// </summary>
        public string AfterCursor()
        {
            if (textEntryPos - 1 > 0)
            {
                if (textEntryPos - 1 < textEntry.Length) { return textEntry.Substring(textEntryPos - 1); }
                return "";
            }
            return textEntry;
        }

        /// <summary>
        /// Wraps each 'ɮ'-separated line longer than 48 characters into rows of about 47 visible
        /// characters by turning spaces into separators. Lines of 48 or fewer characters are left
        /// untouched.
        /// </summary>
        public string WordWrap(string inputString)
        {
            inputString = inputString ?? "";
            string result = "";
            foreach (string sourceLine in inputString.Split('ɮ'))
            {
                string line = sourceLine;
                // Lines that are wrapped come back with a trailing space after every word. Lines
                // that aren't wrapped keep their exact text.
                if (line.Length > 48)
                {
                    string wrappedLine = "";
                    int limit = 47;
                    foreach (string sourceWord in line.Split(' '))
                    {
                        string word = sourceWord;
                        // Words over 40 characters are cut to 35 plus "...", which is 38. So no
                        // single word exceeds the 47 limit, and the trailing-space removal below
                        // never runs on an empty row.
                        if (word.Length > 40) { word = word.Substring(0, 35) + "..."; }
                        string visibleWord = word.Replace("│", "");
                        // The "│" cursor mark is left out when measuring, so the cursor doesn't
                        // change where lines break. For example, nine "abcd " words fill 45
                        // characters. The tenth would reach 49, so the row breaks and the limit
                        // moves to 45 + 47 = 92.
                        if (visibleWord.Length + wrappedLine.Length > limit)
                        {
                            limit = wrappedLine.Length + 47;
                            wrappedLine = wrappedLine.Substring(0, wrappedLine.Length - 1) + "ɮ" + word + " ";
                        }
                        else
                        {
                            wrappedLine = wrappedLine + word + " ";
                        }
                    }
                    line = wrappedLine;
                }
                result = result + line + "ɮ";
            }
            // The loop adds a separator after every line, so the last one is removed. An empty or
            // null input gives "".
            return result.Substring(0, result.Length - 1);
        }

        /// <summary>
        /// Storage callback that writes the settings as one value per line, in the order
        /// DoLoadSettings reads them. Booleans are written as "True" or "False", and floats use the
        /// invariant culture.
        /// </summary>
        public static void DoSaveSettingsNew(Stream stream)
        {
            // Only a FileStream is written to. Any other stream type, or none, shows a storage
            // alert and writes nothing.
            FileStream fileStream = stream as FileStream;
            if (fileStream != null)
            {
                StreamWriter writer = new StreamWriter(fileStream);
                writer.WriteLine(currentDirectory);
                writer.WriteLine(currentDirectoryPretty);
                writer.WriteLine(Convert.ToString(widescreen));
                writer.WriteLine(Convert.ToString(StartAsMenu));
                writer.WriteLine(Convert.ToString(AuditionOnSelect));
                writer.WriteLine(Convert.ToString(mastervolume, CultureInfo.InvariantCulture.NumberFormat));
                writer.WriteLine(Convert.ToString(currentautoline));
                writer.WriteLine(Convert.ToString(volumerampmode));
                writer.WriteLine(Convert.ToString(crosshair));
                writer.WriteLine(Convert.ToString(timeReplacesNumbers));
                writer.WriteLine(Convert.ToString(showloopnames));
                writer.WriteLine(Convert.ToString(rememberSong));
                writer.WriteLine(Convert.ToString(rememberFilename));
                writer.WriteLine(Convert.ToString(onlyShowActiveAutomation));
                writer.WriteLine(Convert.ToString(ec_userid));
                writer.WriteLine(Convert.ToString(ec_authcode));
                writer.WriteLine(Convert.ToString(linepop));
                writer.WriteLine(Convert.ToString(loopsong));
                writer.WriteLine(Convert.ToString(SmallMenu));
                writer.WriteLine(Convert.ToString(FastMenu));
                writer.WriteLine(Convert.ToString(showloopsinvis));
                writer.WriteLine(Convert.ToString(showtitleinvis));
                writer.WriteLine(Convert.ToString(vlramp, CultureInfo.InvariantCulture.NumberFormat));
                // Exactly 50 context-menu flags are written, to match the 50 that DoLoadSettings
                // reads.
                for (int i = 0; i < 50; i++)
                {
                    writer.WriteLine(Convert.ToString(contextmenu_popup_dont_show[i]));
                }
                Thread.Sleep(0);
                writer.Close();
                fileStream.Close();
            }
            else
            {
                EZSetAlert("Cant Save settings", "Storage Error", AlertTypes.disk);
            }
        }

        /// <summary>
        /// Returns the last length characters of param, for example ".EZ5" from "song.EZ5". It
        /// returns "" if Substring throws, which happens for null input or a length outside the
        /// string.
        /// </summary>
        public static string Right(string param, int length)
        {
            try
            {
                return param.Substring(param.Length - length, length);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Saves MasterSong under a cleaned-up filename, then switches to mode 3 and menu 6,
        /// refreshes the file list and marks the menu list for rebuilding. It does nothing when no
        /// song is loaded.
        /// </summary>
        private void DoSaveGame(string Filename)
        {
            if (MasterSong == null) { return; }
            Filename = FilenameToText(Filename);
            string songName = Filename;
            MasterSong.Name = Filename;
            // ".EZ5" is added unless the name contains lower-case ".ez4" or already ends in
            // upper-case ".EZ5". The checks are case-sensitive, so "tune" becomes "tune.EZ5" but
            // "tune.ez5" becomes "tune.ez5.EZ5".
            if (!Filename.Contains(".ez4") && Right(Filename, 4) != ".EZ5") { Filename += ".EZ5"; }
            EZSetAlert("Saving Song", "Saving '" + songName + "'", AlertTypes.disk);
            // A song with no author gets the current gamer tag. The name is set again to the name
            // shown in the alert, which has no extension.
            if (MasterSong.Author.Length == 0)
            {
                MasterSong.Author = CurrentGamerTag();
                MasterSong.Name = songName;
            }
            // The storage device calls MasterSong.SaveSong with the stream and stores SongDetails
            // alongside the file.
            saveDevice.Save("SelbeVex", Filename, new FileAction(MasterSong.SaveSong), MasterSong.SongDetails());
            currentmode = 3;
            NMScurrentmenu = 6;
            forgetfiles();
            // With rememberSong set, the saved filename becomes the one loaded at the next start,
            // and the settings are written straight away so it persists.
            if (rememberSong)
            {
                rememberFilename = Filename;
                DoSaveSettings();
            }
            forgetfiles();
            DoLoadFiles(false);
            MenuListIsValid = false;
        }

        /// <summary>
        /// Builds a '}'-delimited record between "999START}" and "999END}", converts it with
        /// StringToBinary, and loads the result into the Morse player fields so it plays from the
        /// start.
        /// </summary>
        public static void GenerateBinary(bool IncludeSongData)
        {
            string data = "999START}";
            MasterSong.getSongEnd();
            data = data + MasterSong.Name + "}";
            data = data + MasterSong.Author + "}";
            data = data + Convert.ToString(MasterSong.SongLength) + "}";
            data = data + Convert.ToString(MasterSong.BPM) + "}";
            if (IncludeSongData)
            {
                // Song data is written channel by channel for channels 0 to 9, covering positions
                // 0 up to SongLength inclusive. First come the loop, slice and pack numbers, then
                // four automation start and end pairs, then four trick values. That is 15 values
                // per position, so a SongLength of 3 gives 4 × 10 × 15 = 600 values.
                for (int channel = 0; channel <= 9; channel++)
                {
                    for (int pos = 0; pos <= MasterSong.SongLength; pos++)
                    {
                        data = data + Convert.ToString(MasterSong.Block[pos, channel].loopNumber) + "}";
                        data = data + Convert.ToString(MasterSong.Block[pos, channel].sliceNumber) + "}";
                        data = data + Convert.ToString(MasterSong.Block[pos, channel].packNumber) + "}";
                    }
                }
                for (int channel = 0; channel <= 9; channel++)
                {
                    for (int pos = 0; pos <= MasterSong.SongLength; pos++)
                    {
                        for (int auto = 0; auto <= 3; auto++)
                        {
                            data = data + Convert.ToString(MasterSong.Block[pos, channel].Automation[auto].start) + "}";
                            data = data + Convert.ToString(MasterSong.Block[pos, channel].Automation[auto].end) + "}";
                        }
                    }
                }
                for (int channel = 0; channel <= 9; channel++)
                {
                    for (int pos = 0; pos <= MasterSong.SongLength; pos++)
                    {
                        for (int trick = 0; trick <= 3; trick++)
                        {
                            data = data + Convert.ToString(MasterSong.Block[pos, channel].trickData[trick]) + "}";
                        }
                    }
                }
            }
            data = data + MasterSong.Blurb + "}";
            data = data + MasterSong.EcUserId + "}";
            data = data + MasterSong.ecauth + "}";
            data += "999END}";
            // The same player fields as in playmorsecode are reset here, so a new encoding
            // replaces any playback in progress.
            Morse_String = StringToBinary(data);
            Morse_Counter = 0;
            Morse_Current_Char = 0;
            Morse_play = true;
            Morse_Played_This_Char = false;
        }

        /// <summary>
        /// Builds the same record layout as GenerateBinary after DoSongEnd, but returns the
        /// StringToBinary result instead of starting playback.
        /// </summary>
        public static string GetBinary(bool IncludeSongData)
        {
            MasterSong.DoSongEnd();
            string data = "999START}";
            data = data + MasterSong.Name + "}";
            data = data + MasterSong.Author + "}";
            data = data + Convert.ToString(MasterSong.SongLength) + "}";
            data = data + Convert.ToString(MasterSong.BPM) + "}";
            if (IncludeSongData)
            {
                for (int channel = 0; channel <= 9; channel++)
                {
                    for (int pos = 0; pos <= MasterSong.SongLength; pos++)
                    {
                        data = data + Convert.ToString(MasterSong.Block[pos, channel].loopNumber) + "}";
                        data = data + Convert.ToString(MasterSong.Block[pos, channel].sliceNumber) + "}";
                        data = data + Convert.ToString(MasterSong.Block[pos, channel].packNumber) + "}";
                    }
                }
                for (int channel = 0; channel <= 9; channel++)
                {
                    for (int pos = 0; pos <= MasterSong.SongLength; pos++)
                    {
                        for (int auto = 0; auto <= 3; auto++)
                        {
                            data = data + Convert.ToString(MasterSong.Block[pos, channel].Automation[auto].start) + "}";
                            data = data + Convert.ToString(MasterSong.Block[pos, channel].Automation[auto].end) + "}";
                        }
                    }
                }
                for (int channel = 0; channel <= 9; channel++)
                {
                    for (int pos = 0; pos <= MasterSong.SongLength; pos++)
                    {
                        for (int trick = 0; trick <= 3; trick++)
                        {
                            data = data + Convert.ToString(MasterSong.Block[pos, channel].trickData[trick]) + "}";
                        }
                    }
                }
            }
            data = data + MasterSong.Blurb + "}";
            data = data + MasterSong.EcUserId + "}";
            data = data + MasterSong.ecauth + "}";
            data += "999END}";
            return StringToBinary(data);
        }

        /// <summary>
        /// A positive mode selects the mode to return to. Zero or less returns to mode 1. Failures
        /// during the reset are ignored.
        /// </summary>
        private void ResetToEditor(int mode)
        {
            try
            {
                currentmode = 1;
                if (mode > 0)
                {
                    currentmode = mode;
                    // Only an explicit mode clears editreentry. The default return to mode 1
                    // leaves that flag as it was.
                    editreentry = false;
                }
                creditsmode = false;
                creditsGFXLoaded = false;
                CreditsModePosition = 0;
                MediaPlayer.Stop();
                tutorialInProgress = false;
                if (creditsmusic != null) { creditsmusic.Dispose(); }
            }
            catch { }
        }

        #region Automation Editor
        /// <summary>
        /// Returns the current level of a channel's waveform, scaled by that channel's automation
        /// volume. It returns 0 for an empty block, missing pack data or any exception, and asks
        /// for missing pack data to be loaded.
        /// </summary>
        int getVULevel(int channel)
        {
            int CurrentMasterTime = newsystemCurrentPos;
            if (CurrentMasterTime < 0) { CurrentMasterTime = 0; }
            try
            {
                if (CurrentMasterTime > -1)
                {
                    if (MasterSong.Block[CurrentMasterTime, channel].loopNumber > -1)
                    {

                        // The index starts at 512 × loop + 128 × (slice - 1) and moves up to 128
                        // further through the block as the timer runs. For example, loop 2, slice
                        // 3 and halfway through the interval give 1024 + 256 + 64 = 1344, which is
                        // divided by vures.
                        int VUFactor = (512 * MasterSong.Block[CurrentMasterTime, channel].loopNumber) + (128 * (MasterSong.Block[CurrentMasterTime, channel].sliceNumber - 1));
                        float finalvu = VUFactor;
                        finalvu = finalvu + (timer / MasterSong.Interval * 128);
                        int vuIndex = Convert.ToInt32(finalvu) / vures;
                        // A negative index resets the block's slice number to 1 in the song itself
                        // and recomputes, so this call can change song data.
                        if (vuIndex < 0) { vuIndex = 0; MasterSong.Block[CurrentMasterTime, channel].sliceNumber = 1; VUFactor = (512 * MasterSong.Block[CurrentMasterTime, channel].loopNumber) + (128 * (MasterSong.Block[CurrentMasterTime, channel].sliceNumber - 1)); finalvu = VUFactor; finalvu = finalvu + (timer / MasterSong.Interval * 128); vuIndex = Convert.ToInt32(finalvu) / vures; }

                        float vu = 0;

                        int ctype = getCtype(channel);
                        int packnum = MasterSong.Block[CurrentMasterTime, channel].packNumber;
                        if (packnum > -1)
                        {
                            // If a pack's waveform isn't loaded yet, a load is requested and the
                            // level stays 0 for now. An index beyond the data also gives 0.
                            if (wavImg[ctype, packnum] != null)
                            {

                                if (wavImgData[ctype, packnum].Length > vuIndex)
                                {

                                    try
                                    {
                                        vu = wavImgData[ctype, packnum][vuIndex];
                                    }
                                    catch { }
                                }

                            }
                            else
                            {
                                AddLoadRequest(ctype, packnum);
                            }

                        }


                        return (System.Convert.ToInt32(vu * CurrentAutomationChannelVolume[channel]));
                    }
                    return 0;
                }
                return 0;
            }
            catch
            {
                // When an exception occurs, the pack at this position is queued for loading and 0
                // is returned, as when the image is missing.
                int ctype = getCtype(channel);
                int packnum = MasterSong.Block[CurrentMasterTime, channel].packNumber;
                AddLoadRequest(ctype, packnum);
                return 0;
            }
        }
        /// <summary>
        /// Automation positions hold four points per block, so the block number is autoPos divided
        /// by 4. For example, position 10 is block 2.
        /// </summary>
        int AutomationBlockNum(int autoPos)
        {
            int blocknum = 0;
            int pt = autoPos % 4;
            autoPos = autoPos - pt;
            blocknum = autoPos / 4;
            return blocknum;
        }
        /// <summary>
        /// The point within the block is autoPos modulo 4. For example, position 10 is point 2,
        /// which indexes Automation[2].
        /// </summary>
        int AutomationAutoNum(int autoPos)
        {
            int autonum = 0;
            autonum = autoPos % 4;
            return autonum;
        }
        /// <summary>
        /// Draws a pack icon. Pack -1 uses the blank image tinted grey with bright as alpha. Any
        /// other pack uses a 128 × 64 cell of the atlas, with column packnum and row packtype and
        /// offsets multiplied by scalefactor.
        /// </summary>
        public void showpackicon(int packtype, int packnum, Byte bright, Vector2 iconpos)
        {
            if (packnum == -1)
            {
                spriteBatch.Draw(blankpackimg, iconpos, new Color(128, 128, 128, (int)bright));
            }
            else
            {
                if (bright == 255)
                {
                    // At full brightness no grey tint is passed. Below 255 the tint uses bright as
                    // alpha, so the icon fades.
                    spriteBatch.Draw(allpackimg, iconpos, new Rectangle(packnum * (128 * scalefactor), packtype * (64 * scalefactor), (128), (64)), 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.Draw(allpackimg, iconpos, new Rectangle(packnum * (128 * scalefactor), packtype * (64 * scalefactor), (128), (64)), new Color(128, 128, 128, (int)bright), 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                }
            }
        }
        /// <summary>
        /// Searches for PlayerMatch network sessions for one local gamer. It returns null when the
        /// search throws, so callers must check for null.
        /// </summary>
        private AvailableNetworkSessionCollection getSessions()
        {

            NetworkSessionType type = NetworkSessionType.PlayerMatch;

            AvailableNetworkSessionCollection availableSessions = null;

            try
            {

                // The arguments ask for one local gamer and no search properties.
                availableSessions = NetworkSession.Find(type, 1, null);

            }
            catch (Exception)
            {
            }

            return availableSessions;

        }
        private void EnterBPMFromTextField(int dummy)
        {
            string phrase = textEntry;
            // A BPM of 0 becomes 98. Empty or non-numeric text leaves the BPM unchanged.
            if (MasterSong.BPM == 0) { MasterSong.BPM = 98; }
            // Appending "-" makes a null textEntry compare the same as an empty one, so neither is
            // parsed.
            if (phrase + "-" != "-")
            {
                if (int.TryParse(phrase, out int newbpm)) { MasterSong.BPM = newbpm; }
            }
        }
        private void ChangeGamepad(int dummy)
        {
            padselected = 0;
        }
        private void SetMode(int md)
        {
            currentmode = md;
        }
        /// <summary>
        /// Enters automation mode and resets the edit re-entry state. If a copy range is marked on
        /// both ends, the automation span is taken from that range on the cursor's channel.
        /// </summary>
        private void GoToAutomationMode(int dummy)
        {

            currentmode = Modeoption.automationControl;
            previousmode = Modeoption.automationControl;
            editreentry = false;
            editreentrycounter = 0;
            hasreleasedsinceentry = false;
            // The range ends are swapped if reversed. For example, a range from 5 to 2 becomes 2
            // to 5, giving a start position of 8 and an end position of 5 × 4 + 4 = 24, one block
            // past the last block's first point.
            if (copyStartX > -1 && copyEndX > -1)
            {
                AutomationChannel = cursY;
                if (copyEndX < copyStartX)
                {
                    int swap = copyStartX;
                    copyStartX = copyEndX;
                    copyEndX = swap;
                }
                // The start value comes from point 0's start in the first block, and the end value
                // from point 0's end in the last block.
                AutomationStartValue = MasterSong.Block[copyStartX, AutomationChannel].Automation[0].start;
                AutomationStartPos = copyStartX * 4;
                AutomationEndValue = MasterSong.Block[copyEndX, AutomationChannel].Automation[0].end;
                AutomationEndPos = (copyEndX * 4) + 4;
            }

        }

        #endregion Automation Editor
    }
}
