/*
 * Declares the static state shared across the Game1 partial class: menu and display flags, the
 * current song folder, local and remote file-listing arrays, Morse playback counters, audio
 * settings, the master song and a copy buffer. Every field is static, so each value lives for the
 * whole process and all Game1 code sees the same copy, starting from the initializers here.
 */
#region usings
using System;
using System.IO.IsolatedStorage;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using MNCExtend;
#endregion

namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
		public static bool StartAsMenu = true;

		public static bool FastMenu = false;
		public static bool SmallMenu = false;

		public static bool secondTimeRound =false;

		/// <summary>
		/// Raw folder name paired with its display form on the next line; both start out naming the
		/// same demo folder.
		/// </summary>
		public static string currentDirectory = "DemoSongs";
        public static string currentDirectoryPretty = "Demo Songs";
        public static bool serverPlaySong = false;

		private static int pingCounter = 0;
		private static bool sentOk = false;

		/// <summary>
		/// Fixed at 50 flags, so any index from 50 up throws IndexOutOfRangeException.
		/// </summary>
		public static bool[] contextmenu_popup_dont_show = new bool[50];
		public static bool avoidpopups = true;
		
		/// <summary>
		/// Ten rows by 200 columns; indexes must stay below those bounds.
		/// </summary>
		public static string[,] wordlist = new string[10,200];
		private static int language = 0;
		public static bool MenuListIsValid = false;

        /// <summary>
        /// Evaluated once when the type initializes: true only on a host whose BitConverter reports
        /// big-endian byte order.
        /// </summary>
        private static bool bigEndian = !System.BitConverter.IsLittleEndian;

		private static float BinBoost = 1f;
		private static int Gap = 384;
		private static int cpeak =0;

		private static string microphoneStatus = string.Empty;

		public static bool uberservermode = false;
		public static bool uberservermodeallowed = false;

		public static bool linepop = true;

		private static SoundEffectInstance inst = null;

		public static bool rememberSong = true;
		public static string rememberFilename = "";

		private static float vlramp = 1f;
		public static bool ftpservermode = false;

		public static bool morsefinished = false;
		public static string Morse_String = "";
		public static bool Morse_play = false;
		public static bool Morse_Played_This_Char = false;
		public static int Morse_Current_Char = 0;
		public static int Morse_Counter = 0;

		public static int currentmode = 1;

		public static bool showloopnames = false;
		public static bool onlyShowActiveAutomation = true;
		public static bool timeReplacesNumbers = false;

		private static bool showloopsinvis = true;
		private static bool showtitleinvis = true;

		private static bool loopsong = true;

		public static int currentautoline = 0;
		
		public static int volumerampmode = 1;

		/// <summary>
		/// The five local listing arrays share a capacity of 1024, so an index valid in one is
		/// valid in all of them.
		/// </summary>
		public static string[] fileList = new string[1024];
		public static DateTime[] fileDates = new DateTime[1024];
		public static string[] fileListPretty = new string[1024];
		public static string[] fileListPrettyBlurb = new string[1024];
		public static int[] fileListSongLength = new int[1024];

		/// <summary>
		/// Remote listing arrays use the same 1024 capacity as the local ones.
		/// </summary>
		public static string[] RemotefileList = new string[1024];
		public static string[] RemotefileListPretty = new string[1024];
		public static string[] RemotefileListPrettyBlurb = new string[1024];

		/// <summary>
		/// Both counters start at -1, below any valid array index.
		/// </summary>
		public static int mxfiles = -1;
        public static int remotemxfiles = -1;

        public static bool prettylistvalid = false;

		public static string songblurb = "";

		public static bool crosshair = false;

		public static string settingsfilename = "setD1.sav";

		public static float mastervolume = 6;
		/// <summary>
		/// Eighteen entries, each starting as the default Color with all channels zero until set.
		/// </summary>
		public static Color[] autolinecolor = new Color[18];

		public static int padselected = 0;

		public static bool AuditionOnSelect = true;

		public static int rightEdge = 1360;

		/// <summary>
		/// Created at type initialization, so MasterSong and CopyBuffer start non-null.
		/// </summary>
		public static SongData MasterSong = new SongData();

		private static SongData CopyBuffer = new SongData();

		public static bool widescreen = true;
		public static bool quitGame = false;
    }
}
