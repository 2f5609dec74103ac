/*
 * Holds the main game object's fields and a few helpers for the rest of the game class. The
 * constructor creates the graphics device manager, registers a shared save device as a game
 * component and wires its events: a selected device calls DoLoadSettings, and a cancelled selector
 * or a disconnected device is answered with Force. The fields set start values for menu, on-screen
 * keyboard, sequencer, automation, audio, network and texture state. CreatePixelTexture fills a
 * 2x2 render target with white and keeps it in pixel. FileExists scans the first mxfiles entries
 * of fileList, and Translate looks up a localized string by a 1-based word number, falling back to
 * row 0 of wordlist.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.IsolatedStorage;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

using System.Runtime.InteropServices;
using EZStorage;
using MNCExtend.textureStor;

namespace selbevex {
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		string build = "1.81 31072011 1811";
		/// <summary>
		/// Constant key strings kept as fields so every use spells them the same way.
		/// </summary>
		const string cVOLUME = "Volume";
		const string cPITCH = "Pitch";

		
		
		string creditsText = "";

		/// <summary>
		/// Maps a string key to a source rectangle; it starts empty, and a lookup of a missing key
		/// throws KeyNotFoundException unless TryGetValue is used.
		/// </summary>
		Dictionary<string, Rectangle> spriteSourceRectangles = new Dictionary<string, Rectangle>();

        const int maxGamers = 16;
        const int maxLocalGamers = 4;

        /// <summary>
        /// Static, so the microphone and its sample buffer are shared by every instance and by
        /// static code, not held per game object.
        /// </summary>
        static Microphone activeMicrophone;
		static byte[] micSamples;

		static byte[] Binary0;
		static byte[] Binary1;



		short selectedAutomationPreset = 99;
		short selectedAutomationTrick = 99;


		string guifolder = "";
		int scalefactor = 1;

		bool HighDetail = false;
		bool hidefoption = false;
		
		static string StorageContainerTitleLocation = "";

		/** settings save 27 01 2011 rollout **/
		bool alreadyloadedsettingsonce = false;
		/// <summary>
		/// Public and static so static code can reach the save device; the constructor points it at
		/// the same SharedSaveDevice instance stored in sharedSaveDevice.
		/// </summary>
		public static EZStorage.ISaveDevice saveDevice;
		EZStorage.SharedSaveDevice sharedSaveDevice;
		
		/** 3D **/
		private BasicEffect effect;
		private VertexPositionColor[] vertices;
		private VertexDeclaration vertexDeclaration;

		private Matrix viewMatrix;
		private Matrix projectionMatrix;
		private Matrix worldMatrix;
		private float angle = 0.0f;		
		Effect fxfun;

		Effect fxfun2;


		/// <summary>
		/// Thirty entries that hold each index from 0 to 29 exactly once, the same count as
		/// tricknames and trickIMG.
		/// </summary>
		int [] trickOrder = new int[]{0,1,2,3,6,9,10,12,14,4,11,13,8,15,21,18,22,16,5,20,23,24,25,26,27,28,7,29,19,17};
		/** end 3D **/

		Texture2D fxtexture;

		bool FORCEfixfilename = false;

		Vector2 VideoPos = new Vector2(0, 0);
		/// <summary>
		/// The destination and current positions start at different negative values, (-1,-1) and
		/// (-2,-2), so neither equals the other or the (0,0) start position at first.
		/// </summary>
		Vector2 VideoPosDest = new Vector2(-1, -1);

		Vector2 currentVideoPos = new Vector2(-2, -2);

		Vector2 BOTVideoPos = new Vector2(0, 0);
		Vector2 BOTVideoPosDest = new Vector2(-1, -1);

		Vector2 BOTcurrentVideoPos = new Vector2(-2, -2);
		
		/// <summary>
		/// Two-dimensional buffer with no size until it is assigned; it is null until then.
		/// </summary>
		float[,] NewAutomationCopyBuffer;
		
		bool kb_button_up = false;
		bool kb_button_down = false;
		bool kb_button_left = false;
		bool kb_button_right = false;
		
		Texture2D dot = null;


		int OSKscrolloffset = 8;
		bool kb_button_backspace = false;
		bool kb_button_enter = false;
		
		/// <summary>
		/// Twelve slots each, the same count as currentlyPlaying, currentPack and the first
		/// dimension of currentPattern.
		/// </summary>
		float[] xfadeOverRide = new float[12];
		float[] rotaryOverRide = new float[12];

		float currentvideoalpha = 0;
		float destvideoalpha = 0;
		
		bool isAuditioning = false;

		bool forceLoadNames = false;

		AvailableNetworkSessionCollection servers = null;

		TextureUnit contextmenu_popup_header_image;
		TextureUnit contextmenu_popup_body_image;

		/// <summary>
		/// Fifty flags, all false at start, one per popup slot, for the current run only.
		/// </summary>
		bool[] contextmenu_popup_have_seen_this_session = new bool[50];
		
		bool editreentry = true;
		int editreentrycounter = 0;
		bool hasreleasedsinceentry = false;
		bool fireAudition = false;
		bool drawing = false;

		float fadespeed = 0.03f;

		float gridfade = 0;
		float gridfadedestination = 0;
		bool drawhold = false;
		
		int numberoffingers = 0;
		int prevnof = 0;

		/// <summary>
		/// Six two-letter codes in one comma-separated string; languagelistarray has no value until
		/// it is assigned.
		/// </summary>
		string languagelist = "en,fr,de,es,ja,it";
		string[] languagelistarray;
		
		bool fullscreenvideo;

		public static Thread playThread;
		bool playThreadStarted;

		/// <summary>
		/// Both pad states are read from player one while the field initializers run, so at start
		/// the current and previous states are the same.
		/// </summary>
		GamePadState djheropadstate = GamePad.GetState(PlayerIndex.One);
		GamePadState djheroprevpadstate = GamePad.GetState(PlayerIndex.One);

		int djhpadselected = 0;

		int perfDistance = 2;
		int channelSOLO = -1;

		short fmsp = 0;
		
		int AHoldUpCount = 0;
		int AHoldDownCount = 0;
		int AHoldRightCount = 0;
		int AHoldLeftCount = 0;
		long tmptimer = 0;
		
		public static Thread auditionall;
		bool faveonly = false;
		
		bool listsorted = false;
		
		float currentRotary = 0;
		float previousRotart = 0;
		float calcRotary = 0;
		float prevcalcRotary = 0;
		
		bool analogblipup = false;
		bool analogblipdown = false;
		bool analogblipleft = false;
		bool analogblipright = false;
		
		bool perfMode = false;
		bool loopAuditions = false;
		bool playMode;
		
		int perfPosition = 0;

        int REQperfDistance = 2;
        int REQperfPosition = 0;
	
		int throbbercount = 0;
		int throbberimg = 0;
		
		bool attemptingtoload = false;
		
		float PeakVolume = 0;
		int textEntryPos = 0;
		float tweakoffset = 0;
		int textEntryScrollOffset = 0;
		float tweakoffsettarget = 0;

		int previousoffset = 0;

		string textEntry = "";
		string PreviousKeys = "";
		
		
		bool getfrigginposition = false;
		bool inSaveModexxx;
		int postloadedcounter = 0;
		
		
		bool loadingfilelist = false;

		string statusbar = "";

		float blink = 0.5f;
		float blinkdir = 0.03f;

		bool grid = false;

		bool refreshSeq = true;

		bool automationshowtricks = false;
		bool automationshowpresets = false;
		bool FIREplay;

		string kb_inkey_string = "";
		
		public static string ec_userid;
		public static string ec_authcode;

		bool sendsongonload = false;

		int aiaepackg;
		int aiaesampletypeg = 0;
		int aiaepatterng = 0;
		
		bool uberprettylistvalid = false;
		bool perfmodejustchangedsettings = false;
		
		int currentlyplayingposition = 0;
		int contextmenuoffset = 0;
		
		long msecsFirst = 0;

		Texture2D videoimg;

		bool showOSK = false;
		bool stopaudition = false;

		int GR_Save_CMD = 0;
		int GR_Cancel_CMD = 0;

		int seqDrawCounter;
		MenuAction GRP_Save_CMD;
		MenuAction GRP_Cancel_CMD;
		MenuAction BackOrBAction;
		int BackOrBArd;
		bool videokicked;
		bool GR_KB_Enabled;
		int yhold;
		int xhold;
		int DirtyAutoCount;
		int ahold;
		int bhold;
		int lbhold;
		int rbhold;

		string TheButtonThatCausedTheMenuToOpen = "";

		/// <summary>
		/// A 14-row, 5-column grid of key labels: the first twelve rows hold digits, symbols,
		/// capital letters in threes and a lower-case letter each, and the last two rows hold the
		/// named keys such as Alpha, Accents, Space and Save.
		/// </summary>
		string[,] kb_buttons = new string[,] {
			{"1", "A", "B", "C", "a"},
			{"2", "D", "E", "F", "b"},
			{"3", "G", "H", "I", "c"},
			{"4", "J", "K", "L", "d"},
			{"5", "M", "N", "O", "e"},
			{"6", "P", "Q", "R", "f"},
			{"7", "S", "T", "U", "g"},
			{"8", "V", "W", "X", "h"},
			{"9", "Y", "Z", "_", "i"},
			{"!", "#", "$", "&", "j"},
			{"%", "'", "(", ")", "k"},
			{"+", "-", "<", ">", "l"},
			{"Alpha", "0", "Accents", "Space", "Save"},
			{"Symbol", "Alpha", "Accents", "Space", "Save"}
		};

		string popuptext = "";
		string kb_current_char = "";

		TextureUnit kb_on, kb_off;
		bool capsLock;
		bool ignoreFirstPlay = false;
		bool bwasheld = false;
		bool xwasheld = false;










		KeyboardState newState;
		KeyboardState oldState;




		Texture2D onepixel;
		Texture2D pixel;
		Texture2D onetwopixel;

		Texture2D creditsmask;




		TextureUnit newmenumask;
		TextureUnit infobar;
		TextureUnit infobar2;
		TextureUnit infobar3;
		TextureUnit visinfobar;
		Texture2D credits;

		bool creditsmode;
		int CreditsModePosition;
		bool creditsGFXLoaded;

		int kb_Xpos;
		int kb_Ypos;

		bool kb_caps = false;
		int kb_mode = 0;

		TextureUnit kb_alpha_LOWER, kb_alpha_UPPER;		
		TextureUnit kb_accent_LOWER, kb_accent_UPPER;
		TextureUnit kb_sym;

		TextureUnit kb_alpha_LOWER_pressed, kb_alpha_UPPER_pressed;		
		TextureUnit kb_accent_LOWER_pressed, kb_accent_UPPER_pressed;
		TextureUnit kb_sym_pressed;

        int crscount = 0;

        static Network networkclass;
		
		long aclicktime = 0;
		long bclicktime = 0;
		long xclicktime = 0;
		long yclicktime = 0;

		long aclicktimeprev = 0;
		long bclicktimeprev = 0;
		long xclicktimeprev = 0;
		long yclicktimeprev = 0;

		bool UberServerOnline = false;
		bool UberServerHeld = false;
		int uberserveronlinecount = 0;

		int dummyoffset = 0;
		
		bool lbheld = false;
		bool rbheld = false;
		bool yheld = false;
		bool xheld = false;
		bool	aheld = false;
		bool	bheld = false;

		bool fastscroll = false;
		
		float vib = 0;

		bool settingsloaded = false;
		
		TextureUnit mask;
		TextureUnit mask2;

		float MenuPixelOffset = 0;
		float MenuPixelOffsetTarget = 0;

		bool gettingblurb = false;
		int lsicount = 0;
		bool lbholding = false;
		bool rbholding = false;
		bool yholding = false;
		bool xholding = false;
		bool aholding = false;
		bool	bholding = false;

		bool fixfilename = false;
		int currentlyselectedfile = 0;
		
		TextureUnit trialadvert;
		TextureUnit ytopurchase;

		bool anchorOnRight = false;
		bool anchorOnBottom = false;

		int contextmenu_x;
		bool contextmenu_popup = false;
		int contextmenu_number;
		int contextmenu_y;

		int zunePanX = 0;
		int zunePanY = 0;
		
		int contextanchor;

		GamePadState currentState, previousGamePadState;
		
		int selectedfilenum = 0;

		bool justEnteredFile = false;

		bool AllLoaded = false;

		//assets

		TextureUnit xmb_arrow_down;
		TextureUnit xmb_left_button, xmb_right_button;
		TextureUnit xmb_pack_box;
		TextureUnit xmb_slice_glow, xmb_slice_glow_wcover;
		TextureUnit padicon, djheroicon;
		TextureUnit companylogo;


		TextureUnit oosmask;

	
		TextureUnit gridPattern;
		TextureUnit gridPattern2;

		TextureUnit megaicon;
		TextureUnit cpmask, acpmask, dacpmask;
		TextureUnit LoopNameBG, LoopNameBG2, LoopNameBGshadow, cmmask;
		TextureUnit iconvs, ClmImage;
		TextureUnit disk;
		
		TextureUnit menuSelected, menuSelectedSmall, menuUnselected;

		TextureUnit filemenuScrollUp;
		TextureUnit filemenuScrollDown;
		TextureUnit filemenuSelected;
		TextureUnit filemenuUnselected;

		TextureUnit filemenubodybg;

		TextureUnit mSprite;
		TextureUnit cursor;

		SpriteFont textule;
		SpriteFont TextEntryFont;
		SpriteFont sbfont;
		SpriteFont esfont;
		SpriteFont largeText;
		SpriteFont uberlargeText;
		int esfontheight;
		SpriteFont superuberlargeText;
		SpriteFont smallerText;

		
		TextureUnit logo;

		int ctype;

		long newsystemBaseTimer = 0;
		long tapBpmPrev = 0;
		int tapBpmArrayPointer = 0;
		/// <summary>
		/// Room for eight timer values, all zero at start.
		/// </summary>
		long[] tapBpm = new long[8];
		// Timers
		int viscounter = 0;
		int viscounter2 = 0;

		int recattempt = 0;

		bool IsRec;
		bool IsSend;

		string liveMSG = "";

		float newsystemTimer = 0;
		float newsystemTimerWithLatency = 0;


		int newsystemCurrentPos = 0;
		int newsystemCurrentPosWithLatency = 0;
		int newsystemPreviousPos = 0;
		int newsystemAutoPos = 0;
		int newsystemAutoPosPrev = 0;
		float newsystemAutoOffset = 0;

        long sendTimer = 0;
        long basetimer = 0;
		long actualbasetimer = 0;
		float timer = 0;


		// SEQUENCING

		int cursX = 0;
		int cursY = 0;
		int AutomationCursX;

		int preplayOffsetX = -1;
		int preplayCursX = -1;

		int prevXVU = -1;
		int vures = 1;
		/// <summary>
		/// Holds 128 values, all zero at start.
		/// </summary>
		int[] VUArray = new int[128];
		int VUAPOINTER;

		RenderTarget2D visBuffer0;
		RenderTarget2D visBuffer1;
		Texture2D visBuffer2;
		Texture2D visBuffer3;

		RenderTarget2D seqbuffer;
		Texture2D seqtexture;

		byte[] data;

		float globalVU = 0;

		Texture2D tmpWavImg;

		/// <summary>
		/// The texture grid, its loaded flags, its data and the wave flags use different
		/// first-dimension sizes (9, 6 and 7), so an index valid in one is not always valid in
		/// another.
		/// </summary>
		Texture2D[,] wavImg = new Texture2D[9, 20];
		bool[,] WavImgLoaded = new bool[9, 20];
		int[,][] wavImgData = new int[6, 20][];
		bool[,] WavLoaded = new bool[7, 21];

		string[,,] wavName = new string[18, 10, 20];
		int[,,] wavMode = new int[18, 10, 20];
		bool[,] wavNameLoaded = new bool[10, 20];
		string[] foldername = new string[6];
		string[] prettyname = new string[9];
		string[,] AudioNames = new string[18, 10];
		string[] channelname = new string[10];
		bool[] channelMuted = new bool[10];

		float[] CurrentAutomationChannelVolume = new float[10];
		/// <summary>
		/// Per-channel data for ten channels with 2096 steps, with two floats per step for
		/// automation and one for tricks.
		/// </summary>
		float[,,] CPautomationData = new float[10, 2096, 2];
		float[,] CPtrickData = new float[10, 2096];
		/// <summary>
		/// Three-dimensional integer grid of 514 by 12 by 3; each entry starts at zero.
		/// </summary>
		int[,,] cpData = new int[514, 12, 3];
		int[,] mxSounds = new int[12, 20];
		int[,] currentPattern = new int[12, 2];
		int[] mxPack = new int[6];
		int[] currentPack = new int[12];

		string[,] packnames = new string[6, 20];
		string[,] packfolders = new string[6, 20];
		bool[,] packActive = new bool[7, 21];

		/// <summary>
		/// Twelve cue slots for the current sound and twelve for the previous one; all are null
		/// until assigned.
		/// </summary>
		Cue[] currentlyPlaying = new Cue[12];
		Cue[] previouslyPlaying = new Cue[12];
		Cue currentlyPlayingAudition;


		

		// New Gfx
		Texture2D inserttoggles;
		Texture2D inserttoggles2;

		TextureUnit endMarker;
		TextureUnit loopStartMarker;
		TextureUnit loopEndMarker;
		TextureUnit textEditor;

		TextureUnit AutomationCursor;
		TextureUnit AutomationStartMarker;
		TextureUnit AutomationEndMarker;

		TextureUnit perf_base;
		TextureUnit gradient;
		TextureUnit xfader_base;
		TextureUnit xfader_button;
		int copyStartX;
		int copyStartY;
		int copyEndX;
		int copyEndY;

		


		float aspect;

		int gfxwidth;
		int gfxheight;

		/// <summary>
		/// Opaque white reduced to 97 percent alpha, usable as a tint that keeps colors but lets a
		/// little show through.
		/// </summary>
		Microsoft.Xna.Framework.Color ohninesevenalpha = new Microsoft.Xna.Framework.Color(1f, 1f, 1f, 0.97f);
		
		int offset = 0;

		bool squiglyline = false;
		TextureUnit volume_wheel, volume_notch, volume_glow;

		int currentMenuPos = 0;
		int currentcmMenuPos = 0;

		bool contextdisplay;
		byte contextalpha = 0;


		/// <summary>
		/// One pitch and one volume value for each of ten channels, all zero at start.
		/// </summary>
		float[] Pitch = new float[10];
		float[] Volume = new float[10];

		int checkstorage = 0;
		bool storageok = false;
		bool currentsavingsettings = false;
		
		int changegfxctr = 0;

		int mxmenucontext;
		int MaxMenuItems;
		TextureUnit contextmenu_unselected;
		TextureUnit contextmenu_selected;
		TextureUnit contextmenu_scrollup;
		TextureUnit contextmenu_scrolldown;
		TextureUnit contextmenu_border;
		TextureUnit popupmenu_border;
		TextureUnit contextmenu_shadow;
		TextureUnit popupmenu_shadow;
		TextureUnit[] contextmenu_anchor = new TextureUnit[4];

		/// <summary>
		/// Parallel arrays of 1023 entries: the text, arrow flag, checkbox state, action, argument
		/// and sub-text of one menu item share the same index.
		/// </summary>
		string[] menuText = new string[1023];
		int[] menuArrowClause = new int[1023];
		short[] menuCheckBox = new short[1023];
		MenuAction[] MenuFunction = new MenuAction[1023];
		short[] menuArg = new short[1023];
		string[] menuSubText = new string[1023];

		/// <summary>
		/// The same parallel layout for the context menu, with an image per item as well; entries
		/// with the same index describe one item.
		/// </summary>
		TextureUnit[] contextmenuImg = new TextureUnit[1023];
		string[] contextmenuText = new string[1023];
		int[] contextmenuArrowClause = new int[1023];
		MenuAction[] ContextMenuFunction = new MenuAction[1023];
		short[] contextmenuArg = new short[1023];
		string[] contextmenuSubText = new string[1023];


		Vector2 prevlinePoint2 = new Vector2(0, 0);

		string tutfilename;

        int playmodestartpos = 0;
        int LLwritepos = 0;

        float maxlineheight = 48;

        /// <summary>
        /// File names, dates and song lengths share 1024-entry arrays, so one index refers to the
        /// same file in each.
        /// </summary>
        string[] fileSort = new string[1024];
        DateTime[] RemotefileDates = new DateTime[1024];
        string[] RemotefileSort = new string[1024];

        int sortType = 0;

        int[] RemotefileListSongLength = new int[1024];

		int fileoffset = 0;
		int scrolloffset = 8;
		int filelistoffsetremember = 0;
		int filelistpositionremember = 0;
		bool alreadyaskedfordemo = false;

		int menuItemCount;

		string demosongstore = "";

		string timeText = "";
		string pctimeText = "";
		string paddingsongsecs = "";
		string paddingpossecs = "";
		string renamefileorigname = "";

		float zuneZoom = 0.5f;

		TextureUnit menuBG;

		int previousmode = 1;

		string menutitle = "";

		short NMSpreviousmenu = 1;
		short NMScurrentmenu = 1;

		int mpos =-1;
		
		string reallyOverWriteFileName = "";
		
		int mxloadingcount = 226;

		int AFFIN_PLAYCORE = 3;
		int AFFIN_NETWORK = 1;
		
		int AFFIN_SAVEGAME = 1;
		int AFFIN_LOADGAME = 1;
		
		int AFFIN_BUFFER = 5;

		string version = "Update 1.51";
		int PrevLoadingCount = 0;
		int LoadingCount = 0;
		string LoadingMessage = "";

		byte mvta = 255;

		int analogCursX = 0;
		int analogCursY = 0;

		bool showpacknums = false;

		bool[,] WavVisLoaded = new bool[9, 20];
		bool[,] WavImgNeeded = new bool[9, 20];
		bool[,] WavNeeded = new bool[9, 20];

		TextureUnit[] throbber = new TextureUnit[10];

		int[,] loadlist = new int[16, 2];

		bool purchaseRequested = false;

		SoundEffect unlockSound;
		
		int unlockPackType;
		int unlockPackNum;
		
		byte[,] WavImgWasBlur = new byte[9, 20];
		
		string unlocktxt1 = "";
		string unlocktxt2 = "";
		
		TextureUnit image_slider, image_slider_curs;
		
		int unlockcounter;
		
		int bufferingprogress = 0;

		int demotimelimit = 450;
		
		int justloadedcounter = 0;

		bool inPlayCore = false;
		bool ifJmpfwd = false;

		int gsc = 0;


		bool insavemode;

		int AM_bufferlength = -1;
		/// <summary>
		/// 2049 rows of two floats each for automation and trick values, separate from the
		/// 2096-step per-channel arrays.
		/// </summary>
		float[,] AM_automationCP = new float[2049, 2];
		float[,] AM_trickCP = new float[2049, 2];

		TextureUnit volsign;
		TextureUnit volsign_oobleft;
		TextureUnit volsign_oobright;

		string[] tricknames = new string[30];
		TextureUnit[] trickIMG = new TextureUnit[30];
		bool doingbuffer = false;
		string deletefilename = "";

		int currentTutorial = 2;

		int tutorialStepCount;
		long tutorialCurrentTime;
		long tutorialStartTime;
		bool tutorialInProgress;

		string[] presetName = new string[17];
		string[] trickName = new string[13];

		bool toggleYmenu = true;

		string GotFromXboxLive = "";
		string Loadfilename = "";

		int autodisplaycounter;

		int visRed = 128;
		int visGreen = 4;
		int visBlue = 96;
		int visRedDir = 3;
		int visGreenDir = 2;
		int visBlueDir = 1;

		Song tutorialVoice;
		Song creditsmusic;

		long tutorialTarget = 0;

		TextureUnit tutorialPNG;
		
		TextureUnit menuarrows;

		TextureUnit checkboxon;
		TextureUnit checkboxoff;

		float postimeinsecs, timeinsecs;
		int posmins, possecs, songmins, songsecs;

		SoundEffect click;
		SoundEffect click2;

		SoundEffect psssh;
		SoundEffect snip;
		SoundEffect swishleft;
		SoundEffect swishright;

		SoundEffect wooshin;

		Random RandomClass = new Random();

		TextureUnit blankpackimg;
		TextureUnit allpackimg;

		PacketWriter packetWriter = new PacketWriter();
		PacketReader packetReader = new PacketReader();

		/// <summary>
		/// A content manager per pack type and pack slot, null until created.
		/// </summary>
		ContentManager[,] WavCM = new ContentManager[7, 20];

		/// <summary>
		/// Seven sound banks and seven wave banks, one pair per index.
		/// </summary>
		SoundBank[] sndBank = new SoundBank[7];
		WaveBank[] wavBank = new WaveBank[7];
		
		string overrideMsg = "";
		int overrideMsgcount;
		bool changeGFXmode = false;

		int YMENUpattern = 0;
		int YMENUbar = 0;
		int YMENUtype = 0;
		int YMENUpack = 0;
		bool YMenuOn = false;

		int XbuttonHeldCount = 0;

		bool automationmode = false;

		int AutomationStartPos = -1;
		int AutomationEndPos = -1;
		float AutomationStartValue = 0;
		float AutomationEndValue = 0;
		int AutomationChannel = 0;

		int currentAutoAutomationMode = 0;
		int currentTrickAutomationMode = 0;

		float rotfactor = 1.0f;
		float zoomfactor = 1.0f;

		bool insertMenuMadChanges = false;

		byte blurFactor = 10;	
		byte blurFactor2;	

		/// XNA 4.0 changes 18.3.11
		MNCExtend.ExtendedContentManager contentManager;
		MNCExtend.ExtendedContentManager WavImg;

		Microsoft.Xna.Framework.Content.ContentManager CreditsCPL;

		AudioEngine XACTengine;
		RenderTarget2D colorBuffer;

		float cvol = 0f;



		TextureUnit mnsVStha;
		TextureUnit livesend;
		
		TextureUnit FileDialogueTop;
		TextureUnit FileDialogueBottom;
		TextureUnit MenuDialogueTop;
		TextureUnit MenuDialogueTopOptions;
		TextureUnit MenuDialogueTopTutorials;
		TextureUnit MenuDialogueBottom;
		TextureUnit Dialogue;
		TextureUnit DialogueProgress;

		int loadingiconcount = 0;

		bool copyBufferFilled = false;

		int deletecount = 0;
		bool currentlyLoading = false;
		bool currentlybuffering = false;

		int showLines = 0;

		bool SaveMode = false;
		bool quitmode = false;

		bool loadingSettings = false;

		int playCycle = 0;

		NetworkSession netsesh = null;

		int	peopleinsesh = 0;
		
		bool IamTehOneSendingTehSong = false;

		GameTime gTime;

		bool menuDisplay = false;

		SignedInGamer currentGamer = null;
		SignedInGamer previousGamer = null;

		GraphicsDeviceManager graphics;
		
		SpriteBatch COREspriteBatch;
		MNCExtend.ExtendedSpriteBatch spriteBatch;
		
		SpriteBatch FxSpriteBatch;

		/// <summary>
		/// Builds the graphics device manager and sets up storage before the game starts. The
		/// manager must be created in the constructor so the device exists when the game runs. The
		/// save device is added to Components so the game updates it with each frame.
		/// </summary>
		public Game1()
		{
			graphics = new GraphicsDeviceManager(this);
            DisplayMode DisplayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

			// Only three languages are passed to the storage library, fewer than the six codes in
			// languagelist.
			EZStorage.EZStorageSettings.SetSupportedLanguages(

				new EZStorage.Language[] {
					EZStorage.Language.English,
					EZStorage.Language.French,
					EZStorage.Language.Spanish
			} );

			sharedSaveDevice = new EZStorage.SharedSaveDevice();
			Components.Add(sharedSaveDevice);

			/* in xna ver4 we request a save, the answer comes via an event, e.g. you could use an anonymous delegate */
			sharedSaveDevice.DeviceSelected += delegate(object sender, EventArgs e)
			{
				/* this is your save callback delegate */
				DoLoadSettings();
			};

			// Both handlers answer with SaveDeviceEventResponse.Force, so neither a cancelled
			// choice nor a lost device is accepted as a final answer; the library decides what
			// Force does next.
			sharedSaveDevice.DeviceSelectorCanceled += delegate(object s, SaveDeviceEventArgs e)
			{
				e.Response = SaveDeviceEventResponse.Force;
			};

			sharedSaveDevice.DeviceDisconnected += delegate(object s, SaveDeviceEventArgs e)
			{
				e.Response = SaveDeviceEventResponse.Force;
			};

			// Stores the same device in the static field so static code uses this instance.
			saveDevice = sharedSaveDevice;

		
			// Content is loaded relative to a folder named C under the game's directory.
			Content.RootDirectory = "C";
		}

		/// <summary>
		/// Needs a created graphics device, so it can run only once graphics.GraphicsDevice exists.
		/// A render target is used because RenderTarget2D derives from Texture2D, so it can be
		/// drawn like any texture once filled.
		/// </summary>
		public void CreatePixelTexture()
		{
			int width = 2;
			int height = 2;



			GraphicsDevice graphicsDevice = graphics.GraphicsDevice;
				
			// PreserveContents keeps the white fill after the target is unbound; with
			// DiscardContents the fill could be lost when the back buffer is set again.
			RenderTarget2D RenderTarget = new RenderTarget2D
                (
					graphicsDevice,
					width,
					height,
					false,
                    graphicsDevice.PresentationParameters.BackBufferFormat, 
                    graphicsDevice.PresentationParameters.DepthStencilFormat, 
                    graphicsDevice.PresentationParameters.MultiSampleCount, 
					RenderTargetUsage.PreserveContents
					);
		
			graphicsDevice.PresentationParameters.PresentationInterval = PresentInterval.Two;		
			// The new target is cleared to white, then the back buffer is set again.
			graphicsDevice.SetRenderTarget(RenderTarget);
			graphicsDevice.Clear(Color.White);
			// Setting the target to null restores the back buffer, so later drawing goes to the
			// screen and not into this texture.
			graphicsDevice.SetRenderTarget(null);
		
			// pixel points at the 2x2 white render target.
			pixel = RenderTarget;
	
		}


		/// <summary>
		/// Dividing 50 by the zero local throws DivideByZeroException at run time, so the method
		/// never returns normally.
		/// </summary>
		void CrashMe(int dummy)
		{
			int ffffff = 0;
			int dddddd = 50;
			int adfd = dddddd / ffffff;
		}


		/// <summary>
		/// Compares with ordinal, case-sensitive string equality and keeps scanning after a match,
		/// so the cost is always mxfiles comparisons. With mxfiles at zero it returns false. For
		/// example, a name held at index 3 of five entries gives true after all five checks.
		/// </summary>
		private bool FileExists(string thefilename)
		{
			bool toret = false;
			for (int i = 0; i < mxfiles; i++)
			{
				if (fileList[i] == thefilename)
				{
					toret = true;
				}
			}
			return toret;
		}


		/// <summary>
		/// wrd is 1-based, so word 5 reads column 4. The method is static, so wordlist and language
		/// must be static too.
		/// </summary>
		public static string Translate(int wrd)
		{
			// A null entry becomes an empty string, so the check below handles both null and empty
			// the same way.
			string toret = wordlist[language, wrd - 1] ?? "";
			// Adding "-" and comparing to "-" is true only when toret is empty, so only a missing
			// entry triggers the fallback to row 0; the fallback may itself be empty.
			if (toret + "-" == "-")
       		{
				toret = wordlist[0, wrd - 1] ?? "";
			}
			// Every "ɮ" marker in the stored text becomes a "\n\r" pair, so one table entry can
			// hold several lines.
			return toret.Replace("ɮ", "\n\r");
		}



	}
}
