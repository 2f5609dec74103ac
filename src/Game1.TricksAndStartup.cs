/*
 * Builds short per-user codes from an MD5 hex digest, alerts when a gamer joins a network session,
 * writes trick and volume automation over a selected range of a song channel, and runs game
 * startup. Initialize sizes the back buffer from the display aspect ratio and any gamepad buttons
 * held at launch, then creates colorBuffer and an orthographic camera sized to the back buffer it
 * actually got. LoadContent then loads fonts, GUI textures, language tables, tricknames and
 * trickOrder, and starts one thread running LoadImages. TrickSelect cases 13 to 20 read
 * tricknames, so they rely on LoadContent having run first. Both automation selectors work on
 * AutomationStartPos..AutomationEndPos of AutomationChannel in MasterSong and end by returning the
 * menu to automation control mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FlowGroup.Crypto;

//Initial program launch can be found at Game1.Initialize() then Game1.LoadContent()

namespace selbevex
{
    public partial class Game1 : Game
    {

        //USER SEED GENERATION
        private string authcode()
        {
            // Returned unchanged when ec_userid is null or empty, so callers get this fixed
            // fourteen-character string instead of a seven-character hash.
            string output = "INVALIDINVALID";

            // Appending "-" and comparing against "-" is true only for a non-empty id; a
            // whitespace-only id passes here and becomes empty after Trim.
            if ((ec_userid != null) && (ec_userid + "-" != "-"))
            {
                string xboxidtrimmed = ec_userid.Trim();
                // Leading zeros are dropped so "00AB12" and "AB12" give the same code; an all-zero
                // id ends up empty, and the loop stops there because an empty string does not
                // start with "0".
                while (xboxidtrimmed.StartsWith("0"))
                {
                    xboxidtrimmed = xboxidtrimmed.Substring(1, xboxidtrimmed.Length - 1);
                }
                // Pads 1 to 4 map to PlayerIndex One to Four; any other padselected value leaves
                // currentGamer as it was before this call.
                if (padselected == 1) currentGamer = Gamer.SignedInGamers[PlayerIndex.One];
                if (padselected == 2) currentGamer = Gamer.SignedInGamers[PlayerIndex.Two];
                if (padselected == 3) currentGamer = Gamer.SignedInGamers[PlayerIndex.Three];
                if (padselected == 4) currentGamer = Gamer.SignedInGamers[PlayerIndex.Four];

                string gamertag = currentGamer.Gamertag;

                // The trimmed id, the gamertag and the salt are uppercased together before
                // hashing, so the code ignores letter case in both the id and the gamertag.
                string result = MDString((xboxidtrimmed + gamertag + "AUTH_SALT_PLACEHOLDER").ToUpper());
                // Keeps the first seven lowercase hex characters of the digest string from
                // MDString.
                output = result.Substring(0, 7);
            }
            return output;
        }

        /// <summary>
        /// Unlike the parameterless overload, this one does no trimming, zero stripping or
        /// uppercasing, and it puts the integer first as decimal digits; idn 3 with "AB" hashes
        /// "3AB" followed by the salt.
        /// </summary>
        private string authcode(string XboxLive, int idn)
        {
            string input = XboxLive;

            string result = MDString(Convert.ToString(idn) + input + "AUTH_SALT_PLACEHOLDER");
            string output = result.Substring(0, 7);
            return output;
        }

        //UTILITY FUNCTIONS
        static string MDString(string s)
        {
            // Hashes the UTF-8 bytes of s and returns the digest as hex text; both authcode
            // overloads cut their codes from this string.
            MD5 md5 = MD5.Create();
            byte[] bytes;

            System.Text.UTF8Encoding enc = new UTF8Encoding();
            // UTF-8 turns non-ASCII characters in a gamertag into multi-byte sequences, so the
            // same text always hashes to the same bytes.
            byte[] data = enc.GetBytes(s);
            bytes = md5.ComputeHash(data);
            string outputs = "";
            foreach (byte b in bytes)
            {
                // "x2" always gives two lowercase digits per byte (10 becomes "0a"), so a 16-byte
                // digest gives 32 characters and every character position maps to a fixed byte.
                outputs = outputs + b.ToString("x2");
            }
            return outputs;
        }
        public string GetMD5Hash(string input)
        {
            return "no";
        }

        //SELBEVEX
        public static void EZSetAlert(string msg1, string msg2, Texture2D icon)
        {
            // When avoidpopups is set, every alert routed through this helper is dropped;
            // otherwise the message goes to the player on padselected.
            if (!avoidpopups)
            {
                Messaging.NewMessage(msg1, msg2, icon, padselected);
            }
        }
        /// <summary>
        /// Re-reads currentGamer from padselected on each join and compares gamertags, so the local
        /// player's own join raises no alert but still counts toward peopleinsesh.
        /// </summary>
        void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            if (padselected == 1) currentGamer = Gamer.SignedInGamers[PlayerIndex.One];
            if (padselected == 2) currentGamer = Gamer.SignedInGamers[PlayerIndex.Two];
            if (padselected == 3) currentGamer = Gamer.SignedInGamers[PlayerIndex.Three];
            if (padselected == 4) currentGamer = Gamer.SignedInGamers[PlayerIndex.Four];

            int gindex = netsesh.AllGamers.IndexOf(e.Gamer);
            //Stop the console from gaming with the console
            if (e.Gamer.Gamertag != currentGamer.Gamertag)
            {
                // A machine that is not sending the song clears its own song when another gamer
                // joins; the sender keeps its song and only shows the other alert text.
                if (!IamTehOneSendingTehSong)
                {
                    EZSetAlert(Translate(14), e.Gamer.Gamertag, AlertTypes.transmit);
                    clearSong();
                }
                else EZSetAlert(Translate(15), e.Gamer.Gamertag, AlertTypes.transmit);
            }

            // Incremented for every join event, the local gamer included.
            peopleinsesh = peopleinsesh + 1;
        }

        //TRICK AUTOMATION
        private void TrickSelect(int argnum)
        {
            // Stores the trick number, then overwrites every automation point in the range with
            // negative codes equal to minus the trick number, or with 1.0 for the default case.
            selectedAutomationTrick = (short)argnum;
            AutomationChannel = AutomationChannel;
            int AutomationStart = AutomationStartPos;
            int AutomationEnd = AutomationEndPos;

            // Orders the range so start is never after end, whichever way it was selected; start
            // 12 and end 4 become 4..12.
            AutomationStartPos = Math.Min(AutomationStart, AutomationEnd);
            AutomationEndPos = Math.Max(AutomationStart, AutomationEnd);

            switch (argnum)
            {
                // Cases 1, 2, 7 and 8 write single points in pairs: with range 4..8, i=4 sets 4
                // and 5, i=6 sets 6 and 7, and i=8 writes nothing because 8 is not below the end,
                // so the end point itself is never written.
                case 1:
                    //code for slow sin
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {

                        // Each point is located through AutomationBlockNum and AutomationAutoNum,
                        // so a range can cross block boundaries.
                        if (i < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i), AutomationChannel].trickData[AutomationAutoNum(i)] = -1.0f;
                        if (i + 1 < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].trickData[AutomationAutoNum(i + 1)] = -2.0f;
                        // VertexValid is cleared on both blocks the pair touches, including i+1,
                        // even when the guards above skipped writing there.
                        MasterSong.Block[AutomationBlockNum(i), AutomationChannel].VertexValid = false;
                        MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].VertexValid = false;
                    }
                    break;
                case 2:
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {
                        //code for slow sin2

                        if (i < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i), AutomationChannel].trickData[AutomationAutoNum(i)] = -2.0f;
                        if (i + 1 < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].trickData[AutomationAutoNum(i + 1)] = -1.0f;
                        MasterSong.Block[AutomationBlockNum(i), AutomationChannel].VertexValid = false;
                        MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].VertexValid = false;

                    }
                    break;
                // Cases 3, 4, 9 and 10 call Trickinterpolate once per adjacent pair (i to i+1), so
                // each step gets its own segment; cases 5, 6 and 11 to 20 make a single call
                // across the whole range.
                case 3:
                    //code for fast sin
                    overrideMsg = "Trick: Full Sine 1/4 High";
                    overrideMsgcount = 0;
                    // Stops before the end so the last segment runs from end-1 to end; a range
                    // with start equal to end writes nothing here.
                    for (int i = AutomationStartPos; i < AutomationEndPos; i++)
                    {
                        Trickinterpolate(i, -3.0f, i + 1, -3.0f, AutomationChannel);

                    }
                    break;
                case 4:
                    //code for fast sin
                    overrideMsg = "Trick: Full Sine 1/4 Low";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i < AutomationEndPos; i++)
                    {
                        Trickinterpolate(i, -4.0f, i + 1, -4.0f, AutomationChannel);

                    }
                    break;
                case 5:
                    //code for full trance gate 1
                    overrideMsg = "Trick: Full Trance Gate 1 ( --_--_--_--_ )";
                    overrideMsgcount = 0;
                    // One call covers the full range with the same code at both ends.
                    Trickinterpolate(AutomationStartPos, -5.0f, AutomationEndPos, -5.0f, AutomationChannel);
                    break;
                case 6:
                    //code for full trance gate 2
                    overrideMsg = "Trick: Full Trance Gate 2 ( --_--_------_ )";
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -6.0f, AutomationEndPos, -6.0f, AutomationChannel);
                    break;
                case 7:
                    overrideMsg = "Trick: Half Sine 1/2 High";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {
                        //code for slow sin3

                        if (i < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i), AutomationChannel].trickData[AutomationAutoNum(i)] = -7.0f;
                        if (i + 1 < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].trickData[AutomationAutoNum(i + 1)] = -8.0f;
                        MasterSong.Block[AutomationBlockNum(i), AutomationChannel].VertexValid = false;
                        MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].VertexValid = false;

                    }
                    break;
                case 8:
                    //code for slow sin4
                    overrideMsg = "Trick: Half Sine 1/2 Low";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {

                        if (i < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i), AutomationChannel].trickData[AutomationAutoNum(i)] = -8.0f;
                        if (i + 1 < AutomationEndPos) MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].trickData[AutomationAutoNum(i + 1)] = -7.0f;
                        MasterSong.Block[AutomationBlockNum(i), AutomationChannel].VertexValid = false;
                        MasterSong.Block[AutomationBlockNum(i + 1), AutomationChannel].VertexValid = false;
                    }
                    break;
                case 9:
                    //code for fast sin3
                    overrideMsg = "Trick: Half Sine 1/4 High";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i < AutomationEndPos; i++)
                    {
                        Trickinterpolate(i, -9.0f, i + 1, -9.0f, AutomationChannel);

                    }
                    break;
                case 10:
                    //code for fast sin4
                    overrideMsg = "Trick: Half Sine 1/4 Low";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i < AutomationEndPos; i++)
                    {
                        Trickinterpolate(i, -10.0f, i + 1, -10.0f, AutomationChannel);

                    }
                    break;
                case 11:
                    //code for half trance gate 1
                    overrideMsg = "Trick: Half Trance Gate 1 ( --_--_--_--_ )";
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -11.0f, AutomationEndPos, -11.0f, AutomationChannel);
                    break;
                case 12:
                    overrideMsg = "Trick: Half Trance Gate 2 ( --_--_------_ )";
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -12.0f, AutomationEndPos, -12.0f, AutomationChannel);
                    break;
                case 13:
                    // tricknames is filled in LoadContent, so this message reads an entry set
                    // there; calling before LoadContent would show an unset name.
                    overrideMsg = "Trick: " + tricknames[13];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -13.0f, AutomationEndPos, -13.0f, AutomationChannel);
                    break;
                case 14:
                    overrideMsg = "Trick: " + tricknames[14];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -14.0f, AutomationEndPos, -14.0f, AutomationChannel);
                    break;
                case 15:
                    overrideMsg = "Trick: " + tricknames[15];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -15.0f, AutomationEndPos, -15.0f, AutomationChannel);
                    break;
                case 16:
                    overrideMsg = "Trick: " + tricknames[16];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -16.0f, AutomationEndPos, -16.0f, AutomationChannel);
                    break;
                case 17:
                    overrideMsg = "Trick: " + tricknames[17];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -17.0f, AutomationEndPos, -17.0f, AutomationChannel);
                    break;
                case 18:
                    overrideMsg = "Trick: " + tricknames[18];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -18.0f, AutomationEndPos, -18.0f, AutomationChannel);
                    break;
                case 19:
                    overrideMsg = "Trick: " + tricknames[19];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -19.0f, AutomationEndPos, -19.0f, AutomationChannel);
                    break;
                case 20:
                    overrideMsg = "Trick: " + tricknames[20];
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, -20.0f, AutomationEndPos, -20.0f, AutomationChannel);
                    break;
                // Any argnum outside 1 to 20, including 0, writes 1.0 across the whole range.
                default:
                    //code for blank
                    overrideMsg = "Trick: Blank";
                    overrideMsgcount = 0;
                    Trickinterpolate(AutomationStartPos, 1.0f, AutomationEndPos, 1.0f, AutomationChannel);
                    break;
            }

            // Puts the menu back at its first item: with currentMenuPos 0 the pixel offset works
            // out to 300 - 0 * 64 = 300, and MenuListIsValid is cleared before switching to
            // automation control mode.
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = Modeoption.automationControl;
        }

        /// <summary>
        /// Writes volume levels between 0.00 and 1.00 through interpolate over the same range; 0.76
        /// is the level the default case labels "75%".
        /// </summary>
        private void AutomationPresetSelect(int argnum)
        {
            selectedAutomationPreset = (short)argnum;
            switchAP();
            switch (argnum)
            {
                case 1:
                    //code for fade in
                    overrideMsg = "Fade In";
                    overrideMsgcount = 0;
                    // A single ramp across the whole range, from silence up to the 0.76 level.
                    interpolate(AutomationStartPos, (0.00f), AutomationEndPos, (0.76f), AutomationChannel);
                    break;
                case 2:
                    //code for fade out
                    overrideMsg = "Fade Out";
                    overrideMsgcount = 0;
                    interpolate(AutomationStartPos, (0.76f), AutomationEndPos, (0.00f), AutomationChannel);
                    break;
                case 3:
                    //code for saw up
                    overrideMsg = "Saw Up";
                    overrideMsgcount = 0;
                    // One ramp per step, so each step starts again at 0; the range 4..7 gives
                    // ramps 4→5, 5→6 and 6→7.
                    for (int i = AutomationStartPos; i < AutomationEndPos; i++)
                    {
                        interpolate(i, (0.00f), i + 1, (0.76f), AutomationChannel);
                    }
                    break;
                case 4:
                    //code for saw down
                    overrideMsg = "Saw Down";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i < AutomationEndPos; i++)
                    {
                        interpolate(i, (0.76f), i + 1, (0.00f), AutomationChannel);
                    }
                    break;
                case 5:
                    //code for single gate toggle
                    overrideMsg = "1/4 Gate High";
                    overrideMsgcount = 0;
                    // With range 4..8: i=4 holds 0.76 over 4→5 and 0 over 5→6; i=6 repeats this
                    // over 6→8; i=8 writes nothing. Positions alternate high and low, one step
                    // each.
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.76f), i + 1, (0.76f), AutomationChannel);
                        if (i + 1 < AutomationEndPos) interpolate(i + 1, (0.00f), i + 2, (0.00f), AutomationChannel);
                    }
                    break;
                    
                case 6:
                    //code for single gate other toggle
                    overrideMsg = "1/4 Gate Low";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.00f), i + 1, (0.00f), AutomationChannel);
                        if (i + 1 < AutomationEndPos) interpolate(i + 1, (0.76f), i + 2, (0.76f), AutomationChannel);
                    }
                    break;
                case 7:
                    //code for doublegatetoggle
                    overrideMsg = "1/2 Gate High";
                    overrideMsgcount = 0;
                    // Steps of four give two-step halves: 0.76 over i→i+2, then 0 over i+2→i+4.
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 4)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.76f), i + 2, (0.76f), AutomationChannel);
                        if (i + 1 < AutomationEndPos) interpolate(i + 2, (0.00f), i + 4, (0.00f), AutomationChannel);
                    }
                    break;
                case 8:
                    //code for doublegatetoggle2
                    overrideMsg = "1/2 Gate Low";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 4)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.00f), i + 2, (0.00f), AutomationChannel);
                        if (i + 1 < AutomationEndPos) interpolate(i + 2, (0.76f), i + 4, (0.76f), AutomationChannel);
                    }
                    break;
                case 9:
                    //code for slowsawup
                    overrideMsg = "Slow Saw Up";
                    overrideMsgcount = 0;
                    // Each ramp spans two steps, so start 0 gives ramps 0→2, 2→4 and so on while i
                    // is below the end.
                    for (int i = AutomationStartPos; i < AutomationEndPos; i = i + 2)
                    {
                        interpolate(i, (0.00f), i + 2, (0.76f), AutomationChannel);
                    }
                    break;
                case 10:
                    //code for slowsawdown
                    overrideMsg = "Slow Saw Down";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i < AutomationEndPos; i = i + 2)
                    {
                        interpolate(i, (0.76f), i + 2, (0.00f), AutomationChannel);
                    }
                    break;
                case 11:
                    //code for fastseesaw
                    overrideMsg = "Fast SeeSaw High";
                    overrideMsgcount = 0;
                    // A falling ramp over i→i+1 and a rising one over i+1→i+2 make a triangle with
                    // a two-step period; the rising half is only written while i+2 is below the
                    // end.
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.76f), i + 1, (0.00f), AutomationChannel);
                        if (i + 2 < AutomationEndPos) interpolate(i + 1, (0.00f), i + 2, (0.76f), AutomationChannel);
                    }

                    break;
                case 12:
                    //code for fastseesaw2
                    overrideMsg = "Fast SeeSaw Low";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 2)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.00f), i + 1, (0.76f), AutomationChannel);
                        if (i + 1 < AutomationEndPos) interpolate(i + 1, (0.76f), i + 2, (0.00f), AutomationChannel);
                    }
                    break;
                case 13:
                    //code for slowseesaw
                    overrideMsg = "Slow SeeSaw High";
                    overrideMsgcount = 0;
                    // The same triangle as the fast seesaw, stretched to a four-step period with
                    // two-step halves.
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 4)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.76f), i + 2, (0.00f), AutomationChannel);
                        if (i + 2 < AutomationEndPos) interpolate(i + 2, (0.00f), i + 4, (0.76f), AutomationChannel);
                    }
                    break;
                case 14:
                    //code for slowseesaw2
                    overrideMsg = "Slow SeeSaw Low";
                    overrideMsgcount = 0;
                    for (int i = AutomationStartPos; i <= AutomationEndPos; i = i + 4)
                    {
                        if (i < AutomationEndPos) interpolate(i, (0.00f), i + 2, (0.76f), AutomationChannel);
                        if (i + 2 < AutomationEndPos) interpolate(i + 2, (0.76f), i + 4, (0.00f), AutomationChannel);
                    }
                    break;
                case 15:
                    //code for mute
                    overrideMsg = "Mute";
                    overrideMsgcount = 0;
                    // Mute holds a flat 0.01 across the range, not 0.00.
                    interpolate(AutomationStartPos, (0.01f), AutomationEndPos, (0.01f), AutomationChannel);
                    break;
                case 16:
                    //code for boost
                    overrideMsg = "Boost";
                    overrideMsgcount = 0;
                    interpolate(AutomationStartPos, (1.00f), AutomationEndPos, (1.00f), AutomationChannel);
                    break;
                // Any argnum outside 1 to 16, including 0, sets a flat 0.76 across the range.
                default:
                    //code for blank
                    overrideMsg = "75%";
                    overrideMsgcount = 0;
                    interpolate(AutomationStartPos, (0.76f), AutomationEndPos, (0.76f), AutomationChannel);
                    break;
            }

            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = Modeoption.automationControl;
        }


        //PROGRAM INITIALISATION AREA
        private void listFiles(String path)
        {
            // An empty path starts the walk at the content manager's root directory.
            String xpath = path;
            if (xpath == "") xpath = contentManager.RootDirectory;
            // Recurses into each subdirectory, with "/" appended, before listing the files of the
            // current one, so the walk is depth first.
            String[] dirs = Directory.GetDirectories(xpath);
            foreach (string i in dirs)
            {
                listFiles(i + "/");

            }
            string[] elements = Directory.GetFiles(xpath);
            foreach (string s in elements)
            {
            }
        }

        protected override void Initialize()
        {

            // Recorded before any content manager is created, from the Game's own Content root.
            StorageContainerTitleLocation = Content.RootDirectory; //that should always exist!

            SetLayout();
            MasterSong.InitValues();
            CopyBuffer.InitValues();

            networkclass = new selbevex.Network();
            // The gamer services component is added only when secondTimeRound is false.
            if (!secondTimeRound)
            {

                Components.Add(new GamerServicesComponent(this));
            }
            // UTC tick count, in 100-nanosecond units, taken at startup.
            basetimer = DateTime.UtcNow.Ticks;

            contentManager = new MNCExtend.ExtendedContentManager(Services);
            MNCExtend.content.init();
            CreditsCPL = new ContentManager(Services, "CreditsCPL");
            WavImg = new MNCExtend.ExtendedContentManager(Services);
            // Any exception from setting the root is swallowed, and the manager keeps whatever
            // root it had before.
            try
            {
                WavImg.RootDirectory = "WavImg";
            }
            catch { };

            // Graphics
            aspect = graphics.GraphicsDevice.DisplayMode.AspectRatio;
            graphics.PreferMultiSampling = false;
            gfxwidth = graphics.GraphicsDevice.DisplayMode.Width;
            gfxheight = graphics.GraphicsDevice.DisplayMode.Height;
            GraphicsDevice gd = GraphicsDevice;
            // An aspect between 1.30 and 1.34 (around 4:3) or exactly 1.25 (5:4) turns widescreen
            // off; any other ratio leaves widescreen at its current value.
            if ((aspect > 1.30) && (aspect < 1.34)) widescreen = false;
            if (aspect == 1.25) widescreen = false;
            if (widescreen)
            {
                // Widescreen asks for a 1360-wide buffer; otherwise 1024 wide with scrolloffset 5.
                // Both use height 768, but these are only requests, corrected from the real buffer
                // below.
                graphics.PreferredBackBufferWidth = 1360;
                rightEdge = 1360;
            }
            else
            {
                graphics.PreferredBackBufferWidth = 1024;
                rightEdge = 1024;
                scrolloffset = 5;
            }
            graphics.PreferredBackBufferHeight = 768;
            graphics.IsFullScreen = false;
            this.IsFixedTimeStep = true;
            GamePadState stateofthething = GamePad.GetState(PlayerIndex.One);
            { //FullRes NONSENSE
                // Holding A on pad one while this runs overrides the request with 1280x720.
                if (stateofthething.Buttons.A == ButtonState.Pressed)
                {
                    graphics.PreferredBackBufferWidth = 1280;
                    graphics.PreferredBackBufferHeight = 720;
                    rightEdge = 1280;
                }
            }
            {//X HIDE FULLRES OPTION
                // Holding the left stick on pad one at startup sets hidefoption.
                if (GamePad.GetState(PlayerIndex.One).Buttons.LeftStick == ButtonState.Pressed) hidefoption = true;
            }
            graphics.ApplyChanges();
            System.Threading.Thread.Sleep(10);
            // Reads the back buffer actually created after ApplyChanges; colorBuffer gets the same
            // size and formats, and gfxwidth, gfxheight and rightEdge are overwritten from it.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            colorBuffer = new RenderTarget2D(GraphicsDevice,
                                            pp.BackBufferWidth, pp.BackBufferHeight,
                                            false, pp.BackBufferFormat,
                                            pp.DepthStencilFormat);

            GraphicsDevice.SetRenderTarget(colorBuffer);

            // Screen Increasiness
            gfxwidth = pp.BackBufferWidth;
            gfxheight = pp.BackBufferHeight;
            rightEdge = pp.BackBufferWidth;
            effect = new BasicEffect(GraphicsDevice);
            // The camera sits one unit behind the buffer's centre, looks along +Z with Down as up,
            // so a vertex at (x, y, 0) lands on pixel (x, y), with y growing downward.
            Vector3 center = new Vector3(pp.BackBufferWidth / 2, pp.BackBufferHeight / 2, 0);
            viewMatrix = Matrix.CreateLookAt(Vector3.Forward + center, Vector3.Backward + center, Vector3.Down);
            // A width by height orthographic box with depth 0 to 2 keeps z values from -1 to 1
            // around the drawing plane visible.
            projectionMatrix = Matrix.CreateOrthographic(pp.BackBufferWidth, pp.BackBufferHeight, 0, 2);

            // Now good to go!
            base.Initialize();
            // Pad one's state is captured after base.Initialize and kept as the starting previous
            // state.
            previousGamePadState = GamePad.GetState(PlayerIndex.One);
        }

        private void WriteStringToStream(Stream stream)
        {
            // Disposing the writer flushes demosongstore and also closes the passed stream, so the
            // caller cannot use the stream afterwards.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(demosongstore);
            }
        }


        //LOAD THE STUFFS AND THINGS - ok, mostly in a thread
        protected override void LoadContent()
        {

            //New Spritebatch test
            FxSpriteBatch = new SpriteBatch(GraphicsDevice);
            {
                // Render targets and the two effects are set up before the sprite batches are
                // created.
                SetupRenderTargets();
                fxfun = Content.Load<Effect>("test");
                fxfun2 = Content.Load<Effect>("Effect1");
                fxtexture = Content.Load<Texture2D>("texture");

                Binary0 = LoadPCM("0.pcm");
                Binary1 = LoadPCM("1.pcm");
            }
            //Begin the contentstuff
            COREspriteBatch = new SpriteBatch(GraphicsDevice);
            spriteBatch = new MNCExtend.ExtendedSpriteBatch();
            spriteBatch.Initialize(COREspriteBatch, contentManager);
            // Any exception from clearing the root is swallowed, as in Initialize.
            try
            {
                contentManager.RootDirectory = "";
            }
            catch { };

            // now load credits data
            using (StreamReader reader = new StreamReader("NonPackContent/credits.txt"))
            {
                // The credits file is opened relative to the working directory, not through a
                // content manager; build is placed between the heading and the file's text.
                creditsText = "selbevex+ credits\r\n\r\n" + build + "\r\n\r\n" + reader.ReadToEnd(); 
            }

            DialogueProgress = contentManager.ContentLoad("Interface\\GuiImages\\progress");
            companylogo = contentManager.ContentLoad("splashscreen");
            mnsVStha = contentManager.ContentLoad("companylogos");

            menuarrows = contentManager.ContentLoad("Interface\\GuiImages\\lrarrows");
            checkboxon = contentManager.ContentLoad("Interface\\GuiImages\\checkboxon");
            checkboxoff = contentManager.ContentLoad("Interface\\GuiImages\\checkboxoff");
            contextmenu_border = contentManager.ContentLoad("Interface\\GuiImages\\context_border");
            popupmenu_border = contentManager.ContentLoad("Interface\\GuiImages\\popupmenu_border_1");
            contextmenu_selected = contentManager.ContentLoad("Interface\\GuiImages\\context_selected");
            contextmenu_unselected = contentManager.ContentLoad("Interface\\GuiImages\\context_unselected");
            contextmenu_shadow = contentManager.ContentLoad("Interface\\GuiImages\\context_shadow");
            popupmenu_shadow = contentManager.ContentLoad("Interface\\GuiImages\\filemenu_shadow");
            contextmenu_scrollup = contentManager.ContentLoad("Interface\\GuiImages\\context_scrollup");
            contextmenu_scrolldown = contentManager.ContentLoad("Interface\\GuiImages\\context_scrolldown");

            //Language loading
            languagelistarray = languagelist.Split(new Char[] { Convert.ToChar(",") });
            // GetUpperBound(0) is Length - 1, so LoadLanguage runs once for each comma-separated
            // entry; an empty languagelist still yields one empty entry and index 0.
            for (int i = 0; i <= languagelistarray.GetUpperBound(0); i++)
            {
                LoadLanguage(i);
            }

            // Fonts and the dot texture come from NonPackContent, and the root stays set to it
            // once this method returns.
            contentManager.RootDirectory = "NonPackContent";
            esfont = contentManager.Load<SpriteFont>("epicsmall");
            esfontheight = 15;
            sbfont = contentManager.Load<SpriteFont>("SpriteFont4");
            textule = contentManager.Load<SpriteFont>("SpriteFont1");
            TextEntryFont = contentManager.Load<SpriteFont>("TextEntryFont");
            largeText = contentManager.Load<SpriteFont>("SpriteFont2");
            uberlargeText = contentManager.Load<SpriteFont>("SpriteFont5");
            superuberlargeText = contentManager.Load<SpriteFont>("SpriteFont6");
            smallerText = contentManager.Load<SpriteFont>("SpriteFont3");
            dot = contentManager.Load<Texture2D>("dot");
            AlertComponents.Initialize(contentManager, largeText, smallerText);


            //New script stuffistans
            autolinecolor[0] = new Color(255, 255, 255);
            // Entry 0 is white; entries 1 to 16 step from green through yellow, orange, red and
            // magenta to blue.
            autolinecolor[1] = new Color(0, 157, 84);
            autolinecolor[2] = new Color(110, 201, 67);
            autolinecolor[3] = new Color(196, 230, 53);
            autolinecolor[4] = new Color(253, 232, 44);
            autolinecolor[5] = new Color(253, 185, 43);
            autolinecolor[6] = new Color(251, 108, 45);
            autolinecolor[7] = new Color(235, 46, 47);
            autolinecolor[8] = new Color(235, 29, 60);
            autolinecolor[9] = new Color(235, 23, 96);
            autolinecolor[10] = new Color(235, 22, 125);
            autolinecolor[11] = new Color(157, 27, 142);
            autolinecolor[12] = new Color(81, 39, 140);
            autolinecolor[13] = new Color(55, 49, 143);
            autolinecolor[14] = new Color(26, 81, 163);
            autolinecolor[15] = new Color(10, 126, 195);
            autolinecolor[16] = new Color(4, 157, 216);
            // Indices match TrickSelect's argnum values, with 0 as the trick whose default case
            // writes 1.0.
            tricknames[0] = "Remove";
            tricknames[1] = "Slow sine";
            tricknames[2] = "Slow sine (inverted)";
            tricknames[3] = "Fast sine";
            tricknames[4] = "Fast sine  (inverted)";
            tricknames[5] = "Trance Gate 1";
            tricknames[6] = "Trance Gate 2";
            tricknames[7] = "1/2 Slow sine";
            tricknames[8] = "1/2 Slow sine (inverted)";
            tricknames[9] = "1/2 Fast sine";
            tricknames[10] = "1/2 Fast sine (inverted)";
            tricknames[11] = "Trance Gate 1 (half drop)";
            tricknames[12] = "Trance Gate 2 (half drop)";
            tricknames[13] = "Super Fast sine";
            tricknames[14] = "Super Fast sine  (inverted)";
            tricknames[15] = "Stupid Fast sine";
            tricknames[16] = "Stupid Fast sine  (inverted)";

            tricknames[17] = "Double Speed Gate";
            tricknames[18] = "Double Speed Gate (half drop)";
            tricknames[19] = "Half Speed Gate";
            tricknames[20] = "Half Speed Gate (half drop)";


            // Display order of the tricks as trick numbers: list position 1 holds trick 7. The
            // list has 21 entries, and each number from 0 to 20 appears once.
            string[] aTrickOrder = "0,7,8,9,10,1,2,3,4,13,14,15,16,17,18,5,6,11,12,19,20".Split(new Char[] { Convert.ToChar(",") });
            trickOrder = new int[aTrickOrder.Length];
            for (int i = 0; i < aTrickOrder.Length; i++)
            {
                // Convert.ToInt32 throws on an entry that is not a number, so this list must stay
                // comma-separated digits with no blank entries.
                trickOrder[i] = Convert.ToInt32(aTrickOrder[i]);
            }
            //New graphics code
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            // colorBuffer from Initialize is set as the render target again before loading
            // continues.
            GraphicsDevice.SetRenderTarget(colorBuffer);
            XACTengine = new Microsoft.Xna.Framework.Audio.AudioEngine("C\\Audio\\master.xgs");

            // playThreadStarted keeps a second run of LoadContent from starting another LoadImages
            // thread. A new Thread is not a background thread by default, so the process stays
            // alive until LoadImages returns.
            if (!playThreadStarted)
            {
                Thread LoadingThread = new Thread(new ThreadStart(this.LoadImages));
                LoadingThread.Start();
                playThreadStarted = true;
            }
        }
    }
}
