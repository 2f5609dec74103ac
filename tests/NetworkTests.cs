/*
 * Drives the game's networking end to end. Each fact pairs the running Game1, reached through
 * GameHost, with extra Network objects or bare NetworkSession peers created in the test process,
 * found by session property 0: 1 for file servers and 3 for the relay. Most facts turn
 * Guide.SimulateTrialMode off to pass trial checks and restore the game, the trial flag and shared
 * statics in a finally block, since every fact shares one game. Packets are int message ids, some
 * followed by data, ended by 99, and received songs are checked by loading the file written to
 * ReceivedSongs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace selbevex.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so this runs before each one, and the first
        /// run starts the shared game.
        /// </summary>
        public NetworkTests()
        {
            // Sessions take their gamer from the selected pad, and songs go to the game's save device.
            Assert.NotNull(GameHost.Game);
        }

        /// <summary>
        /// The folder GameHost points SELBEVEX_NET_DIR at, where invite files are exchanged.
        /// </summary>
        static string NetDir { get { return Path.Combine(GameHost.SaveRoot, "net"); } }

        /// <summary>
        /// Read on each use, so a test always sees the game's current Network object.
        /// </summary>
        static Network Net { get { return GameHost.Get<Network>("networkclass"); } }

        /// <summary>
        /// AssertSameSong expects exactly the loop, slice and automation values set here, plus a
        /// SongLength of 4 on the received copy. It does not compare Blurb.
        /// </summary>
        static SongData Song(string name)
        {
            SongData song = new SongData();
            song.InitValues();
            song.Name = name;
            song.Author = "Tester";
            song.Blurb = "net";
            song.Block[0, 0].packNumber = 0;
            song.Block[0, 0].loopNumber = 3;
            song.Block[4, 7].packNumber = 0;
            song.Block[4, 7].loopNumber = 5;
            song.Block[4, 7].sliceNumber = 2;
            song.Block[2, 1].Automation[1].start = 0.25f;
            song.DoSongEnd();
            return song;
        }

        // Waits for the song saved in ReceivedSongs under this name to be complete (a file still being
        // written loads with its last line, the blurb, missing).
        static SongData WaitForReceived(string name)
        {
            SongData got = null;
            // Any exception while opening or loading, such as the file not existing yet, counts as
            // not ready. Polling gives up after 20 s with a TimeoutException.
            GameHost.WaitFor(() =>
            {
                try
                {
                    got = new SongData().LoadSong(File.OpenRead(Path.Combine(GameHost.SaveRoot, "SelbeVex", "ReceivedSongs", name + ".EZ5")));
                }
                catch (Exception)
                {
                    got = null;
                }
                return got != null && got.Blurb != null;
            }, 20);
            return got;
        }

        static void AssertSameSong(SongData sent, SongData got)
        {
            // Only the part after the last backslash is compared, because a received song keeps
            // just that; "..\\Escape" arrives as "Escape".
            Assert.Equal(sent.Name.Split('\\').Last(), got.Name.Split('\\').Last());
            Assert.Equal(sent.Author, got.Author);
            Assert.Equal(4, got.SongLength);
            Assert.Equal(3, got.Block[0, 0].loopNumber);
            Assert.Equal(5, got.Block[4, 7].loopNumber);
            Assert.Equal(2, got.Block[4, 7].sliceNumber);
            Assert.Equal(0.25f, got.Block[2, 1].Automation[1].start);
        }

        /// <summary>
        /// Removes leftovers from earlier facts or runs, which WaitForReceived would otherwise load
        /// at once.
        /// </summary>
        static void DeleteReceived(params string[] names)
        {
            foreach (string name in names)
            {
                string path = Path.Combine(GameHost.SaveRoot, "SelbeVex", "ReceivedSongs", name + ".EZ5");
                if (File.Exists(path)) File.Delete(path);
            }
        }

        static void ClearInvites()
        {
            // Created first because Directory.GetFiles throws when the folder does not exist.
            Directory.CreateDirectory(NetDir);
            foreach (string f in Directory.GetFiles(NetDir, "invite-*.txt")) File.Delete(f);
        }

        static bool InMenu(string text)
        {
            // Only entries 0 to menuItemCount are searched, so text past the current menu is
            // ignored; a count of 3 checks four entries.
            return GameHost.Get<string[]>("menuText").Take(GameHost.Get<int>("menuItemCount") + 1).Contains(text);
        }

        static void Send(NetworkSession session, PacketWriter w)
        {
            // Sent reliably from the first local gamer, so the packet is not dropped.
            session.LocalGamers[0].SendData(w, SendDataOptions.Reliable);
        }

        /// <summary>
        /// In trial, NetworkManager stays on menu 1. With trial off it moves to menu 14 in mode 3,
        /// whose items include File Server.
        /// </summary>
        [Fact]
        public void NetworkManagerOpensOnlyPastTheTrialCheck()
        {
            try
            {
                GameHost.Run(g => { GameHost.Call("ShowMenu", 1); GameHost.Call("NetworkManager", 0); });
                Assert.Equal((short)1, GameHost.Get<short>("NMScurrentmenu"));

                Guide.SimulateTrialMode = false;
                GameHost.Run(g => GameHost.Call("NetworkManager", 0));
                Assert.Equal((short)14, GameHost.Get<short>("NMScurrentmenu"));
                Assert.Equal(3, Game1.currentmode);
                Assert.True(InMenu("File Server"));
            }
            finally
            {
                // Restored even on failure, because every later fact shares the trial flag and the
                // game.
                Guide.SimulateTrialMode = true;
                GameHost.ToEditor();
            }
        }

        [Fact]
        public void FileServerHostsAFindableSessionKeepsItUpAndStops()
        {
            try
            {
                // ShowMenu 14 runs again after the toggle so the menu the InMenu check reads
                // matches server mode.
                GameHost.Run(g => { GameHost.Call("ShowMenu", 14); GameHost.Call("ToggleServerMode", 0); GameHost.Call("ShowMenu", 14); });
                Assert.True(Game1.ftpservermode);
                Assert.Equal(1, Net.networkSession.SessionProperties[0]);
                // A separate Network in the test process finds exactly one type 1 session, the
                // game's.
                Assert.Single(new Network().getSpecificSessions("XL", 1));
                // While serving, the menu offers only the toggle and Main Menu.
                Assert.False(InMenu("Find selbevex file servers"));

                // A server that stops itself (as after sending a file) is hosted again by the game.
                GameHost.Run(g => Net.KillNetwork());
                // Server mode is still on after KillNetwork, and the game hosts again by itself
                // within 10 s.
                GameHost.WaitFor(() => Net.networkSession != null, 10);

                GameHost.Run(g => GameHost.Call("ToggleServerMode", 0));
                Assert.False(Game1.ftpservermode);
                Assert.Null(Net.networkSession);
                Assert.Empty(new Network().getSpecificSessions("XL", 1));
            }
            finally
            {
                // Toggled only if still on, because toggling again would start the server instead.
                GameHost.Run(g => { if (Game1.ftpservermode) GameHost.Call("ToggleServerMode", 0); });
                GameHost.ToEditor();
            }
        }

        [Fact]
        public void ClientFindsFileServerListsItsSongsAndDownloadsOne()
        {
            SongData song = Song("Shared Tune");
            // SongDetails supplies the listing text for this file; on the client it becomes
            // "(Tester) Shared Tune".
            Game1.saveDevice.Save("SelbeVex", "SharedSongs\\SharedTune.EZ5", song.SaveSong, song.SongDetails());
            // Details without the name/blurb separator.
            Game1.saveDevice.Save("SelbeVex", "SharedSongs\\Plain.EZ5", song.SaveSong, "Plain");
            DeleteReceived("Shared Tune");
            // The user id and auth code are put back in the finally block.
            string id = Game1.ec_userid, code = Game1.ec_authcode;
            // A copy that never entered selbevex central codes.
            Game1.ec_userid = null;
            Game1.ec_authcode = null;
            // -1 means no list has been received, so the wait below passes only after a reply
            // arrives.
            Game1.remotemxfiles = -1;
            Network host = new Network();
            Network client = new Network();
            try
            {
                Guide.SimulateTrialMode = false;
                // checkNetwork must pass with trial off before any session work.
                Assert.True(GameHost.Run(g => (bool)GameHost.Call("checkNetwork")));

                // host and client are separate Network objects in this process, and the client
                // finds the host by type 1.
                host.ActualCreateSession("XL", 1);
                AvailableNetworkSessionCollection servers = client.getSpecificSessions("XL", 1);
                Assert.Single(servers);
                client.JoinSession("XL", 0, servers);
                client.ClientWantsFiles(true);
                GameHost.WaitFor(() => Game1.remotemxfiles > 0, 20);
                // Searches only the entries the reply filled, 0 to remotemxfiles - 1.
                int i = Array.IndexOf(Game1.RemotefileList, "SharedSongs\\SharedTune.EZ5", 0, Game1.remotemxfiles);
                Assert.True(i >= 0);
                // The listing shows the author in brackets before the song name.
                Assert.Equal("(Tester) Shared Tune", Game1.RemotefileListPretty[i]);
                Assert.Contains("SharedSongs\\Plain.EZ5", Game1.RemotefileList);
                // The list is sent once for one request.
                Game1.remotemxfiles = -1;
                // No second reply within 300 ms shows that one request got one list.
                System.Threading.Thread.Sleep(300);
                Assert.Equal(-1, Game1.remotemxfiles);

                // The song is requested by its path on the host and arrives in ReceivedSongs under
                // its song name.
                client.ClientWantssong(Game1.RemotefileList[i]);
                AssertSameSong(song, WaitForReceived("Shared Tune"));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                client.KillNetwork();
                host.KillNetwork();
                Game1.ec_userid = id;
                Game1.ec_authcode = code;
                // The shared files are removed so they cannot appear in later file lists.
                Game1.saveDevice.Delete("SelbeVex", "SharedSongs\\SharedTune.EZ5");
                Game1.saveDevice.Delete("SelbeVex", "SharedSongs\\Plain.EZ5");
            }
        }

        [Fact]
        public void InviteSendIsBlockedInTrialAndAnAcceptedInviteReceivesTheSong()
        {
            SongData before = Game1.MasterSong;
            SongData song = Song("Invite Song");
            DeleteReceived("Invite Song");
            Network host = new Network();
            try
            {
                // In trial, SendViaInvite neither enters server mode nor opens a session.
                GameHost.Run(g => GameHost.Call("SendViaInvite", 0));
                Assert.False(Game1.ftpservermode);
                Assert.Null(Net.networkSession);

                Guide.SimulateTrialMode = false;
                // Cleared so the Single check below counts only the invite this call writes.
                ClearInvites();
                // With trial off, the call hosts a type 1 session in invite server mode and writes
                // one invite file.
                GameHost.Run(g => GameHost.Call("SendViaInvite", 0));
                Assert.True(Game1.ftpservermode);
                Assert.True(Network.isInInviteServerMode);
                Assert.Equal(1, Net.networkSession.SessionProperties[0]);
                Assert.Single(Directory.GetFiles(NetDir, "invite-*.txt"));
                // Server mode is turned off before the fact plays the other side of an invite.
                GameHost.Run(g => GameHost.Call("ToggleServerMode", 0));

                // Another running copy hosts, sets invite mode and invites this one (its invite is
                // named with another live process id, as the stand-in passes invites between copies).
                ClearInvites();
                // The song checked on arrival is set as the game's MasterSong before the host
                // invites.
                GameHost.Run(g => Game1.MasterSong = song);
                host.ActualCreateSession("XL", 1);
                host.setInviteMode();
                Guide.ShowGameInvite(PlayerIndex.One, null);
                // Single asserts that ShowGameInvite wrote exactly one invite file.
                string invite = Directory.GetFiles(NetDir, "invite-*.txt").Single();
                File.Move(invite, Path.Combine(NetDir, "invite-1-" + Guid.NewGuid().ToString("N") + ".txt"));

                // The game takes the invite, joins, and the host pushes its current song.
                AssertSameSong(song, WaitForReceived("Invite Song"));

                // The guest leaving ends the invite server.
                GameHost.Run(g => Net.KillNetwork());
                // The host's session closes within 10 s of the game's network being killed.
                GameHost.WaitFor(() => host.networkSession == null, 10);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // A static flag, so it is reset here for later facts.
                Network.isInInviteServerMode = false;
                // The game's network, server flag and song are reset on the game thread.
                GameHost.Run(g => { Net.KillNetwork(); Game1.ftpservermode = false; Game1.MasterSong = before; });
                host.KillNetwork();
                ClearInvites();
            }
        }

        [Fact]
        public void CentralCodeIsMd5OfIdGamertagAndSaltAndUploadJoinsTheUberServer()
        {
            string id = Game1.ec_userid;
            SongData before = Game1.MasterSong;
            SongData song = Song("Upload Song");
            Network relay = new Network();
            try
            {
                GameHost.Run(g => { GameHost.Set("textEntry", "000417ɮ"); GameHost.Call("OnShowKeyboardInputSubmitUserId", 0); });
                string tag = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
                // The expected code joins "417", the signed-in gamertag and the salt, upper-cases
                // the whole (so the gamertag's case does not matter) and MD5-hashes its UTF-8
                // bytes. It keeps the first 7 of the 32 lower-case hex digits.
                byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(("417" + tag + "AUTH_SALT_PLACEHOLDER").ToUpper()));
                string expected = Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 7);
                Assert.Equal(expected, GameHost.Run(g => (string)GameHost.Call("authcode")));

                // Reset so the wait at the end needs a new completion.
                Game1.morsefinished = false;
                // A type 3 relay hosted in this process for SendToSelbevexCentral to find.
                relay.ActualCreateSession("XL", 3);
                GameHost.Run(g => { Game1.MasterSong = song; GameHost.Call("ShowMenu", 14); GameHost.Call("SendToSelbevexCentral", 0); });
                Assert.True(GameHost.Get<bool>("UberServerHeld"));
                // The game has joined the relay, so its own session carries type 3.
                Assert.Equal(3, Net.networkSession.SessionProperties[0]);
                // On a type 3 session the received song becomes the song the relay sends on.
                GameHost.WaitFor(() => Game1.MasterSong != song && Game1.MasterSong.Name == "Upload Song", 20);
                // The relay finishing its output is the last step checked.
                GameHost.WaitFor(() => Game1.morsefinished, 30);
            }
            finally
            {
                // The game's session, relay flag, song and user id are restored on the game
                // thread.
                GameHost.Run(g => { Net.KillNetwork(); GameHost.Set("UberServerHeld", false); Game1.MasterSong = before; Game1.ec_userid = id; });
                relay.KillNetwork();
                GameHost.ToEditor();
            }
        }

        [Fact]
        public void UberServerTurnsAReceivedSongIntoTones()
        {
            SongData before = Game1.MasterSong;
            SongData song = Song("Relay Song");
            Network uploader = new Network();
            try
            {
                // Starts from the editor with both flags cleared, so the waits below see only this
                // fact's playback.
                GameHost.ToEditor();
                Game1.morsefinished = false;
                Game1.Morse_play = false;
                // EnableUberServerMode hosts a type 3 session that another Network reports as
                // online.
                GameHost.Run(g => { Game1.MasterSong = song; GameHost.Call("EnableUberServerMode", 0); });
                Assert.True(Game1.uberservermode);
                Assert.Equal(3, Net.networkSession.SessionProperties[0]);
                Assert.True(uploader.IsUberServerOnline());

                // What SendToSelbevexCentral does from another copy.
                uploader.JoinSession("XL", 0, uploader.getSpecificSessions("XL", 3));
                uploader.ServerWantsCurrentFile();
                // Morse_play turning on shows the relay took the uploaded song.
                GameHost.WaitFor(() => Game1.Morse_play, 20);
                // Without a person to answer "Sent Okay", stop before the relay plays the song itself.
                Game1.uberservermode = false;
                Assert.NotSame(song, Game1.MasterSong);
                Assert.Equal("Relay Song", Game1.MasterSong.Name);
                // Morse_String begins with 999START and then the name, the author and 4, each
                // followed by '}', all in StringToBinary form. It ends with 999END}.
                Assert.StartsWith(Game1.StringToBinary("999START}Relay Song}Tester}4}"), Game1.Morse_String);
                Assert.EndsWith(Game1.StringToBinary("999END}"), Game1.Morse_String);
                GameHost.WaitFor(() => Game1.morsefinished, 30);
            }
            finally
            {
                // Cleared again in case the fact stopped before the flag was cleared above.
                Game1.uberservermode = false;
                uploader.KillNetwork();
                GameHost.Run(g => { Net.KillNetwork(); Game1.MasterSong = before; });
                GameHost.ToEditor();
            }
        }

        [Fact]
        public void ServerSendsPingAndMotdRequestsAndAnswersPingAndMotd()
        {
            Network server = new Network();
            NetworkSession probe = null;
            try
            {
                // The server is a Network hosted in this process, and probe is a bare session
                // joined to it so the raw packets can be read.
                server.ActualCreateSession("XL", 1);
                probe = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null).Single());
                GameHost.WaitFor(() => server.networkSession.RemoteGamers.Count == 1, 10);
                // The game sends its ping and MOTD requests in one update.
                GameHost.Run(g => { GameHost.Call("ClientRequestPing", 0); GameHost.Call("ClientRequestMOTD", 0); });
                PacketWriter w = new PacketWriter();
                // probe's packet holds 4 (ping) and 7 (MOTD request), ended by 99. The server
                // answers with 5 and 6.
                w.Write(4);
                w.Write(7);
                w.Write(99);
                Send(probe, w);

                string motd = null;
                bool ping = false, pong = false, motdRequest = false;
                PacketReader r = new PacketReader();
                GameHost.WaitFor(() =>
                {
                    while (probe.LocalGamers[0].IsDataAvailable)
                    {
                        probe.LocalGamers[0].ReceiveData(r, out NetworkGamer sender);
                        // Each packet is read up to its 99. Every id except 6 is read as carrying
                        // no data, and 6 is followed by the MOTD text.
                        for (int id = r.ReadInt32(); id != 99; id = r.ReadInt32())
                        {
                            if (id == 4) ping = true;
                            if (id == 5) pong = true;
                            if (id == 7) motdRequest = true;
                            if (id == 6) motd = r.ReadString();
                        }
                    }
                    // Passes only once a ping, a pong, a MOTD request and the MOTD have all
                    // arrived, across any number of packets.
                    return motd != null && ping && pong && motdRequest;
                }, 20);
                // Compared with the server's private motd field, read by reflection.
                Assert.Equal(typeof(Network).GetField("motd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server), motd);
            }
            finally
            {
                // probe stays null if finding or joining the session failed.
                probe?.Dispose();
                server.KillNetwork();
            }
        }

        [Fact]
        public void PurchaseLeavesTheCopyInTrial()
        {
            // Both calls run in one update: purchaseFullVersion, then menu 1 is shown again.
            GameHost.Run(g => { GameHost.Call("purchaseFullVersion", 0); GameHost.Call("ShowMenu", 1); });
            // With the simulated guide, the purchase does not end trial mode, so menu 1 still
            // offers the entry from Translate(91).
            Assert.True(Guide.IsTrialMode);
            Assert.True(InMenu(Game1.Translate(91)));
            GameHost.ToEditor();
        }

        [Fact]
        public void ClientReadsTheMotdReplyAndTheListAfterItAndDropsAnEndedSession()
        {
            // A name with a "..\\" part, to check that only the bare name is used when the song
            // arrives.
            SongData nested = Song("..\\Escape");
            DeleteReceived("Escape");
            // -1 so the wait below needs the list from this fact's packet.
            Game1.remotemxfiles = -1;
            // Here probe hosts and client joins it; setting property 0 to 1 makes it look like a
            // file server.
            NetworkSession probe = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 2);
            Network client = new Network();
            try
            {
                probe.SessionProperties[0] = 1;
                client.JoinSession("XL", 0, client.getSpecificSessions("XL", 1));
                // probe belongs to the test thread, so its Update is pumped here while waiting for
                // the client to join.
                GameHost.WaitFor(() => { probe.Update(); return probe.RemoteGamers.Count == 1; }, 10);

                // The MOTD reply's text is read, so the list after it in the packet is parsed.
                PacketWriter w = new PacketWriter();
                // First packet: 6 with the MOTD text, then 1 with a count of 2 and two
                // path/details pairs, then 99.
                w.Write(6);
                w.Write("Message of the day");
                w.Write(1);
                w.Write(2);
                w.Write("SharedSongs\\A.EZ5");
                // Details are split at ±, with the name before it and the blurb after. "Song B"
                // has no ±, so its blurb is empty.
                w.Write("Song A±blurb A");
                w.Write("SharedSongs\\B.EZ5");
                w.Write("Song B");
                w.Write(99);
                Send(probe, w);
                // Second packet: 2 followed by the song, then 99.
                w.Write(2);
                nested.SendSong(w);
                w.Write(99);
                Send(probe, w);

                // A count of 2 shows the list was parsed past the MOTD text.
                GameHost.WaitFor(() => Game1.remotemxfiles == 2, 10);
                Assert.Equal("SharedSongs\\B.EZ5", Game1.RemotefileList[1]);
                Assert.Equal("Song A", Game1.RemotefileListPretty[0]);
                Assert.Equal("blurb A", Game1.RemotefileListPrettyBlurb[0]);
                Assert.Equal("Song B", Game1.RemotefileListPretty[1]);
                Assert.Equal("", Game1.RemotefileListPrettyBlurb[1]);
                // A received song lands in ReceivedSongs under its bare name, however pathed.
                AssertSameSong(nested, WaitForReceived("Escape"));

                // The host going away ends the client's session.
                probe.Dispose();
                // The client's session clears within 10 s of the host being disposed.
                GameHost.WaitFor(() => client.networkSession == null, 10);
                client.KillNetwork();
            }
            finally
            {
                // Disposed and killed again in case the fact stopped early.
                probe.Dispose();
                client.KillNetwork();
            }
        }
    }
}
