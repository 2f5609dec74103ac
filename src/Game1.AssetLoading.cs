/*
 * Loads the game's textures, sounds, name tables and audio banks at startup, resets song and pack
 * state, and turns strings of '0'/'1' characters into tone sequences. LoadImages runs once on a
 * thread pinned to one core. It fills the name tables, then calls LoadAllNames, which calls
 * LoadSampleNames for every pack. It loads assets while advancing LoadingCount and LoadingMessage
 * for the loading screen, then sets AllLoaded and starts the audition and playback worker threads.
 * Later, AddLoadRequest loads one pack's waveform image on demand, and GetVisData turns it into
 * column heights. CreateBinaryInstance builds PCM audio from a bit string, which playMorse replays
 * until the shared sentOk flag is true.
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
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using EZStorage;

namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Runs the whole startup load in a fixed order. The folder and display names must be
        /// filled before LoadAllNames and the XACT bank loop, because both build file paths and
        /// loading messages from them. AllLoaded is set, and the worker threads are started, only
        /// after every asset and table has been initialised.
        /// </summary>
        void LoadImages()
        {
            // Pins the loading thread to hardware thread 3 through the helper below, so it runs on
            // a different core from the threads that call it.
            ThreadCurrentThreadSetProcessorAffinity(3);

            string filepath = Path.Combine(Game1.StorageContainerTitleLocation, "NonPackContent\\WaveNameImg.txt");
            filepath = "NonPackContent/WaveNameImg.txt";

            // Each line has the form "name = x y w h". The text before '=' becomes the key, and
            // the four integers become the source rectangle for that sprite.
            using (StreamReader reader = new StreamReader(filepath))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    var values = line.Split('=');
                    // The four numbers must be separated by single spaces. Split(' ') makes an
                    // empty entry for every extra space, and int.Parse then throws on that entry.
                    string[] values2 = values[1].Trim().Split(' ');

                    Rectangle SR = new Rectangle(int.Parse(values2[0]), int.Parse(values2[1]),
                                                 int.Parse(values2[2]), int.Parse(values2[3]));

                    spriteSourceRectangles.Add(values[0].Trim(), SR);
                }
            }

            LoadingMessage = "Setting Up";
            // foldername[i] is both the file stem used for pack lists and XACT banks and the key
            // that prettyname[i] labels. For example, index 3 reads "atmos.txt" and is shown as
            // "Atmospherics".
            foldername[0] = "breaks";
            foldername[1] = "lead";
            foldername[2] = "bass";
            foldername[3] = "atmos";
            foldername[4] = "vocals";
            foldername[5] = "oneshot";

            prettyname[0] = "Drums";
            prettyname[1] = "Leads";
            prettyname[2] = "Bass";
            prettyname[3] = "Atmospherics";
            prettyname[4] = "Vocals";
            prettyname[5] = "Sound Effects";

            // There are ten mixer channels, two for each of the first four categories and one each
            // for vocals and one-shots. getCtype maps a channel index back to its category index
            // using the same pairing.
            channelname[0] = "Breaks 1";
            channelname[1] = "Breaks 2";
            channelname[2] = "Lead 1";
            channelname[3] = "Lead 2";
            channelname[4] = "Bass 1";
            channelname[5] = "Bass 2";
            channelname[6] = "Atmos 1";
            channelname[7] = "Atmos 2";
            channelname[8] = "Vocals";
            channelname[9] = "OneShots";

            LoadingMessage = "Loading Loop Names";
            // Passing true makes LoadSampleNames show each loop name on the loading screen as it
            // is read.
            LoadAllNames(true);

            presetName[0] = "75% (default)";
            presetName[1] = "Fade In";
            presetName[2] = "Fade Out";
            presetName[3] = "Saw Up";
            presetName[4] = "Saw Down";
            presetName[5] = "1/4 Gate High";
            presetName[6] = "1/4 Gate Low";
            presetName[7] = "1/2 Gate High";
            presetName[8] = "1/2 Gate Low";
            presetName[9] = "Slow Saw Up";
            presetName[10] = "Slow Saw Down";
            presetName[11] = "Fast SeeSaw High";
            presetName[12] = "Fast SeeSaw Low";
            presetName[13] = "Slow SeeSaw High";
            presetName[14] = "Slow SeeSaw Low";
            presetName[15] = "Mute";
            presetName[16] = "Boost";

            trickName[0] = "Blank";
            trickName[1] = "Full Sine 1/2 High";
            trickName[2] = "Full Sine 1/2 Low";
            trickName[3] = "Full Sine 1/4 High";
            trickName[4] = "Full Sine 1/4 Low";
            trickName[5] = "Full Trance Gate 1";
            trickName[6] = "Full Trance Gate 2";

            trickName[7] = "Half Sine 1/2 High";
            trickName[8] = "Half Sine 1/2 Low";
            trickName[9] = "Half Sine 1/4 High";
            trickName[10] = "Half Sine 1/4 Low";
            trickName[11] = "Half Trance Gate 1";
            trickName[12] = "Half Trance Gate 2";


            LoadingMessage = "Loading Anchors";

            // Each loop loads a numbered sequence by appending the index to a fixed prefix. For
            // example, loop 2 here loads "context_anchor2", and the throbber loop loads frames
            // "00" to "07".
            for (int loop = 0; loop < 4; loop++)
            {
                contextmenu_anchor[loop] = contentManager.ContentLoad("Interface\\GuiImages\\context_anchor" + System.Convert.ToString(loop));
                LoadingCount++;
            }

            LoadingMessage = "Loading Throbber";

            for (int loop = 0; loop < 8; loop++)
            {
                throbber[loop] = contentManager.ContentLoad("Interface\\Loading\\0" + System.Convert.ToString(loop));
                LoadingCount++;
            }

            LoadingMessage = "Loading Trick Images";

            for (int loop = 0; loop < 21; loop++)
            {
                trickIMG[loop] = contentManager.ContentLoad("Interface\\TrickImages\\TrickIMG_" + System.Convert.ToString(loop));
                LoadingCount++;
            }

            LoadingMessage = "Loading Keyboards";

            // Each keyboard layout has an "off" and an "on" (pressed) image. The two are loaded as
            // a pair, and LoadingCount advances once per pair.
            kb_alpha_LOWER = contentManager.ContentLoad("Interface\\keyboard\\abcd-lc-off");
            kb_alpha_LOWER_pressed = contentManager.ContentLoad("Interface\\keyboard\\abcd-lc-on");
            LoadingCount++;
            kb_alpha_UPPER = contentManager.ContentLoad("Interface\\keyboard\\abcd-off");
            kb_alpha_UPPER_pressed = contentManager.ContentLoad("Interface\\keyboard\\abcd-on");
            LoadingCount++;
            kb_accent_LOWER = contentManager.ContentLoad("Interface\\keyboard\\accent-lc-off");
            kb_accent_LOWER_pressed = contentManager.ContentLoad("Interface\\keyboard\\accent-lc-on");
            LoadingCount++;
            kb_accent_UPPER = contentManager.ContentLoad("Interface\\keyboard\\accent-off");
            kb_accent_UPPER_pressed = contentManager.ContentLoad("Interface\\keyboard\\accent-on");
            LoadingCount++;
            kb_sym = contentManager.ContentLoad("Interface\\keyboard\\sym-off");
            kb_sym_pressed = contentManager.ContentLoad("Interface\\keyboard\\sym-on");
            LoadingCount++;
            LoadingMessage = "Loading BG";
            menuBG = contentManager.ContentLoad("Interface\\GuiImages\\menubg");
            LoadingCount++;


            LoadingMessage = "Loading End Marker";
            endMarker = contentManager.ContentLoad("Interface\\GuiImages\\End_Indicator");
            LoadingCount++;
            LoadingMessage = "Loading Menu controls";
            menuSelected = contentManager.ContentLoad("Interface\\GuiImages\\mainmenu_selected");
            menuSelectedSmall = contentManager.ContentLoad("Interface\\GuiImages\\mainmenu_selected_small");
            menuUnselected = contentManager.ContentLoad("Interface\\GuiImages\\mainmenu_unselected");
            LoadingMessage = "Loading Loop Indicators";
            loopStartMarker = contentManager.ContentLoad("Interface\\GuiImages\\loop_start_Indicator");
            loopEndMarker = contentManager.ContentLoad("Interface\\GuiImages\\loop_End_Indicator");
            LoadingMessage = "Loading XMB Arrows";
            xmb_arrow_down = contentManager.ContentLoad("Interface\\xmb\\arrow_down");
            xmb_left_button = contentManager.ContentLoad("Interface\\xmb\\left_button");
            xmb_right_button = contentManager.ContentLoad("Interface\\xmb\\right_button");
            LoadingMessage = "Loading Pack Box";
            xmb_pack_box = contentManager.ContentLoad("Interface\\xmb\\pack_box");
            LoadingMessage = "Loading Wave Name Image";
            LoadingMessage = "Loading Glows";
            xmb_slice_glow = contentManager.ContentLoad("Interface\\xmb\\slice_glow");
            xmb_slice_glow_wcover = contentManager.ContentLoad("Interface\\xmb\\slice_glow_wcover");
            LoadingCount++;
            LoadingCount++;

            LoadingMessage = "Loading Image Slider";
            image_slider = contentManager.ContentLoad("Interface\\GuiImages\\image_slide");
            image_slider_curs = contentManager.ContentLoad("Interface\\GuiImages\\slide_curs");

                        ytopurchase = contentManager.ContentLoad("Interface\\GuiImages\\ytopurchase");
                        LoadingCount++;

            LoadingMessage = "Loading Scroll Images";
            filemenuScrollUp = contentManager.ContentLoad("Interface\\GuiImages\\filemenu_scroll_up");
            filemenuScrollDown = contentManager.ContentLoad("Interface\\GuiImages\\filemenu_scroll_down");
            filemenuSelected = contentManager.ContentLoad("Interface\\GuiImages\\filemenu_selected");
            LoadingMessage = "Loading File Menu";
            filemenuUnselected = contentManager.ContentLoad("Interface\\GuiImages\\filemenu");
            filemenubodybg = contentManager.ContentLoad("Interface\\GuiImages\\filemenu_bodybg");
            LoadingMessage = "Loading Masks";
            mask = contentManager.ContentLoad("Interface\\GuiImages\\playermask");
            newmenumask = contentManager.ContentLoad("Interface\\GuiImages\\new_menu_mask");
            
            LoadingCount++;
            mask2 = contentManager.ContentLoad("Interface\\GuiImages\\playermask2");
            volsign = contentManager.ContentLoad("Interface\\GuiImages\\volsign");
            volsign_oobleft = contentManager.ContentLoad("Interface\\GuiImages\\volsign_oob_left");
            volsign_oobright = contentManager.ContentLoad("Interface\\GuiImages\\volsign_oob_right");

            perf_base = contentManager.ContentLoad("Interface\\GuiImages\\perfBG");
            gradient = contentManager.ContentLoad("Interface\\GuiImages\\gradient");
            xfader_base = contentManager.ContentLoad("Interface\\GuiImages\\base_xfader");
            xfader_button = contentManager.ContentLoad("Interface\\GuiImages\\button_xfader");
            volume_wheel =  contentManager.ContentLoad("Interface\\GuiImages\\wheel_volume");
            volume_notch = contentManager.ContentLoad("Interface\\GuiImages\\notch_volume");
            volume_glow = contentManager.ContentLoad("Interface\\GuiImages\\wheel_glow");
            
            LoadingCount++;
            

            textEditor = contentManager.ContentLoad("Interface\\GuiImages\\texteditor");

            // These textures use the ContentManager's generic Load with doubled separators. The
            // verbatim escapes put two backslashes between each folder name in the asset path.
            inserttoggles = contentManager.Load<Texture2D>("Interface\\\\GuiImages\\\\insertToggles");
            inserttoggles2 = contentManager.Load<Texture2D>("Interface\\\\GuiImages\\\\insertToggles2");

            infobar = contentManager.ContentLoad("Interface\\GuiImages\\infobar");
            infobar2 = contentManager.ContentLoad("Interface\\GuiImages\\infobar2");
            infobar3 = contentManager.ContentLoad("Interface\\GuiImages\\infobar3");
            visinfobar = contentManager.ContentLoad("Interface\\GuiImages\\visinfobar");
            Dialogue = contentManager.ContentLoad("Interface\\GuiImages\\loadingmenu");
            livesend = contentManager.ContentLoad("Interface\\GuiImages\\filetransfer");
            FileDialogueTop = contentManager.ContentLoad("Interface\\GuiImages\\filemenu_header");
            FileDialogueBottom = contentManager.ContentLoad("Interface\\GuiImages\\filemenu_bottom");
            MenuDialogueTop = contentManager.ContentLoad("Interface\\GuiImages\\mainmenu_header");
            MenuDialogueTopOptions = contentManager.ContentLoad("Interface\\GuiImages\\options_header");
            MenuDialogueTopTutorials = contentManager.ContentLoad("Interface\\GuiImages\\tutorials_header");
            MenuDialogueBottom = contentManager.ContentLoad("Interface\\GuiImages\\mainmenu_bottom");
            LoadingCount++;

            onepixel = contentManager.Load<Texture2D>("Interface\\\\GuiImages\\\\1pixel");
            onetwopixel = contentManager.Load<Texture2D>("Interface\\\\GuiImages\\\\16x16");
            LoadingCount++;

            LoadingMessage = "Loading Help screen";
            LoadingCount++;

            LoadingMessage = "Loading Cursor controls";
            
            gridPattern =  contentManager.ContentLoad("Interface\\GuiImages\\icon");
            gridPattern2 = contentManager.ContentLoad("Interface\\GuiImages\\icon2");
            megaicon = contentManager.ContentLoad("Interface\\GuiImages\\checkered_grid");
            LoadingCount++;
            
            cpmask = contentManager.ContentLoad("Interface\\GuiImages\\cpmask");
            acpmask = contentManager.ContentLoad("Interface\\GuiImages\\acpmask");
            dacpmask = contentManager.ContentLoad("Interface\\GuiImages\\dacpmask");
            LoopNameBG =  contentManager.ContentLoad("Interface\\GuiImages\\LoopNameBG");
            LoopNameBG2 = contentManager.ContentLoad("Interface\\GuiImages\\LoopNameBG2");
            LoopNameBGshadow = contentManager.ContentLoad("Interface\\GuiImages\\LoopNameshadow");
            cmmask = contentManager.ContentLoad("Interface\\GuiImages\\cmmask");
            LoadingCount++;

            iconvs = contentManager.ContentLoad("Interface\\GuiImages\\vagueselector");
            contextmenu_popup_header_image = contentManager.ContentLoad("Interface\\GuiImages\\popupmenu_header");

            // This loop loads nothing. It only adds 49 to LoadingCount, so the progress counter
            // reaches the total the loading screen expects.
            for (int cli = 1; cli <= 49; cli++)
            {
                LoadingCount++;
            }

            LoadingCount++;
            LoadingMessage = "Loading Icons";
            ClmImage = contentManager.ContentLoad("Interface\\GuiImages\\company_logo_mini");
            djheroicon = contentManager.ContentLoad("Interface\\GuiImages\\djhero");
            padicon = contentManager.ContentLoad("Interface\\GuiImages\\pad");
            LoadingCount++;
            disk = contentManager.ContentLoad("Interface\\GuiImages\\disk");
            LoadingCount++;
            LoadingCount++;
            oosmask = contentManager.ContentLoad("Interface\\GuiImages\\oosmask");
            LoadingCount++;
            LoadingMessage = "Loading Position indicator";
            mSprite = contentManager.ContentLoad("Interface\\GuiImages\\Position_Indicator");
            LoadingCount++;
            AutomationCursor = contentManager.ContentLoad("Interface\\GuiImages\\automationCursor");
            LoadingCount++;

            AutomationEndMarker = contentManager.ContentLoad("Interface\\GuiImages\\automationEndMarker");
            LoadingCount++;
            AutomationStartMarker = contentManager.ContentLoad("Interface\\GuiImages\\automationMarker");
            LoadingCount++;
            // The pack image path includes guifolder, so a different interface folder can supply
            // its own packimg under the same GuiImages root.
            allpackimg = contentManager.ContentLoad("Interface\\GuiImages\\" + guifolder + "packimg");
            LoadingCount++;
            blankpackimg = contentManager.ContentLoad("Interface\\xmb\\blankpack");
            LoadingCount++;
            LoadingMessage = "Loading Selector";
            cursor = contentManager.ContentLoad("Interface\\GuiImages\\Selector");
            LoadingCount++;
            LoadingMessage = "Loading Logo";
            logo = contentManager.ContentLoad("Interface\\GuiImages\\logo");
            LoadingCount++;

            click = contentManager.Load<SoundEffect>("sfx\\\\click");
            LoadingCount++;
            click2 = contentManager.Load<SoundEffect>("sfx\\\\click2");
            LoadingCount++;
            psssh = contentManager.Load<SoundEffect>("sfx\\\\psssh");
            LoadingCount++;
            snip = contentManager.Load<SoundEffect>("sfx\\\\snip");
            LoadingCount++;
            swishleft = contentManager.Load<SoundEffect>("sfx\\\\swishleft");
            LoadingCount++;
            swishright = contentManager.Load<SoundEffect>("sfx\\\\swishright");
            LoadingCount++;
            wooshin = contentManager.Load<SoundEffect>("sfx\\\\wooshin");
            LoadingCount++;

            unlockSound = contentManager.Load<SoundEffect>("sfx\\\\unlock");
            LoadingCount++;

            LoadingCount++;

            // A -1 in both columns marks each of the 15 load-list slots as empty.
            for (int i = 0; i < 15; i++)
            {
                loadlist[i, 0] = -1;
                loadlist[i, 1] = -1;
                LoadingCount++;
            }


            // Clears every loop's play mode to 0 for the first 18 sample indices across 10
            // categories and 20 packs.
            for (int l = 0; l < 18; l++)
            {
                for (int ll = 0; ll < 10; ll++)
                {
                    for (int lll = 0; lll < 20; lll++)
                    {
                        wavMode[l, ll, lll] = 0;
                    }
                }
            }

            for (int sts = 0; sts <= 18; sts++)
            {
                for (int pack = 0; pack <= 2; pack++)
                {

                    WavLoaded[pack, sts] = false;
                }
            }


            string st;
            // Walks the six categories from the last index to the first. For each one it loads the
            // XACT wave bank and then the sound bank, both named after its folder, and advances
            // LoadingCount once before each.
            for (int g = 5; g >= 0; g--)
            {
                LoadingCount++;
                LoadingMessage = "Loading Samples: " + prettyname[g];
                st = foldername[g];
                wavBank[g] = new WaveBank(XACTengine, "C\\Audio\\" + st + ".xwb");
                LoadingCount++;
                LoadingMessage = "Loading Sample data: " + prettyname[g];
                sndBank[g] = new SoundBank(XACTengine, "C\\Audio\\" + st + ".xsb");

                for (int l = 0; l <= 19; l++)
                {
                    packActive[g, l] = false;
                }
            }


            // For each of the ten channels, it clears the selected pattern (-1 in both slots),
            // selects pack 0 and unmutes the channel.
            for (int loop = 0; loop <= 9; loop++)
            {
                currentPattern[loop, 0] = -1;
                currentPattern[loop, 1] = -1;
                currentPack[loop] = 0;

                channelMuted[loop] = false;

                // Creates a fresh block for all 300 song positions on this channel. Each block
                // gets four automation lanes that start and end at 0.76, and a trick value of 1
                // for each lane.
                for (int block = 0; block < 300; block++)
                {
                    MasterSong.Block[block, loop] = new SongData.BlockData();
                    for (int loop2 = 0; loop2 <= 3; loop2++)
                    {
                        MasterSong.Block[block, loop].Automation[loop2] = new SongData.AutomationDataClass();
                        MasterSong.Block[block, loop].Automation[loop2].start = 0.76f;
                        MasterSong.Block[block, loop].Automation[loop2].end = 0.76f;
                        MasterSong.Block[block, loop].trickData[loop2] = 1f;
                    }
                }
            }


            for (int ele = 0; ele <=6; ele++)
            {
                for (int ele2 = 0; ele2 <= 19; ele2++)
                {
                    WavImgWasBlur[ele, ele2] = 0;
                }
            }


            // Marks song blocks 0 to 255 on every channel as empty: no loop (-1), no pack (-1),
            // and slice 1. Blocks 256 to 299 keep the defaults from BlockData's constructor.
            for (int ele = 0; ele <= 9; ele++)
            {
                for (int ele2 = 0; ele2 <= 255; ele2++)
                {
                    MasterSong.Block[ele2, ele].loopNumber = -1;
                    MasterSong.Block[ele2, ele].sliceNumber = 1;
                    MasterSong.Block[ele2, ele].packNumber = -1;
                }
            }

            for (int l2 = 0; l2 <= 6; l2++)
            {
                for (int l = 0; l < 20; l++)
                {
                    WavImgLoaded[l2, l] = false;
                }
            }

            // Clearing the message and then setting AllLoaded signals that startup has finished.
            // The event hook and worker threads below are started only after that point.
            LoadingMessage = "";

            AllLoaded = true;


            // Subscribes the network helper's handler to session invite acceptance, so accepted
            // invites reach it once loading is done.
            NetworkSession.InviteAccepted += networkclass.InviteAcceptedEventHandler;


            // Starts the instant-audition and playback workers as separate threads. ServerPlayNow
            // creates these two threads again in the same way.
            auditionall = new Thread(new ThreadStart(AuditionInstantAll));
            auditionall.Start();
            playThread = new Thread(new ThreadStart(playThreadWorker));
            playThread.Start();
        }


        /// <summary>
        /// For each of the six categories, reads
        /// "&lt;StorageContainerTitleLocation&gt;/&lt;folder&gt;.txt" as records of four lines: the
        /// pack folder, the pack display name, the highest sound index, and a line that is read and
        /// ignored. Each record becomes the next pack index for that category. That pack is marked
        /// active, and its loop names are loaded at once through LoadSampleNames. The mi flag is
        /// passed on to control the per-loop loading messages.
        /// </summary>
        void LoadAllNames(bool mi)
        {
            for (int loop = 0; loop <= 5; loop++)
            {
                LoadingCount++;
                string path = "";
                path = Game1.StorageContainerTitleLocation;
#region cont
                string filepath = path;
                filepath = filepath + "/";
                filepath = filepath  + foldername[loop];

                filepath = filepath + ".txt";

                LoadingMessage = "Loading " + prettyname[loop];

                FileStream fstream = new FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                StreamReader sreader = new StreamReader(fstream);

                int wp = -1;

                // The loop assumes the file holds whole four-line records. A final record that is
                // missing its count line makes Convert.ToInt32 receive null, which yields 0.
                while (!sreader.EndOfStream)
                {
                    wp++;
                    packfolders[loop, wp] = sreader.ReadLine();
                    packnames[loop, wp] = sreader.ReadLine();
                    mxSounds[loop, wp] = Convert.ToInt32(sreader.ReadLine());
                    sreader.ReadLine();

                    packActive[loop, wp] = true;
                    // mxPack is updated before LoadSampleNames is called, because that method
                    // rejects any pack index above mxPack for the category.
                    mxPack[loop] = wp;

                    LoadSampleNames(loop, wp, mi);
                }

                // After the file is read, mxPack holds the index of the last pack read. For an
                // empty file it stays at -1, so LoadSampleNames will accept no pack for that
                // category.
                mxPack[loop] = wp;
                sreader.Close();
#endregion
            }

            LoadingMessage = "";
        }




        /// <summary>
        /// Copies each character into an int array as its UTF-16 code value. For example, "AB"
        /// gives {65, 66}. Array.CopyTo allows this widening from char to int.
        /// </summary>
        int[] stringToIntArray(string s)
        {
            char[] charArray = s.ToCharArray();
            int[] numArray = new int[charArray.Length];
            charArray.CopyTo(numArray, 0);
            return numArray;
        }

        /// <summary>
        /// Loads one pack's waveform image on demand. The asset name is
        /// "M\&lt;folder&gt;_&lt;packfolder&gt;", and the file check uses the same name under
        /// "WavImg/" with forward slashes and the ".xnb" extension. If the file exists, it loads
        /// the texture, extracts its height data, reloads the loop names without loading messages
        /// and marks the pack loaded. refreshSeq is set whether or not the image existed.
        /// </summary>
        void AddLoadRequest(int alrST, int alrPack)
        {
            int st = alrST;
            int st2 = alrPack;

            string thefileis = Convert.ToString(st) + ":" + Convert.ToString(st2);
            

            string filepath2;
            filepath2 = "";
            

            filepath2 = "M\\" + foldername[st] + "_" + packfolders[st,st2];

            if (System.IO.File.Exists(("WavImg/" + filepath2 + ".xnb").Replace('\\', '/')) == true)
            {
              wavImg[st, st2] = WavImg.Load<Texture2D>(filepath2);
              GetVisData(st, st2);
              LoadSampleNames(st, st2, false);
              WavLoaded[st, st2] = true;
            }

            refreshSeq = true;
        }

        /// <summary>
        /// Reads a pixel from a flattened row-major colour array. For example, with width 100,
        /// position (3, 2) is element 203. The height parameter is not used.
        /// </summary>
        Color getCol(Color[] colArray, int width, int height, int Xpos, int Ypos)
        {
            return colArray[Ypos * width + Xpos];
        }

        /// <summary>
        /// Converts the pack's waveform texture into one height per sampled column and stores the
        /// heights in wavImgData. The column count is (mxSounds + 1) * 512. For example, mxSounds 3
        /// gives 2048 columns, read every vures columns. Returns false, and leaves wavImgData
        /// unchanged, when no texture is loaded for the pack.
        /// </summary>
        bool GetVisData(int GVDst, int GVDpack)
        {
            Texture2D GVDPic = wavImg[GVDst, GVDpack];

            if (GVDPic != null)
            {
                Color[] GVDPix = new Color[GVDPic.Width * GVDPic.Height];
                int GVDhowmanysounds = ((mxSounds[GVDst, GVDpack] * 512) + 512);

                wavImgData[GVDst, GVDpack] = new int[GVDhowmanysounds / vures];

                GVDPic.GetData<Color>(GVDPix);

                for (int GVDloop = 0; GVDloop < GVDhowmanysounds; GVDloop += vures)
                {
                   int GVDpixel = GVDloop;
                   int GVDoffset = 0;

                   // The image stores a long waveform in two bands. Columns 4096 to 8191 are read
                   // from the band that starts 64 rows down, at column x - 4096.
                   if (GVDpixel > 4095)
                    {
                        GVDpixel -= 4096;
                        GVDoffset += 64;
                    }

                    int GVDheight2 = 31;

                    // Scans upward from row 31 while pixels are opaque, stopping at the first
                    // transparent pixel or at row 1. The result 31 - row therefore ranges from 0
                    // to 30. For example, if rows 31 to 20 are opaque and row 19 is clear, the
                    // stored height is 12.
                    for (; GVDPix[((GVDheight2 + GVDoffset) * GVDPic.Width) + GVDpixel].A > 0 && GVDheight2 > 1; GVDheight2--)
                    {
                    }

                    wavImgData[GVDst, GVDpack][GVDloop / vures] = 31 - GVDheight2;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads "C/Languages/&lt;name&gt;.txt" and stores each line, in order, as word 0, 1, 2 and
        /// so on of that language. If the file is missing, wordlist is left unchanged.
        /// </summary>
        void LoadLanguage(int langid)
        {
            string path = "C/Languages/" + languagelistarray[langid] + ".txt";

            if (System.IO.File.Exists(path) == true)
            {
                FileStream fstream = new FileStream(path, FileMode.Open, FileAccess.Read);
                StreamReader sreader = new StreamReader(fstream);

                string lanbuffer;

                int lanpos = -1;

                while (!sreader.EndOfStream)
                {
                    lanpos++;

                    lanbuffer = sreader.ReadLine();

                    wordlist[langid, lanpos] = lanbuffer;
                }
                sreader.Close();
            }
        }

        /// <summary>
        /// Reads one pack's loop list from "C/PackLoopNames/&lt;folder&gt;_&lt;packfolder&gt;.txt".
        /// Each line is one loop, numbered from 0. A line "name|mode" also stores the integer after
        /// the bar as that loop's play mode. A line without a bar sets only the name and leaves the
        /// mode as it was. Pack indices outside 0 to mxPack, or a negative category, do nothing.
        /// makeimgs only controls whether each name is shown as the loading message.
        /// </summary>
        void LoadSampleNames(int LSNst, int LSNpack, bool makeimgs)
        {
            if (LSNpack <= mxPack[LSNst] && LSNpack > -1 && LSNst > -1)
            {
                string path = "";
                    path = "C/PackLoopNames";

                path = path + "/" + foldername[LSNst] + "_" + packfolders[LSNst, LSNpack] + ".txt";

                FileStream fstream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                StreamReader sreader = new StreamReader(fstream);
                int sampnum = -1;
                string b;
                

                while (!sreader.EndOfStream)
                {
                   
                    sampnum++;

                    b = sreader.ReadLine();
                    // Advances the progress counter once per loop line, whichever of the calls is
                    // reading the file.
                    LoadingCount++;
                    if (!b.Contains("|"))
                    {
                        if (makeimgs)
                        {
                            LoadingMessage = "Loading Loop name: " + b;
                        }

                        wavName[sampnum, LSNst, LSNpack] = b;
                    }
                    else
                    {
                        wavName[sampnum, LSNst, LSNpack] = b.Split(Convert.ToChar("|"))[0];
                        if (makeimgs)
                        {
                            LoadingMessage = "Loading Loop name: " + b.Split(Convert.ToChar("|"))[0];
                        }
                        // Only the first two fields are used. For example, "Kick Roll|2" stores
                        // the name "Kick Roll" and mode 2, and any further "|" field is ignored.
                        wavMode[sampnum, LSNst, LSNpack] = Convert.ToInt32(b.Split(Convert.ToChar("|"))[1]);
                    }

                }

                sreader.Close();
                fstream.Close();


                wavNameLoaded[LSNst, LSNpack] = true;
            }
        }


        /// <summary>
        /// Maps a mixer channel index to its category index, following the channelname pairs: 0 and
        /// 1 give 0, 2 and 3 give 1, 4 and 5 give 2, 6 and 7 give 3, 8 gives 4, and 9 gives 5. Any
        /// other value returns -1.
        /// </summary>
        int getCtype(int typ)
        {
            int t = -1;
            if (typ == 0)
            {
                t = 0;
            }


            if (typ == 1)
            { t = 0; }

            if (typ == 2)
            {
                t = 1;
            }
            if (typ == 3)
            {
                t = 1;
            }


            if (typ == 4)
            {
                t = 2;
            }

            if (typ == 5)
            {
                t = 2;
            }


            if (typ == 6)
            {
                t = 3;
            }

            if (typ == 7)
            {
                t = 3;
            }

            if (typ == 8)
            {
                t = 4;
            }
            if (typ == 9)
            {
                t = 5;
            }
            return t;
        }


        static public void ThreadCurrentThreadSetProcessorAffinity(int core)
        {
            // Restricts the calling thread to the single hardware thread given. LoadImages calls
            // it with 3.
            System.Threading.Thread.CurrentThread.SetProcessorAffinity(new[] { core });
        }


        /// <summary>
        /// Builds a tone sequence from the fixed bit string and starts it playing without waiting.
        /// The instance is also kept in the shared static inst field.
        /// </summary>
        public static void playPing()
        {
            SoundEffectInstance inst = Game1.CreateBinaryInstance("001110010011100100111001010100110101010001000001010100100101010001111101010100000100100101001110010001110111110100111001001110010011100101000101010011100100010001111101");

        inst.Play();
        }

        /// <summary>
        /// After a 2.5-second delay, sends the current bit string as audio over and over until
        /// sentOk is true. If Morse_String differs from the fixed string, a message box with a
        /// "Sent Okay" button is shown first, with dataSent as its callback.
        /// </summary>
        public static void playMorse()
        {
            System.Threading.Thread.Sleep(2500);

            bool warmedUp;
            if (Morse_String != "001110010011100100111001010100110101010001000001010100100101010001111101010100000100100101001110010001110111110100111001001110010011100101000101010011100100010001111101")
            { Guide.BeginShowMessageBox("selbevex data send", "Waiting for valid data send", new List<string>() { "Sent Okay" }, 0, MessageBoxIcon.None, new AsyncCallback(dataSent), null); }

            sentOk = false;
            warmedUp = false;
            while (sentOk == false)
            {
                
                // The instance is rebuilt on every pass from GetBinary(false). The first pass only
                // builds it and does not play it, so real sending starts on the second pass.
                inst = CreateBinaryInstance(GetBinary(false));
                if (warmedUp == true)
                {
                    inst.Play();
                }
                System.Threading.Thread.Sleep(10);

                // Yields the thread in a tight loop until the current sequence finishes playing.
                // The one-second sleep below then puts a pause between repeats.
                while (inst.State == SoundState.Playing)
                {
                    System.Threading.Thread.Sleep(0);
                }
                // Matching the fixed string ends the loop by itself, but only after at least one
                // sequence has actually played. For any other string, the loop runs until sentOk
                // is set to true from another place.
                if (Morse_String == "001110010011100100111001010100110101010001000001010100100101010001111101010100000100100101001110010001110111110100111001001110010011100101000101010011100100010001111101")
                {
                    if (warmedUp == true)
                    {
                        sentOk = true;
                    }
                }
                warmedUp = true;

                System.Threading.Thread.Sleep(1000);


            }

            morsefinished = true;

            // Only a send of a string other than the fixed one, while in server mode, requests
            // song playback. It waits three seconds first and then raises serverPlaySong.
            if (Morse_String != "001110010011100100111001010100110101010001000001010100100101010001111101010100000100100101001110010001110111110100111001001110010011100101000101010011100100010001111101")
            {
                if (uberservermode == true)
                {
                    System.Threading.Thread.Sleep(3000);
                    serverPlaySong = true;
                }
            }
        }

        /// <summary>
        /// Reads the whole file under the content root into a byte array with a single Read call
        /// and returns the array.
        /// </summary>
        private byte[] LoadPCM(string filename)
        {
            FileStream fileStream = File.OpenRead(Content.RootDirectory + "/" + filename);
            byte[] buffer = new byte[fileStream.Length];
            fileStream.Read(buffer, 0, buffer.Length);
            fileStream.Close();
            return buffer;
        }
        /// <summary>
        /// Encodes each character of the string as Gap bytes of tone followed by Gap bytes of
        /// silence. The tone comes from the Binary0 table for '0' and from Binary1 for any other
        /// character, repeated cyclically. The buffer holds 2 * Gap bytes per character plus 4
        /// bytes that stay zero. For example, a two-character string gives 4 * Gap + 4 bytes.
        /// </summary>
        static SoundEffectInstance CreateBinaryInstance(string SendString)
        {
            string BinaryThisString = SendString;

            byte[] data = new byte[(Gap * 2 * BinaryThisString.Length) + 4];
            int localTotalBufferSize = -2;
            for (int loop = 0; loop < BinaryThisString.Length; loop++)
            {
                for (int loop2 = 0; loop2 < Gap; loop2 += 2)
                {
                    // The write index starts at -2 and moves by 2 before each use, so it advances
                    // one 16-bit sample at a time through the buffer from byte 0.
                    localTotalBufferSize += 2;
                    if (BinaryThisString.Substring(loop, 1) == "0")
                    {
                        data[localTotalBufferSize] = Binary0[loop2 % Binary0.Length];
                        data[localTotalBufferSize + 1] = Binary0[(loop2 + 1) % Binary0.Length];
                    }
                    else
                    {
                        data[localTotalBufferSize] = Binary1[loop2 % Binary1.Length];
                        data[localTotalBufferSize + 1] = Binary1[(loop2 + 1) % Binary1.Length];
                    }
                }
                for (int loop2 = 0; loop2 < Gap; loop2 += 2)
                {
                    localTotalBufferSize += 2;
                    data[localTotalBufferSize] = 0;
                    data[localTotalBufferSize + 1] = 0;
                }
            }

            // The bytes are played as 16-bit PCM at 48,000 Hz in stereo. The new instance is
            // stored in the shared static inst field as well as returned, so a later call replaces
            // the instance that field refers to.
            SoundEffect baseeffect = new SoundEffect(data, 48000, AudioChannels.Stereo);
          
            inst = baseeffect.CreateInstance();
            return inst;
        }

        /// <summary>
        /// Pins itself to hardware thread 3 and runs in the foreground. It stops the audition and
        /// playback threads, ignoring any exception from Abort, and forces a collection. It then
        /// waits 1,520 ms in 190 ms steps, plus one more second, before stepping through the
        /// string.
        /// </summary>
        public static void OldplayMorse()
        {
            System.Threading.Thread.CurrentThread.SetProcessorAffinity(new[] { 3 });
            System.Threading.Thread.CurrentThread.IsBackground = false;
            long fn = DateTime.UtcNow.Ticks;
            try
            {
                auditionall.Abort();
            }
            catch
            {
            }

            try
            {
                playThread.Abort();
            }
            catch
            { }
            GC.Collect();

            for (int loop = 0; loop < 2; loop++)
            {
                for (int loop2 = 0; loop2 < 2; loop2++)
                {
                    System.Threading.Thread.Sleep(190);
                }
                for (int loop2 = 0; loop2 < 2; loop2++)
                {
                    System.Threading.Thread.Sleep(190);
                }
            }

            System.Threading.Thread.Sleep(1000);

            // Advances one character per pass with a 190 ms sleep each time, because
            // Morse_Played_This_Char is reset to false at the end of every pass. A 20-character
            // string therefore takes about 3.8 seconds. Morse_play is cleared once the last
            // character is passed.
            while (Morse_Current_Char < Morse_String.Length)
            {
                string curChar = Morse_String.Substring(Morse_Current_Char, 1);


                if (Morse_Played_This_Char == false)
                {
                    System.Threading.Thread.Sleep(190);

                    Morse_Played_This_Char = true;

                }
                Morse_Counter = 0;
                Morse_Current_Char++;
                Morse_Played_This_Char = false;
                if (Morse_Current_Char >= Morse_String.Length)
                { Morse_play = false; }
            }
            morsefinished = true;

            // In server mode, waits one second and then raises serverPlaySong so that playback
            // starts.
            if (uberservermode == true)
            {
                System.Threading.Thread.Sleep(1000);
                serverPlaySong = true;
            }
        }

        /// <summary>
        /// Starts new audition and playback threads, clears the server request flag, moves the
        /// cursor and offset back to the start, turns off song looping and starts the song.
        /// </summary>
        public void ServerPlayNow()
        {
            auditionall = new Thread(new ThreadStart(AuditionInstantAll));
            auditionall.Start();
            playThread = new Thread(new ThreadStart(playThreadWorker));
            playThread.Start();
            serverPlaySong = false;
            cursX = 0;
            offset = 0;
            loopsong = false;
            playSong();
        }
    }
}
