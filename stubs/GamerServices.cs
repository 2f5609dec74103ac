// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in profiles, the Guide UI and the
// marketplace), which MonoGame lacks. There is no system UI here: the Guide is never visible, message boxes end at
// once with their focus button, the copy stays a trial copy unless a test sets Guide.SimulateTrialMode, and every
// pad has a local profile signed in to LIVE whose gamertag comes from the SELBEVEX_GAMERTAG environment variable
// (default "Player"). Game invites go through the loopback session stand-in in Net.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Net;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        // Only a test sets this; an unpaid copy runs as a trial.
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        // No purchase can be made here, so the copy stays in trial.
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            NetworkSession.SendInvite();
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return BeginShowMessageBox(title, text, buttons, focusButton, icon, callback, state);
        }

        static readonly List<MessageBoxResult> openBoxes = new List<MessageBoxResult>();

        /// <summary>
        /// There is no system UI here: the box is answered at once with its focus button, and its
        /// callback runs on the next GamerServicesComponent update, as it would after the player
        /// closed it.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            MessageBoxResult result = new MessageBoxResult(focusButton, state, callback);
            lock (openBoxes)
            {
                openBoxes.Add(result);
            }
            return result;
        }

        internal static void CloseMessageBoxes()
        {
            MessageBoxResult[] boxes;
            lock (openBoxes)
            {
                boxes = openBoxes.ToArray();
                openBoxes.Clear();
            }
            foreach (MessageBoxResult box in boxes)
            {
                if (box.Callback != null)
                {
                    box.Callback(box);
                }
            }
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }

        sealed class MessageBoxResult : IAsyncResult
        {
            public MessageBoxResult(int button, object state, AsyncCallback callback)
            {
                Button = button;
                AsyncState = state;
                Callback = callback;
            }

            public AsyncCallback Callback { get; }

            public int? Button { get; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(
            Enumerable.Range(0, 4).Select(i => new SignedInGamer((PlayerIndex)i, DefaultGamertag())).ToList());

        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        static string DefaultGamertag()
        {
            string tag = Environment.GetEnvironmentVariable("SELBEVEX_GAMERTAG");
            return string.IsNullOrEmpty(tag) ? "Player" : tag;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers) : base(gamers)
        {
        }
    }

    public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers)
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return this[(int)index]; }
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex index, string gamertag)
        {
            PlayerIndex = index;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowOnlineSessions
        {
            get { return true; }
        }

        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    // Pumps the stand-ins once a frame: runs the callbacks of answered message boxes and hands game
    // invites left by other running copies to NetworkSession.
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.CloseMessageBoxes();
            NetworkSession.AcceptInvites();
            base.Update(gameTime);
        }
    }
}
