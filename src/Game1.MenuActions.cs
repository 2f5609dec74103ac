/*
 * Turns menu selections into edits of the song, settings, file and network state by setting shared
 * Game1 fields that the update and draw code then reads. Most handlers take one int argument so
 * that they fit the MenuAction delegate that menu and popup buttons store beside an Argument
 * value; many of them ignore it. Menu screens open by setting currentmode 3, a menu number in
 * NMScurrentmenu, a scroll position, and clearing MenuListIsValid so the list is rebuilt. Song
 * edits all work on the selection rectangle copyStartX..copyEndX by copyStartY..copyEndY or on the
 * cursor column offset + cursX, and each one calls DoSongEnd afterwards. Settings toggles flip one
 * flag and most persist it at once through DoSaveSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace selbevex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Game
    {

        void InsertMenuIncTuts(int dummy)
        {
            #region first open of insert menu
            // The first time per session, unless the user opted out, this shows the quick-help
            // popup instead of the menu and returns, so the user must pick a popup button to go
            // on. Slot 2 is the same index that QuickHelpInsert passes to its "don't show again"
            // button.
            if (contextmenu_popup_have_seen_this_session[2] == false && contextmenu_popup_dont_show[2] == false)
            {
                contextmenu_popup_have_seen_this_session[2] = true;
                QuickHelpInsert(0);
                return;
            }
            #endregion

            // Reads the block under the cursor; offset + cursX turns the on-screen column into an
            // absolute song column, e.g. offset 16 and cursX 3 give column 19.
            YMENUbar = MasterSong.Block[cursX + offset, cursY].sliceNumber;
            YMENUpack = MasterSong.Block[cursX + offset, cursY].packNumber;
            YMENUpattern = MasterSong.Block[cursX + offset, cursY].loopNumber;
            // The block's loop number starts the list position, so the current loop is already
            // selected; a negative loop number is clamped to 0 in both fields so it can't index
            // the list.
            currentMenuPos = YMENUpattern;
            if (YMENUpattern < 0) YMENUpattern = 0;
            if (currentMenuPos < 0) currentMenuPos = 0;
            MenuListIsValid = false;
            NMScurrentmenu = 7;
            currentmode = 3;
            // Runs after the menu state is set, so the audition uses the selection that was just
            // prepared.
            AuditionInstant();
        }

        void QuickHelpInsert(int dummy)
        {
            // Three buttons: the first two reopen menus 3 and 7 through ShowMenu, and the third
            // passes 2 to VoidPopupWithResetToInsert, the popup slot that InsertMenuIncTuts
            // checks.
            GRButtons[] q = new GRButtons[3];
            q[0] = new GRButtons();
            q[1] = new GRButtons();
            q[2] = new GRButtons();
            q[0].Text = "Show more tutorials"; q[0].Action = new MenuAction(ShowMenu); q[0].Argument = 3;
            q[1].Text = "Close and show insert menu"; q[1].Action = new MenuAction(ShowMenu); q[1].Argument = 7;
            q[2].Text = "Close and show insert menu ( Dont Show Again )"; q[2].Action = new MenuAction(VoidPopupWithResetToInsert); q[2].Argument = 2;
            GuideReplacement("Insert Quick help", "", "", false, "insertmenu", q);
        }

        /// <summary>
        /// Same popup layout as the insert help, with the "copypaste" content and a Close button
        /// that returns to the editor.
        /// </summary>
        void QuickHelpCopyPaste(int dummy)
        {
            GRButtons[] q = new GRButtons[2];
            q[0] = new GRButtons(); q[1] = new GRButtons();
            q[0].Text = "Show more tutorials"; q[0].Action = new MenuAction(ShowMenu); q[0].Argument = 3;
            q[1].Text = "Close"; q[1].Action = new MenuAction(ResetToEditor); q[1].Argument = 0;
            GuideReplacement("Insert Quick help", "", "", false, "copypaste", q);
        }

        /// <summary>
        /// Maps fld 0 to 4 onto a storage subfolder and its display title; 0 means the root folder.
        /// Any other value leaves both unchanged, but the list is still reloaded.
        /// </summary>
        void SetFolder(int fld)
        {
            forgetfiles();
            switch (fld)
            {
                case 0: currentDirectory = ""; currentDirectoryPretty = "Your Files"; break;
                case 1: currentDirectory = "ReceivedSongs"; currentDirectoryPretty = "Received Files"; break;
                case 2: currentDirectory = "SharedSongs"; currentDirectoryPretty = "Shared Files"; break;
                case 3: currentDirectory = "DemoSongs"; currentDirectoryPretty = "Demo Songs"; break;
                case 4: currentDirectory = "OldSongs"; currentDirectoryPretty = "1.0 & 1.5 Songs"; break;
            }
            forgetfiles();
            // Set before ShowFileList reloads the list.
            FORCEfixfilename = true;
            // Argument 0 restores the remembered list offset and position. The ShowMenu(19) call
            // below then resets currentMenuPos to 0 and replaces the menu number 6 that
            // ShowFileList set.
            ShowFileList(0);
            MenuListIsValid = false;
            ShowMenu(19);
        }

        /// <summary>
        /// Only flips the on-screen keyboard flag; unlike the toggles below it does not call
        /// DoSaveSettings.
        /// </summary>
        void ToggleOSK(int dummy)
        {
            GR_KB_Enabled = !GR_KB_Enabled;
        }

        void toggleSmallMenu(int dummy)
        {
            SmallMenu = !SmallMenu;
            DoSaveSettings();
        }

        void toggleFastMenu(int dummy)
        {
            FastMenu = !FastMenu;
            DoSaveSettings();
        }

        void toggleLoopAudition(int dummy)
        {
            loopAuditions = !loopAuditions;
            DoSaveSettings();
        }

        /// <summary>
        /// Handles a press on the on-screen keyboard. kb_Xpos is the column and the context-menu
        /// position is the row. Row 0 and column 13 are control cells, and rows 1 and up map to
        /// kb_buttons row - 1. The result goes to kb_inkey_string or to the kb_button_* flags.
        /// </summary>
        void OSKClick(int dummy)
        {
            // Backspace and enter are cleared first, so each press reports at most one of them.
            kb_button_backspace = false;
            kb_button_enter = false;
            kb_Ypos = currentcmMenuPos;
            string kb_k = "";
            #region work out which button
            // Only columns 0 to 12 and rows 1 and up index the table; every other cell keeps the
            // empty key and falls into the special handling below.
            if (kb_Xpos < 13 && kb_Ypos > 0) kb_k = kb_buttons[kb_Xpos, kb_Ypos - 1];

            // Cells that are empty or hold "±" are control cells, and only rows 0 to 5 are checked
            // for them.
            if (kb_k == "±" || kb_k.Length == 0)
            {
                if (currentcmMenuPos > -1 && currentcmMenuPos < 6)
                {
                    // Row 0 cycles kb_mode through 0, 1 and 2 and wraps both ways: a press in
                    // columns 0 to 4 steps down (0 goes to 2), and any other column steps up (2
                    // goes to 0). SetLayout rebuilds the keys for the new mode.
                    if (currentcmMenuPos == 0)
                    {
                        if (kb_Xpos < 5)
                        {
                            kb_mode--;
                            if (kb_mode < 0) kb_mode = 2;
                            SetLayout();
                        }
                        else
                        {
                            kb_mode++;
                            if (kb_mode > 2) kb_mode = 0;
                            SetLayout();
                        }
                    }
                    // Column 13 on a key row yields "ɮ" as the key string, which is passed on like
                    // any other key.
                    if (kb_Xpos == 13 && kb_Ypos > 0) kb_k = "ɮ";
                    #region test for 5d wacky buttons
                    // Only in layout mode 1, the 3 by 2 block at columns 10 to 12, rows 3 and 4,
                    // acts as cursor controls. Row 3 jumps to the start or end of the text or sets
                    // the up flag, and row 4 sets the left, down or right flag.
                    if (kb_mode == 1)
                    {
                        if (kb_Xpos == 10 && kb_Ypos == 3) textEntryPos = 0; //scribble_left
                        if (kb_Xpos == 12 && kb_Ypos == 3) textEntryPos = textEntry.Length + 1; //scribble_Right
                        if (kb_Xpos == 11 && kb_Ypos == 3) kb_button_up = true;
                        if (kb_Xpos == 11 && kb_Ypos == 4) kb_button_down = true;
                        if (kb_Xpos == 10 && kb_Ypos == 4) kb_button_left = true;
                        if (kb_Xpos == 12 && kb_Ypos == 4) kb_button_right = true;
                    }
                    #endregion
                    // The control row 4 is split by column: columns 0 to 2 toggle caps and rebuild
                    // the layout, 3 to 6 set backspace, and 7 to 9 produce a space.
                    if (currentcmMenuPos == 4 && kb_Xpos < 13)
                    {
                        if (kb_Xpos < 3)
                        {
                            if (kb_caps) { kb_caps = false; SetLayout(); }
                            else { kb_caps = true; SetLayout(); }
                        }
                        if (kb_Xpos > 2 && kb_Xpos < 7) kb_button_backspace = true;
                        if (kb_Xpos > 6 && kb_Xpos < 10) kb_k = " ";
                    }
                }
            }
            #endregion

            // Any result other than "±" is delivered, including an empty string, which overwrites
            // kb_inkey_string with "". Caps uppercases the key here, at the end, so a space or the
            // column-13 key passes through ToUpper as well.
            if (kb_k != "±")
            {
                if (kb_caps) kb_k = kb_k.ToUpper();
                kb_inkey_string = kb_k;
            }
        }



        /// <summary>
        /// Copies the current selection rectangle from MasterSong into CopyBuffer and returns the
        /// editor to mode 1; the song itself is left unchanged here.
        /// </summary>
        void MakeCopyBuffer(int dummy)
        {
            SongUtilities s = new SongUtilities();
            currentmode = 1;
            CopyBuffer = s.MakeCopyBuffer(MasterSong, copyStartX, copyEndX, copyStartY, copyEndY);

        }

        /// <summary>
        /// Cut that leaves a gap: the selection is copied first and then blanked with RippleBlank.
        /// The order matters, because blanking first would copy empty blocks.
        /// </summary>
        void CopyAndDelete(int dummy)
        {
            currentmode = 1;
            SongUtilities s = new SongUtilities();
            MakeCopyBuffer(0);
            MasterSong = s.RippleBlank(MasterSong, copyStartX, copyEndX, copyStartY, copyEndY);
            MasterSong.DoSongEnd();
        }

        /// <summary>
        /// Cut that closes the gap: the selection is copied, then removed with RippleDelete.
        /// CleanSong runs before DoSongEnd, and this is the only edit here that calls it.
        /// </summary>
        void CopyAndRippleDelete(int dummy)
        {
            currentmode = 1;
            SongUtilities s = new SongUtilities();
            MakeCopyBuffer(0);
            MasterSong = s.RippleDelete(MasterSong, copyStartX, copyEndX, copyStartY, copyEndY);
            MasterSong.CleanSong();
            MasterSong.DoSongEnd();

        }

        /// <summary>
        /// Each of these SongUtilities calls returns the edited song, and the result replaces
        /// MasterSong before DoSongEnd runs on it.
        /// </summary>
        void ClearArea(int dummy)
        {
            currentmode = 1;
            SongUtilities s = new SongUtilities();
            MasterSong = s.ClearArea(MasterSong, copyStartX, copyEndX, copyStartY, copyEndY);
            MasterSong.DoSongEnd();
        }

        void RippleDelete(int dummy)
        {
            currentmode = 1;
            SongUtilities s = new SongUtilities();
            MasterSong = s.RippleDelete(MasterSong, copyStartX, copyEndX, copyStartY, copyEndY);
            MasterSong.DoSongEnd();
        }

        void RippleClear(int dummy)
        {
            currentmode = 1;
            SongUtilities s = new SongUtilities();
            MasterSong = s.RippleBlank(MasterSong, copyStartX, copyEndX, copyStartY, copyEndY);
            MasterSong.DoSongEnd();
        }

        /// <summary>
        /// Copies the selection and pastes it at once over the cursor column. This needs a valid
        /// selection rectangle, because the CopyBuffer is replaced before pasting.
        /// </summary>
        void QuickCopyPaste(int dummy)
        {
            // resetdblclick runs first here and in DeleteBlock, which are the handlers reached
            // from the cursor; refreshSeq then asks for the sequencer view to be redrawn.
            resetdblclick();
            currentmode = 1;
            MakeCopyBuffer(0);
            PasteOverWrite(0);
            refreshSeq = true;
        }

        /// <summary>
        /// Same as QuickCopyPaste, but pastes in duplicate mode rather than overwrite mode.
        /// </summary>
        void QuickCopyDuplicate(int dummy)
        {
            resetdblclick();
            currentmode = 1;
            MakeCopyBuffer(0);
            PasteDuplicate(0);
            refreshSeq = true;
        }

        /// <summary>
        /// Pastes the last CopyBuffer at the absolute cursor column offset + cursX.
        /// </summary>
        void PasteOverWrite(int dummy)
        {
            currentmode = 1;
            SongUtilities s = new SongUtilities();
            MasterSong = s.PasteOverwrite(MasterSong, CopyBuffer, (offset + cursX));
            MasterSong.DoSongEnd();
        }

        void PasteDuplicate(int dummy)
        {
            currentmode = 1;
            SongUtilities s = new SongUtilities();
            MasterSong = s.PasteDuplicate(MasterSong, CopyBuffer, (offset + cursX));
            MasterSong.DoSongEnd();
        }

        /// <summary>
        /// Inserts the CopyBuffer at the cursor through RippleInsert. PasteInsertNothing below is
        /// the only paste that uses the selection rectangle instead of the buffer.
        /// </summary>
        void PasteInsert(int dummy)
        {
            SongUtilities s = new SongUtilities();
            currentmode = 1;
            MasterSong = s.RippleInsert(MasterSong, CopyBuffer, (offset + cursX));
            MasterSong.DoSongEnd();
        }

        void PasteInsertNothing(int dummy)
        {
            SongUtilities s = new SongUtilities();
            currentmode = 1;
            MasterSong = s.RippleInsertNothing(MasterSong, copyStartX, copyEndX, copyStartY, copyEndY);
            MasterSong.DoSongEnd();
        }

        /// <summary>
        /// Clears only the one block under the cursor; the copy buffer and the selection are not
        /// touched.
        /// </summary>
        void DeleteBlock(int dummy)
        {
            resetdblclick();
            currentmode = 1;
            MasterSong.Block[offset + cursX, cursY].clear();
            MasterSong.DoSongEnd();
            refreshSeq = true;
        }

        #region networking

        /// <summary>
        /// Opens menu 14 only if checkNetwork passes; otherwise checkNetwork has already shown the
        /// reason, or stays silent in trial mode.
        /// </summary>
        void NetworkManager(int dummy)
        {
            if (checkNetwork())
            {
                ShowMenu(14);
            }
        }

        void GetServerList(int dummy)
        {
            // Session type 1 is the kind that ToggleServerMode creates, so this lists hosts in
            // server mode. The result is kept in servers, which JoinServer indexes later.
            servers = networkclass.getSpecificSessions("XL", 1);
            menuDisplay = false;
            YMenuOn = false;
            currentmode = 3;
            currentMenuPos = 0;
            // 300 minus 64 per row puts the selected row on screen, e.g. position 0 gives 300 and
            // position 2 gives 172.
            MenuPixelOffset = (300 - (currentMenuPos * 64));
            MenuListIsValid = false;
            NMScurrentmenu = 60;
        }

        /// <summary>
        /// SessionNumber indexes the servers collection filled by GetServerList, so that call must
        /// come first. After joining, the client asks for the file list and the screen moves to
        /// menu 70.
        /// </summary>
        void JoinServer(int SessionNumber)
        {
            networkclass.JoinSession("XL", SessionNumber, servers);
            menuDisplay = false;
            YMenuOn = false;
            currentmode = 3;
            networkclass.ClientWantsFiles(true);
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64);
            MenuListIsValid = false;
            NMScurrentmenu = 70;
        }

        /// <summary>
        /// Returns true only outside trial mode, when the profile for padselected 1 to 4 is signed
        /// in online and may join online sessions. Each failure shows its own alert text, 71, 72 or
        /// 73. Trial mode returns false with no alert.
        /// </summary>
        bool checkNetwork()
        {
            bool n = false;
            if (!Guide.IsTrialMode)
            {
                SignedInGamer s = null;
                // padselected maps 1 to 4 onto PlayerIndex One to Four; any other value leaves s
                // null and ends in the "no profile" alert.
                if (padselected == 1)
                    s = Gamer.SignedInGamers[PlayerIndex.One];
                if (padselected == 2)
                    s = Gamer.SignedInGamers[PlayerIndex.Two];
                if (padselected == 3)
                    s = Gamer.SignedInGamers[PlayerIndex.Three];
                if (padselected == 4)
                    s = Gamer.SignedInGamers[PlayerIndex.Four];

                if (s != null)
                {
                    if (s.IsSignedInToLive)
                    {
                        if (s.Privileges.AllowOnlineSessions == true)
                            n = true;
                        else
                            EZSetAlert("Cant use network", Translate(71), AlertTypes.exclamation);
                    }
                    else
                        EZSetAlert("Cant use network", Translate(72), AlertTypes.exclamation);
                }
                else
                    EZSetAlert("Cant use network", Translate(73), AlertTypes.exclamation);
            }
            return n;
        }

        /// <summary>
        /// Repeats the checkNetwork tests with different alert titles, then hosts a session and
        /// opens the system invite screen for the selected pad.
        /// </summary>
        void SendViaInvite(int dummy)
        {
            if (Guide.IsTrialMode) return;

            SignedInGamer s = null;
            if (padselected == 1)
                s = Gamer.SignedInGamers[PlayerIndex.One];
            if (padselected == 2)
                s = Gamer.SignedInGamers[PlayerIndex.Two];
            if (padselected == 3)
                s = Gamer.SignedInGamers[PlayerIndex.Three];
            if (padselected == 4)
                s = Gamer.SignedInGamers[PlayerIndex.Four];

            if (s != null)
            {
                if (s.IsSignedInToLive)
                {
                    if (s.Privileges.AllowOnlineSessions == true)
                    {
                        // Hosting is refused while server mode is already on, because
                        // ToggleServerMode would otherwise switch it off instead.
                        if (ftpservermode == false)
                        {
                            liveMSG = Translate(69);
                            // Marks this machine as the sender before the session exists.
                            // ToggleServerMode(0) then creates the type 1 session, since
                            // ftpservermode is false at this point.
                            IamTehOneSendingTehSong = true;
                            ToggleServerMode(0);
                            networkclass.setInviteMode();
                            if (padselected == 1)
                            {
                                Guide.ShowGameInvite(PlayerIndex.One, null);
                            }
                            if (padselected == 2)
                            {
                                Guide.ShowGameInvite(PlayerIndex.Two, null);
                            }
                            if (padselected == 3)
                            {
                                Guide.ShowGameInvite(PlayerIndex.Three, null);
                            }
                            if (padselected == 4)
                            {
                                Guide.ShowGameInvite(PlayerIndex.Four, null);
                            }
                        }
                        else
                        {
                            EZSetAlert("Already in a server mode", "Toggle server mode before trying again", AlertTypes.transmit);
                        }
                    }
                    else
                        EZSetAlert(Translate(70), Translate(71), AlertTypes.exclamation);
                }
                else
                    EZSetAlert(Translate(70), Translate(72), AlertTypes.exclamation);
            }
            else
                EZSetAlert(Translate(70), Translate(73), AlertTypes.exclamation);
        }

        /// <summary>
        /// ptr indexes RemotefileList, the server's file list, and the same name is sent as the
        /// request. Clearing MenuListIsValid makes the list rebuild.
        /// </summary>
        void ClientRequestFile(int ptr)
        {
            EZSetAlert("Requesting File", RemotefileList[ptr], AlertTypes.transmit);
            string filetoget = RemotefileList[ptr];
            networkclass.ClientWantssong(filetoget);
            MenuListIsValid = false;
        }

        void ClientRequestPing(int dummy)
        {
            networkclass.ClientWantsPing(true);
        }

        void ClientRequestMOTD(int dummy)
        {
            networkclass.ClientWantsMOTD(true);
        }

        /// <summary>
        /// The setters below store the chosen value and clear playMode, which leaves play mode when
        /// a setting changes.
        /// </summary>
        void SetAutoLineColor(int clr)
        {
            currentautoline = clr;
            playMode = false;
        }

        void SetGap(int gapBytes)
        {
            Gap = gapBytes;
            playMode = false;
            EZSetAlert("Gap Changed", "Now at " + gapBytes.ToString(), AlertTypes.transmit);
        }

        /// <summary>
        /// The menu passes tenths, so 15 becomes a BinBoost of 1.5.
        /// </summary>
        void SetBinBoost(int tenths)
        {
            BinBoost = tenths / 10f;
            playMode = false;
            EZSetAlert("BinBoost Changed", "Now at " + BinBoost.ToString(), AlertTypes.transmit);
        }

        void GenerateBinary(int dummy)
        {
            GenerateBinary(false);
        }

        /// <summary>
        /// Morse_play is cleared before the new instance is created, and playMorse then runs on its
        /// own thread so the game loop keeps going.
        /// </summary>
        void PlayBinary(int dummy)
        {
            if (Morse_play) Morse_play = false;
            inst = CreateBinaryInstance(GetBinary(false));
            System.Threading.Thread morse_t = new System.Threading.Thread(playMorse);
            morse_t.Start();
        }

        /// <summary>
        /// Session type 3 is the kind that SendToSelbevexCentral searches for and joins.
        /// </summary>
        void EnableUberServerMode(int dummy)
        {
            uberservermode = true;
            networkclass.ActualCreateSession("XL", 3);
        }

        /// <summary>
        /// Uploads the current song once per UberServerHeld state. It joins the first type 3
        /// session found and asks it to take the current file; later calls only show the
        /// "uploading2" popup.
        /// </summary>
        void SendToSelbevexCentral(int dummy)
        {
            if (!UberServerHeld)
            {
                GuideReplacement("Sending to selbevex central", "", "", false, "uploading", new GRButtons[] { Button("Close", new MenuAction(ResetToEditor), 1) });
                EZSetAlert("Sending to selbevex central", "...", AlertTypes.transmit);
                MenuListIsValid = false;
                AvailableNetworkSessionCollection s;
                s = networkclass.getSpecificSessions("XL", 3);
                // With no type 3 session found, nothing is sent, and only the popup and the "..."
                // alert stay on screen.
                if (s.Count > 0)
                {
                    UberServerHeld = true;
                    setmenutext(NMScurrentmenu);
                    sendTimer = DateTime.UtcNow.Ticks;
                    networkclass.JoinSession("XL", 0, s);
                    // Blocks the calling thread for a second between joining and sending.
                    System.Threading.Thread.Sleep(1000);
                    networkclass.ServerWantsCurrentFile();
                    EZSetAlert("Sending to selbevex central", "Completed.", AlertTypes.transmit);
                }
            }
            else
            {
                GuideReplacement("Sending to selbevex central", "", "", false, "uploading2", new GRButtons[] { Button("Close", new MenuAction(ResetToEditor), 1) });
            }
        }

        #endregion

        void ShowTempoEditor(int dummy)
        {
            // Text-entry form of GuideReplacement: title, prompt, default text, submit and cancel
            // actions. Here both actions return to the editor.
            GuideReplacement("Tempo Control", "Enter a new BPM", System.Convert.ToString(MasterSong.BPM), new MenuAction(ResetToEditor), new MenuAction(ResetToEditor), true);
        }

        /// <summary>
        /// The two central-server credential editors run only after checkNetwork passes, and they
        /// prefill the stored ec_userid or ec_authcode.
        /// </summary>
        void ShowECAuthIdEditor(int dummy)
        {
            if (checkNetwork())
                GuideReplacement("selbevex central", "Enter your selbevex central UserID\r\nTo get this, sign up at www.songhub.example, \r\nensure you fill in your gamerTag and \r\nthen go to the songs/my songs menu", ec_userid, new MenuAction(OnShowKeyboardInputSubmitUserId), new MenuAction(ShowMenu), true);
        }

        void ShowECAuthCodeEditor(int dummy)
        {
            if (checkNetwork())
                GuideReplacement("selbevex central", "Enter your selbevex central AuthCode\r\nTo get this, sign up at www.songhub.example, \r\nensure you fill in your gamerTag and \r\nthen go to the songs/my songs menu", ec_authcode, new MenuAction(OnShowKeyboardInputSubmitAuthCode), new MenuAction(ShowMenu), true);
        }

        void ShowSongBlurbEditor(int dummy)
        {
            GuideReplacement("Song Blurb", "Enter some text about this song:", MasterSong.Blurb, new MenuAction(OnShowKeyboardInputSubmitSongBlurb), new MenuAction(ShowMenu), true);
        }

        void ShowSongClearConfirmation(int dummy)
        {
            GRButtons[] GuideButtons = new GRButtons[2];
            GuideButtons[0] = new GRButtons();
            GuideButtons[0].Text = "Yes, Clear this song";
            GuideButtons[0].Action = new MenuAction(clearSong);
            GuideButtons[0].Argument = 0;
            GuideButtons[1] = new GRButtons();
            GuideButtons[1].Text = "No, keep it!";
            GuideButtons[1].Action = new MenuAction(ResetToEditor);
            GuideButtons[1].Argument = 0;
            GuideReplacement("Clear Song?", "Are You SURE you want to clear the current version of this song?", "", false, GuideButtons);
        }

        /// <summary>
        /// Removes every ".EZ5" (case-sensitive) and keeps the part after the last backslash, e.g.
        /// "SharedSongs\\Tune.EZ5" gives "Tune". A name without a backslash is returned with only
        /// the extension removed.
        /// </summary>
        string FilenameToText(string inp)
        {
            string name = inp;
            name = name.Replace(".EZ5", "");
            if (name.Contains("\\"))
            {
                string[] parts = name.Split(System.Convert.ToChar("\\"));
                name = parts[parts.Length - 1];
            }
            return name;
        }

        void ShowSongNameEditor(int dummy)
        {
            // Prefills the bare song name; submitting goes through SaveSongSubmit.
            GuideReplacement("Song Name", "Enter a name for your song:", FilenameToText(MasterSong.Name), new MenuAction(SaveSongSubmit), new MenuAction(ResetToEditor), true);
        }

        void ShowSongInfo(int dummy)
        {
            GRButtons[] GuideButtons = new GRButtons[1];
            GuideButtons[0] = new GRButtons();
            GuideButtons[0].Text = "Close";
            GuideButtons[0].Action = new MenuAction(ShowMenu);
            GuideButtons[0].Argument = 20;
            // Any "+" is removed from the BPM text before it is shown.
            string s = System.Convert.ToString(MasterSong.BPM).Replace("+", "");
            GuideReplacement("Song Details", Translate(67) + ": " + MasterSong.Author + "\n\r" + Translate(68) + ": " + MasterSong.Name + "\n\rLength: " + BlocksToTime(MasterSong.SongLength) + "\n\rTempo: " + s + " Beats Per Minute\n\r\n\r" + MasterSong.Blurb, "", false, GuideButtons);

        }

        /// <summary>
        /// keepPosition 0 restores the list offset and position saved by LoadSelectedFile. Any
        /// other value keeps the current position, which then sets the pixel offset.
        /// </summary>
        public void ShowFileList(int keepPosition)
        {
            currentmode = 3;
            if (keepPosition == 0)
            {
                fileoffset = filelistoffsetremember;
                currentMenuPos = filelistpositionremember;
            }
            SaveMode = false;
            DoLoadFiles(false);
            MenuPixelOffset = 300 - (currentMenuPos * 64);
            MenuListIsValid = false;
            NMScurrentmenu = 6;
        }

        /// <summary>
        /// Replaces the shared storage component with a fresh one and asks the user to pick a
        /// device. This is only possible while no system guide is showing; otherwise an alert asks
        /// to retry.
        /// </summary>
        void SelectStorage(int dummy)
        {
            menuDisplay = false;
            YMenuOn = false;
            if (!Guide.IsVisible)
            {
                Components.Remove(sharedSaveDevice);
                sharedSaveDevice = new EZStorage.SharedSaveDevice();
                Components.Add(sharedSaveDevice);
                // Picking a device reloads settings from it. Cancelling the selector, or losing
                // the device, answers Cancel instead of prompting again.
                sharedSaveDevice.DeviceSelected += new EventHandler<EventArgs>(delegate(object sender, EventArgs e)
                {
                    DoLoadSettings();
                });
                sharedSaveDevice.DeviceSelectorCanceled += new EventHandler<EZStorage.SaveDeviceEventArgs>(delegate(object sender, EZStorage.SaveDeviceEventArgs e)
                {
                    e.Response = EZStorage.SaveDeviceEventResponse.Cancel;
                });
                sharedSaveDevice.DeviceDisconnected += new EventHandler<EZStorage.SaveDeviceEventArgs>(delegate(object sender, EZStorage.SaveDeviceEventArgs e)
                {
                    e.Response = EZStorage.SaveDeviceEventResponse.Cancel;
                });
                // saveDevice is pointed at the new component before the prompt, so later saves use
                // it.
                saveDevice = sharedSaveDevice;
                sharedSaveDevice.PromptForDevice();
            }
            else { EZSetAlert("Cant Show Guide", "Please try again later", AlertTypes.exclamation); }
            // Runs on both branches, so the cached file list is dropped even when the guide could
            // not be shown.
            forgetfiles();
        }

        void ClearSong()
        {
            clearSong();
            menuDisplay = false;
            YMenuOn = false;
            ResetToEditor(0);
            MasterSong.DoSongEnd();
        }

        /// <summary>
        /// Errors from KillNetwork are swallowed, so the requested menu opens even when no network
        /// is running.
        /// </summary>
        void CloseNetworkAndShowMenu(int menu)
        {
            try
            {
                networkclass.KillNetwork();
            }
            catch { }
            ShowMenu(menu);
        }

        /// <summary>
        /// Every menu opens at row 0. Convert.ToInt16 throws OverflowException for numbers outside
        /// the Int16 range.
        /// </summary>
        void ShowMenu(int MenuNum)
        {
            currentmode = 3;
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64);
            MenuListIsValid = false;
            NMScurrentmenu = System.Convert.ToInt16(MenuNum);
            setmenutext(MenuNum);
        }

        /// <summary>
        /// Credits start only when neither credits nor a tutorial are running. Settings are saved
        /// first, and mode 100 takes over the screen. Any other state takes the exit path, which
        /// also ends a running tutorial.
        /// </summary>
        void CreditsControl(int dummy)
        {
            if (creditsmode == false && tutorialInProgress == false)
            {
                DoSaveSettings();
                creditsmode = true;
                CreditsModePosition = 0;
                currentmode = 100;
            }
            else
            {
                currentmode = 1;
                creditsmode = false;
                creditsGFXLoaded = false;
                CreditsModePosition = 0;
                // The exit path stops media playback and disposes creditsmusic only when it was
                // created.
                MediaPlayer.Stop();
                tutorialInProgress = false;
                if (creditsmusic != null) creditsmusic.Dispose();
            }
        }

        void ToggleAudition(int dummy)
        {
            AuditionOnSelect = !AuditionOnSelect;
            DoSaveSettings();
        }

        /// <summary>
        /// Only the width changes: 1024 with scroll offset 5, or 1360 with scroll offset 8.
        /// rightEdge follows the width.
        /// </summary>
        void ToggleWideScreen(int dummy)
        {
            if (widescreen == true)
            {
                widescreen = false;
                graphics.PreferredBackBufferWidth = 1024;
                rightEdge = 1024;
                scrolloffset = 5;
            }
            else
            {
                widescreen = true;
                graphics.PreferredBackBufferWidth = 1360;
                rightEdge = 1360;
                scrolloffset = 8;
            }
            // changeGFXmode is set again after a 10 ms pause; the flag is read outside this
            // method.
            changeGFXmode = true;
            System.Threading.Thread.Sleep(10);
            changeGFXmode = true;
            DoSaveSettings();
        }

        /// <summary>
        /// Entering high detail sets 1920 by 1080 with scroll offset 12. Leaving it restores height
        /// 768 and the width and scroll offset that match the current widescreen setting.
        /// </summary>
        void ToggleHiDef(int dummy)
        {
            if (HighDetail == true)
            {
                if (widescreen == false)
                {
                    graphics.PreferredBackBufferWidth = 1024;
                    graphics.PreferredBackBufferHeight = 768;
                    rightEdge = 1024;
                    scrolloffset = 5;
                }
                else
                {
                    graphics.PreferredBackBufferWidth = 1360;
                    graphics.PreferredBackBufferHeight = 768;
                    rightEdge = 1360;
                    scrolloffset = 8;
                }
                HighDetail = false;
            }
            else
            {
                HighDetail = true;
                graphics.PreferredBackBufferWidth = 1920;
                graphics.PreferredBackBufferHeight = 1080;
                rightEdge = 1920;
                scrolloffset = 12;
            }
            changeGFXmode = true;
            System.Threading.Thread.Sleep(10);
            changeGFXmode = true;
        }

        void ToggleLoopSong(int dummy)
        {
            loopsong = !loopsong;
            DoSaveSettings();
        }

        void ToggleLoopsInVis(int dummy)
        {
            showloopsinvis = !showloopsinvis;
            DoSaveSettings();
        }

        void ToggleTitleInVis(int dummy)
        {
            showtitleinvis = !showtitleinvis;
            DoSaveSettings();
        }

        void ToggleLinePop(int dummy)
        {
            linepop = !linepop;
            DoSaveSettings();
        }

        void ToggleLoopNames(int dummy)
        {
            showloopnames = !showloopnames;
            DoSaveSettings();
        }

        void ToggleRememberSong(int dummy)
        {
            rememberSong = !rememberSong;
            DoSaveSettings();
        }

        void ToggleStartAsMenu(int dummy)
        {
            StartAsMenu = !StartAsMenu;
            DoSaveSettings();
        }

        void ToggleDisplayActiveAutoOnly(int dummy)
        {
            onlyShowActiveAutomation = !onlyShowActiveAutomation;
            DoSaveSettings();
        }

        void ToggleCrossHair(int dummy)
        {
            crosshair = !crosshair;
            DoSaveSettings();
        }

        void ToggleTimeReplacesNumbers(int dummy)
        {
            timeReplacesNumbers = !timeReplacesNumbers;
            DoSaveSettings();
        }

        /// <summary>
        /// Server mode is a type 1 session: switching on creates it, switching off shuts the
        /// network down.
        /// </summary>
        void ToggleServerMode(int dummy)
        {
            if (ftpservermode == true)
            {
                ftpservermode = false;
                networkclass.KillNetwork();
            }
            else
            {
                ftpservermode = true;
                networkclass.ActualCreateSession("XL", 1);
            }
        }

        /// <summary>
        /// The two automation display toggles only rebuild the menu list and are not saved.
        /// </summary>
        void ToggleShowAutoTricks(int dummy)
        {
            automationshowtricks = !automationshowtricks;
            MenuListIsValid = false;
        }

        void ToggleShowAutoPresets(int dummy)
        {
            automationshowpresets = !automationshowpresets;
            MenuListIsValid = false;
        }

        /// <summary>
        /// muteAction 0 toggles the cursor row. 1 solos it by muting rows 0 to 9, unmuting cursY
        /// and recording channelSOLO. 99 unmutes all rows and sets channelSOLO to -1. Other values
        /// do nothing.
        /// </summary>
        void ToggleMuteChannel(int muteAction)
        {
            if (muteAction == 0)
            {
                channelMuted[cursY] = !channelMuted[cursY];
                MenuListIsValid = false;
                refreshSeq = true;
            }
            if (muteAction == 1)
            {
                for (int m = 0; m < 10; m++) channelMuted[m] = true;
                channelMuted[cursY] = false;                
                channelSOLO = cursY;
                MenuListIsValid = false;
                refreshSeq = true;
            }
            if (muteAction == 99)
            {
                for (int m = 0; m < 10; m++) channelMuted[m] = false;                                                
                channelSOLO = -1;
                MenuListIsValid = false;
                refreshSeq = true;                
            }
        }

        /// <summary>
        /// Switches between two levels on the value times ten: 6f (60) becomes 20f with ramp mode
        /// 5, and 20f (200) becomes 6f with ramp mode 1. Any other volume is left as it is, but
        /// settings are still saved.
        /// </summary>
        void SwitchMasterVolume(int dummy)
        {
            switch (System.Convert.ToInt32(mastervolume * 10))
            {
                case 60: volumerampmode = 5; mastervolume = 20f; break;
                case 200: volumerampmode = 1; mastervolume = 6f; break;
            }
            MenuListIsValid = false;
            DoSaveSettings();
        }

        /// <summary>
        /// Deletes the file at currentlyselectedfile in fileList. The cached file list is then
        /// dropped and the display lists are marked invalid, so they are rebuilt without it.
        /// </summary>
        void DeleteSelectedFile(int dummy)
        {
            prettylistvalid = false;
            DeleteSavedFile(FixFilenamePath(fileList[currentlyselectedfile]));
            forgetfiles();
            MenuListIsValid = false;
        }

        /// <summary>
        /// Copies the selected file into the SharedSongs folder, creating that folder first, then
        /// returns to menu 19 without resetting the list position.
        /// </summary>
        void CopyToShared(int dummy)
        {
            Loadfilename = fileList[currentlyselectedfile];
            saveDeviceBuildPath("SelbeVex", "SharedSongs");
            saveDevice.CreateDirectory("SelbeVex", "SharedSongs");
            string sf = saveDeviceBuildPath("SelbeVex", FixFilenamePath(Loadfilename));
            string df = saveDeviceBuildPath("SelbeVex", "SharedSongs\\" + Loadfilename);
            newCopy(sf, df);
            currentmode = 3;
            NMScurrentmenu = 19;
        }

        /// <summary>
        /// Load and save callbacks that share the data field: copyReadData fills it with the whole
        /// stream, which the cast limits to int range, and copyWriteData writes it back, so the
        /// load must run before the save.
        /// </summary>
        void copyReadData(System.IO.Stream stream)
        {
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(stream))
                data = reader.ReadBytes((int)stream.Length);
        }

        void copyWriteData(System.IO.Stream stream)
        {
            using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream))
                writer.Write(data);
        }


        /// <summary>
        /// A source with empty stored details is refused before any bytes move. Otherwise the bytes
        /// are copied through the data field, and the copy is registered with the same details so
        /// that it is listed like the original.
        /// </summary>
        public void newCopy(String source, String dest)
        {
            string sd = sharedSaveDevice.GetFileInfo("SelbeVex", source).Details;
            if (sd == "")
            {
                EZSetAlert("Cant copy-No details", "Resave this song to repair", AlertTypes.disk);
                return;
            }
            sharedSaveDevice.Load("SelbeVex", source, new EZStorage.FileAction(copyReadData));
            sharedSaveDevice.Save("SelbeVex", dest, new EZStorage.FileAction(copyWriteData));
            sharedSaveDevice.AddFileToXML("SelbeVex", dest, sd);
            EZSetAlert("File Copied", "Will now be available to users to download", AlertTypes.transmit);
        }

        /// <summary>
        /// Stores the list position before resetting it, so a later ShowFileList(0) returns to the
        /// same row.
        /// </summary>
        void LoadSelectedFile(int dummy)
        {
            Loadfilename = FixFilenamePath(fileList[currentlyselectedfile]);
            DoLoadGameHandler();
            filelistpositionremember = currentMenuPos;
            currentMenuPos = 0;
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = 1;
            menuDisplay = false;
        }

        /// <summary>
        /// sendsongonload is set before the load so the loader sees it, and the invite is started
        /// right after.
        /// </summary>
        void LoadSelectedFileAndSend(int dummy)
        {
            sendsongonload = true;
            LoadSelectedFile(0);
            SendViaInvite(0);
        }

        /// <summary>
        /// Sets the song name to the selected file name, with any ".EZ4" replaced by ".EZ5", and
        /// stores it in reallyOverWriteFileName before ReallyOverwrite is called with it.
        /// </summary>
        void OverWriteSong(int dummy)
        {
            Loadfilename = FixFilenamePath(fileList[currentlyselectedfile]);
            MasterSong.Name = fileList[currentlyselectedfile].Replace(".EZ4", ".EZ5");
            reallyOverWriteFileName = MasterSong.Name;
            ReallyOverwrite(reallyOverWriteFileName);
        }

        void RecoverHistoric(int dummy)
        {
            Loadfilename = FixFilenamePath(fileList[currentlyselectedfile]);
            MasterSong.Name = fileList[currentlyselectedfile].Replace(".EZ4", ".EZ5");
            reallyOverWriteFileName = MasterSong.Name;
            ReallyOverwrite(reallyOverWriteFileName);
        }

        /// <summary>
        /// Opens the file context menu (menu 4, mode 10) at a fixed anchor of 380, 360.
        /// NMSpreviousmenu is set to 6, the file list number that ShowFileList uses. argnum is
        /// stored both as selectedfilenum and as the currentlyselectedfile index that the file
        /// handlers above read.
        /// </summary>
        void ShowFileMenuPopUp(int argnum)
        {
            currentcmMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64);
            MenuListIsValid = false;
            NMScurrentmenu = 4;
            NMSpreviousmenu = 6;
            currentmode = 10;
            contextanchor = 2;
            anchorOnRight = false;
            anchorOnBottom = false;
            contextmenu_x = 380;
            contextmenu_y = 360;
            selectedfilenum = argnum;
            currentlyselectedfile = argnum;
        }

    }
}
