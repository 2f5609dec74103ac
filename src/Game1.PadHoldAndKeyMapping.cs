/*
 * Turns raw gamepad and keyboard input into the values the rest of the game reads, and adjusts
 * menu values or opens help screens in response. updatehold runs on each update and turns
 * currentState into per-button frame counters, holding and held flags, and one-frame analog-stick
 * blips that other code polls. padValid decides whether a controller slot has a pad with the
 * required sticks and buttons. GetSpecKey, with HandleChatPadShifts, turns a pressed key into the
 * typed text, applying Shift and the green or orange chatpad shifts, while ParseToKey maps a key
 * name or symbol back to a Keys value. The remaining methods act on menu Left/Right presses, leave
 * the input visualiser, and open help screens with a Close button that leads back to where they
 * were opened from.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using EZStorage;
#endregion

namespace selbevex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Must run once per update after currentState is refreshed, because every counter counts
        /// consecutive calls. The bwasheld and xwasheld flags are computed before the reset blocks
        /// clear bholding and xholding, so they still see the previous update's holding value. As a
        /// result, bwasheld is true for exactly one update: the first one where B is released after
        /// it was down for at least two updates. A one-update tap leaves it false.
        /// </summary>
        private void updatehold()
        {
        

            //reset any inputs

            //reset if released
            if (currentState.Buttons.B == ButtonState.Released && bholding == true) { bwasheld = true; } 
            if (currentState.Buttons.X == ButtonState.Released && xholding == true) { xwasheld = true; } 
            
            // On the update after a release, holding has already been cleared, so these lines turn
            // the was-held flag off again. While the button stays pressed, neither line applies
            // and the flag keeps its value.
            if (currentState.Buttons.B == ButtonState.Released && bholding == false) { bwasheld = false; } 
            if (currentState.Buttons.X == ButtonState.Released && xholding == false) { xwasheld = false; } 
            
            
            // Releasing a button clears its counter and both flags in the same update. The flags
            // are never cleared while the button is pressed, so they stay true for the rest of the
            // press.
            if (currentState.Buttons.A == ButtonState.Released)
            {
                ahold = 0;
                aholding = false;
                aheld = false;
            }
            if (currentState.Buttons.B == ButtonState.Released)
            {
                bhold = 0;
                bholding = false;
                bheld = false;
            }
            if (currentState.Buttons.X == ButtonState.Released)
            {
                xhold = 0;
                xholding = false;
                xheld = false;
            }
            if (currentState.Buttons.Y == ButtonState.Released)
            {
                yhold = 0;
                yholding = false;
                yheld = false;
            }
            if (currentState.Buttons.LeftShoulder == ButtonState.Released)
            {
                lbhold = 0;
                lbholding = false;
                lbheld = false;
            }
            if (currentState.Buttons.RightShoulder == ButtonState.Released)
            {
                rbhold = 0;
                rbholding = false;
                rbheld = false;
            }

            //add to increment
            if (currentState.Buttons.A == ButtonState.Pressed) { ahold += 1 ; }
            if (currentState.Buttons.B == ButtonState.Pressed) { bhold += 1 ; }
            if (currentState.Buttons.X == ButtonState.Pressed) { xhold += 1 ; }
            if (currentState.Buttons.Y == ButtonState.Pressed) { yhold += 1 ; }
            if (currentState.Buttons.LeftShoulder == ButtonState.Pressed) { lbhold += 1 ; }
            if (currentState.Buttons.RightShoulder == ButtonState.Pressed) { rbhold += 1 ; }

            

            //analog stick movement check
            analogblipleft = false;
            analogblipright = false;
            analogblipdown = false;
            analogblipup = false;

            // Each counter grows by one per update while the left stick is past half deflection on
            // its axis, and drops to 0 as soon as it is not. Positive X feeds AHoldLeftCount and
            // negative X feeds AHoldRightCount, and the blip flags below follow those counters.
            // The blip flags were cleared just above, so each blip lasts a single update.
            if (currentState.ThumbSticks.Left.X >0.5f) { AHoldLeftCount += 1; } else { AHoldLeftCount = 0; }
            if (currentState.ThumbSticks.Left.X <-0.5f) { AHoldRightCount += 1; } else { AHoldRightCount = 0; }
            if (currentState.ThumbSticks.Left.Y >0.5f) { AHoldUpCount += 1; } else { AHoldUpCount = 0; }
            if (currentState.ThumbSticks.Left.Y <-0.5f) { AHoldDownCount += 1; } else { AHoldDownCount = 0; }

            // A counter fires its blip on the 16th consecutive update and then restarts from 0.
            // For example, holding the stick up gives blips on updates 16, 32, 48 and so on, which
            // makes a steady repeat rather than a single event.
            if (AHoldRightCount > 15) { AHoldRightCount = 0; analogblipright = true; }
            if (AHoldLeftCount > 15) { AHoldLeftCount = 0; analogblipleft = true; }
            if (AHoldUpCount > 15) { AHoldUpCount = 0; analogblipup = true; }
            if (AHoldDownCount > 15) { AHoldDownCount = 0; analogblipdown = true; }

            // The counter reaches 2 on the second consecutive pressed update, so holding means the
            // button has been down for more than one update.
            if (ahold > 1) { aholding = true; }
            if (bhold > 1) { bholding = true; }
            if (xhold > 1) { xholding = true; }
            if (yhold > 1) { yholding = true; }
            if (lbhold > 1) { lbholding = true; }
            if (rbhold > 1) { rbholding = true; }

            // Held means the button has been down for 11 or more consecutive updates, for example
            // ahold = 11 on the eleventh.
            if (ahold > 10) { aheld = true; }
            if (bhold > 10) { bheld = true; }
            if (xhold > 10) { xheld = true; }
            if (yhold > 10) { yheld = true; }
            if (lbhold > 10) { lbheld = true; }
            if (rbhold > 10) { rbheld = true; }

        }

        /// <summary>
        /// Starts from false and becomes true only if the pad is connected. After that, each
        /// capability test can only turn the result back to false, so all of them must pass for the
        /// pad to count as valid.
        /// </summary>
        bool padValid(int padnum)
        {
            bool valid = false;
            // Any padnum other than 2, 3 or 4, including 0 or out-of-range values, checks player
            // one.
            PlayerIndex checkpad = PlayerIndex.One;
            if (padnum == 2) { checkpad = PlayerIndex.Two; }
            if (padnum == 3) { checkpad = PlayerIndex.Three; }
            if (padnum == 4) { checkpad = PlayerIndex.Four; }
            
            if (GamePad.GetState(checkpad).IsConnected) { valid = true;}
            // A pad whose GamePadType converts to the string "23" is rejected even if it is
            // connected.
            if (GamePad.GetCapabilities(checkpad).GamePadType.ToString() == "23") { valid = false; }
            // A pad must report a right thumbstick X axis, a right shoulder button and a left
            // stick button to be accepted.
            if (GamePad.GetCapabilities(checkpad).HasRightXThumbStick == false) { valid = false; }
            if (GamePad.GetCapabilities(checkpad).HasRightShoulderButton == false) { valid = false; }
            if (GamePad.GetCapabilities(checkpad).HasLeftStickButton == false) { valid = false; }

            return valid;
        } 

        

        /// <summary>
        /// Chars is a flat table of triples: an uppercase letter, then its green-shift character,
        /// then its orange-shift character. For example, "E" gives "€" with Green and "é" with
        /// Orange. Because the table is split on commas, a comma cannot appear as an entry.
        /// </summary>
        public static string HandleChatPadShifts(string inputChar,bool Green,bool Orange)
        {
                                        //normal   green      orange
            var Chars = "A,~,á,B,|,+,C,»,ç,D,{,δ,E,€,é,F,},£,G,¨,¥,H,/,\\,I,*,Í,J,',\",K,[,m,L,],ø,M,>,µ,N,<,ñ,O,(,ó,P,),=,Q,!,¡,R,#,$,S,š,Β,T,%,`,U,&,ú,V,-,_,W,@,å,X,«,œ,Y,^,ý,Z,`,æ";
            var returnChar = "";
            // The table splits into 78 entries, 26 letters times three. The loop steps by 3, so
            // only the letter column is ever compared with inputChar.
            var Characters = Chars.Split(Convert.ToChar(","));
            for (int i = 0; i < Characters.Length; i+=3)
            {
                if (Characters[i]== inputChar)
                {
                    returnChar = Characters[i];
                    if (Green) {returnChar = Characters[i+1]; }
                    // Orange is checked after Green, so when both are held the orange character
                    // wins.
                    if (Orange) {returnChar = Characters[i + 2]; }
                   
                }
            }
            // Input that is not a single uppercase A to Z letter matches nothing and returns an
            // empty string.
            return returnChar;
        }

        /// <summary>
        /// Returns the text a key press should produce. Keys that are not handled here return an
        /// empty string, so callers can skip them.
        /// </summary>
        public static string GetSpecKey(Keys Key, bool ShiftHeld,bool GreenHeld,bool OrangeHeld)
        {
            var KeyVal = Convert.ToInt32(Key);
            

            // The XNA Keys values for A to Z are consecutive, so this range check catches exactly
            // the letter keys. Key.ToString() then gives the uppercase name that the chatpad table
            // expects.
            if ((KeyVal >= (int)Keys.A) && (KeyVal <= (int)Keys.Z))
            {
                var keystr = Key.ToString();
                keystr = HandleChatPadShifts(keystr,GreenHeld,OrangeHeld);
                if (ShiftHeld)
                {
                    // Case is applied after the chatpad shift, so it also affects shifted letters.
                    // For example, A with Orange gives "á", and with Shift also held it gives "Á".
                    // Symbols such as "~" are unchanged by case.
                    return keystr.ToUpper();
                }
                return keystr.ToLower();
            }

            // Punctuation keys use the Shift pairs of a US keyboard layout. The chatpad colour
            // flags only affect letters, handled above.
            switch (Key)
            {
                case Keys.OemTilde:
                    if (ShiftHeld) return "~";
                    return "`";
                case Keys.OemSemicolon:
                    if (ShiftHeld) return ":";
                    return ";";
                case Keys.OemQuotes:
                    if (ShiftHeld) return "\"";
                    return "'";
                case Keys.OemQuestion:
                    if (ShiftHeld) return "?";
                    return "/";
                case Keys.OemPlus:
                    if (ShiftHeld) return "+";
                    return "=";
                case Keys.Space:
                    return " ";
                case Keys.OemPipe:
                    if (ShiftHeld) return "|";
                    return "\\";
                case Keys.OemPeriod:
                    if (ShiftHeld) return ">";
                    return ".";
                case Keys.OemOpenBrackets:
                    if (ShiftHeld) return "{";
                    return "[";
                case Keys.OemMinus:
                    if (ShiftHeld) return "_";
                    return "-";
                case Keys.OemComma:
                    if (ShiftHeld) return "<";
                    return ",";
                case Keys.OemCloseBrackets:
                    if (ShiftHeld) return "}";
                    return "]";
                case Keys.NumPad1:
                    // With Shift held, a numpad digit breaks out of the switch and falls through
                    // to the final empty-string return, so it types nothing.
                    if (!ShiftHeld) return "1";
                    break;
                case Keys.NumPad0:
                    if (!ShiftHeld) return "0";
                    break;
                case Keys.NumPad2:
                    if (!ShiftHeld) return "2";
                    break;
                case Keys.NumPad3:
                    if (!ShiftHeld) return "3";
                    break;
                case Keys.NumPad4:
                    if (!ShiftHeld) return "4";
                    break;
                case Keys.NumPad5:
                    if (!ShiftHeld) return "5";
                    break;
                case Keys.NumPad6:
                    if (!ShiftHeld) return "6";
                    break;
                case Keys.NumPad7:
                    if (!ShiftHeld) return "7";
                    break;
                case Keys.NumPad8:
                    if (!ShiftHeld) return "8";
                    break;
                case Keys.NumPad9:
                    if (!ShiftHeld) return "9";
                    break;
                // Numpad operators and the decimal key give the same text whether or not Shift is
                // held.
                case Keys.Multiply:
                    return "*";
                case Keys.Divide:
                    return "/";
                case Keys.Decimal:
                    return ".";
                case Keys.D0:
                    if (ShiftHeld) return ")"; else return "0";
                case Keys.D1:
                    if (ShiftHeld) return "!"; else return "1";
                case Keys.D2:
                    if (ShiftHeld) return "@"; else return "2";
                case Keys.D3:
                    if (ShiftHeld) return "#"; else return "3";
                case Keys.D4:
                    if (ShiftHeld) return "$"; else return "4";
                case Keys.D5:
                    if (ShiftHeld) return "%"; else return "5";
                case Keys.D6:
                    if (ShiftHeld) return "^"; else return "6";
                case Keys.D7:
                    if (ShiftHeld) return "&"; else return "7";
                case Keys.D8:
                    if (ShiftHeld) return "*"; else return "8";
                case Keys.D9:
                    if (ShiftHeld) return "("; else return "9";
                case Keys.OemBackslash:
                    if (ShiftHeld) return "|";
                    return "\\";
            }

            // Reached for every key not handled above, and for Shift plus a numpad digit.
            return "";
        }

        /// <summary>
        /// Performs a rough inverse of GetSpecKey for names in settings or bindings. The input is
        /// compared case-insensitively and ignoring surrounding whitespace, and several spellings
        /// may map to one key.
        /// </summary>
        public static Keys ParseToKey(string Key)
        {
            switch(Key.ToLower().Trim())
            {
                case "`": return Keys.OemTilde;
                case "~": return Keys.OemTilde;
                case "esc": return Keys.Escape;
                case "f1": return Keys.F1;
                case "f2": return Keys.F2;
                case "f3": return Keys.F3;
                case "f4": return Keys.F4;
                case "f5": return Keys.F5;
                case "f6": return Keys.F6;
                case "f7": return Keys.F7;
                case "f8": return Keys.F8;
                case "f9": return Keys.F9;
                case "f10": return Keys.F10;
                case "f11": return Keys.F11;
                case "f12": return Keys.F12;
                case "f13": return Keys.F13;
                case "f14": return Keys.F14;
                case "f15": return Keys.F15;
                case "f16": return Keys.F16;
                case "f17": return Keys.F17;
                case "f18": return Keys.F18;
                case "f19": return Keys.F19;
                case "1": return Keys.D1;
                // A shifted symbol maps to the key that produces it, so "!" and "1" both give
                // Keys.D1. The returned key alone does not tell which of the two was typed.
                case "!": return Keys.D1;
                case "2": return Keys.D2;
                case "@": return Keys.D2;
                case "3": return Keys.D3;
                case "#": return Keys.D3;
                case "4": return Keys.D4;
                case "$": return Keys.D4;
                case "5": return Keys.D5;
                case "%": return Keys.D5;
                case "6": return Keys.D6;
                case "^": return Keys.D6;
                case "7": return Keys.D7;
                case "&": return Keys.D7;
                case "8": return Keys.D8;
                case "*": return Keys.D8;
                case "9": return Keys.D9;
                case "(": return Keys.D9;
                case "0": return Keys.D0;
                case ")": return Keys.D0;
                case "back": return Keys.Back;
                case "backspace": return Keys.Back;
                case "escape": return Keys.Escape;
                case "tab": return Keys.Tab;
                case "q": return Keys.Q;
                case "w": return Keys.W;
                case "e": return Keys.E;
                case "r": return Keys.R;
                case "t": return Keys.T;
                case "y": return Keys.Y;
                case "u": return Keys.U;
                case "i": return Keys.I;
                case "o": return Keys.O;
                case "p": return Keys.P;
                case "[": return Keys.OemOpenBrackets;
                case "]": return Keys.OemCloseBrackets;
                case "{": return Keys.OemOpenBrackets;
                case "}": return Keys.OemCloseBrackets;
                case "\\": return Keys.OemBackslash;
                case "capslock": return Keys.CapsLock;
                case "caps": return Keys.CapsLock;
                case "a": return Keys.A;
                case "s": return Keys.S;
                case "d": return Keys.D;
                case "f": return Keys.F;
                case "g": return Keys.G;
                case "h": return Keys.H;
                case "j": return Keys.J;
                case "k": return Keys.K;
                case "l": return Keys.L;
                case ":": return Keys.OemSemicolon;
                case ";": return Keys.OemSemicolon;
                case "z": return Keys.Z;
                case "x": return Keys.X;
                case "c": return Keys.C;
                case "v": return Keys.V;
                case "b": return Keys.B;
                case "n": return Keys.N;
                case "m": return Keys.M;
                case "<": return Keys.OemComma;
                case ",": return Keys.OemComma;
                case ".": return Keys.OemPeriod;
                case ">": return Keys.OemPeriod;
                case "leftctrl": return Keys.LeftControl;
                case "leftcontrol": return Keys.LeftControl;
                case "lctrl": return Keys.LeftControl;
                case "lcontrol": return Keys.LeftControl;
                case "lwin": return Keys.LeftWindows;
                case "lwindows": return Keys.LeftWindows;
                case "leftwin": return Keys.LeftWindows;
                case "leftwindows": return Keys.LeftWindows;
                case "lalt": return Keys.LeftAlt;
                case "leftalt": return Keys.LeftAlt;
                case "lshift": return Keys.LeftShift;
                case "leftshift": return Keys.LeftShift;
                case "space": return Keys.Space;
                case "spacebar": return Keys.Space;
                case "rightalt": return Keys.RightAlt;
                case "ralt": return Keys.RightAlt;
                case "rwin": return Keys.RightWindows;
                case "rwindows": return Keys.RightWindows;
                case "rightwin": return Keys.RightWindows;
                case "rightwindows": return Keys.RightWindows;
                case "rshift": return Keys.RightShift;
                case "rightshift": return Keys.RightShift;
                case "rctrl": return Keys.RightControl;
                case "rightctrl": return Keys.RightControl;
                case "rightcontrol": return Keys.RightControl;
                case "rcontrol": return Keys.RightControl;
                case "-": return Keys.OemMinus;
                case "_": return Keys.OemMinus;
                case "+": return Keys.OemPlus;
                case "=": return Keys.OemPlus;
                case "left": return Keys.Left;
                case "leftarrow": return Keys.Left;
                case "up": return Keys.Up;
                case "uparrow": return Keys.Up;
                case "forward": return Keys.Up;
                case "forwardarrow": return Keys.Up;
                case "down": return Keys.Down;
                case "downarrow": return Keys.Down;
                case "right": return Keys.Right;
                case "rightarrow": return Keys.Right;
                case "del": return Keys.Delete;
                case "delete": return Keys.Delete;
                case "ins": return Keys.Insert;
                case "insert": return Keys.Insert;
                case "prtscr": return Keys.PrintScreen;
                case "printscreen": return Keys.PrintScreen;
                case "sysrq": return Keys.PrintScreen;
                case "scroll": return Keys.Scroll;
                case "scrolllock": return Keys.Scroll;
                case "pause": return Keys.Pause;
                case "break": return Keys.Pause;
                case "pausebreak": return Keys.Pause;
                case "home": return Keys.Home;
                case "end": return Keys.End;
                case "pgup": return Keys.PageUp;
                case "pageup": return Keys.PageUp;
                case "pgdn": return Keys.PageDown;
                case "pgdown": return Keys.PageDown;
                case "pagedown": return Keys.PageDown;
                case "numlock": return Keys.NumLock;
                case "num": return Keys.NumLock;
                case "/": return Keys.OemQuestion;
                case "?": return Keys.OemQuestion;
            }

            // Any unrecognised name, including an empty or all-whitespace string, gives Keys.None.
            return Keys.None;
        }

        /// <summary>
        /// Handles Left/Right presses on the currently highlighted menu row. The row's entry in
        /// menuArrowClause chooses which value to change, or contextmenuArrowClause is used when
        /// context is true. Left and Right are checked separately, so pressing both in the same
        /// update applies both changes.
        /// </summary>
        private void arrowclausecontrol(bool context)
        {
            // The main-menu entry is always read first, so currentMenuPos must be a valid index
            // into menuArrowClause even when context is true.
            var mmplace = menuArrowClause[currentMenuPos];

            if (context)
            {
                mmplace = contextmenuArrowClause[currentcmMenuPos];
            }

            // A clause of zero or below means the row has no Left/Right behaviour.
            if (mmplace > 0)
            {
                switch (mmplace)
                {
                    case 1:
                        if (justPressed("Left"))
                        {
                            // The tempo changes by one BPM per press and SetBPM is called right
                            // after each change. This method does not limit the BPM range.
                            MasterSong.BPM -= 1;
                            MasterSong.SetBPM();
                        }
                        if (justPressed("Right"))
                        {
                            MasterSong.BPM += 1;
                            MasterSong.SetBPM();
                        }
                        break;
                    case 2://autoline

                        if (justPressed("Left"))
                        {
                            currentautoline--;
                        }
                        if (justPressed("Right"))
                        {
                            currentautoline++;
                        }
                        // Autoline wraps around across 0 to 16 inclusive. Going past the
                        // top returns to 0, and going below 0 goes to 16.
                        if (currentautoline > 16)
                        {
                            currentautoline = 0;
                        }
                        if (currentautoline < 0)
                        {
                            currentautoline = 16;
                        }

                        break;
                    case 3: //keyboard

                        // On keyboard row 0, both Left and Right toggle between two columns: a
                        // column below 5 jumps to 9, and any other column jumps to 1. For example,
                        // 1 goes to 9, and 9 goes back to 1.
                        if (kb_Ypos == 0)
                        {
                            if (justPressed("Left") || (justPressed("Right")))
                            {
                                // Row 0 never reaches the wrap checks at the end of this case, so
                                // its column is only ever set to 9 or 1 here.
                                if (kb_Xpos < 5)
                                {
                                    kb_Xpos = 9;
                                }
                                else
                                {
                                    kb_Xpos = 1;
                                }
                            }
                        }
                        else
                        {
                            if (justPressed("Left"))
                            {
                                // On row 4, columns 0–2, 3–6 and 7–9 are treated as three wide
                                // keys that move as blocks, while columns 10–13 step one at a
                                // time. Left from column 10 lands on 9, inside the 7–9 block.
                                if (kb_Ypos == 4)
                                {
                                    if (kb_Xpos > 9)
                                    {
                                        kb_Xpos -= 1;
                                    }
                                    else
                                    {
                                        // The blocks are tested in ascending order when moving
                                        // left, so a result cannot match a later test. For
                                        // example, 5 becomes 1 and the 7–9 test no longer matches.
                                        // Reordering these tests would chain several jumps into
                                        // one press.
                                        if (kb_Xpos == 0 || kb_Xpos == 1 || kb_Xpos == 2)
                                        {
                                            kb_Xpos = 13;
                                        }
                                        if (kb_Xpos == 3 || kb_Xpos == 4 || kb_Xpos == 5 || kb_Xpos == 6)
                                        {
                                            kb_Xpos = 1;
                                        }
                                        if (kb_Xpos == 7 || kb_Xpos == 8 || kb_Xpos == 9)
                                        {
                                            kb_Xpos = 4;
                                        }
                                    }
                                }
                                else
                                {
                                    kb_Xpos -= 1;
                                }
                            }

                            if (justPressed("Right"))
                            {
                                if (kb_Ypos == 4)
                                {
                                    if (kb_Xpos > 9)
                                    {
                                        kb_Xpos += 1;
                                    }
                                    else
                                    {
                                        // Moving right, the blocks are tested in descending order
                                        // for the same reason. For example, 1 becomes 4, and the
                                        // 3–6 test above has already been passed. Starting from
                                        // 3–6 gives 8, and 7–9 gives 10.
                                        if (kb_Xpos == 7 || kb_Xpos == 8 || kb_Xpos == 9)
                                        {
                                            kb_Xpos = 10;
                                        }
                                        if (kb_Xpos == 3 || kb_Xpos == 4 || kb_Xpos == 5 || kb_Xpos == 6)
                                        {
                                            kb_Xpos = 8;
                                        }
                                        if (kb_Xpos == 0 || kb_Xpos == 1 || kb_Xpos == 2)
                                        {
                                            kb_Xpos = 4;
                                        }
                                    }
                                }
                                else
                                {
                                    kb_Xpos += 1;
                                }
                            }

                            // For rows other than 0, the column wraps within 0–13. For example,
                            // Right at 13 gives 14, which wraps to 0, and Left from 0 on a normal
                            // row gives −1, which wraps to 13.
                            if (kb_Xpos > 13) { kb_Xpos = 0; }
                            if (kb_Xpos < 0) { kb_Xpos = 13; }
                        }

                        break;
                    // Song speed rows take no Left/Right action here.
                    case 4://song speed
                        break;
                    case 5://volume ramp

                        if (justPressed("Left"))
                        {
                            vlramp -= 0.1f;
                        }
                        if (justPressed("Right"))
                        {
                            vlramp += 0.1f;
                        }
                        // The ramp moves in steps of 0.1 and is clamped after either step. This
                        // keeps it within 0.5 to 2 even if float rounding makes a step miss those
                        // bounds exactly.
                        if (vlramp < 0.5f) { vlramp = 0.5f; }
                        if (vlramp > 2f) { vlramp = 2f; }
                        break;

                }
            }
        }

        
        /// <summary>
        /// Input-visualiser handling. Releasing Back only switches the mode, while Start also ends
        /// playback and restores the editor's view.
        /// </summary>
        private void InputVis()
        {            
            // justReleased is used here, so the switch happens when Back is let go, not when it is
            // pressed down.
            if (justReleased("Back") == true)
            {
                currentmode = 1;//toggle input vis
            }
            if (justPressed("Start"))
            {
                // Playback and performance flags are cleared, the scroll offset and cursor saved
                // before play are restored, and refreshSeq asks for the sequence to be refreshed.
                previousmode = 1;
                currentmode = 1;
                playMode = false;
                perfMode = false;
                offset = preplayOffsetX;
                cursX = preplayCursX;
                refreshSeq = true;
                // Ten slots are checked, so currentlyPlaying must have at least ten entries. Empty
                // slots are skipped, and any cue still playing is stopped immediately.
                for (var i = 0;i<10;i++)
                {
                    if (currentlyPlaying[i] != null)
                    if (currentlyPlaying[i].IsPlaying) {currentlyPlaying[i].Stop(AudioStopOptions.Immediate);}
                }
            }
        }


        /// <summary>
        /// Packages a label, the MenuAction to run and its integer argument into a GRButtons
        /// instance for GuideReplacement.
        /// </summary>
        GRButtons Button(string txt, MenuAction act, int arg)
        {
            var G = new GRButtons();
            G = new GRButtons();
            G.Text = txt;
            G.Action = act;
            G.Argument = arg;
            return G;
        }

        private void DJHControls1(int openedFrom)
        {
            // Any value except 1 closes back to WelcomeToDJHero(1). A value of 1 closes to
            // ShowMenu(3).
            if (openedFrom != 1)
            {
                GuideReplacement("DJ Controller Automation Controls", "", "", false, "jheroauto", Button("Close", WelcomeToDJHero, 1));
            }
            else
            {
                GuideReplacement("DJ Controller Automation Controls", "", "", false, "jheroauto", Button("Close", ShowMenu, 3));
            }
        }

        /// <summary>
        /// The Close button returns through the same routes as DJHControls1: ShowMenu(3) when
        /// opened with 1, WelcomeToDJHero(1) for any other value.
        /// </summary>
        private void DJHControls2(int openedFrom)
        {
            if (openedFrom != 1)
            {
                GuideReplacement("DJ Controller Performance Mode", "", "", false, "jheroperf", Button("Close", WelcomeToDJHero, 1));
            }
            else
            {
                GuideReplacement("DJ Controller Performance Mode", "", "", false, "jheroperf", Button("Close", ShowMenu, 3));
            }
        }

        private void Controls1(int openedFrom)
        {
            // Any value except 1 closes back to the editor. A value of 1 closes to the
            // welcome screen.
            if (openedFrom != 1)
            {
                GuideReplacement("Editor Controls", "", "", false, "controls", Button("Close", ResetToEditor, 1));
            }
            else
            {
                GuideReplacement("Editor Controls", "", "", false, "controls", Button("Close", WelcomeToSelbevex, 1));
            }
        }

        /// <summary>
        /// Parameterless form that forwards an argument of 0 to the integer overload.
        /// </summary>
        private void WelcomeToSelbevex()
        {
            WelcomeToSelbevex(0);
        }

        /// <summary>
        /// Works like Controls1 with the automation help screen, except that the close-to-editor
        /// path passes Modeoption.automationControl as its argument instead of 1.
        /// </summary>
        private void Controls2(int openedFrom)
        {
            if (openedFrom != 1)
            {
                GuideReplacement("Automation Controls", "", "", false, "automation_controls", Button("Close", ResetToEditor, Modeoption.automationControl));
            }
            else
            {
                GuideReplacement("Automation Controls", "", "", false, "automation_controls", Button("Close", WelcomeToSelbevex, 1));
            }
        }
    }
}
