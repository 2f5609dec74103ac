/*
 * Game1's input, dialog and song-file code covers four jobs: detecting button presses, building
 * confirmation dialogs, handling text-entry results, and listing, loading and saving song files.
 * Each press check compares the current pad state with the previous one, so a check is true only
 * on the frame a button changes from released to pressed. Dialogs are built as GRButtons arrays
 * passed to GuideReplacement. A target path is stored in a field such as deletefilename or
 * reallyOverWriteFileName before the dialog opens, and the chosen button's callback reads it back.
 * The file list is filled on background threads in two stages: DoLoadFiles2 loads names and
 * details, then fixfilenamecore fills any missing display names. forgetfiles clears both stages,
 * and clearing MenuListIsValid tells the menu to rebuild.
 */
using System;
using System.IO;
using System.Threading;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using EZStorage;
using System.Runtime;
using System.Linq;
using System.Xml.Serialization;


namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Checks the second pad (djheropadstate against djheroprevpadstate) for a button named by
        /// string. Most names give true only on the first frame the button is down. A name that
        /// matches no case returns false.
        /// </summary>
        private bool DJHjustPressed(string button)
        {
            bool result = false;
            switch(button)
            {
                // Unlike the other cases, a three-finger count needs no change since the last
                // frame, so Back reads true on every frame while numberoffingers stays at 3.
                case "Back":
                {
                    // hack because pc need 3 fingers to escape (can't use 4 on laptop trackpad)
                    if ((djheropadstate.Buttons.Back == ButtonState.Pressed && djheroprevpadstate.Buttons.Back == ButtonState.Released) ||
                        (numberoffingers == 3))
                    {
                        result = true;
                    }
                }
                break;
                case "A":
                {
                    if (djheropadstate.Buttons.A == ButtonState.Pressed && djheroprevpadstate.Buttons.A == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "B":
                {
                    if (djheropadstate.Buttons.B == ButtonState.Pressed && djheroprevpadstate.Buttons.B == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "X":
                {
                    if (djheropadstate.Buttons.X == ButtonState.Pressed && djheroprevpadstate.Buttons.X == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Y":
                {
                    if (djheropadstate.Buttons.Y == ButtonState.Pressed && djheroprevpadstate.Buttons.Y == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Start":
                {
                    if (djheropadstate.Buttons.Start == ButtonState.Pressed && djheroprevpadstate.Buttons.Start == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Up":
                {
                    if (djheropadstate.DPad.Up == ButtonState.Pressed && djheroprevpadstate.DPad.Up == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Down":
                {
                    if (djheropadstate.DPad.Down == ButtonState.Pressed && djheroprevpadstate.DPad.Down == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Left":
                {
                    if (djheropadstate.DPad.Left == ButtonState.Pressed && djheroprevpadstate.DPad.Left == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Right":
                {
                    if (djheropadstate.DPad.Right == ButtonState.Pressed && djheroprevpadstate.DPad.Right == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "RightShoulder":
                {
                    if (djheropadstate.Buttons.RightShoulder == ButtonState.Pressed && djheroprevpadstate.Buttons.RightShoulder == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                // The two nested ifs test the same thing as the single combined condition in the
                // other cases.
                case "LeftShoulder":
                {
                    if (djheropadstate.Buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        if (djheroprevpadstate.Buttons.LeftShoulder == ButtonState.Released)
                        {
                            result = true;
                        }
                    }
                }
                break; 
            }
            return result;
        }

        /// <summary>
        /// When the press is detected, WaitForReleased is called before returning. When there is no
        /// press, it is never called and the method returns false at once.
        /// </summary>
        private bool justPressedWithWaitForRelease(string but)
        {
            bool result = false;
            result = justPressed(but);
            if (result)
            {
                WaitForReleased(but);
            }
            return result;
        }
		
		/// <summary>
		/// Checks the main pad (currentState against previousGamePadState) the same way
		/// DJHjustPressed checks the second pad. The four directions also accept the left
		/// thumbstick crossing 0.5, or an analogblip flag.
		/// </summary>
		private bool justPressed(string button)
        {
            bool result = false;
            switch(button)
            {
                case "Back":
                {
                    // hack because pc need 3 fingers to escape (can't use 4 on laptop trackpad)
                    if ((currentState.Buttons.Back == ButtonState.Pressed && previousGamePadState.Buttons.Back == ButtonState.Released) ||
                        (numberoffingers == 3))
                    {
                        result = true;
                    }
                }
                break;
                case "A":
                {
                    if (currentState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "B":
                {
                    if (currentState.Buttons.B == ButtonState.Pressed && previousGamePadState.Buttons.B == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "X":
                {
                    if (currentState.Buttons.X == ButtonState.Pressed && previousGamePadState.Buttons.X == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Y":
                {
                    if (currentState.Buttons.Y == ButtonState.Pressed && previousGamePadState.Buttons.Y == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Start":
                {
                    if (currentState.Buttons.Start == ButtonState.Pressed && previousGamePadState.Buttons.Start == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "Up":
                {
                    // The stick counts only when it crosses the threshold. For example, Y moving
                    // from 0.3 to 0.7 reports Up once. Staying at 0.7 on the next frame does not,
                    // and a previous value of exactly 0.5 does not count either, because the test
                    // is strict.
                    if ((currentState.DPad.Up == ButtonState.Pressed && previousGamePadState.DPad.Up == ButtonState.Released) ||
                        (currentState.ThumbSticks.Left.Y > 0.5f && previousGamePadState.ThumbSticks.Left.Y < 0.5f) ||
                        analogblipup)
                    {
                        result = true;
                    }
                }
                break;
                case "Down":
                {
                    if ((currentState.DPad.Down == ButtonState.Pressed && previousGamePadState.DPad.Down == ButtonState.Released) ||
                        (currentState.ThumbSticks.Left.Y < -0.5f && previousGamePadState.ThumbSticks.Left.Y > -0.5f) ||
                        analogblipdown)
                    {
                        result = true;
                    }
                }
                break;
                case "Left":
                {
                    if ((currentState.DPad.Left == ButtonState.Pressed && previousGamePadState.DPad.Left == ButtonState.Released) ||
                        (currentState.ThumbSticks.Left.X < -0.5f && previousGamePadState.ThumbSticks.Left.X > -0.5f) ||
                        analogblipright)
                    {
                        result = true;
                    }
                }
                break;
                case "Right":
                {
                    if ((currentState.DPad.Right == ButtonState.Pressed && previousGamePadState.DPad.Right == ButtonState.Released) ||
                        (currentState.ThumbSticks.Left.X > 0.5f && previousGamePadState.ThumbSticks.Left.X < 0.5f) ||
                        analogblipleft)
                    {
                        result = true;
                    }
                }
                break;
                case "RightShoulder":
                {
                    if (currentState.Buttons.RightShoulder == ButtonState.Pressed && previousGamePadState.Buttons.RightShoulder == ButtonState.Released)
                    {
                        result = true;
                    }
                }
                break;
                case "LeftShoulder":
                {
                    if (currentState.Buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        if (previousGamePadState.Buttons.LeftShoulder == ButtonState.Released)
                        {
                            result = true;
                        }
                    }
                }
                break;
                 
            }
            return result;
        }		
		
        /// <summary>
        /// Stores the built path in deletefilename, because confirmdeletewarning reads that field
        /// when the user answers. Button argument 0 then deletes the file and argument 1 cancels.
        /// </summary>
        private void DeleteSavedFile(string thafilename)
        {
            deletefilename = saveDeviceBuildPath("SelbeVex", thafilename);
            GRButtons[] confirmdeletewarningbuttons = new GRButtons[2] {new GRButtons(), new GRButtons() };
            confirmdeletewarningbuttons[0].Text = Translate(29);
            confirmdeletewarningbuttons[0].Action = confirmdeletewarning;
            confirmdeletewarningbuttons[0].Argument = 0;
            confirmdeletewarningbuttons[1].Text = Translate(30);
            confirmdeletewarningbuttons[1].Action = confirmdeletewarning;
            confirmdeletewarningbuttons[1].Argument = 1;
            // The message shows the bare name the caller passed, while deletefilename holds the
            // path built under the "SelbeVex" container.
            GuideReplacement(Translate(27), Translate(28)+" '"+thafilename+"'?" , "", false, confirmdeletewarningbuttons);
        }

        /// <summary>
        /// Has the same int-taking shape as the button callbacks in this file; the argument is
        /// ignored.
        /// </summary>
        private void ReallyQuit(int dummy)
        {
            ReallyQuit();
        }
        private void ReallyQuit()
        {
            string messageIron = "WARNING: Any unsaved changes will be lost!"+
                                 "\r\n\r\nAre you really sure that you want to quit?";
            // In trial mode, a third button (argument 2) is added, and confirmQuitwarning routes
            // it to purchaseFullVersion.
            if (Guide.IsTrialMode)
            {
                messageIron += "\r\n You could be missing out on masses of creative genius. Would you rather buy me?";
                GRButtons[] confirmQuitwarningbuttons = new GRButtons[3] {new GRButtons(), new GRButtons(), new GRButtons() };
                confirmQuitwarningbuttons[0].Text = Translate(29);
                confirmQuitwarningbuttons[0].Action = confirmQuitwarning;
                confirmQuitwarningbuttons[0].Argument = 0;
                confirmQuitwarningbuttons[1].Text = Translate(30);
                confirmQuitwarningbuttons[1].Action = confirmQuitwarning;
                confirmQuitwarningbuttons[1].Argument = 1;
                confirmQuitwarningbuttons[2].Text = "Unlock Full Version Now!";
                confirmQuitwarningbuttons[2].Action = confirmQuitwarning;
                confirmQuitwarningbuttons[2].Argument = 2;
                GuideReplacement(Translate(32), messageIron , "", false, confirmQuitwarningbuttons);
            }
            else
            {
                GRButtons[] confirmQuitwarningbuttons = new GRButtons[2] {new GRButtons(), new GRButtons() };
                confirmQuitwarningbuttons[0].Text = Translate(29);
                confirmQuitwarningbuttons[0].Action = confirmQuitwarning;
                confirmQuitwarningbuttons[0].Argument = 0;
                confirmQuitwarningbuttons[1].Text = Translate(30);
                confirmQuitwarningbuttons[1].Action = confirmQuitwarning;
                confirmQuitwarningbuttons[1].Argument = 1;
                GuideReplacement(Translate(32), messageIron, "", false, confirmQuitwarningbuttons);
            }
        }
        /// <summary>
        /// Saves the built path in reallyOverWriteFileName before showing the dialog, so that
        /// confirmOverwritewarning can save under it when argument 0 is chosen.
        /// </summary>
        private void ReallyOverwrite(string thafilename)
        {
            reallyOverWriteFileName = saveDeviceBuildPath("SelbeVex", thafilename);
            GRButtons[] confirmOverwritewarningbuttons = new GRButtons[2] {new GRButtons(), new GRButtons() };
            confirmOverwritewarningbuttons[0].Text = Translate(29);
            confirmOverwritewarningbuttons[0].Action = confirmOverwritewarning;
            confirmOverwritewarningbuttons[0].Argument = 0;
            confirmOverwritewarningbuttons[1].Text = Translate(35);
            confirmOverwritewarningbuttons[1].Action = confirmOverwritewarning;
            confirmOverwritewarningbuttons[1].Argument = 1;
            GuideReplacement(Translate(34), Translate(34)+" "+reallyOverWriteFileName + "?", "", false, confirmOverwritewarningbuttons);
        }
        /// <summary>
        /// Blocks the calling thread until the Guide closes, then shows a two-button system message
        /// box for the controller picked by padselected. The answer arrives later in DoSomeDemo.
        /// </summary>
        private void LoadDemo()
        {
            while (Guide.IsVisible)
            {
                System.Threading.Thread.Sleep(10);
            }
            // padselected 1 to 4 maps to PlayerIndex One to Four. Any other value leaves
            // currSignedInGamer as null.
            SignedInGamer currSignedInGamer = null;
            if (padselected == 1)
                currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.One];
            if (padselected == 2)
                currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.Two];
            if (padselected == 3)
                currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.Three];
            if (padselected == 4)
                currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.Four];
            PlayerIndex thaplayer = currSignedInGamer.PlayerIndex;
            string title = Translate(36);
            string text = Translate(37);
            string[] demobuttons = new string[2];
            demobuttons[0] = Translate(38);
            demobuttons[1] = Translate(39);
            // The 1 makes the second button the default, and DoSomeDemo is the completion
            // callback.
            Guide.BeginShowMessageBox(thaplayer, title, text, demobuttons, 1, MessageBoxIcon.None, DoSomeDemo, null);
        }
        /// <summary>
        /// Argument 0 deletes the file stored by DeleteSavedFile. Argument 1 clears that path,
        /// reloads the file list, and returns to menu 6 in mode 3.
        /// </summary>
        private void confirmdeletewarning(int index)
        {
            switch (index)
            {
                case 0: // delete the file
                {
                    ActualDeleteSavedFile(deletefilename);
                }
                break;
                case 1:
                {
                    deletefilename = "";
                    DoLoadFiles(false);
                    NMScurrentmenu = 6;
                    currentmode = 3;
                }
                break;
            }
        }

        /// <summary>
        /// Completion callback for an asynchronous send; it only raises the static sentOk flag.
        /// </summary>
        private static void dataSent(IAsyncResult result) {
            sentOk = true;
        }

        /// <summary>
        /// Choice 0 just sets AllLoaded. Choice 1 loads "demo1" through DoLoadDemo, which reads
        /// "C/demo1.txt", and sets justloadedcounter to 5.
        /// </summary>
        private void DoSomeDemo(IAsyncResult result)
        {
            // The result has no value when the box is dismissed without a button, and then nothing
            // changes.
            int? choice = Guide.EndShowMessageBox(result);
            if (choice.HasValue)
            {
                switch (choice.Value)
                {
                    case 0:
                    {
                        AllLoaded = true;
                    }
                    break;
                    case 1:
                    {
                        LoadingMessage = Translate(40);
                        DoLoadDemo("demo1");
                        justloadedcounter=5;
                    }
                    break;
                }
            }
        }
       
        /// <summary>
        /// Quitting does not exit directly: it starts the credits from position 0 with quitmode and
        /// quitGame set. Argument 1 returns to the editor, and argument 2 opens the purchase flow.
        /// </summary>
        private void confirmQuitwarning(int index)
        {
            switch (index)
            {
                case 0: // quit the game
                {
                    // Quitting sets the credits to position 0. quitGame is set here and at the credits' end.
                    creditsmode = true;
                    CreditsModePosition = 0;
                    quitmode = true;
                    quitGame = true;   
                }
                break;
                case 1: // back to the editor
                {
                    deletefilename = "";
                    ResetToEditor(0);
                }
                break;
                case 2: // unlock the full version
                {
                    // The empty loop spins until the Guide overlay closes, because
                    // purchaseFullVersion shows the Marketplace only when the Guide is not
                    // visible.
                    while (Guide.IsVisible)
                    {
                    }
                    purchaseFullVersion();
                }
                break;
            }
        }
        /// <summary>
        /// Argument 0 saves the current song under the stored path. Argument 1 clears that path and
        /// returns to the file menu with a reloaded list.
        /// </summary>
        private void confirmOverwritewarning(int result)
        {
            switch (result)
            {
                case 0: // overwrite the file
                {
                    // The song name becomes the full path built by saveDeviceBuildPath, not the
                    // bare name that was typed.
                    MasterSong.Name = reallyOverWriteFileName;
                    DoSaveGame(MasterSong.Name);
                }
                break;
                case 1: // no dont
                {
                    reallyOverWriteFileName = "";
                    DoLoadFiles(false);
                    NMScurrentmenu = 6;
                    currentmode = 3;
                }
                break;
            }
        }
        /// <summary>
        /// The stored path is first joined with currentDirectory, then deleted from the "SelbeVex"
        /// container, and the user gets an alert.
        /// </summary>
        private void ActualDeleteSavedFile(string thefilename)
        {
            thefilename = FixFilenamePath(thefilename);
            saveDevice.Delete("SelbeVex", thefilename);
            EZSetAlert("File Deleted:",thefilename,AlertTypes.cross);
            // The old entries are cleared before DoLoadFiles starts a thread that refills them, so
            // that deleted names do not stay in the menu.
            forgetfiles();
            currentmode = 3;
            prettylistvalid = false;
            MenuListIsValid = false;
            NMScurrentmenu = 19;
            DoLoadFiles(false); 
        }
        /// <summary>
        /// Clears every slot up to fileList.Length in the name, display-name and blurb arrays, so
        /// the display-name and blurb arrays must be at least that long.
        /// </summary>
        public void forgetfiles()
        {
            for (int i = 0; i < fileList.Length; i++)
            {
                fileList[i] = "";
                fileList[i] = null;
                fileListPretty[i] = "";
                fileListPretty[i] = null;
                fileListPrettyBlurb[i] = "";
                fileListPrettyBlurb[i] = null;
            }
            // With mxfiles at -1, the loop in fixfilenamecore runs no passes until DoLoadFiles2
            // sets the real count.
            mxfiles = -1;
            prettylistvalid = false;
            MenuListIsValid = false;
        }
        #region sort helpers
        /// <summary>
        /// Only sets listsorted; the entries stay in the order they were loaded.
        /// </summary>
        void sortFileList()
        {
            listsorted = true;
        }
        #endregion
        /// <summary>
        /// Copies the text entry to both songblurb and MasterSong.Blurb, then shows menu 20.
        /// </summary>
        private void OnShowKeyboardInputSubmitSongBlurb(int dummy)
        {
            songblurb = textEntry;
            MasterSong.Blurb = songblurb;
            ShowMenu(20);
        }
        /// <summary>
        /// After the character is removed and the text trimmed, ec_userid is replaced only when
        /// something is left. Empty input keeps the previous ID.
        /// </summary>
        private void OnShowKeyboardInputSubmitUserId(int dummy)
        {
            string input;
            input = textEntry;
            input=input.Replace("ɮ", "");
            input=input.Trim();        
            // For a non-null string, adding "-" gives exactly "-" only when the string is empty,
            // so this tests for non-empty input.
            if (input+"-"!="-")
            {
                ec_userid = input;
            }
            currentmode =3;
            NMScurrentmenu = 14;
        }

        /// <summary>
        /// Returns how many semitones t2 lies from 98, rounded to two decimals. For example, t2 =
        /// 196 gives a ratio of 2, ln 2 ≈ 0.6931, and 0.6931 / 0.05776 ≈ 12.00. Values below 98
        /// give negative results.
        /// </summary>
        public double calculateSemiTone(float t2)
        {
            float t1=98;
            double ratio=t2/t1;
            double lnRatio=Math.Log(ratio);
            double rawSemiTones=lnRatio/0.0577622689306736;
            double semiTones=rawSemiTones*100;            
            // Multiplying by 100, rounding and dividing by 100 keeps two decimals, so 3.14159
            // becomes 3.14.
            semiTones=Math.Round(semiTones);
            semiTones/=100;
            return semiTones;
        }

        /// <summary>
        /// Sets MasterSong.BPM from the text entry. The BPM is reset to 98 first, so empty or
        /// non-numeric input such as "abc" leaves 98, while "120" gives 120.
        /// </summary>
        private void OnShowKeyboardInputSubmitTempo(int dummy)
        {
            string input;
            input = textEntry;
            input=input.Replace("ɮ", "");
            input=input.Trim();        
            MasterSong.BPM = 98;
            if (input+"-"!="-")
            {
                int newbpm;
                if (int.TryParse(input, out newbpm))
                {
                    MasterSong.BPM = newbpm;
                }
            }
            currentmode = 3;
            NMScurrentmenu = 20;
        }
        /// <summary>
        /// Stores non-empty input as ec_authcode and compares it with authcode(). Settings are
        /// saved only on a match, and both outcomes end on menu 14.
        /// </summary>
        private void OnShowKeyboardInputSubmitAuthCode(int dummy)
        {
            string input;
            input = textEntry;
            input=input.Replace("ɮ", "");
            input=input.Trim();        
            if (input+"-"!="-")
            {
                ec_authcode = input.Trim();
            }
            if (ec_authcode == authcode())
            {
                EZSetAlert("Code accepted", "Upload to selbevex central enabled", AlertTypes.tick);
                DoSaveSettings();
            }
            else
            {
                EZSetAlert("Code not accepted", "Upload to selbevex central disabled", AlertTypes.sadface);
            }
            currentmode =3;
            NMScurrentmenu = 14;
        }
        /// <summary>
        /// Handles a typed song name: it restores the previous menu, filters the name, then either
        /// saves it or asks before overwriting an existing file.
        /// </summary>
        private void OnShowKeyboardInputSubmit(int dummy)
        {
            NMScurrentmenu = NMSpreviousmenu;
            string input;
            input = textEntry;
            input=input.Replace("ɮ", "");
            input=input.Trim();        
            if (input==null) input="";
            // Only letters, digits, underscore, hyphen and space survive; every other character is
            // dropped.
            string allowedchars="abcdefghijklmnopqrstuvwyxz0192837465QWERTYUIOPASDFGHJKLZXCVBNM_- ";
            if (input!="")
            {
                string newstr="";
                for (int q=0;q<input.Length;q++)
                {
                    // Characters after the first 30 are skipped, so "My Song!" becomes "My Song",
                    // and a 40-character name keeps at most its first 30 allowed characters.
                    if (q<30)
                    {
                        if (allowedchars.IndexOf(input.Substring(q,1))>-1)
                        {
                            newstr+=input.Substring(q,1);
                        }
                    }
                }
                input = newstr;
                if (input != "")
                {
                    MasterSong.Name = input;
                    // Spins until the Guide closes before touching the save device or opening
                    // another dialog.
                    while (Guide.IsVisible)
                    {
                    }
                    // The existence check uses the filtered name plus ".EZ5". A match goes to the
                    // overwrite dialog; otherwise the song is saved directly.
                    string thefullname=saveDeviceBuildPath("SelbeVex", MasterSong.Name + ".EZ5");
                    if (saveDevice.FileExists("SelbeVex", thefullname))
                    {
                        ReallyOverwrite(MasterSong.Name + ".EZ5");
                    }
                    else
                    {
                        DoSaveGame(input);
                    }
                }
                else
                {
                    EZSetAlert(Translate(46), Translate(47), AlertTypes.exclamation);
                }
            }
            else
            {
                EZSetAlert(Translate(46), Translate(47), AlertTypes.exclamation);
            }
            // Runs on every path, including the rejected ones, so the file list must be reloaded
            // before it is shown again.
            forgetfiles();
        }

        #region Server funcs
        public static void GetFileListForServer() {

        }
        #endregion

        /// <summary>
        /// Builds a path inside the named container on the shared static saveDevice.
        /// </summary>
        public static string saveDeviceBuildPath(string containerName, string fileName)
        {
            return saveDevice.BuildPath(containerName,fileName);
        }

        /// <summary>
        /// The int argument is ignored, which gives this overload the same shape as the dialog
        /// button callbacks.
        /// </summary>
        public void purchaseFullVersion(int dummy)
        {
            purchaseFullVersion();
        }
        /// <summary>
        /// Opens the Marketplace only in trial mode, for a signed-in gamer on the selected pad who
        /// is allowed to buy content. Otherwise it shows an alert explaining which condition
        /// failed.
        /// </summary>
        public void purchaseFullVersion()
        {
            if (Guide.IsTrialMode)
            {
                // purchaseRequested is cleared before any check, so a failed attempt also clears
                // the request.
                purchaseRequested=false;
                SignedInGamer currSignedInGamer = null;
                if (padselected == 1)
                    currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.One];
                if (padselected == 2)
                    currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.Two];
                if (padselected == 3)
                    currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.Three];
                if (padselected == 4)
                    currSignedInGamer = Gamer.SignedInGamers[PlayerIndex.Four];
                if (Guide.IsTrialMode)
                {
                    if (currSignedInGamer != null)
                    {
                        if (currSignedInGamer.Privileges.AllowPurchaseContent)
                        {
                            if (!Guide.IsVisible)
                            {
                                if (padselected == 1)
                                {
                                    Guide.ShowMarketplace(PlayerIndex.One);
                                }
                                if (padselected == 2)
                                {
                                    Guide.ShowMarketplace(PlayerIndex.Two);
                                }
                                if (padselected == 3)
                                {
                                    Guide.ShowMarketplace(PlayerIndex.Three);
                                }
                                if (padselected == 4)
                                {
                                    Guide.ShowMarketplace(PlayerIndex.Four);
                                }
                                
                            }
                            else
                            {
                                // the XBOX guide is already visible so it shouldn't be possible to display 
                                // the marketplace at this moment as well.  
                                EZSetAlert(Translate(48),Translate(49),AlertTypes.question);
                            }
                        }
                        else
                        {
                            // The controlling user may not be able to purchase the 
                            // full version so we will not provide a chance to do so.
                            EZSetAlert(Translate(48),Translate(50),AlertTypes.pad);
                        }
                    }
                    else
                    {
                        EZSetAlert(Translate(52),Translate(51),AlertTypes.exclamation);
                        // The user is not signed in or the controlling user is 
                        // not signed in.
                    }
                }
            }
        }

       
        #region basic threar runner funcs
        /// <summary>
        /// The fixfilename flag stops a second worker from starting while one is running;
        /// fixfilenamecore clears it when it finishes.
        /// </summary>
        public void dofixfilename()
        {
                if (!fixfilename)
                {
                    fixfilename = true;
                    Thread m = new Thread(new ThreadStart(this.fixfilenamecore));
                    m.Start();
                }
        }

        /// <summary>
        /// Runs on a worker thread. It fills any empty display name and blurb by reading the song
        /// details, and repeats passes over the first mxfiles entries while any pass found an empty
        /// display name.
        /// </summary>
        public void fixfilenamecore()
        {
                ThreadCurrentThreadSetProcessorAffinity(AFFIN_LOADGAME);
                bool needtoloopagain = true;
                while (needtoloopagain)
                {
                    needtoloopagain = false;
                    for(short x=0;x<mxfiles;x++)
		            {
                        string tempfname = fileList[x];
                        string tempfname2=fileListPretty[x];
                        if (String.IsNullOrEmpty(tempfname2))
                            {
                                needtoloopagain = true;
                                // The details are read from the file joined with currentDirectory.
                                // An empty result leaves the slot empty, so that slot sets
                                // needtoloopagain again on the next pass.
                                string thefndt = DoLoadGameDetailsAndBlurb(tempfname);
                                if (!(thefndt==""))
                                {
                                    // Details are stored as "name±blurb"; without the separator
                                    // the blurb is a placeholder, as in DoLoadFiles2.
                                    string[] thefndta = thefndt.Split(Convert.ToChar("±"));
                                    fileListPretty[x] = thefndta[0];
                                    fileListPrettyBlurb[x] = thefndta.Length > 1 ? thefndta[1] : "Uh oh! No Details!";
                                    MenuListIsValid = false;
                                }
                            }
                        }
                    }
                // MenuListIsValid is cleared again after the flag resets, so the menu rebuilds
                // even when no entry changed.
                fixfilename = false;
                MenuListIsValid = false;
        }

        /// <summary>
        /// Starts DoLoadFiles2 on a new thread and returns at once, before the list is filled. The
        /// menu learns of new entries when MenuListIsValid goes false.
        /// </summary>
        public void DoLoadFiles(bool inSaveMode)
        {
            listsorted = false;
            inSaveModexxx = inSaveMode;
                Thread m = new Thread (new ThreadStart (this.DoLoadFiles2));
                m.Start();
        }

        /// <summary>
        /// On a worker thread, it reads the files in currentDirectory from the save device and
        /// replaces fileDates and fileList with new arrays. It then writes display names and blurbs
        /// into the existing arrays and sets mxfiles to the count.
        /// </summary>
        public void DoLoadFiles2()
        {
            ThreadCurrentThreadSetProcessorAffinity(AFFIN_LOADGAME);
            SongUtilities utils = new SongUtilities();

            int thecount;
            // For "DemoSongs", no files are read and the lists keep whatever they held; only
            // MenuListIsValid is cleared.
            if (currentDirectory!="DemoSongs")
            {
                var thelist = utils.LoadFiles(saveDevice, currentDirectory);
                thecount = thelist.Count();
                //Get a list of file dates:
                fileDates = thelist.Select(file=>file.DateModified).ToArray<DateTime>();
                //Get a list of file names:
                fileList = thelist.Select(file=>file.Filename).ToArray<string>();
                //For each item in the original list, put the song name in one array and the song details in another:
                var details = thelist.Select(file => file.Details).ToArray<string>();
                for (int i=0; i<thecount; i++)
                {
                    // Details are split on '±'. For example, "Tune±A blurb" gives the name "Tune"
                    // and the blurb "A blurb", and text with no '±' gets the placeholder blurb.
                    var thesplitstr = details[i].Split(Convert.ToChar("±"));
                    fileListPretty[i] = thesplitstr[0]; 
                    if (thesplitstr.Length>1)
                    { 
                        fileListPrettyBlurb[i] = thesplitstr[1];
                    }
                    else
                    {
                        fileListPrettyBlurb[i] = "Uh oh! No Details!";
                    }
                }
                mxfiles = thecount;
            }
            MenuListIsValid = false;
        }


        /// <summary>
        /// Loads Loadfilename on the loader thread affinity, then sets the song name from the file
        /// name. For example, "OldSongs\\tune.EZ5" becomes "tune", and Loadfilename is cleared
        /// afterwards.
        /// </summary>
        public void DoLoadGameHandler()
        {
                ThreadCurrentThreadSetProcessorAffinity(AFFIN_LOADGAME);
                attemptingtoload = true;
                attemptingtoload = false;
                DoLoadGame(Loadfilename);
                string thename = Loadfilename;
                if (thename.Contains("\\"))
                {
                    string[]thearr = thename.Split(Convert.ToChar("\\"));
                    thename = thearr[thearr.Length - 1];
                }
                MasterSong.Name = thename.Replace(".EZ5", "");
                Loadfilename = "";
        }
        #endregion
        #region Load save

        /// <summary>
        /// The demo name becomes "C/&lt;name&gt;.txt". Because it contains ".txt", DoLoadGame opens
        /// it with FileStream instead of the save device.
        /// </summary>
        public void DoLoadDemo(string demoname)
        {
            string newname = "C/"+demoname+".txt";
            DoLoadGame(newname);
        }

        /// <summary>
        /// Updates the display name and blurb of every remote entry whose file name matches, so
        /// duplicates all change. The menu is marked for rebuilding even when nothing matched.
        /// </summary>
        public static void SetRemotePrettyDeets(string filename, string name, string deets)
        {
            for (int i = 0; i < RemotefileListPretty.Length; i++)
            {
                if (RemotefileList[i] == filename)
                {
                    RemotefileListPretty[i] = name;
                    RemotefileListPrettyBlurb[i] = deets;
                }
            }
            MenuListIsValid = false;
        }
        /// <summary>
        /// Each of the three detail readers creates a new SongUtilities and passes the name joined
        /// with currentDirectory. They differ only in which details call they make.
        /// </summary>
        public string DoLoadGameDetails(string filname)
        {
            string result="";
            SongUtilities utils = new SongUtilities();
            result = utils.SongDetails(FixFilenamePath(filname));
            return result;
        }

        public string DoLoadGameDetailsBlurb(string filname)
        {
            string result="";
            SongUtilities utils = new SongUtilities();
            result = utils.SongDetailsBlurb(FixFilenamePath(filname));
            return result;
        }
        public string DoLoadGameDetailsAndBlurb(string filname)
        {
            string result="";
            SongUtilities utils = new SongUtilities();
            result = utils.SongDetailsAndBlurb(FixFilenamePath(filname));
            return result;
        }

        
        /// <summary>
        /// Adds currentDirectory and a backslash in front when currentDirectory is not empty and
        /// the name does not already contain it. With "OldSongs", "a.EZ5" becomes
        /// "OldSongs\\a.EZ5", while "OldSongs\\a.EZ5" is unchanged.
        /// </summary>
        public string FixFilenamePath(string filename)
        {
            string newfilename=filename;
            if ((currentDirectory!="")&&(!newfilename.Contains(currentDirectory)))
            {
                newfilename=currentDirectory+"\\"+newfilename;
            }
            return newfilename;
        }

        /// <summary>
        /// Loads a song into MasterSong through LoadSong. On the save-device branch, it also shows
        /// a load alert, applies the tempo, and stores the file name in settings when rememberSong
        /// is set.
        /// </summary>
        public void DoLoadGame(string filname)
        {
            // strip the old songs folder from the name
            filname = filname.Replace("OldSongs", "");
            // .txt and .EZo files are opened from the local file system with FileStream. All other
            // names go through the save device under "SelbeVex".
            if (filname.Contains(".txt") || filname.Contains(".EZo"))
            {
                var strm = new FileStream(filname, FileMode.Open, FileAccess.Read);
                LoadSong(strm); 
            }
            else
            {

                if (filname != "")
                {
                    // LoadSong is passed as the stream callback; an empty name skips loading
                    // entirely.
                    saveDevice.Load("SelbeVex", FixFilenamePath(filname), LoadSong);
                    if (MasterSong != null)
                    {
                        EZSetAlert("Loaded '" + MasterSong.Name + "'", "by " + MasterSong.Author, AlertTypes.disk);
                        MasterSong.SetBPM();
                        // When rememberSong is set, the name saved is the one after the "OldSongs"
                        // text was removed.
                        if (rememberSong)
                        {
                            rememberFilename = filname;
                            DoSaveSettings();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unmutes everything before replacing MasterSong with the song read from the stream. It
        /// then sets refreshSeq so the sequencer display is rebuilt.
        /// </summary>
        public void LoadSong(Stream stream)
        {
            unmuteALL();
            MasterSong = MasterSong.LoadSong(stream);
            refreshSeq = true;
        }
        /// <summary>
        /// Joins each character's binary text. Each character gives at least eight digits, so the
        /// seven-digit padding changes only empty input, which becomes "0000000".
        /// </summary>
        public static string StringToBinary(string input)
        {
            string result="";
            for (int x = 0; x < input.Length; x++)
            {
                result+=CharToBinary(input.Substring(x, 1));
            }
            // finally pad it
            while (result.Length < 7)
            {
                result = "0" + result;
            }
            return result;
        }
        /// <summary>
        /// The character code is written in base 2 and padded to eight digits. For example, 'A'
        /// (65) gives "1000001", which becomes "01000001"; codes above 255 keep their longer form.
        /// </summary>
        public static string CharToBinary(string input)
        {
            string result="";
            char chr=Convert.ToChar(input);
            short shr=(short) chr;
            result = Convert.ToString(shr, 2);
            // now pad it
            while (result.Length < 8)
            {
                result = "0" + result;
            }
            return result;
        }
        /// <summary>
        /// Converts every .EZo file in the content folder's "historic" directory: each one is
        /// loaded from disk and saved under "OldSongs". A missing directory throws
        /// DirectoryNotFoundException.
        /// </summary>
        public void PullInHistoric(int dummy)
        {
            DirectoryInfo thehdir = new DirectoryInfo(this.Content.RootDirectory + "/historic");
            if (!thehdir.Exists)
            {
                throw new DirectoryNotFoundException();
            }
            FileInfo[] Files = thehdir.GetFiles("*.EZo");
            foreach(FileInfo thehfile in Files)
            {
                string fullpath = thehfile.FullName;
                string filname = "";
                // Keeps only the file name after the last path separator, so the save goes into
                // OldSongs rather than the full source path.
                string[] pathsplit = fullpath.Split(Path.DirectorySeparatorChar);
                filname = pathsplit[pathsplit.Length-1];
                DoLoadGame(fullpath);
                // Every "EZo" in the name is replaced with "ez4". For example, "tune.EZo" is saved
                // as "OldSongs\\tune.ez4".
                DoSaveGame("OldSongs\\"+filname.Replace("EZo", "ez4"));
            }
        }

        /// <summary>
        /// Writes the value in base 2 and left-pads it to eight digits. For example, 5 gives "101",
        /// which becomes "00000101". Values of 256 or more keep their longer form, and negative
        /// values produce 32 digits.
        /// </summary>
        public static string IntToBinary(int input)
        {
            string result = "";
            result = Convert.ToString(input, 2);
            // now pad it
            while (result.Length < 8)
            {
                result = "0" + result;
            }
            return result;
        }

        #endregion
    }
        

}
