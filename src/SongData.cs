/*
 * Holds a song as a grid of 10 tracks by up to 256 used rows of BlockData, together with its title
 * text and tempo. Each block stores pack, loop and slice numbers plus four lanes, and each lane
 * has an automation start/end pair and a shape code. ClearSong or InitValues must run first,
 * because the block and automation objects are only created there. LoadSong and SaveSong use one
 * line-per-value text layout, while SendSong and ReceiveSong carry the same data through a network
 * packet in an interleaved order. getSongEnd derives SongLength, which bounds every save, send and
 * cleanup loop, and CalculateVertex turns one block's lanes into a drawable line strip using
 * getTLY.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using EZStorage;
using System.Globalization;

namespace selbevex
{
    public class SongData 
    {
		/// <summary>
		/// One lane's automation pair; CalculateVertex moves linearly from start to end across the
		/// lane's 32 steps, and 0.76 for both is the value that counts as untouched.
		/// </summary>
		public class AutomationDataClass
        {
			public float start{get;set;}
			public float end{get;set;}
		}


		public class BlockData
        {

			/// <summary>
			/// 130 slots, the same length CalculateVertex returns: 128 step points plus one spare
			/// slot at each end.
			/// </summary>
			public VertexPositionColor[] _VertexArray = new VertexPositionColor[128+2];

            public VertexPositionColor[] VertexArray
            {
                get
                {
                    return _VertexArray;
                }
                set
                {
                    _VertexArray = value;
                }
            }
            public bool VertexValid { get; set; }

			public int packNumber{get;set;}
			public int loopNumber{get;set;}
			public int sliceNumber{get;set;}
			/// <summary>
			/// The entries stay null until clear() or ClearSong fills them, and getSongEnd,
			/// CleanSong and the load/send code all dereference them without a check.
			/// </summary>
			public AutomationDataClass[] Automation = new AutomationDataClass[4];
			/// <summary>
			/// Per-lane shape code passed to getTLY, where 1 means flat; only indexes 0 to 3 are
			/// read or written anywhere here.
			/// </summary>
			public float[] _trickData = new float[5];
            public float[] trickData
            {
                get
                {
                    return _trickData;
                }
                set
                {
                    _trickData = value;
                }
            }

			/// <summary>
			/// Restores the defaults that getSongEnd treats as empty (pack -1, automation 0.76,
			/// shape 1), so a cleared block no longer extends the song length.
			/// </summary>
			public void clear()
            {
				packNumber = -1;
				loopNumber = 1;
				sliceNumber = -1;
				for (int i = 0; i <= 4-1; i++) {
					Automation[i] = new AutomationDataClass();
					Automation[i].start = 0.76f;
					Automation[i].end = 0.76f;
					trickData[i] = 1;
				}
			}

		}

        /// <summary>
        /// Only rows 0 to 255 are created by ClearSong and scanned by getSongEnd; rows 256 to 299
        /// are never filled by this class.
        /// </summary>
        private BlockData[,] _block = new BlockData[300, 10];


        public string Name { get; set; }
        public string Blurb { get; set; }
        public string Author { get; set; }

        public float Interval { get; set; }
        public float Freq { get; set; }

        public string ecauth { get; set; }
        public string EcUserId { get; set; }

        public int TopY { get; set; }
        public int BotY { get; set; }

        private int _bpmRaw;

        /// <summary>
        /// Setting the raw tempo updates Interval and Freq straight away, but BPM and BPMString are
        /// left as they were.
        /// </summary>
        public int BpmRaw
        {
            get
            {
                return _bpmRaw;
            }
            set
            {
                Interval = getInterval(value);
                Freq = getFreq(value);
                _bpmRaw = value;
            }
        }
        public int BPM { get; set; }
        public string BPMString { get; set; }
        public int previousBPM { get; set; }

        public int SongLength { get; set; }

        /// <summary>
        /// Replacing the whole grid recomputes SongLength at once, so the length always matches the
        /// new blocks.
        /// </summary>
        public BlockData[,] Block
        {
            get
            {
                return _block;
            }
            set
            {
                _block = value;
                SongLength = getSongEnd();
            }
        }

        public void DoSongEnd()
        {
            SongLength = getSongEnd();
        }

        /// <summary>
        /// Returns the highest row index in which any track's block differs from the cleared
        /// defaults. As a side effect, every block whose pack is -1 or lower gets its loop and
        /// slice numbers set to -1, and LoadSong calls this method for that effect alone.
        /// </summary>
        public int getSongEnd()
        {
            int sl = 0;
            for (int l = 0; l <= 255; l++)
            {
                for (int k = 0; k <= 9; k++)
                {
                    if (Block[l, k] != null)
                    {
                        if (Block[l, k].packNumber > -1)
                        {
                            sl = l;
                            //valid packet is present
                        }
                        else
                        {
                            Block[l, k].loopNumber = -1;
                            Block[l, k].sliceNumber = -1;
                        }

                        for (int i = 0; i <= 3;i++ )
                        {

                            if (Block[l,k].trickData[i] != 1)
                            {
                                sl = l;
                            }
                            if (Block[l,k].Automation[i].start != 0.76f)
                            {
                                sl = l;
                            }
                            if (Block[l,k].Automation[i].end != 0.76f)
                            {
                                sl = l;
                            }
                        }
                    }
                }
            }

            // Caps the length at row 243. For example, data found on row 250 still yields 243, so
            // save and send loops stop there.
            if (sl > 128 + 128 - 13)
            {
                sl = 128 + 128 - 13;
            }
            return sl;
        }

        /// <summary>
        /// Clamps BPM into 65 to 160, with values below 1 first set to 98. For example, 0 becomes
        /// 98, 40 becomes 65 and 200 becomes 160. It then refreshes Interval, Freq and the display
        /// string from the clamped value.
        /// </summary>
        public void SetBPM()
        {
            if (BPM < 1)
            {
                BPM = 98;
            }
            if (BPM < 65)
            {
                BPM = 65;
            }
            if (BPM > 160)
            {
                BPM = 160;
            }


            Interval = getInterval(BPM);
            Freq = getFreq(BPM);
            BPMString = System.Convert.ToString(BPM) + " BPM";
        }

        /// <summary>
        /// Returns log(t2/98) divided by the constant, rounded to two decimals. Worked example: t2
        /// = 196 gives ratio 2, ln 2 = 0.6931, and 0.6931 / 0.05776 gives 12.00. At t2 = 98 it
        /// returns 0.
        /// </summary>
        public double calculateSemiTone(float t2)
        {
            float normBPM = 98;

            double ratio = t2 / normBPM;

            double logTone = Math.Log(ratio);
            double PitchTone = (logTone / 0.05776226893067361);
            double percTone = PitchTone * 100;
            double rounded = Math.Round(percTone);

            return rounded / 100;
        }

        /// <summary>
        /// A tempo outside 65 to 160 is doubled or halved once, so 49 and 196 both act as 98.
        /// </summary>
        public float getInterval(float thisBPM)
        {

            if (thisBPM < 65)
            {
                thisBPM = thisBPM * 2;
            }
            if (thisBPM > 160)
            {
                thisBPM = thisBPM / 2;
            }


            
            // Worked example: 98 gives 98/98 × 2446 = 2446, and 130 gives about 0.7538 × 2446 ≈
            // 1844. A faster tempo therefore gives a shorter interval.
            float barlength = 98 / thisBPM;
            
            float interval = barlength * 2446f;
            
            calculateSemiTone(thisBPM);
            
            return interval;
           
        }

        private float getFreq(float thisBPM)
        {
            return Convert.ToSingle(calculateSemiTone(thisBPM));
        }

        /// <summary>
        /// Sets BPM and Interval directly without SetBPM, so Freq and BPMString keep whatever
        /// values they held before.
        /// </summary>
        public void InitValues()
        {
            BPM = 98;
            Interval = 2447;
            ClearSong();
        }

        public void InitValues(bool KeepTitles)
        {
            BPM = 98;
            Interval = 2447;
            ClearSong(KeepTitles);
        }

        public void DebugSong()
        {
            for (int c = 0; c <= 9; c++)
            {
                for (int l = 0; l <= SongLength; l++)
                {
                    for (int n = 0; n <= 3; n++)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Calls SetBPM only when BPM differs from the last value checked. On a new instance
        /// previousBPM starts at 0, so a loaded BPM of 0 is never clamped here.
        /// </summary>
        void checkBPM()
        {
            if (BPM != previousBPM)
            {
                SetBPM();
                previousBPM = BPM;
            }
        }

        /// <summary>
        /// Scans rows 0 to SongLength on every track, so SongLength must already be valid and those
        /// blocks must exist.
        /// </summary>
        public void CleanSong()
        {
            for (int SongTrackID = 0; SongTrackID <= 9; SongTrackID++)
            {
                for (int songblock = 0; songblock <= SongLength; songblock++)
                {
                    if (Block[songblock, SongTrackID].loopNumber == -1 || Block[songblock, SongTrackID].packNumber == -1)
                    {
                        // Only blocks that are empty (loop or pack -1), have all eight automation
                        // values at exactly 0 and have all four shape codes above 1 are reset.
                        // Such a block ends with the clear() defaults, because the final clear()
                        // replaces the lane objects set in the loop.
                        if (Block[songblock, SongTrackID].Automation[0].start == 0 && Block[songblock, SongTrackID].Automation[1].start == 0 && Block[songblock, SongTrackID].Automation[2].start == 0 && Block[songblock, SongTrackID].Automation[3].start == 0 && Block[songblock, SongTrackID].Automation[0].end == 0 && Block[songblock, SongTrackID].Automation[1].end == 0 && Block[songblock, SongTrackID].Automation[2].end == 0 && Block[songblock, SongTrackID].Automation[3].end == 0 && Block[songblock, SongTrackID].trickData[0] > 1 && Block[songblock, SongTrackID].trickData[1] > 1 && Block[songblock, SongTrackID].trickData[2] > 1 && Block[songblock, SongTrackID].trickData[3] > 1)
                        {
                            Block[songblock, SongTrackID].clear();
                            for (int a = 0; a <= 3; a++)
                            {
                                Block[songblock, SongTrackID].Automation[a].start = 0.75f;
                                Block[songblock, SongTrackID].Automation[a].end = 0.75f;
                                Block[songblock, SongTrackID].trickData[a] = 1;
                            }
                            Block[songblock, SongTrackID].clear();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds and returns a separate SongData, so the instance it is called on is left
        /// unchanged. A null stream raises an alert and returns null.
        /// </summary>
        public SongData LoadSong(System.IO.Stream stream)
        {
            //adapted to perform a fresh load of the design, leaving our current stuff untouched

            if (stream==null)
            {
                Game1.EZSetAlert("Loading Error", "Stream is fubar.", AlertTypes.exclamation);
                return null;
            }
            
            SongData loadingSong = new SongData();

            loadingSong.InitValues();

            System.IO.Stream fileStream = stream;

            System.IO.StreamReader fileReader = new System.IO.StreamReader(fileStream);

            loadingSong.Name = fileReader.ReadLine();
            loadingSong.Author = fileReader.ReadLine();

            // The stored value is the last row index, so l + 1 rows are read per track, and l must
            // stay below 300 to fit the grid.
            int l = System.Convert.ToInt32(fileReader.ReadLine());
            loadingSong.SongLength = l;
            for (int C = 0; C <= 9; C++)
            {
                for (int i = 0; i <= l; i++)
                {
                    loadingSong.Block[i, C].loopNumber = System.Convert.ToInt32(fileReader.ReadLine());
                    loadingSong.Block[i, C].sliceNumber = System.Convert.ToInt32(fileReader.ReadLine());
                    loadingSong.Block[i, C].packNumber = System.Convert.ToInt32(fileReader.ReadLine());
                }
            }
            // The second section holds, for each track and row, four start/end pairs parsed with
            // the invariant culture, matching how SaveSong writes them.
            for (int trk = 0; trk <= 9; trk++)
            {
                for (int b = 0; b <= l; b++)
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        loadingSong.Block[b, trk].Automation[i].start = System.Convert.ToSingle(fileReader.ReadLine(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        loadingSong.Block[b, trk].Automation[i].end = System.Convert.ToSingle(fileReader.ReadLine(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    }
                }
            }
            // The third section holds four shape codes per block, again in the invariant culture.
            for (int C = 0; C <= 9; C++)
            {
                for (int i = 0; i <= l; i++)
                {
                    for (int t = 0; t <= 3; t++)
                        loadingSong.Block[i, C].trickData[t] = System.Convert.ToSingle(fileReader.ReadLine(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                }
            }

            // The tempo line is parsed in the current culture and truncated to an integer,
            // mirroring SaveSong's culture-dependent write.
            loadingSong.BPM = (int)System.Convert.ToSingle(fileReader.ReadLine());
            string bb = fileReader.ReadLine();
            if (bb == "")
            {
                //empty blurbs arnt allowed , so we fill it
                bb = "No song notes";
            }
            loadingSong.Blurb = bb;
            fileReader.Close();

            fileStream.Close();

            // Runs only after both the reader and the stream are closed. It clamps the tempo,
            // resets empty blocks, then calls getSongEnd for its side effect of marking empty
            // blocks; the returned value is discarded and SongLength keeps the count read from the
            // file.
            loadingSong.checkBPM();
            loadingSong.CleanSong();
            loadingSong.getSongEnd();

            return loadingSong;
        }

        /// <summary>
        /// The wire order is tempo, length, blurb, author, name, then Game1's user id and auth
        /// code. After that come loop, slice and pack for each track and row, each followed by four
        /// start/end/shape triples. ReceiveSong must read in exactly this order.
        /// </summary>
        public void SendSong(PacketWriter packetWriter)
        {
            packetWriter.Write(BPM);
            packetWriter.Write(SongLength);
            packetWriter.Write(Blurb ?? "");
            packetWriter.Write(Author);
            packetWriter.Write(Name);
            packetWriter.Write(Game1.ec_userid ?? "");
            packetWriter.Write(Game1.ec_authcode ?? "");
            //publish it to the ON-LINE OTHER user
            for (int C = 0; C <= 9; C++)
            {
                for (int i = 0; i <= SongLength; i++)
                {
                    
                    packetWriter.Write(Block[i, C].loopNumber);
                    packetWriter.Write(Block[i, C].sliceNumber);
                    packetWriter.Write(Block[i, C].packNumber);

                    for (int t = 0; t <= 3; t++)
                    {
                        packetWriter.Write(Block[i, C].Automation[t].start);
                        packetWriter.Write(Block[i, C].Automation[t].end);
                        packetWriter.Write(Block[i, C].trickData[t]);
                    }
                }
            }
        }

        /// <summary>
        /// Writes into the existing blocks, so the grid must already be created. Rows past the
        /// received length keep their earlier contents.
        /// </summary>
        public void ReceiveSong(PacketReader packetReader)
        {
            BPM = packetReader.ReadInt32();
            SongLength = packetReader.ReadInt32();
            Blurb = packetReader.ReadString();
            Author = packetReader.ReadString();
            Name = packetReader.ReadString();
            EcUserId = packetReader.ReadString();
            ecauth = packetReader.ReadString();

            // A length outside 0 to 255 clears the grid and returns without reading any block
            // data. The title fields just received are kept, because the clear is called with
            // keepTitle set to true.
            if (SongLength < 0 || SongLength > 128 + 128 - 1)
            {
                ClearSong(true);
                SongLength = 0;
                return;
            }

            for (int C = 0; C <= 9; C++)
            {
                for (int i = 0; i <= SongLength; i++)
                {
                    Block[i, C].loopNumber = packetReader.ReadInt32();
                    Block[i, C].sliceNumber = packetReader.ReadInt32();
                    Block[i, C].packNumber = packetReader.ReadInt32();

                    for (int t = 0; t <= 3; t++)
                    {
                        Block[i, C].Automation[t].start = packetReader.ReadSingle();
                        Block[i, C].Automation[t].end = packetReader.ReadSingle();
                        Block[i, C].trickData[t] = packetReader.ReadSingle();
                    }
                }
            }

        }

        /// <summary>
        /// SongDetails() is evaluated before the save call, so it can change BPM from 0 to 98. The
        /// save device receives SaveSong, which writes to a given stream, under the folder name
        /// shown.
        /// </summary>
        public void DoSave(string FileName, SaveDevice saveDevice)
        {
            saveDevice.Save("SelbeVex", FileName, SaveSong, SongDetails());
        }


        /// <summary>
        /// Recomputes SongLength first, so at most rows 0 to 243 are written. The layout must stay
        /// in step with LoadSong: header lines, loop/slice/pack lines, then automation pairs, then
        /// shape codes, then BPM and blurb.
        /// </summary>
        public void SaveSong(System.IO.Stream fs)
        {
            SongLength = getSongEnd();
            int l = SongLength;
                try
                {
                    using (StreamWriter fileWriter = new StreamWriter(fs))
                    {
                        fileWriter.WriteLine(Name);
                        fileWriter.WriteLine(Author);
                        fileWriter.WriteLine(Convert.ToString(l));
                        for (int C = 0; C <= 9; C++)
                        {
                            for (int s = 0; s <= l; s++)
                            {
                                fileWriter.WriteLine(Convert.ToString(Block[s, C].loopNumber));
                                fileWriter.WriteLine(Convert.ToString(Block[s, C].sliceNumber));
                                fileWriter.WriteLine(Convert.ToString(Block[s, C].packNumber));
                            }
                        }
                        for (int C = 0; C <= 9; C++)
                        {
                            for (int s = 0; s <= l; s++)
                            {
                                for (int t = 0; t <= 3; t++)
                                {
                                    fileWriter.WriteLine(Convert.ToString(Block[s, C].Automation[t].start, CultureInfo.InvariantCulture));
                                    fileWriter.WriteLine(Convert.ToString(Block[s, C].Automation[t].end, CultureInfo.InvariantCulture));
                                }
                            }
                        }
                        for (int C = 0; C <= 9; C++)
                        {
                            for (int s = 0; s <= l; s++)
                            {
                                for (int t = 0; t <= 3; t++)
                                {
                                    fileWriter.WriteLine(Convert.ToString(Block[s, C].trickData[t], CultureInfo.InvariantCulture));
                                }
                            }
                        }
                        fileWriter.WriteLine(Convert.ToString(BPM));
                        fileWriter.WriteLine(Blurb);
                        fileWriter.Close();
                    }
                }
                catch
                {
                    // Any exception while writing is reported as an alert instead of being thrown
                    // to the caller.
                    Game1.EZSetAlert("Storage Failure", "Failed to save correctly", AlertTypes.disk);
                }
        }

        public void ClearSong()
        {
            ClearSong(false);
        }

		/// <summary>
		/// Returns the lane height factor for step k (0 to 31) under shape code tmpASV. Codes above
		/// -1, and any code not listed below, give 1.
		/// </summary>
		float getTLY(int k,float tmpASV)
        {
			float tmpTLY = 1;
			if(tmpASV>-1)
				tmpTLY = 1.0f;
			// Codes -1 to -4 are cosine waves from 1 down to 0. Trace for -1: at k = 17 the angle
			// is 0.0982 × 16 ≈ 1.571, cos is about 0, giving 0.5; for -2 at k = 1 the angle is
			// about 3.1416, giving 0.
			if(tmpASV==-1)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.09817477042468103 * (k-1))))/2f;
            }
			if(tmpASV==-2)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.09817477042468103 * (k-1+32))))/2f;
            }
			if(tmpASV==-3)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.19634954084936207 * (k-1))))/2f;
            }
			if(tmpASV==-4)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.19634954084936207 * (k-1+16))))/2f;
            }

			// Codes -5 and -6 are square waves that change every four steps. For example, at k =
			// 5, 5/4 is 1, giving 0; at k = 0 to 3 they give 1. Code -6 forces the last four steps
			// (k/4 = 7) to 1.
			if(tmpASV==-5) {
				tmpTLY = 1 - (k/4 % 2);
			}
			if(tmpASV==-6) {
				tmpTLY = 1 -  (k/4 % 2);
				if(k/4==7){
					tmpTLY = 1;
				}
				if(k/4==8){
					tmpTLY = 0;
				}
			}

			// Codes -7 to -10 repeat the -1 to -4 waves scaled into the range 0.5 to 1.
			if(tmpASV==-7) {
				tmpTLY =  0.5f + (float)(0.5f*(1f+1f*Math.Cos(0.09817477042468103 * (k-1))))/2f;
            }
			if(tmpASV==-8){
				tmpTLY =  0.5f + (float)(0.5f*(1f+1f*Math.Cos(0.09817477042468103 * (k-1+32))))/2f;
            }
			if(tmpASV==-9){
				tmpTLY =  0.5f + (float)(0.5f*(1f+1f*Math.Cos(0.19634954084936207 * (k-1))))/2f;
            }
			if(tmpASV==-10){
				tmpTLY =  0.5f + (float)(0.5f*(1f+1f*Math.Cos(0.19634954084936207 * (k-1+16))))/2f;
            }

			// Codes -11 and -12 are the -5 and -6 square waves mapped to 0.5 and 1. For example,
			// at k = 5 this gives 0 × 0.5 + 0.5 = 0.5.
			if(tmpASV==-11) {
				tmpTLY = 1 - (k/4 % 2);
				tmpTLY = tmpTLY*0.5f+0.5f;
			}
			if(tmpASV==-12) {
				tmpTLY = 1 - (k/4 % 2);
				if(k/4==7){
					tmpTLY = 1;
				}
				if(k/4==8){
					tmpTLY = 0;
				}
				tmpTLY = tmpTLY*0.5f+0.5f;
			}

			// Codes -13 to -16 are faster cosines. Trace for -13: at k = 8 the angle is 0.3927 × 8
			// ≈ 3.1416, giving 0.
			if(tmpASV==-13)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.39269908169872414 * k)))/2f;
            }
			if(tmpASV==-14)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.39269908169872414 * (k+8))))/2f;
            }
			if(tmpASV==-15)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.7853981633974483 *k)))/2f;
            }
			if(tmpASV==-16)
            {
				tmpTLY =  (float)(1f*(1f+1f*Math.Cos(0.7853981633974483 * (k+4))))/2f;
            }

			// Code -17 changes every two steps and -19 every eight steps; -18 and -20 are the same
			// waves mapped to 0.5 and 1.
			if(tmpASV==-17) {
				tmpTLY = 1 - (k/2 % 2);
			}
			if(tmpASV==-18) {
				tmpTLY = 1 - (k/2 % 2);
				tmpTLY = tmpTLY*0.5f+0.5f;
			}
			if(tmpASV==-19) {
				tmpTLY = 1 - (k/8 % 2);
			}
			if(tmpASV==-20) {
				tmpTLY = 1 - (k/8 % 2);
				tmpTLY = tmpTLY*0.5f+0.5f;
			}
			return tmpTLY;
		}

		/// <summary>
		/// Uses InputSong's block at row j and track i, not this instance's grid. The four lanes of
		/// 32 steps give 128 points that march right one unit per step, while each point's height
		/// comes from the shape value times the lane's current ratio.
		/// </summary>
		public VertexPositionColor[] CalculateVertex(SongData InputSong,int j,int i,Color linecol)
        {	

            VertexPositionColor[] verts = new VertexPositionColor[128+2];

			int H = 48;

			int VertexPositionIndex = 0;

			Color dimmedColor = linecol;
			// All four channels are halved, alpha included. The dimmed colour is used when the
			// previous row's block on the same track has no loop or no pack; row 0 always uses the
			// full colour.
			dimmedColor = new Color((int)(linecol.R)/2,  (int)(linecol.G)/2,(int)(linecol.B)/2,(int)(linecol.A)/2);
			Color vertexColor = linecol;
			if(j>0)
            {
				if(InputSong.Block[j-1,i].loopNumber>-1 && InputSong.Block[j-1,i].packNumber>-1)
                {
					vertexColor = linecol;
				}else
                {
					vertexColor = dimmedColor;
				}
			}
            for (int n2 = 0; n2 < 4; n2++)
            {
                float TLvalue = InputSong.Block[j, i].trickData[n2];
				
				float screenPosY = 0f;
				float TL = 0.0f;
				float startRatio = InputSong.Block[j, i].Automation[n2].start;
				float endRatio = InputSong.Block[j, i].Automation[n2].end;
				float totalChange = endRatio - startRatio;
				// Each step moves the ratio by a thirty-second of the lane's total change, so it
				// starts at the start value and ends one step short of the end value.
				float EachStep = totalChange / 32;

                int k;
				for (k = 0; k < 32; k++)
                {
                    // The index runs from 1 to 128 across the four lanes, so lane n2 covers x
                    // positions 32·n2+1 to 32·n2+32. Only the last step is clamped down to 127.
                    VertexPositionIndex++;
					TL = getTLY(k,TLvalue);
                    float VertexPositionEasedIndex = VertexPositionIndex;

                    if (VertexPositionEasedIndex > 127)
                    {
                        VertexPositionEasedIndex = 127;
                    }

                    TL = TL * startRatio;

                    // A height factor of 1 draws at y = 0 and 0 draws at y = 48. With the defaults
                    // (shape 1, ratio 0.76), every point sits at 48 × 0.24 = 11.52.
                    screenPosY = H * (1f - TL);

                    startRatio = startRatio + (EachStep * 1.00f);

                        // Each step writes its point into three adjacent slots. Afterwards slot m
                        // holds step m+1 for slots 0 to 127, and slots 128 and 129 both repeat
                        // step 128, which reaches the last array index.
                        verts[VertexPositionIndex-1] = new VertexPositionColor(
                            new Vector3( VertexPositionEasedIndex, screenPosY, 0f), vertexColor);

                        verts[VertexPositionIndex+1] = new VertexPositionColor(
                            new Vector3(VertexPositionEasedIndex, screenPosY, 0f), vertexColor);

                        verts[VertexPositionIndex] = new VertexPositionColor(
                            new Vector3(VertexPositionEasedIndex, screenPosY, 0f), vertexColor);
				}
			}
            return verts;
		}

        /// <summary>
        /// Builds a one-line summary such as "(Author) Name±[0:24] 98 BPM 9 Blocks,notes". As a
        /// side effect, a BPM of 0 is changed to 98.
        /// </summary>
        public string SongDetails()
        {
            string tblurb = "";

            if (BPM == 0)
            {
                BPM = 98;
            }

            if (Blurb != null)
            {
                tblurb = Blurb;
            }

            if (tblurb == "")
            {
                tblurb = "No song blurb";
            }



            // Integer arithmetic throughout. Worked example: SongLength 9 at 98 BPM gives 10 ×
            // 2446 = 24460, and 24460 / 1000 is 24.
            int time = (SongLength + 1) * (int)(getInterval(BPM)) / 1000;
            // Subtracting just under 0.5 before Convert.ToInt32 rounds makes this a floor. For
            // example, 24/60 = 0.4 becomes 0 minutes, and 90/60 = 1.5 becomes 1.
            int m = Convert.ToInt32((((float)time / 60) - 0.49999999999999));
            int s = 0;

            s = time % 60;
            string se = "";
            if (s < 10)
            {
                se = "0" + Convert.ToString((s));
            }
            else
            {
                se = Convert.ToString((s));
            }

            string songmuzak = "(" + Author + ") " + Name + "±[" + Convert.ToString(m) + ":" +
                se + "] " + BPM + " BPM " + SongLength + " Blocks," + tblurb;

            return songmuzak;

        }

        /// <summary>
        /// Rebuilds rows 0 to 255 of every track with new BlockData objects and fresh lanes set to
        /// the empty defaults. Unless keepTitle is true, the blurb and author are blanked and the
        /// name is set to Game1.Translate(23).
        /// </summary>
        public void ClearSong(bool KeepTitle)
        {
            if (!KeepTitle)
            {
                Blurb = "";
                Author = "";
                Name = Game1.Translate(23);
            }

            for (int C = 0; C <= 9; C++)
            {
                for (int T = 0; T <= 128+128-1; T++)
                {
                    Block[T, C] = new BlockData();
                    Block[T, C].packNumber = -1;
                    Block[T, C].loopNumber = 1;
                    Block[T, C].sliceNumber = -1;
                    for (int d = 0; d <= 3; d++)
                    {
                        Block[T, C].Automation[d] = new AutomationDataClass();
                        Block[T, C].Automation[d].start = 0.76f;
                        Block[T, C].Automation[d].end = 0.76f;
                        Block[T, C].trickData[d] = 1.0f;
                    }
                }
            }
        }
    }
}
