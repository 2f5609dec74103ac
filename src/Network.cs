/*
 * Runs song sharing over an XNA NetworkSession. It finds, creates or joins a session, hooks the
 * session events, and starts a background thread (ManageNetwork) that every 25 ms sends queued
 * messages, reads incoming ones and pumps the session. Requests are raised through flags and
 * strings (the cl… and sv… fields) that callers or the receive path set and NetworkSend writes
 * once and clears. Each message is an int tag followed by its payload, and each batch ends with
 * tag 99. Teardown always goes through KillNetwork, whose nulling of networkSession is what ends
 * the network thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace selbevex
{
    class Network
    {
        /// <summary>
        /// Reassigned with ToArray in DoLoadFiles and NetworkSend, so after loading its length
        /// equals the shared file count, not 1024.
        /// </summary>
        string[] fileList = new string[1024];
        /// <summary>
        /// When true, a gamer joining queues the current song for sending, and a remote gamer
        /// leaving stops the network.
        /// </summary>
        static public bool isInInviteServerMode = false;
        /// <summary>
        /// Name of the song NetworkSend should transmit. "CURRENT" means a copy of
        /// Game1.MasterSong, and an empty string means nothing is pending. It is filled by
        /// ServerWantsCurrentFile or an incoming tag 3, and cleared once a song is written.
        /// </summary>
        static public string svRequestedSong = "";
        DateTime[] fileDates = new DateTime[1024];
        string[] fileSort = new string[1024];
        /// <summary>
        /// Filled by index in DoLoadFiles, so these fixed 1024-slot arrays must be at least as long
        /// as the shared file count.
        /// </summary>
        string[] fileListPretty = new string[1024];
        string[] fileListPrettyBlurb = new string[1024];
        int[] fileListSongLength = new int[1024];
        /// <summary>
        /// File whose details the client wants. It is sent as tag 9 only when it differs from
        /// clGetFileDeetsPrevious.
        /// </summary>
        static public string clGetFileDeets = "";
        /// <summary>
        /// Each of these client flags makes the next send pass write one tag (4, 7 or 8) and then
        /// reset itself.
        /// </summary>
        static public bool clDoPing = false;
        static public bool clDoMOTD = false;
        static public bool clDoFiles = false;
        /// <summary>
        /// Song name the client asks the remote side for, sent as tag 3.
        /// </summary>
        static public string clRequestSong = "";
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();
        int[, ,] songData = new int[300, 12, 3];
        float[, ,] automationData = new float[10, 2049, 2];
        float[,] trickData = new float[10, 2049];
        int AFFIN_PLAYCORE = 3;
        /// <summary>
        /// Processor index ManageNetwork pins its thread to through SetProcessorAffinity.
        /// </summary>
        int AFFIN_NETWORK = 1;
        int AFFIN_SAVEGAME = 1;
        int AFFIN_LOADGAME = 1;
        int AFFIN_BUFFER = 5;
        /// <summary>
        /// True when the session was created with servertype 2. It selects the alert text in
        /// SessionEndedEventHandler.
        /// </summary>
        bool ubdersession;
        /// <summary>
        /// While true, an incoming details request is cleared without a reply.
        /// </summary>
        bool amgettingdeets=false;
        /// <summary>
        /// Count from the last DoLoadFiles call; -1 until one has run.
        /// </summary>
        int mxfiles = -1;
        Thread networkThread;
        /// <summary>
        /// Sent as tag 6 when the remote side asks with tag 7, and replaced by the text of any tag
        /// 6 received.
        /// </summary>
        string motd = "AWWW YEH! MOTD SYSTEM WORKS (if you can see this)";
        static StorageDevice storagedevice;

        /// <summary>
        /// Set after a song loaded from a file is sent. Starting on the next ManageNetwork pass,
        /// KillCount then grows by 2 per pass (2, 4, …), so it passes 100 on the 51st pass, when
        /// KillNetwork runs.
        /// </summary>
        bool KillNetAtEnd=false;
        int KillCount=0;
        /// <summary>
        /// Set when a song arrives on a gametype-3 session. ManageNetwork then tears the session
        /// down and hands off to Game1.
        /// </summary>
        bool DoServerStuffAtEnd=false;

        public NetworkSession networkSession;
        bool svRequestedFiles;
        bool svRequestedPong;
        bool svRequestedMOTD;
        bool svRequestedFileList;
        /// <summary>
        /// Last file name sent in a details request. A repeat request for the same name is not sent
        /// again until a different name has been asked for.
        /// </summary>
        string clGetFileDeetsPrevious = "";
        /// <summary>
        /// File name from a remote tag 9 request, answered with tag 10 on the next send pass.
        /// </summary>
        string svRequestedFileDeets = "";

        /// <summary>
        /// Returns the last length characters, e.g. ("abcdef", 2) gives "ef". Substring throws if
        /// length is negative or longer than param.
        /// </summary>
        public static string Right(string param, int length)
        {
            //start at the index based on the lenght of the sting minus
            //the specified lenght and assign it a variable
            string result = param.Substring(param.Length - length, length);
            //return the result of the operation
            return result;
        }
        public void setInviteMode()
        {
            isInInviteServerMode = true;

        }
        /// <summary>
        /// Queues a copy of Game1.MasterSong to go to the remote gamers on the next send pass.
        /// </summary>
        public void ServerWantsCurrentFile()
        {
            svRequestedSong = "CURRENT";
        }
        public void ClientWantsPing(bool trig)
        {
            clDoPing = trig;
        }
        public void ClientWantsFiles(bool trig)
        {
            clDoFiles = trig;
        }
        /// <summary>
        /// The name is sent only if it differs from the previous request; see
        /// clGetFileDeetsPrevious.
        /// </summary>
        public void ClientWantsFileDeets(string filename)
        {
            clGetFileDeets = filename;
        }
        public void ClientWantssong(string filename)
        {
            clRequestSong = filename;
        }
        /// <summary>
        /// Searches PlayerMatch sessions ("XL" falls through to the default) whose gametype
        /// property is 3. Returns true if at least one is found; a null result from a failed search
        /// counts as false.
        /// </summary>
        public bool IsUberServerOnline()
        {
            bool returnme = false;
            AvailableNetworkSessionCollection availableSessions = getSpecificSessions("XL",3);
            if (availableSessions != null)
            {
                if (availableSessions.Count > 0)
                {
                    returnme = true;
                }
            }
            return returnme;
        }
        public void ClientWantsMOTD(bool trig)
        {
            clDoMOTD = trig;
        }
        public void SetStorageDevice(StorageDevice storageDevice)
        {
            storagedevice = storageDevice;
        }
        /// <summary>
        /// KillCount and KillNetAtEnd are reset first so ManageNetwork's countdown cannot trigger a
        /// second teardown. The "Server Stopped" alert is shown only when neither uberservermode
        /// nor ftpservermode is set.
        /// </summary>
        public void KillNetwork()
        {
            KillCount = 0;
            KillNetAtEnd = false;
            if (networkSession != null)
            {
                try
                {
                    networkSession.Dispose();
                }
                catch { }
                // Waits until disposal completes before nulling the field. The null is what
                // ManageNetwork's loop condition watches to exit.
                while (networkSession.IsDisposed == false)
                {
                }
                networkSession = null;
            }
            // Fresh writer and reader drop any half-written or half-read packet from the old
            // session.
            packetWriter.Flush();
            packetWriter = new PacketWriter();
            packetReader = new PacketReader();

            if (Game1.uberservermode == true) { return; }
            if (Game1.ftpservermode == false)
            {
                Game1.EZSetAlert("Server Stopped", "", AlertTypes.transmit);
            }
        }
        /// <summary>
        /// Picks the signed-in gamers whose PlayerIndex value equals Game1.padselected as given,
        /// without the decrement getLNGfromPad applies.
        /// </summary>
        IEnumerable<SignedInGamer> GetLocalPlayersPlaying()
        {
            List<SignedInGamer> rOb = new List<SignedInGamer>();
            debugOutput("looking for player:" + Game1.padselected);
            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                debugOutput("checking player " + player.Gamertag + " (has index of:" + (int)player.PlayerIndex + ")");
                if ((int)player.PlayerIndex == Game1.padselected) {
                    debugOutput("adding player " + player.Gamertag);
                    rOb.Add(player);
                }
            }
            debugOutput("CT:");
            return rOb;
        }


        /// <summary>
        /// Empty body, so every diagnostic call in this class produces no output.
        /// </summary>
        private void debugOutput(string text)
        {
        }
        /// <summary>
        /// "Local" maps to Local and "SL" to SystemLink. Any other string, including "XL", searches
        /// PlayerMatch. Returns null if Find throws.
        /// </summary>
        private AvailableNetworkSessionCollection getSessions(String gametype)
        {
            NetworkSessionType netSessionType = NetworkSessionType.PlayerMatch;
            if (gametype == "Local") { netSessionType = NetworkSessionType.Local; }
            if (gametype == "SL") { netSessionType = NetworkSessionType.SystemLink; }
            AvailableNetworkSessionCollection availableSessions = null;
            try
            {
                availableSessions = NetworkSession.Find(netSessionType, GetLocalPlayersPlaying(), null);
            }
            catch(Exception e)
            {
                debugOutput("err6"); debugOutput(e.Message);
            }
            return availableSessions;
        }
        /// <summary>
        /// Same type mapping as getSessions, but searches for one local gamer and matches on the
        /// gametype session property equal to serverType, which is the value ActualCreateSession
        /// stores.
        /// </summary>
        public AvailableNetworkSessionCollection getSpecificSessions(String gametype, int serverType)
        {
            NetworkSessionType netSessionType = NetworkSessionType.PlayerMatch;
            if (gametype == "Local") { netSessionType = NetworkSessionType.Local; }
            if (gametype == "SL") { netSessionType = NetworkSessionType.SystemLink; }
            AvailableNetworkSessionCollection availableSessions = null;
            NetworkSessionProperties networkSessionProperties = new NetworkSessionProperties();
            networkSessionProperties[(int)SessionProp.gametype] = serverType;
            try
            {
                availableSessions = NetworkSession.Find(netSessionType,1, networkSessionProperties);
            }
            catch (Exception e)
            {
                debugOutput("err6"); debugOutput(e.Message);
            }
            return availableSessions;
        }

        /// <summary>
        /// sessionNum indexes sessions, so an out-of-range number throws inside the try. That path
        /// shows the failure alert and runs KillNetwork. On success the network thread runs until
        /// the session is nulled.
        /// </summary>
        public void JoinSession(String gametype, int sessionNum, AvailableNetworkSessionCollection sessions)
        {
            packetWriter.Flush();
            packetWriter = new PacketWriter();
            packetReader = new PacketReader();

            debugOutput("sessions:" + System.Convert.ToString(sessions.Count) + " using " + sessionNum.ToString());

            try
            {
                networkSession = NetworkSession.Join(sessions[sessionNum]);
                HookSessionEvents();
                networkThread = new Thread(ManageNetwork);
                networkThread.Start();

                Game1.EZSetAlert("Connected", "", AlertTypes.transmit);

            }
            catch (Exception e)
            {
                Game1.EZSetAlert("Failed to connect", e.ToString(), AlertTypes.sadface);
                KillNetwork();
                return;
            }
        }
        
        public void UnHookSessionEvents()
        {
            networkSession.GamerJoined -= GamerJoinedEventHandler;
            networkSession.GamerLeft -= GamerLeftEventHandler;
            networkSession.SessionEnded -= SessionEndedEventHandler;
            networkSession.GameEnded -= GameEndedHandler;
        }
        public void HookSessionEvents()
        {
            HookSessionEvents(false);
        }
        /// <summary>
        /// Subscribes the four session handlers. If subscribing throws, for example because
        /// networkSession is null, the network is torn down instead.
        /// </summary>
        public void HookSessionEvents(bool invitesAccepted)
        {
            try
            {
                networkSession.GamerJoined += GamerJoinedEventHandler;
                networkSession.GamerLeft += GamerLeftEventHandler;
                networkSession.SessionEnded += SessionEndedEventHandler;
                networkSession.GameEnded += GameEndedHandler;
            }
            catch
            {
                KillNetwork();
            }
        }
        /// <summary>
        /// Drops any current session, then joins the invited one with one local gamer and starts
        /// the network thread. A failed join is only passed to debugOutput, leaving networkSession
        /// null.
        /// </summary>
        public void InviteAcceptedEventHandler(object sender, InviteAcceptedEventArgs e)
        {
            Game1.EZSetAlert("Joining Invite Game", "", AlertTypes.transmit);
            if (networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }
         
            try
            {
                debugOutput("Joining");
                networkSession = NetworkSession.JoinInvited( (1));
                debugOutput("Joined");
                HookSessionEvents();

                networkThread = new Thread(ManageNetwork);
                networkThread.Start();
                debugOutput("setup");
            }
            catch (Exception ex)
            {
                debugOutput("err7"); debugOutput(ex.Message);
            }
        }

        private void GameEndedHandler(object sender, GameEndedEventArgs e)
        {
            debugOutput("Game ended");
        }
        /// <summary>
        /// Ignores local gamers. In invite-server mode, ftpservermode is cleared before
        /// KillNetwork, so KillNetwork shows "Server Stopped" unless uberservermode is set.
        /// </summary>
        private void GamerLeftEventHandler(object sender, GamerLeftEventArgs e)
        {
            if (e.Gamer.IsLocal == false)
            {
                Game1.EZSetAlert(e.Gamer.Gamertag + " left", "", AlertTypes.poof);
                if (isInInviteServerMode == true)
                {

                    Game1.ftpservermode = false;
                    KillNetwork();
                }

            }
        }
        /// <summary>
        /// In invite-server mode each newcomer triggers sending the current master song on the next
        /// pass.
        /// </summary>
        private void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            int gamerIndex = networkSession.AllGamers.IndexOf(e.Gamer);
            debugOutput("Player joined " + gamerIndex);

            if (isInInviteServerMode == true)
            {
                ServerWantsCurrentFile();
            }

        }
        /// <summary>
        /// Disposes and nulls the session, which also ends the ManageNetwork loop on its next
        /// check.
        /// </summary>
        private void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            if (ubdersession) { Game1.EZSetAlert("Server Disconnected", "Song will be on selbevex.example in about 10 minutes", AlertTypes.poof); }
            else{Game1.EZSetAlert("Session terminated", e.EndReason.ToString(), AlertTypes.poof);}
        
            networkSession.Dispose();
            networkSession = null;
        }
        /// <summary>
        /// Disposes any existing session, waiting in 5 ms steps until it is disposed, then resets
        /// the packet buffers.
        /// </summary>
        public void ActualCreateSession(string gametypecs, int servertype)
        {

            if (networkSession != null)
            {
                networkSession.Dispose();
                while (networkSession.IsDisposed == false)
                {
                    Thread.Sleep(5);
                }
                networkSession = null;
            }

            packetWriter.Flush();
            packetWriter = new PacketWriter();
            packetReader = new PacketReader();
            if (networkSession != null)
            {
                if (networkSession.IsDisposed == false)
                {
                    networkSession.Dispose();
                    while (networkSession.IsDisposed == false)
                    {
                        Thread.Sleep(5);
                    }
                }
            }

            // Retries whenever any step throws, so the call returns only once networkSession is
            // set. Only "XL" calls Create (PlayerMatch, one local gamer, at most two gamers).
            while (networkSession == null)
            {
                try
                {
                    if (gametypecs == "XL") { networkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 2); }
                    networkSession.AllowJoinInProgress = true;
                    // This is the property getSpecificSessions filters on. Value 3 is what
                    // IsUberServerOnline looks for, and value 2 marks ubdersession.
                    networkSession.SessionProperties[(int)SessionProp.gametype] = servertype;
                    ubdersession = false;
                    if (servertype == 2) { ubdersession = true; }
                    

                    

                    HookSessionEvents();

                    networkThread = new Thread(ManageNetwork);
                    networkThread.Start();
                    Game1.EZSetAlert("Server Started", "Game type:" + System.Convert.ToString(servertype), AlertTypes.transmit);


                }
                catch { }
            }

            
        }

        /// <summary>
        /// Aborts the network thread. Any exception, including a thread that was never started, is
        /// swallowed.
        /// </summary>
        public void StopNetwork()
        { 
            try
            {
                networkThread.Abort();
            }catch{
            }
        }
        /// <summary>
        /// Background thread, so it does not keep the process alive. Each pass sleeps 25 ms, sends,
        /// receives and calls Update. networkSession is rechecked before each step because
        /// KillNetwork or SessionEndedEventHandler can null it between them.
        /// </summary>
        private void ManageNetwork()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { AFFIN_NETWORK });
            Thread.CurrentThread.IsBackground = true;

            while (networkSession != null && Game1.quitGame == false)
            {
                Thread.Sleep(25);

                if (networkSession != null)
                {
                    NetworkSend();
                }
                if (networkSession != null)
                {
                    NetworkReceive();
                }

                try
                {
                    if (networkSession != null)
                    {
                        networkSession.Update();
                    }
                }
                catch { }

				// After a gametype-3 song arrives, the session is torn down and
				// Game1.GenerateBinary(false) runs. The thread then waits in 100 ms steps until
				// networkSession is null and calls Game1.playMorse. The loop condition then sees
				// null and the thread exits.
				if (DoServerStuffAtEnd==true){
					KillNetwork();
    	            KillCount = 0;
    	            KillNetAtEnd = false;
					DoServerStuffAtEnd=false;
					Game1.GenerateBinary(false);
					while (networkSession!=null){
						Thread.Sleep(0);
						Thread.Sleep(100);
					}
					Game1.playMorse();
				} else {
    	            // Once KillCount is nonzero it also grows on its own each pass, so the
    	            // countdown continues even if KillNetAtEnd is cleared elsewhere.
    	            if (KillNetAtEnd == true)
    	            {
    	                KillCount++;
    	            }
    	            if (KillCount > 0)
    	            {
    	                KillCount++;
    	            }
    	            if (KillCount > 100)
    	            {
    	                KillNetwork();
    	                KillCount = 0;
    	                KillNetAtEnd = false;
    	            }
				}
            }
        }
        /// <summary>
        /// pad is one-based: it is decremented before comparing with PlayerIndex, so pad 1 matches
        /// PlayerIndex.One (value 0). The local network gamer is matched by Gamertag, and the last
        /// match wins. The result is null when none match, and send and receive then do nothing.
        /// </summary>
        LocalNetworkGamer getLNGfromPad(int pad)
        {
            pad--;
              LocalNetworkGamer rOb = null;

            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                if ((int)player.PlayerIndex == pad)
                {
                    foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                    {
                        if (localGamer.Gamertag == player.Gamertag)
                        {
                            rOb = localGamer;
                        }
                    }
                }
            }
            return rOb;
        }

        /// <summary>
        /// Lists the SharedSongs folder and splits each details string at character 177 into a
        /// title and a blurb. For example "Tune"+(char)177+"fast" gives title "Tune" and blurb
        /// "fast". Empty details get a placeholder, and a missing blurb becomes "...".
        /// </summary>
        void DoLoadFiles()
        {
            SongUtilities lsg = new SongUtilities();
            var files = lsg.LoadFiles(Game1.saveDevice, "SharedSongs");
            int fcount = files.Count();
            this.fileDates = files.Select(file => file.DateModified).ToArray();
            this.fileList = files.Select(file => file.Filename).ToArray();
            string[] details = files.Select(file => file.Details).ToArray();
            for (int i=0;i<fcount;i++)
            {
                if (details[i] == "") { details[i] = "Sorry, No Details." + (char)177 + "..."; }
                string[] detailParts = details[i].Split(Convert.ToChar(177));
                this.fileListPretty[i] = detailParts[0];
                this.fileListPrettyBlurb[i] = detailParts.Length > 1 ? detailParts[1] : "...";
            }
            this.mxfiles = fcount;



        }

        /// <summary>
        /// Case-insensitive name match against a fresh SharedSongs listing, rebuilt on every call.
        /// </summary>
        private bool IsSharedSong(string name)
        {
            SongUtilities lsg = new SongUtilities();
            return lsg.LoadFiles(Game1.saveDevice, "SharedSongs").Any(f => string.Equals(f.Filename, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes one batch per remote gamer into the shared packetWriter, then sends the whole
        /// buffer once, reliably, from the selected pad's gamer. Flags are cleared during the first
        /// remote gamer's batch, so later batches hold only tag 99. Any exception is swallowed.
        /// </summary>
        void NetworkSend()
        {
            try
            {
                foreach (NetworkGamer remoteGamer in networkSession.RemoteGamers)
                {
                    if(svRequestedFiles==true)
                    {
                        svRequestedFiles = false;
                        DoLoadFiles();
                        // Tag 1 payload is the file count followed by a filename and raw details
                        // string for each file.
                        packetWriter.Write(1);


                        SongUtilities lsg = new SongUtilities();
                        var files = lsg.LoadFiles(Game1.saveDevice, "SharedSongs");
                        int fcount = files.Count();
                        packetWriter.Write(fcount);
                        this.fileDates = files.Select(file => file.DateModified).ToArray();
                        this.fileList = files.Select(file => file.Filename).ToArray();
                        string[] details = files.Select(file => file.Details).ToArray();
                        for (int i=0;i<fcount;i++)
                        {
                            packetWriter.Write(fileList[i]);
                            packetWriter.Write(details[i]);
                        }
                    }
                    // A requested name that is not in SharedSongs is dropped, so a remote tag 3
                    // can only pull a shared song. "CURRENT" skips this check.
                    if (!string.IsNullOrEmpty(svRequestedSong) && svRequestedSong != "CURRENT" && !IsSharedSong(svRequestedSong))
                    {
                        svRequestedSong = "";
                    }
                    if (!string.IsNullOrEmpty(svRequestedSong))
                    {
                        SongData sd = new SongData();
                        if (svRequestedSong != "CURRENT")
                        {
                            Stream songstream = Game1.saveDevice.LoadStream("SelbeVex", svRequestedSong);//open file
                            sd = sd.LoadSong(songstream);
                            // Starts the countdown that closes the network shortly after a
                            // file-based song has been sent.
                            KillNetAtEnd = true;
                        }
                        else
                        {
                            sd.InitValues();
                            SongUtilities su = new SongUtilities();
                            sd = su.CopySong(Game1.MasterSong);
                        }
                        packetWriter.Write(2);

                        // The request is cleared only when a song was written; a null song leaves
                        // it set for the next pass.
                        if (sd != null)
                        {
                            sd.SendSong(packetWriter);
                            svRequestedSong = "";
                        }
                    }
					
					
					// Appending a space turns both null and "" into " ", so this is true exactly
					// when the string has text.
					if (clRequestSong + " " != " ") {
                        packetWriter.Write(3);
                        packetWriter.Write(clRequestSong);
						clRequestSong="";
					}


                    if (clDoPing == true)
                    {
                        clDoPing = false;
                        packetWriter.Write(4);
                    }
                    if (svRequestedPong == true)
                    {
                        svRequestedPong = false;
                        packetWriter.Write(5);
                    }
                    if (svRequestedMOTD == true)
                    {
                        svRequestedMOTD = false;
                        packetWriter.Write(6);
                        packetWriter.Write(motd);
                    }
                    if (clDoMOTD == true)
					{
						clDoMOTD = false;
						packetWriter.Write(7);
					}
					if (clDoFiles == true)
					{
						clDoFiles = false;
						packetWriter.Write(8);
					}
                    // Same null-or-empty test as above, plus the previous-name check, so asking
                    // twice in a row for one file sends a single request.
                    if (((clGetFileDeets+" ")!=" ") && (clGetFileDeets!=clGetFileDeetsPrevious))
                    {
                        packetWriter.Write(9);
                        packetWriter.Write(clGetFileDeets);
                        clGetFileDeetsPrevious = clGetFileDeets;
						clGetFileDeets="";
					}
                    // Answered with tag 10 (filename, title, blurb) only when the details text
                    // contains the character-177 separator. The request is cleared whether or not
                    // a reply was written.
                    if (svRequestedFileDeets + " " != " ")
                    {
                        if (amgettingdeets==false)
                        {

                            SongUtilities su = new SongUtilities();
                            string detailsAndBlurb = su.SongDetailsAndBlurb(svRequestedFileDeets);
                            if (detailsAndBlurb + " " != " ")
                            {
                                string[] detailParts = detailsAndBlurb.Split(Convert.ToChar(177));
                                if (detailParts.Length>1)
                                {
                                    packetWriter.Write(10);

                                    packetWriter.Write(svRequestedFileDeets);
                                    packetWriter.Write(detailParts[0]);
                                    packetWriter.Write(detailParts[1]);
                                }
                            }
                        }
                        svRequestedFileDeets = "";
                    }
                    // Tag 99 closes this gamer's batch and tells the receiving loop to stop
                    // reading the packet.
                    packetWriter.Write(99);
                }
                // With no remote gamers nothing is written, so nothing is sent.
                if (packetWriter.Length > 0)
                {
                    LocalNetworkGamer g = null;
                    g = getLNGfromPad(Game1.padselected);
                    if (g != null)
                    {
                        g.SendData(packetWriter, SendDataOptions.Reliable);
                    }
                }
            }
            catch {
            }
        }
        /// <summary>
        /// Drains every packet waiting for the selected local gamer and skips packets from local
        /// senders. It reads tags until 99 or the end of the packet. A read error sets the tag to
        /// 99, abandoning the rest of that packet. Tags without a case, such as 5, carry no payload
        /// and are consumed without effect.
        /// </summary>
        void NetworkReceive()
        {

            LocalNetworkGamer g = null;
            g = getLNGfromPad(Game1.padselected);
            if (g != null)
            {
                while (g.IsDataAvailable)
                {

                    NetworkGamer sender;
                    g.ReceiveData(packetReader, out sender);

                    if (!sender.IsLocal)
                    {
                        int whatisthis = -1;
                        while (whatisthis != 99 && (packetReader.Position < packetReader.Length && packetReader.Length>0))
                        {

                            try
                            {
                                whatisthis = packetReader.ReadInt32();
                                switch (whatisthis)
                                {
                                    // Fills Game1's remote list arrays by index. Clearing
                                    // MenuListIsValid makes the menu rebuild from them.
                                    case 1:
                                        {
                                            int cur;
                                            int max;
                                            max = packetReader.ReadInt32();
                                            Game1.remotemxfiles = max;
                                            for (cur = 0; cur < max; cur++)
                                            {
                                                Game1.RemotefileList[cur] = packetReader.ReadString(); ;
                                                string str = packetReader.ReadString();
                                                string[] detailParts = str.Split(Convert.ToChar(177));
                                                Game1.RemotefileListPretty[cur] = detailParts[0];
                                                if (detailParts.Length > 1)
                                                {
                                                    Game1.RemotefileListPrettyBlurb[cur] = detailParts[1];
                                                }
                                                else
                                                {
                                                    Game1.RemotefileListPrettyBlurb[cur] = "";
                                                }
                                            }
                                            Game1.MenuListIsValid = false;
                                        }
                                        break;

                                    case 2:
                                        {
                                            SongData tmpSongData = new SongData();

                                            tmpSongData.InitValues();
                                            tmpSongData.ReceiveSong(packetReader);
                                            Game1.currentmode = 1;
                                            // On a gametype-3 session the song replaces
                                            // Game1.MasterSong, and the next ManageNetwork pass
                                            // runs the DoServerStuffAtEnd teardown.
                                            if (networkSession.SessionProperties[(int)SessionProp.gametype] == 3)
                                            {
                                                DoServerStuffAtEnd = true;
                                                Game1.MasterSong = tmpSongData;
                                                
                                            }
                                            else
                                            {
                                                // Backslashes become slashes so GetFileName keeps
                                                // only the last part. For example "C:\a\Tune" gives
                                                // "Tune", then "Tune.EZ5". The check is
                                                // case-sensitive, so "x.ez5" becomes "x.ez5.EZ5".
                                                string filename = Path.GetFileName(tmpSongData.Name.Replace('\\', '/'));
                                                if (!filename.EndsWith(".EZ5")) { filename += ".EZ5"; }
                                                Game1.saveDeviceBuildPath("SelbeVex", "ReceivedSongs");
                                                // The ReceivedSongs directory is created before the
                                                // save so the target path exists.
                                                Game1.saveDevice.CreateDirectory("SelbeVex", "ReceivedSongs");
                                                filename = Game1.saveDeviceBuildPath("SelbeVex", "ReceivedSongs\\" + filename);

                                                Game1.saveDevice.Save("SelbeVex", filename, tmpSongData.SaveSong,tmpSongData.SongDetails());
                                                Game1.EZSetAlert(filename + " received", "Placed in your received folder", AlertTypes.disk);
                                            }
                                        }
                                        break;

                                    case 3: {
                                        // Checked against SharedSongs in NetworkSend before any
                                        // file is opened.
                                        svRequestedSong = packetReader.ReadString();
                                        break;
                                        }

                                    // A ping is answered with tag 5 on the next send pass.
                                    case 4: { svRequestedPong = true; break; }
                                    case 6: { motd = packetReader.ReadString(); break; }
                                    case 7: { svRequestedMOTD = true; break; }
                                    case 8: { svRequestedFiles = true; break; }
                                    case 9:
                                        {
                                            svRequestedFileDeets = packetReader.ReadString();
                                            break;
                                        }
                                    case 10:
                                        {
                                            // Reply to a tag 9 request, stored through
                                            // Game1.SetRemotePrettyDeets under the file's name.
                                            string filename = packetReader.ReadString();
                                            string details = packetReader.ReadString();
                                            string blurb = packetReader.ReadString();

                                            Game1.SetRemotePrettyDeets(filename, details, blurb);
                                            break;                                        
                                        }
                                }
                            }
                            catch { whatisthis = 99; }
                        }
                    }
                    }
            }
        }
    }
}
