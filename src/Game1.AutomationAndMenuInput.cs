/*
 * Reads the selected gamepad each frame and routes it, by currentmode, to handlers for the
 * automation editor, the full-screen menu, the context menu and the credits screen. UpdateInput
 * copies currentState into previousGamePadState before it reads new state, and that is what lets
 * justReleased and the other edge checks see one-frame transitions. The automation handler turns
 * button and rotary input into start and end values on a grid of four points per block. On every
 * nudge it reinterpolates the span and refills the copy buffer, and it opens context menus by
 * setting currentmode to 4 and storing the button that opened them. The menu handlers wrap or
 * scroll their cursor positions and call stored delegates with stored arguments, and
 * HandleCursorBounds runs after each frame's dispatch to pull the grid cursor and scroll offset
 * back into range.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using EZStorage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.IO;
using IOPath=System.IO.Path;
using Microsoft.Xna.Framework.Storage;






namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Handles one frame of input in the automation editor. It covers rotary and face-button
        /// nudges of the chosen span's start and end values, cursor movement over the four
        /// automation points of each block, span selection with A, and the X, Y and B context
        /// menus. It sets automationmode and calls updatehold before any of the checks below.
        /// </summary>
        private void InputAutomationEditor()
        {
            automationmode = true;

            updatehold();

            // This section runs only when djhpadselected is above zero; the right thumbstick X of
            // that pad's state serves as the rotary position.
            if (djhpadselected > 0)
            {
                previousRotart = currentRotary;
                currentRotary = djheropadstate.ThumbSticks.Right.X;

                // A frame-to-frame change of 1 or more in magnitude is dropped rather than
                // accumulated. A jump from 0.9 to -0.9 (change -1.8) leaves calcRotary unchanged,
                // while a move from 0.2 to 0.35 adds 0.15.
                float rotaryChange = currentRotary - previousRotart;

                prevcalcRotary = calcRotary;
                if (System.Math.Abs(rotaryChange) < 1f)
                {
                    calcRotary += rotaryChange;
                }

                // delta is this frame's accepted rotary movement; a delta of 0.15 moves the edited
                // value by 0.015 below.
                float delta = calcRotary - prevcalcRotary;

                // Rotary edits apply only when AutomationStartPos is not -1; the A handler below
                // gives it a grid index of zero or more.
                if (AutomationStartPos > -1)
                {

                    // Holding D-pad Left steers the start value with the rotary input and Right
                    // steers the end value. Each frame of this re-runs interpolate over the span
                    // and refills the automation copy buffer.
                    if (djheropadstate.DPad.Left == ButtonState.Pressed)
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationStartValue += delta / 10f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        // An edit made before the hold has been released since entry sets
                        // editreentry, so the next frame with lbholding false returns to mode 1
                        // instead of staying in this editor.
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }
                        // Both values are kept within .01 to 1. The clamp runs after interpolate
                        // and the buffer fill, so those calls see this frame's unclamped value and
                        // the next frame starts from the clamped one.
                        if (AutomationEndValue < .01f)
                        {
                            AutomationEndValue = .01f;
                        }
                        if (AutomationEndValue > 1f)
                        {
                            AutomationEndValue = 1f;
                        }

                        if (AutomationStartValue < .01f)
                        {
                            AutomationStartValue = .01f;
                        }
                        if (AutomationStartValue > 1f)
                        {
                            AutomationStartValue = 1f;
                        }
                    }

                    if (djheropadstate.DPad.Right == ButtonState.Pressed)
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationEndValue += delta / 10f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }

                        if (AutomationEndValue < .01f)
                        {
                            AutomationEndValue = .01f;
                        }
                        if (AutomationEndValue > 1f)
                        {
                            AutomationEndValue = 1f;
                        }

                        if (AutomationStartValue < .01f)
                        {
                            AutomationStartValue = .01f;
                        }
                        if (AutomationStartValue > 1f)
                        {
                            AutomationStartValue = 1f;
                        }
                    }

                    // When either D-pad side goes from pressed to released, DoSongEnd is called
                    // once on that frame.
                    if (djheroprevpadstate.DPad.Right == ButtonState.Pressed)
                    {
                        if (djheropadstate.DPad.Right == ButtonState.Released)
                        {
                            MasterSong.DoSongEnd();
                        }
                    }

                    if (djheroprevpadstate.DPad.Left == ButtonState.Pressed)
                    {
                        if (djheropadstate.DPad.Left == ButtonState.Released)
                        {
                            MasterSong.DoSongEnd();
                        }
                    }
                }
            }


            // Releasing Back clears visBuffer1 and selects mode 99, which UpdateInput routes to
            // InputVis. When playMode is false, the Back check further down also runs on the same
            // frame and sets currentmode to 3, so mode 99 is kept only during play.
            if (justReleased("Back") == true)
            {
                visBuffer1.GraphicsDevice.Clear(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                currentmode = 99;
            }

            // With lbholding false, the D-pad moves the cursor and the value nudges in the else
            // branch do not run. DoSongEnd is called on every frame spent in this branch.
            if (lbholding == false)
            {
                MasterSong.DoSongEnd();
                // An editreentry set by an earlier edit, or by the frame counter in the else
                // branch, sends control back to mode 1 on the first frame lbholding is false.
                if (editreentry == true)
                {
                    currentmode = 1;
                }

                if (hasreleasedsinceentry == false)
                {
                    hasreleasedsinceentry = true;
                }

                // AutomationCursX selects one of four automation points inside the block at cursX.
                // Stepping past either end moves cursX by one block and wraps the point index.
                if (justPressed("Up"))
                {
                    cursY--;
                    autodisplaycounter = 0;
                }
                if (justPressed("Down"))
                {
                    cursY++;
                    autodisplaycounter = 0;
                }
                if (justPressed("Left"))
                {
                    AutomationCursX--;
                    autodisplaycounter = 0;
                }
                if (justPressed("Right"))
                {
                    AutomationCursX++;
                    autodisplaycounter = 0;
                }

                // Stepping left from point 0 goes to point 3 of the previous block, unless offset
                // and cursX are both 0, in which case the point stays at 0. A cursX of -1 produced
                // here is resolved by the scroll check after this branch.
                if (AutomationCursX < 0)
                {
                    if (offset == 0 && cursX == 0)
                    {
                        AutomationCursX = 0;
                    }
                    else
                    {
                        cursX--;
                        AutomationCursX = 3;
                    }
                }

                // Stepping right from point 3 goes to point 0 of the next block;
                // HandleCursorBounds later scrolls if cursX passes scrolloffset.
                if (AutomationCursX > 3)
                {
                    cursX++;
                    AutomationCursX = 0;
                }
            }
            else
            {
                // While lbholding stays true and has not been false since entry,
                // editreentrycounter counts frames. Once it passes 200, editreentry is set, so a
                // long hold also returns to mode 1 on release.
                if (hasreleasedsinceentry == false)
                {
                    editreentrycounter++;
                    if (editreentrycounter > 200)
                    {
                        editreentry = true;
                    }
                }

                // Face-button nudges need a chosen start position and an end position that differs
                // from it.
                if (AutomationStartPos > -1 && System.Math.Abs(AutomationStartPos - AutomationEndPos) > 0)
                {
                    // B and A raise and lower the start value, and Y and X raise and lower the end
                    // value, by .003 for every frame the button is held, so a 100-frame hold moves
                    // a value by 0.3. Clicking the left or right stick sets start or end to .76.
                    if (currentState.IsButtonDown(Buttons.B))
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationStartValue += .003f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }
                    }

                    if (currentState.IsButtonDown(Buttons.A))
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationStartValue -= .003f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }
                    }

                    if (currentState.IsButtonDown(Buttons.LeftStick))
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationStartValue = .76f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }
                    }

                    if (currentState.IsButtonDown(Buttons.Y))
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationEndValue += .003f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }
                    }

                    if (currentState.IsButtonDown(Buttons.X))
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationEndValue -= .003f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }
                    }

                    if (currentState.IsButtonDown(Buttons.RightStick))
                    {
                        autodisplaycounter = 100;
                        switchAP();
                        AutomationEndValue = .76f;
                        interpolate(AutomationStartPos, AutomationStartValue, AutomationEndPos, AutomationEndValue, AutomationChannel);
                        fillautomationcopybuffer();
                        if (hasreleasedsinceentry == false)
                        {
                            editreentry = true;
                        }
                    }
                }

                // This clamp into .01 to 1 runs on every frame the hold is active, whether or not
                // a button changed a value this frame.
                if (AutomationEndValue < .01f)
                {
                    AutomationEndValue = .01f;
                }
                if (AutomationEndValue > 1f)
                {
                    AutomationEndValue = 1f;
                }

                if (AutomationStartValue < .01f)
                {
                    AutomationStartValue = .01f;
                }
                if (AutomationStartValue > 1f)
                {
                    AutomationStartValue = 1f;
                }


            }

            // A cursX of -1 left by stepping left is pulled back to 0 by scrolling one block left,
            // with offset floored at 0.
            if (cursX < 0)
            {
                cursX = 0;
                offset--;
                if (offset < 0)
                {
                    offset = 0;
                }
            }


            // Pressing A starts a new span. The channel becomes the cursor row, and the start
            // value is read from the selected point of the block under the cursor. The start
            // position is the flat grid index offset*4 + cursX*4 + AutomationCursX, so offset 2,
            // cursX 3 and point 1 give 21. The end is reset to -1 until aheld supplies one.
            if (justPressed("A"))
            {
                AM_bufferlength=-1;
              
                AutomationChannel = cursY;
                AutomationStartValue = MasterSong.Block[(cursX + offset), AutomationChannel].Automation[AutomationCursX].start;
                AutomationStartPos = offset * 4 + cursX * 4 + AutomationCursX;

                AutomationEndPos = -1;
                AutomationEndValue = -1;
            }

            // While A is held, the end position follows the cursor using the same index formula,
            // and the end value is read from the block under the cursor. The point's end field is
            // used, except at grid index 0, where its start field is read.
            if (aheld == true)
            {
                if (cursX < 0)
                {
                    cursX = 0;
                    AutomationCursX = 0;
                    offset--;
                    if (offset < 0)
                    {
                        offset = 0;
                    }
                }
                AutomationEndPos = offset * 4 + cursX * 4 + AutomationCursX;

                if (AutomationEndPos > 0)
                {
                    AutomationEndValue = MasterSong.Block[(cursX + offset), AutomationChannel].Automation[AutomationCursX].end;
                }
                else
                {
                    AutomationEndValue = MasterSong.Block[(cursX + offset), AutomationChannel].Automation[AutomationCursX].start;
                }
            }

            // Releasing X, Y or B opens context menu 10, 8 or 9 in mode 4, anchored at the cursor
            // cell: x = 209 + cursX*128 and y = 120 + cursY*64, so cursX 2 and cursY 3 give (465,
            // 312). The button is stored so InputContextMenu closes the menu on that button's next
            // release.
            if (justReleased("X"))
            {

                TheButtonThatCausedTheMenuToOpen = "X";
                // MenuPixelOffset steps 64 pixels per menu row from a base of 300; a
                // currentMenuPos of 2 gives 172.
                MenuPixelOffset = 300 - (currentMenuPos * 64);
                MenuListIsValid = false;
                NMScurrentmenu = 10;
                currentmode = 4;
                contextmenu_popup = false;
                contextanchor = 3;

                anchorOnRight = false;
                anchorOnBottom = false;
                contextmenu_x = 209 + (cursX * 128);
                contextmenu_y = 120 + (cursY * 64);

                setmenutext(NMScurrentmenu);

                currentcmMenuPos = 0;
            }

            // A double-click of X while NMScurrentmenu is 10 returns to the automation mode and
            // calls NewAutomationQuickCopyAndPasteBuffer and NewAutomationClearBuffer with 0.
            if (NMScurrentmenu == 10 && doubleclicked("X") == true)
            {
                resetdblclick();
                currentmode = Modeoption.automationControl;
                NewAutomationQuickCopyAndPasteBuffer(0);

                NewAutomationClearBuffer(0);

            }

            if (justReleased("Y"))
            {

                TheButtonThatCausedTheMenuToOpen = "Y";
                MenuPixelOffset = 300 - (currentMenuPos * 64);
                MenuListIsValid = false;
                NMScurrentmenu = 8;
                currentmode = 4;
                contextmenu_popup = false;
                contextanchor = 3;

                anchorOnRight = false;
                anchorOnBottom = false;
                contextmenu_x = 209 + (cursX * 128);
                contextmenu_y = 120 + (cursY * 64);

                setmenutext(NMScurrentmenu);

                currentcmMenuPos = 0;
            }

            if (justReleased("B"))
            {

                TheButtonThatCausedTheMenuToOpen = "B";
                MenuPixelOffset = 300f - (currentMenuPos * 64);
                MenuListIsValid = false;
                NMScurrentmenu = 9;
                currentmode = 4;
                contextmenu_popup = false;
                contextanchor = 3;

                anchorOnRight = false;
                anchorOnBottom = false;
                contextmenu_x = 209 + (cursX * 128);
                contextmenu_y = 120 + (cursY * 64);

                setmenutext(NMScurrentmenu);

                currentcmMenuPos = 0;
            }

            // RightShoulder leaves for mode 1 and sets previousmode to match, so context menus
            // opened there return to it. It then refills the copy buffer and sets refreshSeq.
            if (justPressed("RightShoulder"))
            {
                MasterSong.DoSongEnd();
                currentmode = 1;
                previousmode = 1;

                fillcopybuffer();
                refreshSeq = true;
            }


            // When playMode is false, Back opens menu 1 in mode 3 and Start begins playback; when
            // it is true, Start only clears playMode and perfMode.
            if (playMode == false)
            {
                if (justReleased("Back"))
                {
                    currentmode = 3;

                    currentMenuPos = 0;
                    MenuPixelOffset = 300 - (currentMenuPos * 64);
                    MenuListIsValid = false;
                    NMScurrentmenu = 1;
                }

                if (justPressed("Start"))
                {
                    if (!currentlyLoading)
                    {
                        // Playback is refused with an alert when the cursor block (offset + cursX)
                        // lies past SongLength, and also while currentlyLoading is set.
                        if (offset + cursX > MasterSong.SongLength)
                        {
                            EZSetAlert(Translate(17), Translate(24), AlertTypes.sadface);
                            return;
                        }
                        ignoreFirstPlay = true;
                        playSong();
                    }
                    else
                    {
                        EZSetAlert(Translate(25), Translate(26), AlertTypes.disk);
                    }
                }
            }
            else
            {
                if (justPressed("Start"))
                {
                    playMode = false;
                    perfMode = false;
                    previousmode = 1;

                    resetdblclick();
                }
            }
        }

        /// <summary>
        /// Handles the full-screen menu of mode 3. It wraps currentMenuPos over 0..menuItemCount
        /// and runs the selected MenuFunction delegate with its menuArg on A. For menu 7 it drives
        /// instant audition, with bar selection on the D-pad and pack selection on the shoulders.
        /// </summary>
        private void InputBigMenu()
        {
            // With currentTutorial at 0, releasing Y tears down credits and media playback,
            // returns to mode 1 and calls purchaseFullVersion. The empty catch stops exceptions
            // from MediaPlayer.Stop or the dispose from ending this path before the purchase call.
            if (currentTutorial == 0)
            {
                if (justReleased("Y"))
                {
                    try
                    {
                        currentmode = previousmode;
                        creditsmode = false;
                        creditsGFXLoaded = false;
                        CreditsModePosition = 0;
                        MediaPlayer.Stop();
                        tutorialInProgress = false;
                        if (creditsmusic != null)
                            creditsmusic.Dispose();
                    }
                    catch
                    {
                    }

                    currentmode = 1;
                    StopAudition();

                    while (Guide.IsVisible == true) ;

                    // The loop just above spins until the Guide overlay is no longer visible, and
                    // only then is purchaseFullVersion called.
                    purchaseFullVersion();

                }
            }

            // Because && binds tighter than ||, this fires on a Back or B release, or on a Start
            // press only when StartAsMenu is set.
            if (justReleased("Back") || justReleased("B") || StartAsMenu && justPressed("Start"))
            {
                // BackOrBAction is a one-shot override: it is called with BackOrBArd and then
                // cleared, and the normal exit below is skipped for that press.
                if (BackOrBAction != null)
                {
                    BackOrBAction(BackOrBArd);
                    BackOrBAction = null;
                }
                else
                {

                    try
                    {
                        resetdblclick();
                        // currentmode is restored from previousmode here but set to 1 after the
                        // try blocks, so this exit path ends in mode 1 whatever previousmode held.
                        currentmode = previousmode;
                        creditsmode = false;
                        creditsGFXLoaded = false;
                        CreditsModePosition = 0;
                        MediaPlayer.Stop();
                        tutorialInProgress = false;
                        if (creditsmusic != null)
                            creditsmusic.Dispose();
                    }
                    catch
                    {
                    }
                    try
                    {
                        MediaPlayer.Stop();
                    }
                    catch
                    {
                    }
                    currentmode = 1;
                    StopAudition();
                }
            }


            if (justPressed("Up"))
            {
                currentMenuPos--;
            }

            if (justPressed("Down"))
            {
                currentMenuPos++;
            }

            // currentMenuPos wraps over the inclusive range 0..menuItemCount: Up from 0 goes to
            // menuItemCount, and Down from menuItemCount goes to 0.
            if (currentMenuPos < 0)
            {
                currentMenuPos = menuItemCount;
            }

            if (currentMenuPos > menuItemCount)
            {
                currentMenuPos = 0;
            }

            // In menu 7, each vertical move stops the current audition, resets the bar to 0 and
            // auditions the newly highlighted entry, using the current pack and the channel type
            // of row cursY.
            if (justPressed("Down") || justPressed("Up"))
            {
                if (NMScurrentmenu == 7)
                {
                    StopAudition();
                    YMENUbar = 0;
                    AuditionInstantAny(YMENUpack, getCtype(cursY), currentMenuPos, YMENUbar);
                }
            }

            // Nothing is called while loadingfilelist is set. WaitForReleased blocks until A reads
            // released, so the delegate runs only after the button is up.
            if (justPressedWithWaitForRelease("A"))
            {
                if (loadingfilelist == false)
                {
                    WaitForReleased("A");
                    resetdblclick();
                    MenuListIsValid = false;

                    // An entry whose MenuFunction slot is null does nothing on A, though
                    // refreshSeq is still set.
                    if (MenuFunction[currentMenuPos] != null)
                    {
                        MenuFunction[currentMenuPos](menuArg[currentMenuPos]);
                    }

                    refreshSeq = true;
                }
            }

            arrowclausecontrol(false);

            // YMENUbar cycles through 0..4 with wrap in both directions, and each change restarts
            // the audition at the new bar.
            if (NMScurrentmenu == 7)
            {
                if (justPressed("Left"))
                {
                    YMENUbar--;
                }

                if (justPressed("Right"))
                {
                    YMENUbar++;
                }

                if (justPressed("Left") || justPressed("Right"))
                {
                    StopAudition();

                    if (YMENUbar < 0)
                        YMENUbar = 4;

                    if (YMENUbar > 4)
                        YMENUbar = 0;

                    AuditionInstantAny(YMENUpack, getCtype(cursY), currentMenuPos, YMENUbar);
                }
            }


            // The shoulders step YMENUpack through 0..mxPack[YMENUtype] inclusive, with wrap. Each
            // step moves the highlight to the top, sets MenuPixelOffset and its target to 300,
            // sets YMENUpattern to -1 and marks the menu list invalid.
            if (NMScurrentmenu == 7)
            {
                if (justPressed("LeftShoulder"))
                {
                    YMENUpack--;
                    currentMenuPos = 0;

                }

                if (justPressed("RightShoulder"))
                {
                    YMENUpack++;
                    currentMenuPos = 0;
                }

                if (justPressed("LeftShoulder") || justPressed("RightShoulder"))
                {
                    MenuPixelOffsetTarget = 300f;
                    MenuPixelOffset = 300f;
                    StopAudition();

                    if (YMENUpack < 0)
                        YMENUpack = mxPack[YMENUtype];

                    if (YMENUpack > mxPack[YMENUtype])
                        YMENUpack = 0;

                    YMENUpattern = -1;

                    AuditionInstantAny(YMENUpack, getCtype(cursY), currentMenuPos, YMENUbar);
                    MenuListIsValid = false;

                }
            }
        }
        /// <summary>
        /// Handles modes 4 and 10: the pop-up context menu, with an eight-row scrolling window over
        /// ContextMenuFunction, plus keyboard layout switching. When the left trigger is held past
        /// .1, menu navigation is skipped and the D-pad sets the kb_button flags instead.
        /// </summary>
        private void InputContextMenu()
        {
            // UpdateKeyboard runs every frame only while contextmenu_number is -10.
            if (contextmenu_number == -10)
            {
                UpdateKeyboard();
            }

            if (currentState.Triggers.Left < .1f)
            {
                // Double-click shortcuts act on the current menu: X in menu 80 runs QuickCopyPaste
                // and B in menu 81 runs DeleteBlock, both with argument 0.
                if (doubleclicked("X") == true)
                {
                    if (NMScurrentmenu == 80)
                    {
                        QuickCopyPaste(0);
                    }
                }

                if (NMScurrentmenu == 81)
                {
                    if (doubleclicked("B") == true)
                    {
                        DeleteBlock(0);
                    }
                }

                arrowclausecontrol(true);


                // kb_mode cycles through 0..2 in either direction, and SetLayout is called after
                // each change.
                if (justPressed("LeftShoulder"))
                {
                    kb_mode--;
                    if (kb_mode < 0)
                    {
                        kb_mode = 2;
                    }

                    SetLayout();
                }

                if (justPressed("RightShoulder"))
                {
                    kb_mode++;
                    if (kb_mode > 2)
                    {
                        kb_mode = 0;
                    }

                    SetLayout();
                }

                if (justPressed("Up"))
                {
                    currentcmMenuPos--;
                }

                if (justPressed("Down"))
                {
                    currentcmMenuPos++;
                }

                // currentcmMenuPos is the visible row (0..7) and contextmenuoffset is the first
                // item shown, so the selected item is their sum. Moving down from row 7 scrolls by
                // one instead of moving the row: with MaxMenuItems 10, row 7 at offset 2 becomes
                // row 7 at offset 3, which is item 10.
                if (justPressed("Down") || justPressed("Up"))
                {
                    if (currentcmMenuPos > 7)
                    {
                        currentcmMenuPos--;
                        contextmenuoffset++;
                        
                    }

                    // Moving up from row 0 scrolls back if the window is scrolled. Otherwise it
                    // wraps to the last item, MaxMenuItems, placed on row 7 when MaxMenuItems is
                    // above 6; with MaxMenuItems 10 that gives row 7 and offset 3.
                    if (currentcmMenuPos < 0)
                    {
                        if (contextmenuoffset > 0)
                        {
                            currentcmMenuPos = 0;
                            contextmenuoffset--;
                        }
                        else
                        {
                            currentcmMenuPos = MaxMenuItems;
                            if (MaxMenuItems > 6)
                            {
                                currentcmMenuPos = 7;
                                contextmenuoffset = MaxMenuItems - 7;
                            }
                        }
                    }

                    // Going past the last item wraps to the top. From row 7, offset 3 with
                    // MaxMenuItems 10, Down gives row 7, offset 4, whose sum of 11 resets both to
                    // 0.
                    if (currentcmMenuPos + contextmenuoffset > MaxMenuItems)
                    {
                        currentcmMenuPos = 0;
                        contextmenuoffset = 0;
                    }
                }

                // The menu closes on release of the button stored by the opener, or on release of
                // Back. From mode 4 it returns to previousmode; from mode 10 it goes to mode 3,
                // showing the menu in NMSpreviousmenu at its first entry.
                if (justReleased(TheButtonThatCausedTheMenuToOpen) || justReleased("Back"))
                {
                    if (currentmode != 10)
                    {
                        currentmode = previousmode;
                    }
                    else
                    {
                        currentmode = 3;

                        currentMenuPos = 0;
                        MenuPixelOffset = 300 - (currentMenuPos * 64);
                        MenuListIsValid = false;
                        NMScurrentmenu = NMSpreviousmenu;
                    }
                }

                // A runs the delegate at item index currentcmMenuPos + contextmenuoffset with its
                // matching argument; null entries do nothing, and refreshSeq is set either way.
                if (justPressedWithWaitForRelease("A"))
                {
                    if (ContextMenuFunction[currentcmMenuPos + contextmenuoffset] != null)
                    {
                        ContextMenuFunction[currentcmMenuPos + contextmenuoffset](contextmenuArg[currentcmMenuPos + contextmenuoffset]);
                    }

                    refreshSeq = true;
                }
            }
            else
            {
                // With the left trigger held, D-pad presses only set the kb_button flags; this
                // method sets them but never clears them.
                if (justPressed("Up"))
                    kb_button_up = true;
                if (justPressed("Down"))
                    kb_button_down = true;
                if (justPressed("Left"))
                    kb_button_left = true;
                if (justPressed("Right"))
                    kb_button_right = true;
            }
        }





        /// <summary>
        /// Leaves the credits screen on a Back release: it calls CreditsControl(0), turns credits
        /// mode off and selects mode 1.
        /// </summary>
        private void InputCredits()
        {
            if (justReleased("Back") == true)
            {
                CreditsControl(0);
                creditsmode = false;
                currentmode = 1;
            }
        }

        private void InputSharedEditor()
        {
        }


        /// <summary>
        /// Runs input for one frame. While purchaseRequested is set, only purchaseFullVersion is
        /// called. Otherwise InputGetPad picks the pad, and with a pad selected the previous states
        /// are taken from the current ones before new states are read.
        /// </summary>
        private void UpdateInput()
        {
            if (!purchaseRequested)
            {
                InputGetPad();

                if (padselected > 0)
                {
                    InputDJHeroCheck();

                    // These copies must happen before the reads below; in the other order previous
                    // and current would be equal, and no press or release edge would be seen.
                    previousGamePadState = currentState;
                    djheroprevpadstate = djheropadstate;

                    if (padselected > 0)
                    {
                        currentState = InputGetState(padselected);
                    }

                    // The rotary pad's state is refreshed only when djhpadselected is above zero;
                    // otherwise djheropadstate keeps its last value.
                    if (djhpadselected > 0)
                    {
                        djheropadstate = InputGetState(djhpadselected);
                    }

                    InputHandleEuphoria();

                    if (currentState.IsConnected)
                    {
                        // Modes 4 and 10 share InputContextMenu, which checks currentmode to
                        // choose where to return. A mode not listed gets no handler here, though
                        // updatehold still runs.
                        updatedblclick();
                        switch (currentmode)
                        {
                            case 100:
                                InputCredits();
                                break;

                            case 99:
                                InputVis();
                                break;

                            case 1:
                                InputEditor();
                                InputSharedEditor();
                                break;

                            case Modeoption.automationControl:
                                InputAutomationEditor();
                                InputSharedEditor();
                                break;

                            case 3:
                                InputBigMenu();
                                break;

                            case 4:
                            case 10:
                                InputContextMenu();
                                break;
                        }

                        updatehold();
                    }
                    else
                    {
                        // A disconnected pad sets padselected to 0 and raises an alert; no mode
                        // handler runs that frame.
                        padselected = 0;
                        EZSetAlert("Pad Disconnected", "Returning to Splash Screen", AlertTypes.pad);
                    }
                }

                // HandleCursorBounds runs on every frame outside the purchase path, even when no
                // pad is selected.
                HandleCursorBounds();
            }
            else
            {
                purchaseFullVersion();
            }
        }

        /// <summary>
        /// Clamps the grid cursor after the mode handlers have moved it. Rows stay within 0..9 and
        /// cursX within 0..scrolloffset, and overflow on either side becomes a one-block scroll of
        /// offset, which is capped at 238.
        /// </summary>
        private void HandleCursorBounds()
        {
            if (cursY < 0)
                cursY = 0;

            if (cursY > 9)
                cursY = 9;

            // cursX below 0 at offset 0 cannot scroll, so instead the copy range is set to the
            // whole row: columns 0 through SongLength on row cursY.
            if (cursX < 0)
            {
                cursX = 0;
                if (offset == 0)
                {
                    copyStartX = 0;
                    copyEndX = (MasterSong.SongLength);
                    copyStartY = cursY;
                    copyEndY = cursY;
                }
                else
                {
                    offset--;
                    refreshSeq = true;
                }
            }

            // Moving past scrolloffset pins cursX to it and, while offset is under 239, scrolls
            // right by one block, calls DoSongEnd and sets refreshSeq.
            if (cursX > scrolloffset)
            {
                if (offset < 239)
                {
                    cursX = scrolloffset;
                    offset++;
                    MasterSong.DoSongEnd();
                    refreshSeq = true;
                }
            }

            // offset is capped at 238. The next check lowers it by one per frame while it exceeds
            // 256 - scrolloffset, so scrolloffset 20 gives a limit of 236, and an offset of 238
            // steps down to it over two frames.
            if (offset > 238)
                offset = 238;

            if (offset > (255 - scrolloffset) + 1)
            {
                offset--;
                refreshSeq = true;
            }

            if (offset < 0)
            {
                offset = 0;
                refreshSeq = true;
            }
        }

        /// <summary>
        /// Reports a release edge: true only when the named button is Released in currentState and
        /// was Pressed in previousGamePadState, which holds for one frame per release. It covers A,
        /// B, X, Y, Back, Start, the four D-pad directions and both shoulders; any other name
        /// returns false.
        /// </summary>
        private bool justReleased(string button)
        {
            bool temp = false;
            switch (button)
            {
                case "Back":
                    if (currentState.Buttons.Back == ButtonState.Released)
                        if (previousGamePadState.Buttons.Back == ButtonState.Pressed)
                            temp = true;
                    break;

                case "A":
                    if (currentState.Buttons.A == ButtonState.Released)
                        if (previousGamePadState.Buttons.A == ButtonState.Pressed)
                            temp = true;
                    break;

                case "B":
                    if (currentState.Buttons.B == ButtonState.Released)
                        if (previousGamePadState.Buttons.B == ButtonState.Pressed)
                            temp = true;
                    break;
                case "X":
                    if (currentState.Buttons.X == ButtonState.Released)
                        if (previousGamePadState.Buttons.X == ButtonState.Pressed)
                            temp = true;
                    break;
                case "Y":
                    if (currentState.Buttons.Y == ButtonState.Released)
                        if (previousGamePadState.Buttons.Y == ButtonState.Pressed)
                            temp = true;
                    break;
                case "Start":
                    if (currentState.Buttons.Start == ButtonState.Released)
                        if (previousGamePadState.Buttons.Start == ButtonState.Pressed)
                            temp = true;
                    break;

                case "Up":
                    if (currentState.DPad.Up == ButtonState.Released)
                        if (previousGamePadState.DPad.Up == ButtonState.Pressed)
                            temp = true;
                    break;
                case "Down":
                    if (currentState.DPad.Down == ButtonState.Released)
                        if (previousGamePadState.DPad.Down == ButtonState.Pressed)
                            temp = true;
                    break;
                case "Left":
                    if (currentState.DPad.Left == ButtonState.Released)
                        if (previousGamePadState.DPad.Left == ButtonState.Pressed)
                            temp = true;
                    break;
                case "Right":
                    if (currentState.DPad.Right == ButtonState.Released)
                        if (previousGamePadState.DPad.Right == ButtonState.Pressed)
                            temp = true;
                    break;

                case "RightShoulder":
                    if (currentState.Buttons.RightShoulder == ButtonState.Released)
                        if (previousGamePadState.Buttons.RightShoulder == ButtonState.Pressed)
                            temp = true;
                    break;

                case "LeftShoulder":
                    if (currentState.Buttons.LeftShoulder == ButtonState.Released)
                        if (previousGamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                            temp = true;
                    break;
            }

            return temp;
        }

        /// <summary>
        /// Blocks by polling the selected pad until the named button reads Released, updating
        /// previousGamePadState and currentState on each pass. Only padselected values 1 to 4
        /// refresh the state. The name must be one of the switch cases, since any other leaves temp
        /// false and the loop keeps polling.
        /// </summary>
        private void WaitForReleased(string button)
        {
            bool temp = false;

            while (temp == false)
            {
                // Because currentState is shifted into previousGamePadState on each pass, when the
                // loop ends previous holds the last reading taken while the button was down, or
                // the state from before the call if the first reading was already up.
                previousGamePadState = currentState;

                if (padselected == 1)
                {
                    currentState = GamePad.GetState(PlayerIndex.One);
                }
                if (padselected == 2)
                {
                    currentState = GamePad.GetState(PlayerIndex.Two);
                }
                if (padselected == 3)
                {
                    currentState = GamePad.GetState(PlayerIndex.Three);
                }
                if (padselected == 4)
                {
                    currentState = GamePad.GetState(PlayerIndex.Four);
                }

                switch (button)
                {
                    case "Back":
                        if (currentState.Buttons.Back == ButtonState.Released)
                            temp = true;
                        break;

                    case "A":
                        if (currentState.Buttons.A == ButtonState.Released)
                            temp = true;
                        break;

                    case "B":
                        if (currentState.Buttons.B == ButtonState.Released)
                            temp = true;
                        break;
                    case "X":
                        if (currentState.Buttons.X == ButtonState.Released)
                            temp = true;
                        break;
                    case "Y":
                        if (currentState.Buttons.Y == ButtonState.Released)
                            temp = true;
                        break;
                    case "Start":
                        if (currentState.Buttons.Start == ButtonState.Released)
                            temp = true;
                        break;

                    case "Up":
                        if (currentState.DPad.Up == ButtonState.Released)
                            temp = true;
                        break;
                    case "Down":
                        if (currentState.DPad.Down == ButtonState.Released)
                            temp = true;
                        break;
                    case "Left":
                        if (currentState.DPad.Left == ButtonState.Released)
                            temp = true;
                        break;
                    case "Right":
                        if (currentState.DPad.Right == ButtonState.Released)
                            temp = true;
                        break;

                    case "RightShoulder":
                        if (currentState.Buttons.RightShoulder == ButtonState.Released)
                            temp = true;
                        break;

                    case "LeftShoulder":
                        if (currentState.Buttons.LeftShoulder == ButtonState.Released)
                            temp = true;
                        break;
                }
            }
        }
    }
}
