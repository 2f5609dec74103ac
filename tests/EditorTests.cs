using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace selbevex.Tests
{
    public class EditorTests
    {
        // Grid editor on an empty song, no pending double-tap, quick-help pop-ups marked as seen.
        static void Editor()
        {
            GameHost.ToEditor();
            GameHost.Run(g =>
            {
                GameHost.Call("clearSong");
                Game1.MasterSong.DoSongEnd();
                GameHost.Call("resetdblclick");
                bool[] seen = GameHost.Get<bool[]>("contextmenu_popup_have_seen_this_session");
                seen[1] = true;
                seen[2] = true;
            });
        }

        /// <summary>
        /// Blocks are indexed column first. x is the song position, cursX plus offset, and y is the
        /// row cursY names: with offset 10 and cursX 0, the insert menu fills column 10.
        /// </summary>
        static SongData.BlockData B(int x, int y)
        {
            return Game1.MasterSong.Block[x, y];
        }

        /// <summary>
        /// Pack 0 makes the cell count as filled for L, which treats a negative pack as empty.
        /// </summary>
        static void Place(int x, int y, int loop, int slice)
        {
            B(x, y).packNumber = 0;
            B(x, y).loopNumber = loop;
            B(x, y).sliceNumber = slice;
        }

        /// <summary>
        /// Corners are stored as given and may run backwards. The edit-menu test selects (2,1) to
        /// (1,0).
        /// </summary>
        static void Select(int x1, int y1, int x2, int y2)
        {
            GameHost.Set("copyStartX", x1);
            GameHost.Set("copyStartY", y1);
            GameHost.Set("copyEndX", x2);
            GameHost.Set("copyEndY", y2);
        }

        /// <summary>
        /// Calls a named game method on the game thread with one int argument, 0 unless one is
        /// given.
        /// </summary>
        static void Do(string action, int arg = 0)
        {
            GameHost.Run(g => GameHost.Call(action, arg));
        }

        static int I(string field)
        {
            return GameHost.Get<int>(field);
        }

        static int Menu()
        {
            // The field is a short, widened here so asserts can compare it with int literals.
            return GameHost.Get<short>("NMScurrentmenu");
        }

        // Loop number in a cell, or -1 when it holds nothing.
        static int L(int x, int y)
        {
            return B(x, y).packNumber < 0 ? -1 : B(x, y).loopNumber;
        }

        // A pressed and let go as soon as the game sees it (on a menu the program waits in the frame
        // for the release).
        static void PressA()
        {
            Pad.Set(Pad.A, true);
            // The release is set only once currentState shows A down, so a press released too soon
            // is not missed.
            GameHost.WaitFor(() => GameHost.Get<GamePadState>("currentState").Buttons.A == ButtonState.Pressed, 30);
            Pad.Set(Pad.A, false);
            GameHost.Frames(3);
        }

        static void Taps(int button, int n)
        {
            for (int i = 0; i < n; i++) Pad.Tap(button);
        }

        [Fact]
        public void CursorMovesWithinTheGridScrollsAndLeftAtFirstColumnSelectsTheRow()
        {
            Editor();
            GameHost.Run(g => { Place(5, 3, 2, 1); Game1.MasterSong.DoSongEnd(); });
            int edge = I("scrolloffset");

            Taps(Pad.Down, 3);
            Pad.Tap(Pad.Left);
            // Left at column 0 on row 3 selects that row from column 0 to column 5, where the only
            // block on it lies.
            Assert.Equal(new[] { 0, 3, 0, 5, 3 }, new[] { I("cursX"), I("cursY"), I("copyStartX"), I("copyEndX"), I("copyEndY") });
            Taps(Pad.Up, 4);
            // Four Ups from row 3 stop at row 0.
            Assert.Equal(0, I("cursY"));

            GameHost.Run(g => GameHost.Set("cursX", edge));
            Pad.Tap(Pad.Right);
            // Right at the visible edge scrolls the view by one column instead of moving the
            // cursor.
            Assert.Equal(new[] { edge, 1 }, new[] { I("cursX"), I("offset") });
            GameHost.Run(g => GameHost.Set("cursX", 0));
            Pad.Tap(Pad.Left);
            Assert.Equal(new[] { 0, 0 }, new[] { I("cursX"), I("offset") });

            // Offset 238 and row 9 are the limits this test expects: Right and Down leave all
            // three values unchanged.
            GameHost.Run(g => { GameHost.Set("offset", 238); GameHost.Set("cursX", edge); GameHost.Set("cursY", 9); });
            Pad.Tap(Pad.Right);
            Pad.Tap(Pad.Down);
            Assert.Equal(new[] { edge, 238, 9 }, new[] { I("cursX"), I("offset"), I("cursY") });
        }

        [Fact]
        public void HoldingAAndMovingSelectsAnArea()
        {
            Editor();
            GameHost.Run(g => { GameHost.Set("cursX", 1); GameHost.Set("cursY", 2); });

            Pad.Set(Pad.A, true);
            // The moves only count as a drag once the game has set aheld.
            GameHost.WaitFor(() => GameHost.Get<bool>("aheld"), 10);
            Taps(Pad.Right, 2);
            Pad.Tap(Pad.Down);
            Pad.Set(Pad.A, false);
            GameHost.Frames(3);

            // Two Rights and one Down from (1,2) extend the area to (3,3). The editor stays in
            // mode 1.
            Assert.Equal(new[] { 1, 2, 3, 3 }, new[] { I("copyStartX"), I("copyStartY"), I("copyEndX"), I("copyEndY") });
            Assert.Equal(1, Game1.currentmode);
        }

        [Fact]
        public void InsertMenuPlacesAWholeLoopOrOneSlice()
        {
            Editor();
            GameHost.Run(g => { GameHost.Set("cursX", 2); GameHost.Call("InsertMenuIncTuts", 0); });
            GameHost.Frames(2);
            Assert.Equal(7, Menu());
            // The fourth item places a whole loop: loop 3, slices 1 to 4, in columns 2 to 5. That
            // makes the song length 5.
            Taps(Pad.Down, 3);
            PressA();

            Assert.Equal(1, Game1.currentmode);
            for (int x = 2; x <= 5; x++)
            {
                Assert.Equal(new[] { 0, 3, x - 1 }, new[] { B(x, 0).packNumber, B(x, 0).loopNumber, B(x, 0).sliceNumber });
            }
            Assert.Equal(5, Game1.MasterSong.SongLength);

            GameHost.Run(g => { GameHost.Set("offset", 10); GameHost.Set("cursX", 0); GameHost.Call("InsertMenuIncTuts", 0); });
            GameHost.Frames(2);
            // This choice places a single block at column 10, loop 1 slice 2, leaving column 11
            // empty.
            Pad.Tap(Pad.Down);
            Taps(Pad.Right, 2);
            PressA();

            Assert.Equal(new[] { 1, 2, -1 }, new[] { L(10, 0), B(10, 0).sliceNumber, L(11, 0) });
            Assert.Equal(10, Game1.MasterSong.SongLength);
        }

        /// <summary>Jobs 7 and 9: two quick taps of A open the insert menu; two of B on a filled cell delete its block.</summary>
        [Fact]
        public void DoubleTapsOfAOpenTheInsertMenuAndOfBDeleteTheBlock()
        {
            void OnAFilledCell()
            {
                Editor();
                GameHost.Run(g => { Place(3, 1, 4, 1); Place(4, 1, 5, 1); GameHost.Set("cursX", 3); GameHost.Set("cursY", 1); });
            }
            OnAFilledCell();
            Taps(Pad.A, 2);
            // Mode 3 with menu 7 is the same insert menu that InsertMenuIncTuts opens.
            Assert.Equal(new[] { 3, 7 }, new[] { Game1.currentmode, Menu() });

            OnAFilledCell();
            Taps(Pad.B, 2);
            // The deleted block is not closed up: column 4 still holds loop 5.
            Assert.Equal(new[] { -1, 5 }, new[] { L(3, 1), L(4, 1) });
        }

        [Fact]
        public void CopyMenuCopiesTheAreaAndClearsOrCollapsesIt()
        {
            Editor();
            GameHost.Run(g => { Place(1, 0, 4, 1); Place(2, 0, 5, 1); Place(3, 0, 6, 1); Place(5, 0, 7, 1); Select(2, 0, 2, 0); });

            Pad.Tap(Pad.X);
            Assert.Equal(80, Menu());
            Taps(Pad.Down, 2);
            PressA();
            // The third item of menu 80 copies column 2 into the buffer and empties the cell,
            // leaving its neighbours in place.
            Assert.Equal(new[] { 4, -1, 6 }, new[] { L(1, 0), L(2, 0), L(3, 0) });
            Assert.Equal(5, GameHost.Get<SongData>("CopyBuffer").Block[0, 0].loopNumber);

            GameHost.Run(g => Select(1, 0, 1, 0));
            // Ripple delete of column 1 shifts the row left by one. Before, the row held 4 in
            // column 1, nothing in 2, 6 in 3 and 7 in 5. After, column 2 holds 6, column 4 holds 7
            // and the song is 4 long.
            Do("CopyAndRippleDelete");
            Assert.Equal(new[] { -1, 6, -1, 7, -1 }, new[] { L(1, 0), L(2, 0), L(3, 0), L(4, 0), L(5, 0) });
            Assert.Equal(4, GameHost.Get<SongData>("CopyBuffer").Block[0, 0].loopNumber);
            Assert.Equal(4, Game1.MasterSong.SongLength);

            GameHost.Run(g => { Select(2, 0, 2, 0); GameHost.Set("cursX", 6); });
            // Quick copy-paste writes column 2 to the cursor column 6 and keeps the source.
            Do("QuickCopyPaste");
            Assert.Equal(new[] { 6, 6 }, new[] { L(2, 0), L(6, 0) });
            Assert.Equal(1, Game1.currentmode);
        }

        [Fact]
        public void PasteMenuOverwritesOrInsertsAndDeletesABlock()
        {
            Editor();
            GameHost.Run(g => { Place(1, 0, 4, 1); Place(2, 0, 5, 2); Place(2, 1, 6, 3); Place(10, 0, 7, 1); Select(1, 0, 2, 1); });
            Do("MakeCopyBuffer");
            GameHost.Run(g => GameHost.Set("cursX", 5));

            Pad.Tap(Pad.B);
            Assert.Equal(81, Menu());
            Pad.Tap(Pad.Down);
            PressA();
            // The second paste item overwrites the 2x2 area at column 5. The empty cell (1,1) of
            // the buffer comes out as empty (5,1), and column 10 is untouched.
            Assert.Equal(new[] { 4, 5, 6, -1, 7 }, new[] { L(5, 0), L(6, 0), L(6, 1), L(5, 1), L(10, 0) });
            Assert.Equal(2, B(6, 0).sliceNumber);

            GameHost.Run(g => GameHost.Set("cursX", 8));
            Do("PasteInsert");
            // Inserting the two-column buffer at 8 moves the old column 10 to 12. The old column 8
            // is empty, so column 10 now holds nothing and the song length becomes 12.
            Assert.Equal(new[] { 4, 5, 6, -1, 7 }, new[] { L(8, 0), L(9, 0), L(9, 1), L(10, 0), L(12, 0) });
            Assert.Equal(12, Game1.MasterSong.SongLength);

            Do("DeleteBlock");
            Assert.Equal(-1, L(8, 0));
            // Deleting the block at column 8 leaves column 9 where it is.
            Assert.Equal(5, L(9, 0));
        }

        [Fact]
        public void EditMenuExpandsCollapsesAndClearsASelectionMadeBackwards()
        {
            Editor();
            GameHost.Run(g =>
            {
                for (int x = 0; x < 5; x++) for (int y = 0; y < 3; y++) Place(x, y, x, 1);
                Select(2, 1, 1, 0);
            });

            Pad.Tap(Pad.Y);
            // Menu 5's fourth item inserts two empty columns at the selection's columns 1 and 2,
            // for rows 0 and 1 only. Row 2 keeps 1 in column 1 and 4 in column 4.
            Assert.Equal(5, Menu());
            Taps(Pad.Down, 3);
            PressA();
            Assert.Equal(new[] { 0, -1, -1, 1, 2, 3, 4 }, new[] { L(0, 1), L(1, 1), L(2, 1), L(3, 1), L(4, 1), L(5, 1), L(6, 1) });
            Assert.Equal(new[] { 1, 4, -1 }, new[] { L(1, 2), L(4, 2), L(5, 2) });

            Do("RippleDelete");
            // Ripple delete of the same area removes the empty columns again, so row 0 reads 0 to
            // 4 once more.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, -1 }, new[] { L(0, 0), L(1, 0), L(2, 0), L(3, 0), L(4, 0), L(5, 0) });

            Do("ClearArea");
            // Clear empties columns 1 and 2 on rows 0 and 1 without shifting. Column 3 and row 2
            // are unchanged.
            Assert.Equal(new[] { 0, -1, -1, 3, 1 }, new[] { L(0, 0), L(1, 0), L(2, 1), L(3, 1), L(1, 2) });
        }

        [Fact]
        public void MuteAndSoloSilenceChannelsInPlaybackAndUnmuteAllRestores()
        {
            Editor();
            // The live array is held once and read after each call.
            bool[] muted = GameHost.Get<bool[]>("channelMuted");
            GameHost.Run(g => { Place(0, 0, 0, 1); Place(0, 1, 0, 1); Place(1, 0, 0, 2); Game1.MasterSong.DoSongEnd(); });

            Do("ToggleMuteChannel", 0);
            Assert.True(muted[0]);
            Do("ToggleMuteChannel", 0);
            Assert.False(muted[0]);

            GameHost.Run(g => GameHost.Set("cursY", 1));
            Do("ToggleMuteChannel", 1);
            // Toggling the cursor's row while another is muted solos it. Every other channel is
            // muted, as channels 0 and 9 show, and channelSOLO holds 1.
            Assert.Equal(new[] { true, false, true }, new[] { muted[0], muted[1], muted[9] });
            Assert.Equal(1, I("channelSOLO"));
            try
            {
                Cue[] playing = GameHost.Get<Cue[]>("currentlyPlaying");
                // Both slots are emptied so the test can see that only the unmuted channel 1 gets
                // a cue.
                GameHost.Run(g => { playing[0] = null; playing[1] = null; GameHost.Call("PlaySong"); });
                GameHost.WaitFor(() => playing[1] != null, 20);
                Assert.Null(playing[0]);
            }
            finally
            {
                // Playback is stopped here even when an assert fails.
                GameHost.ToEditor();
            }

            // Channel 99 unmutes every channel and clears the solo.
            Do("ToggleMuteChannel", 99);
            Assert.DoesNotContain(true, muted);
            Assert.Equal(-1, I("channelSOLO"));
        }

        [Fact]
        public void AutomationPointsPickedWithAAndRaisedWithLbYRampTheVolumeCurve()
        {
            Editor();
            GameHost.Run(g => { GameHost.Set("cursX", 1); GameHost.Set("cursY", 2); GameHost.Set("AutomationCursX", 0); });
            Pad.Tap(Pad.LB);
            Assert.Equal(2, Game1.currentmode);

            Pad.Set(Pad.A, true);
            GameHost.WaitFor(() => GameHost.Get<bool>("aheld"), 10);
            Taps(Pad.Right, 4);
            Pad.Set(Pad.A, false);
            GameHost.Frames(3);
            // Four Rights while A is held mark automation points 4 to 8 on channel 2.
            Assert.Equal(new[] { 4, 8, 2 }, new[] { I("AutomationStartPos"), I("AutomationEndPos"), I("AutomationChannel") });

            Pad.Set(Pad.LB, true);
            GameHost.Frames(4);
            Pad.Set(Pad.Y, true);
            GameHost.Frames(30);
            Pad.Set(Pad.Y, false);
            GameHost.Frames(3);
            float end = GameHost.Get<float>("AutomationEndValue");
            Pad.Set(Pad.LB, false);
            GameHost.Frames(3);

            // Holding Y with LB held for 30 frames raises the end level. Block (1,2) ramps from
            // 0.76 up to that level. Block (2,2) keeps 0.76, the level untouched blocks hold in
            // these tests.
            Assert.True(end > 0.8f);
            Assert.Equal(0.76f, B(1, 2).Automation[0].start, 3);
            Assert.Equal(end, B(1, 2).Automation[3].end, 3);
            Assert.InRange(B(1, 2).Automation[2].start, 0.77f, end - 0.01f);
            Assert.Equal(0.76f, B(2, 2).Automation[0].start, 3);
            VertexPositionColor[] curve = Game1.MasterSong.CalculateVertex(Game1.MasterSong, 1, 2, Color.White);
            // Screen Y grows downward, so a rising curve ends with a smaller Y than it starts.
            Assert.True(curve[127].Position.Y < curve[1].Position.Y);
        }

        [Fact]
        public void LbEditFromAGridSelectionStartsFromThatRowsOwnLevel()
        {
            Editor();
            GameHost.Run(g =>
            {
                GameHost.Set("AutomationChannel", 0);
                B(1, 0).Automation[0].start = 0.2f;
                Select(1, 3, 1, 3);
                GameHost.Set("cursX", 1);
                GameHost.Set("cursY", 3);
            });

            Pad.Set(Pad.LB, true);
            GameHost.Frames(4);
            Pad.Set(Pad.Y, true);
            GameHost.Frames(10);
            Pad.Set(Pad.LB, false);
            GameHost.Frames(3);
            int mode = Game1.currentmode;
            Pad.Set(Pad.Y, false);
            GameHost.Frames(3);

            // The mode is read while Y is still held. Letting go of LB has already returned to the
            // grid.
            Assert.Equal(1, mode);
            // The ramp starts from row 3's own 0.76 and not from the 0.2 set on row 0, and row 0
            // is left as it was.
            Assert.Equal(0.76f, B(1, 3).Automation[0].start, 3);
            Assert.True(B(1, 3).Automation[3].end > 0.77f);
            Assert.Equal(0.2f, B(1, 0).Automation[0].start, 3);
        }

        [Fact]
        public void PresetAndTrickMenusWriteTheSelectionAndReturnToTheAutomationEditor()
        {
            Editor();
            GameHost.Run(g => { Select(1, 4, 2, 4); GameHost.Set("cursY", 4); GameHost.Call("GoToAutomationMode", 0); });

            Pad.Tap(Pad.B);
            Assert.Equal(new[] { 4, 9 }, new[] { Game1.currentmode, Menu() });
            Do("AutomationPresetSelect", 1);
            Assert.Equal(2, Game1.currentmode);
            Assert.Equal(0f, B(1, 4).Automation[0].start, 3);
            // Preset 1 ramps from 0 to 0.76 across the 8 points of the two blocks, in steps of
            // 0.095. Point 2 of block 1 starts at 2 × 0.095 = 0.19, and point 3 of block 2 ends at
            // 8 × 0.095 = 0.76.
            Assert.Equal(0.19f, B(1, 4).Automation[2].start, 3);
            Assert.Equal(0.76f, B(2, 4).Automation[3].end, 3);

            Pad.Tap(Pad.Y);
            Assert.Equal(new[] { 4, 8 }, new[] { Game1.currentmode, Menu() });
            Do("TrickSelect", 5);
            Assert.Equal(2, Game1.currentmode);
            // TrickSelect 5 writes -5 into every trick slot of both selected blocks. Block 3,
            // outside the selection, keeps 1.
            Assert.Equal(new[] { -5f, -5f, -5f, 1f }, new[] { B(1, 4).trickData[0], B(2, 4).trickData[3], B(2, 4).trickData[0], B(3, 4).trickData[0] });
        }

        [Fact]
        public void AutomationIsCopiedPastedAndReset()
        {
            Editor();
            GameHost.Run(g =>
            {
                // Point k gets start 0.1(k+1) and end 0.1(k+2), so point 2 starts at 0.3 and point
                // 3 ends at 0.5.
                for (int k = 0; k < 4; k++) { B(1, 2).Automation[k].start = 0.1f * (k + 1); B(1, 2).Automation[k].end = 0.1f * (k + 2); }
                B(1, 2).trickData[1] = -5f;
                Select(1, 2, 1, 2);
                GameHost.Set("cursY", 2);
                GameHost.Call("GoToAutomationMode", 0);
                GameHost.Call("NewAutomationFillBuffer", 0);
                GameHost.Set("cursX", 3);
                GameHost.Set("cursY", 5);
                GameHost.Set("AutomationCursX", 0);
                GameHost.Call("NewAutomationPasteBuffer", 0);
                GameHost.Set("cursX", 2);
                GameHost.Set("cursY", 2);
                GameHost.Call("NewAutomationQuickCopyAndPasteBuffer", 0);
            });
            foreach (SongData.BlockData b in new[] { B(3, 5), B(2, 2) })
            {
                Assert.Equal(0.3f, b.Automation[2].start, 3);
                Assert.Equal(0.5f, b.Automation[3].end, 3);
                Assert.Equal(-5f, b.trickData[1]);
            }
            // The paste covers one block, so column 4 keeps its default.
            Assert.Equal(0.76f, B(4, 5).Automation[0].start, 3);

            Do("ResetAutomation");
            // Reset acts on the selection (1,2) only, setting it to 0.75, while the pasted (2,2)
            // keeps 0.3.
            Assert.Equal(new[] { 0.75f, 0.75f, 0.3f }, new[] { B(1, 2).Automation[0].start, B(1, 2).Automation[3].end, B(2, 2).Automation[2].start });
            Assert.True(B(1, 2).trickData[1] > -1f);
            Do("ResetAutomationToZero");
            Assert.Equal(new[] { 0f, 0f }, new[] { B(1, 2).Automation[1].start, B(1, 2).Automation[3].end });
            Assert.Equal(2, Game1.currentmode);
        }

        [Fact]
        public void PasteInsertAndExpandLateInTheSongShiftTheWholeTail()
        {
            Editor();
            GameHost.Run(g =>
            {
                Place(150, 0, 3, 1);
                Place(200, 0, 7, 1);
                Select(150, 0, 150, 0);
                GameHost.Call("MakeCopyBuffer", 0);
                GameHost.Set("offset", 152);
                GameHost.Set("cursX", 8);
                GameHost.Call("PasteInsert", 0);
            });
            // Offset 152 plus cursX 8 pastes at column 160. The one inserted column moves 200 to
            // 201, and the source at 150 is unchanged.
            Assert.Equal(new[] { 3, 3, -1, 7 }, new[] { L(150, 0), L(160, 0), L(200, 0), L(201, 0) });

            GameHost.Run(g => { Select(180, 0, 181, 0); GameHost.Call("PasteInsertNothing", 0); });
            // Inserting two empty columns at 180 and 181 moves 201 to 203 and leaves 160 alone.
            Assert.Equal(new[] { 3, -1, 7 }, new[] { L(160, 0), L(201, 0), L(203, 0) });
        }

        [Fact]
        public void EditMenuOpensAtItsFirstItemAfterAnotherMenu()
        {
            Editor();
            Pad.Tap(Pad.B);
            Taps(Pad.Down, 2);
            // The third paste-menu item is taken here, only so that another menu has been used
            // before the edit menu opens.
            PressA();
            Assert.Equal(1, Game1.currentmode);

            Pad.Tap(Pad.Y);
            Assert.Equal(0, I("currentcmMenuPos"));
            PressA();
            // The edit menu's first item leads to the insert menu, mode 3 with menu 7.
            Assert.Equal(new[] { 3, 7 }, new[] { Game1.currentmode, Menu() });
        }
    }
}
