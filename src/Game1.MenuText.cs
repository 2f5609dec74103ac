/*
 * Builds the game's menus. One method picks a menu by number and fills it with items, and each
 * item carries a title, a description, an action delegate and a small integer argument. Every menu
 * that is filled follows the same order: set menutitle, call beginmenu, add items with
 * AddMenuItem, close with endmenu, then store the action and argument that the Back or B button
 * should run. Many items pass ShowMenu with a number that matches a case of this same switch, for
 * example 20 for Song Control and 14 for Network Manager, which links the menus to each other.
 * Which items appear depends on shared state such as option flags, the current folder, network
 * mode, the cursor row, the copy selection and gamepad buttons held while the menu is built.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;



#endregion



namespace selbevex
{
   /// <summary>
   /// This is the main type for your game
   /// </summary>
   /// 

    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Rebuilds the menu numbered men. Cases 11, 12, 13, 15, 16, 17 and 18, and any number
        /// without a case, add nothing, leave the existing items as they are, and still reach the
        /// final MenuListIsValid assignment.
        /// </summary>
        public void setmenutext(int men)
        {

            int i;
            Int16 q;
            Int16 f;
            Int16 j;
            string[] pl;
            Int16 trickNumber;
            Int16 presetNumber;
            int co;
            Int16 fl;
            string fname;

            switch (men)
            {
                case 1:
                    {
                        // Main menu. Translated texts come in pairs of indices, the first for the
                        // title and the next for the description, for example 87 and 88.
                        menutitle = Translate(95);
                        beginmenu();

                        // Play Song is listed only when StartAsMenu is on. With it off, the
                        // Options item text says Start acts as the play button.
                        if (StartAsMenu) { AddMenuItem(null, "Play Song", "Play Song from current cursor position, press START to stop.", PlaySong, 0, 0); }
                        // The upload tools appear only when uberservermodeallowed is set. The same
                        // flag also gates the Gap items in Options.
                        if (uberservermodeallowed)
                        {
                            AddMenuItem(null, "Uber Server Mode", "Enable auto listening and deploying to server", EnableUberServerMode, 0, 0);
                            AddMenuItem(null, "Send Song Data", "send song data modem style", PlayBinary, 0, 0);
                        }
                        // The number 20 given to ShowMenu matches the Song Control case below. The
                        // 6, 3 and 2 in the following items match the Song manager, Help and
                        // Options cases.
                        AddMenuItem(null, "Song Control", "View and edit song properties and access tools", ShowMenu, 20, 0);

                        AddMenuItem(null, Translate(77), Translate(78), ShowMenu, 6, 0); 

                        AddMenuItem(null, "Network Manager", "Upload and download songs from friends, servers or selbevex central", NetworkManager, 0, 0);
                        AddMenuItem(null, Translate(87), Translate(88), ShowMenu, 3, 0);

                        AddMenuItem(null, Translate(89), Translate(90), ShowMenu, 2, 0);
                        // The purchase item exists only while the XNA Guide reports trial mode.
                        if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                        {
                            AddMenuItem(null, Translate(91), Translate(92), purchaseFullVersion, 0, 0);
                        }

                        AddMenuItem(null, Translate(93), Translate(94), ReallyQuit, 0, 0);

                        endmenu(false);
                        // The root menu stores no back action. BackOrBArd is not assigned here, so
                        // it keeps whatever value it held before.
                        BackOrBAction = null;
                        break;
                    }
                case 2:
                    {
                        menutitle = "Options menu";
                        beginmenu();


                        // Each toggle passes 1 as its last argument when its flag is off and 2
                        // when it is on, and the two branches differ only in that value. Loop
                        // Names and Crosshair test their flags the other way round but keep the
                        // same mapping.
                        if (!StartAsMenu) { AddMenuItem(null, "Use Start as Menu", "Disable to use Start as play button", ToggleStartAsMenu, 0, 1); }
                        else { AddMenuItem(null, "Use Start as Menu", "Disable to use Start as play button", ToggleStartAsMenu, 0, 2); }

                        if (!rememberSong) { AddMenuItem(null, "Remember Song on Startup", "Loads the last song you were working on when you load selbevex+", ToggleRememberSong, 0, 1); }
                        else { AddMenuItem(null, "Remember Song on Startup", "Loads the last song you were working on when you load selbevex+", ToggleRememberSong, 0, 2); }

                        if (!AuditionOnSelect) { AddMenuItem(null, "Audition Loops", "Listen to loops/slices when selected in insert menu", ToggleAudition, 0, 1); }
                        else { AddMenuItem(null, "Audition Loops", "Listen to loops/slices when selected in insert menu", ToggleAudition, 0, 2); }

                        if (!widescreen) { AddMenuItem(null, "Widescreen", "Toggle between 4:3 and 16:9 ratios", ToggleWideScreen, 0, 1); }
                        else { AddMenuItem(null, "Widescreen", "Toggle between 4:3 and 16:9 ratios", ToggleWideScreen, 0, 2); }
                        // The HiDef toggle is listed only when hidefoption is set.
                        if (hidefoption)
                        {
                            if (!HighDetail) { AddMenuItem(null, "HiDef", "Toggle between 1360 and 1920 ratios", ToggleHiDef, 0, 1); }
                            else { AddMenuItem(null, "HiDef", "Toggle between 1360 and 1920 ratios", ToggleHiDef, 0, 2); }
                        }

                        AddMenuItem(null, "Volume Boost", "Change the amp levels",null, 0, 0, false,5);

                        if (!loopsong) { AddMenuItem(null, "Loop Song", "Choose wether to loop the song when it finishes", ToggleLoopSong, 0, 1); }
                        else { AddMenuItem(null, "Loop Song", "Choose wether to loop the song when it finishes", ToggleLoopSong, 0, 2); }

                        if (showloopnames) { AddMenuItem(null, "Loop Names", "Show/hide the loop names in sequencer (only advisable in HD)", ToggleLoopNames, 0, 2); }
                        else { AddMenuItem(null, "Loop Names", "Show/hide the loop names in sequencer (only advisable in HD)", ToggleLoopNames, 0, 1); }

                        if (crosshair) { AddMenuItem(null, "Crosshair", "Hides the large green crosshair", ToggleCrossHair, 0, 2); }
                        else { AddMenuItem(null, "Crosshair", "Hides the large green crosshair", ToggleCrossHair, 0, 1); }


                        if (!timeReplacesNumbers) { AddMenuItem(null, "Pattern Time View", "Shows Pattern times instead of numbers", ToggleTimeReplacesNumbers, 0, 1); }
                        else { AddMenuItem(null, "Pattern Time View", "Shows Pattern times instead of numbers", ToggleTimeReplacesNumbers, 0, 2); }




                        if (!showloopsinvis) { AddMenuItem(null, "Slices in Vis", "Show song slices during Visualizer", ToggleLoopsInVis, 0, 1); }
                        else { AddMenuItem(null, "Slices in Vis", "Show song slices during Visualizer", ToggleLoopsInVis, 0, 2); }
                        if (!showtitleinvis) { AddMenuItem(null, "Title in Vis", "Show song title during Visualizer", ToggleTitleInVis, 0, 1); }
                        else { AddMenuItem(null, "Title in Vis", "Show song title during Visualizer", ToggleTitleInVis, 0, 2); }

                        AddMenuItem(null, "Automation Colour", "Set the Volume Automation line colour", SetAutoLineColor, 40, 0, false, 2);

                        if (!FastMenu) { AddMenuItem(null, "Enable FastScroll", "Make the menus snap to next option quicker", toggleFastMenu, 0, 1); }
                        else { AddMenuItem(null, "Enable FastScroll", "Make the menus snap to next option quicker", toggleFastMenu, 0, 2); }

                        if (!SmallMenu) { AddMenuItem(null, "Enable HiDef Menu", "Make the menus use a smaller font for more options at once", toggleSmallMenu, 0, 1); }
                        else { AddMenuItem(null, "Enable HiDef Menu", "Make the menus use a smaller font for more options at once", toggleSmallMenu, 0, 2); }

                        if (!linepop) { AddMenuItem(null, "Bold Automation", "Show bolder automation lines", ToggleLinePop, 0, 1); }
                        else { AddMenuItem(null, "Bold Automation", "Show bolder automation lines", ToggleLinePop, 0, 2); }

                        AddMenuItem(null, "Change Gamepad", "Select a different gamepad", ChangeGamepad, 0, 0);
                        AddMenuItem(null, "Credits/License", "See who made this and what youre allowed to do with songs you make", CreditsControl, 0, 0);

                        // The argument is the byte count handed to SetGap, from 128 up to 1024.
                        // These items appear only when uberservermodeallowed is set.
                        if (uberservermodeallowed)
                        {
                            AddMenuItem(null, "Gap 128", "Set Gap between Binary to 128 bytes", SetGap, 128, 0);
                            AddMenuItem(null, "Gap 192", "Set Gap between Binary to 192 bytes", SetGap, 192, 0);
                            AddMenuItem(null, "Gap 256", "Set Gap between Binary to 256 bytes", SetGap, 256, 0);
                            AddMenuItem(null, "Gap 384", "Set Gap between Binary to 384 bytes", SetGap, 384, 0);
                            AddMenuItem(null, "Gap 512", "Set Gap between Binary to 512 bytes", SetGap, 512, 0);
                            AddMenuItem(null, "Gap 1024", "Set Gap between Binary to 1024 bytes", SetGap, 1024, 0);
                        }


                        AddMenuItem(null, "Main Menu", "Go back to the main options", ShowMenu, 1, 0);
                        endmenu(false);
                        // Back stores the same action and argument as the Main Menu item, ShowMenu
                        // with 1.
                        BackOrBAction = ShowMenu;
                        BackOrBArd = 1;
                        break;
                    }
                case 3:
                    {
                        menutitle = "Help & Tutorials";
                        beginmenu();

                        AddMenuItem(null, "Edit Mode Controls", "View edit screen controls", Controls1, 6, 0);


                        AddMenuItem(null, "Automation Mode Controls", "View the automation controls", Controls2, 6, 0);


                        AddMenuItem(null, "Insert Menu Mode", "See the edit mode help", QuickHelpInsert, 3, 0);
                        AddMenuItem(null, "Automation Editor", "See the automation editor help", AutomationHelp, 3, 0);

                        AddMenuItem(null, "DJ Controller Automation Controls", "Basic controls for Automation mode with a DJTC", DJHControls1, 1, 0);
                        AddMenuItem(null, "DJ Controller Performance Mode", "Overview of automation mode with a DJTC", DJHControls2, 1, 0);

                        AddMenuItem(null, "Main Menu", "Go back to the main options", ShowMenu, 1, 0);
                        endmenu(false);

                        BackOrBAction = ShowMenu;
                        BackOrBArd = 1;
                        break;
                    }
                case 4:
                    {
                        menutitle = "Song options";
                        beginmenu();

                        // Popup for the selected song. Load Song always comes first, and the items
                        // after it depend on currentDirectory.
                        AddMenuItem(null, "Load Song", "", LoadSelectedFile, 0, 0, true);



                        // OldSongs gets only Delete. SharedSongs gets UnShare, which calls
                        // DeleteSelectedFile just as Delete does. Every other folder gets Delete,
                        // Overwrite and Copy to shared, plus Load and send via invite unless the
                        // file server is running.
                        if (currentDirectory != "OldSongs")
                        {
                            if (currentDirectory != "SharedSongs")
                            {
                                AddMenuItem(null, "Delete Song", "", DeleteSelectedFile, 0, 0, true);
                                AddMenuItem(null, "Overwrite Song", "", OverWriteSong, 0, 0, true);
                               if (!ftpservermode) AddMenuItem(null, "Load and send via invite", "", LoadSelectedFileAndSend, 0, 0, true);
                                AddMenuItem(null, "Copy to shared folder", "", CopyToShared, 0, 0, true);
                            }
                            else AddMenuItem(null, "UnShare Song", "", DeleteSelectedFile, 0, 0, true);
                        }
                        else AddMenuItem(null, "Delete Song", "", DeleteSelectedFile, 0, 0, true);



                        // Popup menus like this one pass true to AddMenuItem and to endmenu, and
                        // store no back action.
                        endmenu(true);
                        BackOrBAction = null;
                        BackOrBArd = 1;
                        break;
                    }
                case 5:
                    {
                        menutitle = "Editor Context menu";
                        beginmenu();

                        AddMenuItem(null, "Insert menu", "Insert loops into pattern at cursor position", InsertMenuIncTuts, 0, 0, true);
                        AddMenuItem(null, "Clear Area", "Insert loops into pattern at cursor position", ClearArea, 0, 0, true);
                        AddMenuItem(null, "Collapse Area", "INSERTS the copy paste at cursor position", RippleDelete, 0, 0, true);
                       AddMenuItem(null, "Expand Area", "INSERTS the copy paste at cursor position", PasteInsertNothing, 0, 0, true);
                       // The label follows the mute state of the channel on the cursor row, cursY.
                       // Both labels call ToggleMuteChannel with argument 0.
                       if (channelMuted[cursY])
                       {
                            AddMenuItem(null, "Unmute Channel", "INSERTS the copy paste at cursor position", ToggleMuteChannel, 0, 0, true);
                        }
                        else
                        {
                            AddMenuItem(null, "Mute Channel", "INSERTS the copy paste at cursor position", ToggleMuteChannel, 0, 0, true);
                        }
                        // A channelSOLO of -1 is treated as no solo channel. Any other value adds
                        // Unmute all, which calls ToggleMuteChannel with argument 99.
                        if (channelSOLO != -1)
                        {
                            AddMenuItem(null, "Unmute all", "", ToggleMuteChannel, 99, 0, true);
                        }
                        // Solo Channel, with argument 1, is left out when the cursor row is
                        // already the solo channel.
                        if (channelSOLO != cursY)AddMenuItem(null, "Solo Channel", "INSERTS the copy paste at cursor position", ToggleMuteChannel, 1, 0, true);
                        endmenu(true);
                        BackOrBAction = null;
                        BackOrBArd = 1;
                        break;
                    }
                case 40:
                    {
                        menutitle = "Auto Line Colour";
                        beginmenu();

                        // Adds seventeen items, Colour 0 to Colour 16, each passing its own index
                        // converted to Int16.
                        for (i = 0; i < 17; i++)
                        {
                            AddMenuItem(null, "Colour " + System.Convert.ToString(i) + "", "", SetAutoLineColor, System.Convert.ToInt16(i), 0);
                        }

                        AddMenuItem(null, "Back", "Go back to the options", ShowMenu, 2, 0);
                        endmenu(true);
                        // Back returns to Options, case 2, rather than to the main menu.
                        BackOrBAction = ShowMenu;
                        BackOrBArd = 2;
                        break;
                    }
                case 60:
                    {
                        menutitle = "Servers List";
                        beginmenu();



                        // Refresh List is added before any results, whether or not a server is
                        // known.
                        AddMenuItem(null, "Refresh List", "Get the latest servers", GetServerList, 0, 0);
                        // A null list and an empty list both produce the same No Servers Found
                        // item, which points back to the Network Manager case, 14.
                        if (servers != null)
                        {
                            if (servers.Count > 0)
                            {

                                // Each session gets an item titled with its HostGamertag and
                                // carrying its list index q, so three servers give JoinServer the
                                // arguments 0, 1 and 2.
                                for (q = 0; q <= (servers.Count - 1); q++)
                                {
                                    AddMenuItem(null, servers[q].HostGamertag, "Browse " + servers[q].HostGamertag + "'s files", JoinServer, q, 0);
                                }
                            }
                            else
                            {
                                AddMenuItem(null, "No Servers Found", "Go back to the network manager", ShowMenu, 14, 0);
                            }
                        }
                        else
                        {
                            AddMenuItem(null, "No Servers Found", "Go back to the network manager", ShowMenu, 14, 0);
                        }
                        AddMenuItem(null, "Main Menu", "Go back to the network manager", ShowMenu, 14, 0);
                        endmenu(false);
                        BackOrBAction = ShowMenu;
                        BackOrBArd = 14;
                        break;
                    }
                case 6:
                    {
                        menutitle = "Song manager";
                        beginmenu();

                        AddMenuItem(null, "Main Menu", "Go back to the main options", ShowMenu, 1, 0);


                        // Pull in historic is added only if player one holds both the left trigger
                        // and X while the menu is built. The pad state is read again before the X
                        // check.
                        GamePadState currentState = GamePad.GetState(PlayerIndex.One);
                        if (currentState.IsButtonDown(Buttons.LeftTrigger))
                        {
                            currentState = GamePad.GetState(PlayerIndex.One);
                            if (currentState.IsButtonDown(Buttons.X))
                            {
                                AddMenuItem(null, "Pull in historic", "Import the test files", PullInHistoric, 0, 0);
                            }
                        }

                        AddMenuItem(null, Translate(81), Translate(82), SelectStorage, 0, 0);

                        AddMenuItem(null, Translate(75), Translate(76), ShowSongNameEditor, 0, 0);
                        AddMenuItem(null, "Show Your Files", "View your own files", SetFolder, 0, 0);
                        // Any exception from the file query is swallowed so the rest of the menu
                        // still builds. The historic folder item, SetFolder 4, appears only when
                        // at least one *.ez4 file is returned.
                        try
                        {
                            pl = sharedSaveDevice.GetFilesSimple("SelbeVex", null, "*.ez4");
                            if (pl != null && pl.Length > 0)
                            {
                                AddMenuItem(null, "Show Your Historic Files", "View your files from selbevex+ 1.0 and 1.5", SetFolder, 4, 0);

                            }
                        }
                        catch { }
                        // These folder items use SetFolder arguments 1 to 3, the same values and
                        // labels as the matching items in case 66.
                        AddMenuItem(null, "Show Received Files", "View your received files", SetFolder, 1, 0);
                        AddMenuItem(null, "Show Shared Files", "View your shared files", SetFolder, 2, 0);
                        AddMenuItem(null, "Show Demo Files", "View the example files", SetFolder, 3, 0);

                        endmenu(false);
                        BackOrBAction = ShowMenu;
                        BackOrBArd = 1;
                        break;
                    }
                case 7:
                    {
                        // Sample picker for the channel type of the cursor row. Its title is
                        // empty.
                        menutitle = ""; int cy = getCtype(cursY);

                        // A negative pack index is raised to 0 before it is used as an array
                        // index.
                        if (YMENUpack < 0) YMENUpack = 0;
                        YMENUtype = getCtype(cursY);
                        // Appending "." turns a null name into "." as well, so the test is true
                        // for both null and empty. In either case the sample names for this type
                        // and pack are loaded before the list is read.
                        if (wavName[0, cy, YMENUpack] + "." == ".") LoadSampleNames(cy, YMENUpack, false);
                        beginmenu();

                        if (YMENUpack > -1)
                        {
                            // The bound is inclusive, so mxSounds holds the highest index. A value
                            // of 3 lists four samples, indices 0 to 3, each calling
                            // InsertSelectedSlices with argument 0.
                            for (j = 0; j <= mxSounds[cy, YMENUpack]; j++)
                            {
                                AddMenuItem(null, wavName[j, cy, YMENUpack], " ", InsertSelectedSlices, 0, 0);
                            }
                        }


                        endmenu(false);
                        BackOrBAction = null;
                        BackOrBArd = 1;

                        break;
                    }

                case 8:
                    {

                        menutitle = "Trick Insert";
                        beginmenu();
                        // A value of 99 skips this entry. Any other value repeats the current
                        // trick first, with a leading asterisk.
                        if (selectedAutomationTrick != 99)
                        {
                            AddMenuItem(trickIMG[selectedAutomationTrick], "*" + tricknames[selectedAutomationTrick], " ", TrickSelect, selectedAutomationTrick, 0, true);
                        }
                        // Tricks follow the 21 entries of trickOrder, and each item's image, name
                        // and argument all come from the index found there. If trickOrder[0] is 5,
                        // trick 5 is listed first.
                        for (f = 0; f < 21; f++)
                        {
                            trickNumber = (Int16)trickOrder[f];
                            AddMenuItem(trickIMG[trickNumber], tricknames[trickOrder[f]], " ", TrickSelect, trickNumber, 0, true);
                        }


                        endmenu(true);
                        BackOrBAction = null;
                        BackOrBArd = 1;
                        break;
                    }
                case 9:
                    {
                        menutitle = "Preset Insert";
                        beginmenu();
                        // A value of 99 skips this entry. Otherwise the current preset is repeated
                        // first, marked with an asterisk.
                        if (selectedAutomationPreset != 99)
                        {
                            AddMenuItem(null, "*Preset " + selectedAutomationPreset + ": " + presetName[selectedAutomationPreset], " ", AutomationPresetSelect, selectedAutomationPreset, 0, true);

                        }
                        // Lists presets 0 to 16, each labelled "Preset n: " followed by
                        // presetName[n] and passing n as its argument.
                        for (presetNumber = 0; presetNumber < 17; presetNumber++)
                        {                          
                            AddMenuItem(null, "Preset " + presetNumber + ": " + presetName[presetNumber], " ", AutomationPresetSelect, presetNumber, 0, true);
                        }


                        endmenu(true);
                        BackOrBAction = null;
                        BackOrBArd = 1;
                        break;
                    }
                case 10:
                    {
                        menutitle = "Automation Menu";
                        beginmenu();
                        // Automation popup with six fixed items. Each passes argument 0, and the
                        // menu stores no back action.
                        AddMenuItem(null, "Quick Copy & Paste Auto", "", NewAutomationQuickCopyAndPasteBuffer, 0, 0, true);
                        AddMenuItem(null, "Copy Selected to buffer", "", NewAutomationFillBuffer, 0, 0, true);
                        AddMenuItem(null, "Paste buffer here", "", NewAutomationPasteBuffer, 0, 0, true);
                        AddMenuItem(null, "Empty buffer", "", NewAutomationClearBuffer, 0, 0, true);
                        AddMenuItem(null, "Reset selected Automation to 75%", "", ResetAutomation, 0, 0, true);
                        AddMenuItem(null, "Set selected Automation to 0%", "", ResetAutomationToZero, 0, 0, true);
                        endmenu(true);
                        BackOrBAction = null;
                        BackOrBArd = 1;
                        break;
                    }
                // These numbers build nothing, so the existing item list stays in place.
                case 11: case 12: case 13: case 15: case 16: case 17: case 18://blank
                    { break; }
                case 19:
                    {
                        // File browser for currentDirectory. Unlike most menus here, it sets no
                        // menutitle.
                        beginmenu();
                        AddMenuItem(null, "Song Manager", "Go back to the song manager", ShowMenu, 6, 0);
                        // The demo folder gets two fixed demo items first, with arguments 1 and 0.
                        if (currentDirectory == "DemoSongs")
                        {
                            AddMenuItem(null, "Load Demo 1", "Load Hamsters Example Song (selbevex demo)", LoadDemo, 1, 0);
                            AddMenuItem(null, "Load Demo 2", "Load JalsaVia Example Song (Hidden in the wires)", LoadDemo, 0, 0);
                        }

                        // A null fileList triggers DoLoadFiles(false) before its Length is read.
                        if (fileList == null) DoLoadFiles(false);

                        // A first entry of "No files..." counts as an empty listing. The loop runs
                        // up to mxfiles rather than to the array length, and it passes each index
                        // fl to ShowFileMenuPopUp.
                        if (fileList.Length > 0 && fileList[0] != "No files...")
                        {
                            for (fl = 0; fl < mxfiles; fl++)
                            {
                                fname = fileList[fl];
                                // The concatenation test is true only for a non-null, non-empty
                                // pretty name. Otherwise the raw file name is kept. A missing
                                // blurb is shown as "Waiting..." in the same way.
                                if (fileListPretty[fl] + "p" != "p")
                                {
                                    fname = fileListPretty[fl];
                                }
                                if (fileListPrettyBlurb[fl] + "!" != "!")
                                {
                                    AddMenuItem(null, fname, fileListPrettyBlurb[fl], ShowFileMenuPopUp, fl, 0);
                                }
                                else
                                {
                                    AddMenuItem(null, fname, "Waiting...", ShowFileMenuPopUp, fl, 0);
                                }
                            }
                        }
                        else if (currentDirectory != "DemoSongs")
                        {
                            // An empty demo folder gets no No Files item, because its two demo
                            // items are already listed.
                            AddMenuItem(null, "No Files", "", null, 0, 0);
                        }

                        if (currentDirectory != "DemoSongs")
                        {
                            // Rebuild Folder stays hidden unless player one holds the left trigger
                            // while the list is built, and it is never offered in the demo folder.
                            if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftTrigger))
                            {
                                AddMenuItem(null, "Rebuild Folder", "Rebuilds cache XML for files", FixFolder, 0, 0);
                            }
                        }

                        endmenu(false);
                        // Back returns to the Song manager, case 6.
                        BackOrBAction = ShowMenu;
                        BackOrBArd = 6;
                        break;
                    }
                case 14:
                    {
                        menutitle = "Network Manager";
                        beginmenu();

                        // While the file server runs, only this toggle and Main Menu are listed,
                        // and the sharing and upload items below are skipped.
                        if (!ftpservermode) { AddMenuItem(null, "File Server", "Share all songs on XboxLive in the Background", ToggleServerMode, 0, 1); }
                        else { AddMenuItem(null, "File Server", "Share all songs on XboxLive in the Background", ToggleServerMode, 0, 2); }

                        if (!ftpservermode)
                        {
                            AddMenuItem(null, "Find selbevex file servers", "Find other users in server mode", GetServerList, 0, 0);
                            AddMenuItem(null, Translate(83), Translate(84), SendViaInvite, 0, 0); 


                            // The upload item's state is checked in this order: an empty song
                            // (SongLength below 1) disables it, a held upload shows progress, an
                            // online server offers it, and anything else shows the busy text.
                            // Every state except a valid login gets a null action.
                            if (MasterSong.SongLength < 1) { AddMenuItem(null, "Send to selbevex central (disabled)", "Empty song!", null, 0, 0); }
                            else if (UberServerHeld == true) { AddMenuItem(null, "Sending to selbevex central", "Please wait, currently uploading.", null, 0, 0); }
                            else if (UberServerOnline == true)
                            {
                                // The upload is offered only when the stored ec_authcode equals
                                // the value authcode() returns. Otherwise the item reports that
                                // the login details are wrong.
                                if (ec_authcode == authcode())
                                {
                                    AddMenuItem(null, "Send to Selbevex Central", "Upload to www.songcentral.example as MP3", SendToSelbevexCentral, 0, 0);
                                }
                                else
                                {
                                    AddMenuItem(null, "Send to Selbevex Central", "Log in details not correct", null, 0, 0);
                                }

                            }
                            else { AddMenuItem(null, "Send to Selbevex Central (Server Busy)", "Please wait - check service at www.songcentral.example", null, 0, 0); }

                            // These two items show the stored user id and auth code as their
                            // descriptions.
                            AddMenuItem(null, "Enter Selbevex Central UserID", ec_userid, ShowECAuthIdEditor, 0, 0);
                            AddMenuItem(null, "Enter Selbevex Central AuthCode", ec_authcode, ShowECAuthCodeEditor, 0, 0);

                        }

                        AddMenuItem(null, "Main Menu", "Go back to the main options", ShowMenu, 1, 0);
                        endmenu(false);
                        BackOrBAction = ShowMenu;
                        BackOrBArd = 1;
                        break;
                    }
                case 70:
                    {
                        // Remote file listing. Each item passes its index co, cast to Int16, to
                        // ClientRequestFile.
                        menutitle = "Remote song manager";
                        beginmenu();
                        AddMenuItem(null, "Main Menu", "Go back to the Network Options", CloseNetworkAndShowMenu, 1, 0);
                        // ss ends up holding the raw name of the last file that lacks a pretty
                        // name or a blurb, because each such file overwrites it.
                        string ss = "";
                        for (co = 0; co < remotemxfiles; co++)
                        {
                            string mf2 = RemotefileList[co];
                            // Same non-empty test as the local list: a pretty name, when present,
                            // replaces the raw name shown.
                            if (RemotefileListPretty[co] + "p" != "p")
                            {
                                mf2 = RemotefileListPretty[co];
                            }
                            else
                            {
                                ss = RemotefileList[co];
                            }
                            if (RemotefileListPrettyBlurb[co] + "!" != "!")
                            {
                                AddMenuItem(null, mf2, RemotefileListPrettyBlurb[co], ClientRequestFile, (Int16)co, 0);
                            }
                            else
                            {
                                ss = RemotefileList[co];
                                AddMenuItem(null, mf2, "", ClientRequestFile, (Int16)co, 0);


                            }

                        }
                        // At most one detail request is sent per rebuild, and only for that last
                        // file. If files 1 and 2 out of three both lack blurbs, only
                        // RemotefileList[2] is requested.
                        if (ss + "-" != "-")
                        {
                            networkclass.ClientWantsFileDeets(ss);
                        }

                        

                        endmenu(false);
                        // Back runs CloseNetworkAndShowMenu with 1, the same pair the Main Menu
                        // item uses.
                        BackOrBAction = CloseNetworkAndShowMenu;
                        BackOrBArd = 1;
                        break;
                    }
                case 80:
                    {
                        menutitle = "Copy Context menu";
                        beginmenu();

                        // ll is the partner row of copyStartY: an even row pairs with the next row
                        // and an odd row with the previous one, so row 2 gives 3 and row 5 gives
                        // 4.
                        int ll = copyStartY;
                        if (ll % 2 == 0) { ll += 1; }
                        else { ll -= 1; }
                       


                        // Quick Copy+Duplicate replaces Quick Copy+Paste only when the copy covers
                        // a single row (start equals end), that row is below 7, and the cursor
                        // sits on its partner row. For example, copying row 2 alone with the
                        // cursor on row 3 qualifies.
                        if (copyStartY == copyEndY && copyStartY < 7 && cursY == ll)
                        {
                            AddMenuItem(null, "Quick Copy+Duplicate Area", "Copies selection and overwrites secondary channel", QuickCopyDuplicate, 0, 0, true);
                        }
                        else
                        {
                            AddMenuItem(null, "Quick Copy+Paste Area", "Insert loops into pattern at cursor position", QuickCopyPaste, 0, 0, true);
                        }
                        AddMenuItem(null, "Copy Area", "Insert loops into pattern at cursor position", MakeCopyBuffer, 0, 0, true);

                        AddMenuItem(null, "Copy Area and Clear", "Insert loops into pattern at cursor position", CopyAndDelete, 0, 0, true);
                        AddMenuItem(null, "Copy Area and Collapse", "Insert loops into pattern at cursor position", CopyAndRippleDelete, 0, 0, true);

                        endmenu(true);
                        BackOrBAction = null;
                        BackOrBArd = 1;
                        break;
                    }
                case 81:
                    {
                        menutitle = "Paste Context menu";
                        beginmenu();

                        // Paste popup with three fixed items, each with argument 0 and no back
                        // action.
                        AddMenuItem(null, "Quick Delete Block", "Insert loops into pattern at cursor position", DeleteBlock, 0, 0, true);
                        AddMenuItem(null, "Paste Overwrite", "Insert loops into pattern at cursor position", PasteOverWrite, 0, 0, true);
                        AddMenuItem(null, "Paste Insert", "Insert loops into pattern at cursor position", PasteInsert, 0, 0, true);
                        endmenu(true);
                        BackOrBAction = null;
                        BackOrBArd = 1;
                        break;
                    }
                case 66:
                    {
                        // Folder switcher popup. It assigns neither menutitle nor the back action
                        // pair, and its SetFolder arguments 0 to 3 match the Song manager's folder
                        // items.
                        beginmenu();


                        AddMenuItem(null, "Show Your Files", "Switch to your own files", SetFolder, 0, 0, true);

                        AddMenuItem(null, "Show Received Files", "Switch to your received files", SetFolder, 1, 0, true);
                        AddMenuItem(null, "Show Shared Files", "Switch to your shared files", SetFolder, 2, 0, true);
                        AddMenuItem(null, "Show Demo Files", "Switch to the example files", SetFolder, 3, 0, true);
                        endmenu(true);
                        break;
                    }
                case 20:
                    {
                        // Song Control, reached from the main menu with argument 20. Set BPM has a
                        // null action and passes false and 1 as extra arguments.
                        menutitle = "Song Control";
                        beginmenu();
                        AddMenuItem(null, Translate(79), Translate(80), ShowSongInfo, 0, 0);
                        AddMenuItem(null, "Edit Song Blurb", "Edit the text file that is attached to this song", ShowSongBlurbEditor, 0, 0);
                        AddMenuItem(null, "Set BPM", "Change the tempo of this song", null, 0, 0,false,1);
                        AddMenuItem(null, Translate(85), Translate(86), ShowSongClearConfirmation, 0, 0);
                        AddMenuItem(null, "Main Menu", "Go back to the main options", ShowMenu, 1, 0);
                        endmenu(false);
                        BackOrBAction = ShowMenu;
                        BackOrBArd = 1;
                        break;
                    }
            }

            // Assigned after every case, including the blank ones and numbers without a case.
            MenuListIsValid = true;
        }

       
        }



        }
