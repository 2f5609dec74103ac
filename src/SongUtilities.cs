/*
 * Edits songs laid out as a grid of columns (x, up to 299) by 10 rows (y) of blocks. Most
 * operations first build a fresh copy with CopySong or BlockCopy, so the caller gets a new
 * SongData back. Selections are normalised with Min/Max, so the two x ends and the two y ends may
 * be given in either order. MakeCopyBuffer packs a selection into a SongData whose SongLength,
 * TopY and BotY describe its size, and the paste and ripple-insert methods read those fields back.
 * The remaining methods list saved song files and build summary strings by loading songs through
 * Game1.saveDevice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.IO.IsolatedStorage;
using EZStorage;

namespace selbevex {
    class SongUtilities {


        /// <summary>
        /// Builds the block value that the clear operations write into cells: pack and slice of -1,
        /// loop 1, four automation entries with start and end of 0.76, and trick values of 1.
        /// </summary>
        public SongData.BlockData ClearBlock() {
            SongData.BlockData CleanBlock = new SongData.BlockData();
            CleanBlock.packNumber = -1;
            CleanBlock.loopNumber = 1;
            CleanBlock.sliceNumber = -1;
            CleanBlock.Automation = new SongData.AutomationDataClass[4];
            for (int j = 0; j <= 3; j++) {
                CleanBlock.Automation[j] = new SongData.AutomationDataClass();
                CleanBlock.Automation[j].start = 0.76f;
                CleanBlock.Automation[j].end = 0.76f;
                CleanBlock.trickData[j] = 1f;
            }
            return CleanBlock;
        }

        /// <summary>
        /// Copies the header fields, then deep-copies every block in columns 0 to 298 and rows 0 to
        /// 9 through BlockCopy. It calls SetBPM last, after BPM has been copied.
        /// </summary>
        public SongData CopySong(SongData InputSong) {
            SongData copySong = new selbevex.SongData();
            copySong.InitValues();
            copySong.BPM = InputSong.BPM;
            copySong.SongLength = InputSong.SongLength;
            copySong.Blurb = InputSong.Blurb;
            copySong.Author = InputSong.Author;
            copySong.Name = InputSong.Name;

            for (int i = 0; i < 299; i++) {
                for (int j = 0; j < 10; j++) {
                    copySong.Block[i, j] = BlockCopy(InputSong.Block[i, j]);

                }
            }
            copySong.SetBPM();
            return copySong;
        }



        /// <summary>
        /// A null block stays null, so empty cells survive a copy. Otherwise the four automation
        /// pairs and trick values are read into temporary arrays and then written into new objects,
        /// so the result shares no automation objects with the input.
        /// </summary>
        public SongData.BlockData BlockCopy(SongData.BlockData InputBlock) {
            if (InputBlock != null) {
                SongData.BlockData MyBlock = new SongData.BlockData();
                MyBlock.packNumber = InputBlock.packNumber;
                MyBlock.loopNumber = InputBlock.loopNumber;
                MyBlock.sliceNumber = InputBlock.sliceNumber;

                SongData.AutomationDataClass[] ad = new SongData.AutomationDataClass[4];
                float[] td = new float[4];

                for (int j = 0; j <= 3; j++) {
                    ad[j] = new SongData.AutomationDataClass();
                    ad[j].start = InputBlock.Automation[j].start;
                    ad[j].end = InputBlock.Automation[j].end;
                    td[j] = InputBlock.trickData[j];
                }

                MyBlock.Automation = new SongData.AutomationDataClass[4];
                for (int j = 0; j <= 3; j++) {
                    MyBlock.Automation[j] = new SongData.AutomationDataClass();
                    MyBlock.Automation[j].start = ad[j].start;
                    MyBlock.Automation[j].end = ad[j].end;
                    MyBlock.trickData[j] = td[j];
                }

                return MyBlock;

            }
            return null;
        }

        /// <summary>
        /// Replaces every cell in the inclusive rectangle with ClearBlock on a copy of the song.
        /// For example, CopyStart 12, CopyEnd 10 and rows 3 and 1 clear columns 10 to 12 in rows 1
        /// to 3.
        /// </summary>
        public SongData ClearArea(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY) {

            int x1 = Math.Min(CopyStart, CopyEnd);
            int x2 = Math.Max(CopyStart, CopyEnd);
            int y1 = Math.Max(topY, botY);
            int y2 = Math.Min(topY, botY);
            SongData outputsong = new SongData();
            outputsong.InitValues();
            outputsong = CopySong(inputsong); //copy the data from the song into copy..
            int bufferPointer = -1;

            for (int i = x1; i <= x2; i++) {
                bufferPointer++;
                for (int j = y2; j <= y1; j++) {
                    outputsong.Block[i, j] = ClearBlock();
                }
            }

            return outputsong;
        }



        /// <summary>
        /// Packs the selection so that its first column lands at buffer column 0, while rows keep
        /// their own indices. For example, columns 10 to 12 and rows 1 to 3 fill buffer columns 0
        /// to 2, with SongLength 2 (width minus one), TopY 3 and BotY 1.
        /// </summary>
        public SongData MakeCopyBuffer(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY) {


            int x1 = Math.Min(CopyStart, CopyEnd);
            int x2 = Math.Max(CopyStart, CopyEnd);
            int y1 = Math.Max(topY, botY);
            int y2 = Math.Min(topY, botY);
            SongData outputsong = new SongData();
            outputsong.InitValues();
            int bufferPointer = -1;

            for (int i = x1; i <= x2; i++) {
                bufferPointer++;
                for (int j = y2; j <= y1; j++) {
                    outputsong.Block[bufferPointer, j] = BlockCopy(inputsong.Block[i, j]);
                }
            }
            outputsong.SongLength = x2 - x1;
            outputsong.TopY = y1;
            outputsong.BotY = y2;

            return outputsong;
        }



        /// <summary>
        /// Copy and cut share one implementation; the flag decides whether the source columns are
        /// ripple-deleted afterwards.
        /// </summary>
        public SongData RippleCopyPaste(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY, int pastePosition) {
            return RippleCutPaste(inputsong, CopyStart, CopyEnd, topY, botY, pastePosition, false);
        }

        public SongData RippleCutPaste(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY, int pastePosition) {
            return RippleCutPaste(inputsong, CopyStart, CopyEnd, topY, botY, pastePosition, true);
        }

        /// <summary>
        /// Writes buffer columns 0 to SongLength into the rows BotY to TopY, starting at xpos. The
        /// last target column is capped at 299: with xpos 297 and SongLength 5, only buffer columns
        /// 0 to 2 reach columns 297 to 299.
        /// </summary>
        public SongData PasteOverwrite(SongData inputsong, SongData copybuffer, int xpos) {

            SongData outputsong = new SongData();

            outputsong.InitValues();
            outputsong = CopySong(inputsong);
            int bufferPointer = -1;
            for (int i = xpos; i <= Math.Min(xpos + copybuffer.SongLength, 299); i++) {
                bufferPointer++;
                for (int j = copybuffer.BotY; j <= copybuffer.TopY; j++) {
                    outputsong.Block[i, j] = BlockCopy(copybuffer.Block[bufferPointer, j]);
                }
            }
            return outputsong;
        }

        public SongData PasteDuplicate(SongData inputsong, SongData copybuffer, int xpos) {

            SongData outputsong = new SongData();

            outputsong.InitValues();
            outputsong = CopySong(inputsong);

            int bufferPointer = -1;
            // targetRow is TopY swapped with its paired row: an even row moves up one and an odd
            // row moves down one, so 4 becomes 5 and 5 becomes 4.
            int lastColumn = Math.Min(xpos + copybuffer.SongLength, 299);
            int targetRow = copybuffer.TopY;
            if (targetRow % 2 == 0) {
                targetRow += 1;
            } else {
                targetRow -= 1;
            }

            // Each buffer row from BotY to TopY is written into the same targetRow, so the row
            // written last, TopY, is what stays there.
            for (int i = xpos; i <= lastColumn; i++) {
                bufferPointer++;
                for (int j = copybuffer.BotY; j <= copybuffer.TopY; j++) {
                    outputsong.Block[i, targetRow] = BlockCopy(copybuffer.Block[bufferPointer, j]);
                }
            }
            return outputsong;
        }

        /// <summary>
        /// Rows outside the selection are copied unchanged. Each selected row is rebuilt by walking
        /// source columns from 0 and splicing in the selected columns when the walk reaches
        /// pastePosition, so later columns move right by length + 1. For example, with x1 10, x2 12
        /// and pastePosition 5, output columns 5 to 7 hold source columns 10 to 12, and source
        /// column 5 lands at column 8.
        /// </summary>
        public SongData RippleCutPaste(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY, int pastePosition, bool cut) {

            int x1 = Math.Min(CopyStart, CopyEnd);
            int x2 = Math.Max(CopyStart, CopyEnd);
            int y1 = Math.Max(topY, botY);
            int y2 = Math.Min(topY, botY);
            SongData outputsong = new SongData();
            outputsong.InitValues();

            int length = x2 - x1;

            // The new song starts from InitValues rather than a copy, so every cell is filled
            // explicitly by one of the two branches.
            for (int y = 0; y < 10; y++) {
                // y2 and y1 are the lower and higher rows, so topY and botY may come in either order.
                if (y < y2 || y > y1) {
                    for (int x = 0; x < 299; x++) {
                        outputsong.Block[x, y] = BlockCopy(inputsong.Block[x, y]);
                    }

                } else {
                    //row is in region we have cut/copied

                    int pc = -1; // pointer to outputsong ( which is input - (x2 - x1)

                    // The walk stops at 299 - length, so the source columns that would be pushed
                    // past the end are dropped.
                    for (int x = 0; x < 299 - length; x++) {

                        if (x == pastePosition) {
                            for (int xx = x1; xx <= x2; xx++) {
                                pc++;
                                outputsong.Block[pc, y] = BlockCopy(inputsong.Block[xx, y]);

                            }
                        }
                        pc++;
                        outputsong.Block[pc, y] = BlockCopy(inputsong.Block[x, y]);
                    }
                }
            }

            // An insert before the source pushes the source right by the length + 1 inserted
            // columns. This keeps the delete aimed at the moved copy.
            if (pastePosition < x1) {
                x1 += length + 1;
                x2 += length + 1;
            }

            // The delete runs on the pasted result. Its range has already been shifted above when
            // the paste came before the source, so with the example above the delete removes
            // columns 13 to 15.
            if (cut) {
                outputsong = RippleDelete(outputsong, x1, x2, y1, y2);
            }
            return outputsong;
        }

        /// <summary>
        /// Works like ClearArea: it blanks the rectangle on a copy of the song without shifting any
        /// column.
        /// </summary>
        public SongData RippleBlank(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY) {

            int x1 = Math.Min(CopyStart, CopyEnd);
            int x2 = Math.Max(CopyStart, CopyEnd);
            int y1 = Math.Max(topY, botY);
            int y2 = Math.Min(topY, botY);
            SongData outputsong = new SongData();
            outputsong.InitValues();
            outputsong = CopySong(inputsong);

            for (int x = x1; x <= x2; x++) {
                for (int y = y2; y <= y1; y++) {
                    outputsong.Block[x, y] = ClearBlock();
                }
            }
            return outputsong;
        }

        /// <summary>
        /// Blanks from pastePosition to pastePosition + length and saves the tail from
        /// pastePosition to 299 as a buffer. It then writes the inserted columns and pastes the
        /// saved tail at pastePosition + length + 1. The tail paste runs last, so it wins wherever
        /// it overlaps the inserted range.
        /// </summary>
        public SongData RippleInsert(SongData inputsong, SongData copy, int pastePosition) {

            int y1 = copy.TopY;
            int y2 = copy.BotY;
            int length = copy.SongLength;
            // shift all the blocks from passePosition to 299-position right by size of copy
            int newStart = pastePosition + length;

            SongData blank = new SongData();
            blank.InitValues();
            blank = RippleBlank(inputsong, pastePosition, newStart, y1, y2);

            SongData cb = new SongData();
            cb.InitValues();
            cb = MakeCopyBuffer(inputsong, pastePosition, 299, y1, y2);

            int bufferPointer = -1;

            // The loop runs to newStart + 1, so it reads length + 2 buffer columns. For example,
            // pastePosition 20 and length 2 write columns 20 to 23 from buffer columns 0 to 3.
            for (int i = pastePosition; i <= newStart + 1; i++) {
                bufferPointer++;
                for (int j = y2; j <= y1; j++) {
                    blank.Block[i, j] = BlockCopy(copy.Block[bufferPointer, j]);
                }
            }
            blank = PasteOverwrite(blank, cb, pastePosition + length + 1);
            return blank;
        }

        /// <summary>
        /// Opens a gap instead of inserting content: the range is blanked and the tail from
        /// newStart is saved, then the cells from newStart to newEnd + 1 are cleared in place.
        /// Finally the saved tail is pasted at newEnd + 1, so it takes over that last cleared
        /// column.
        /// </summary>
        public SongData RippleInsertNothing(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY) {

            int y1 = Math.Max(topY, botY);
            int y2 = Math.Min(topY, botY);
            int newStart = Math.Min(CopyStart, CopyEnd);
            int newEnd = Math.Max(CopyStart, CopyEnd);

            SongData blank = new SongData();
            blank.InitValues();
            blank = RippleBlank(inputsong, newStart, newEnd, y1, y2);

            SongData cb = new SongData();
            cb.InitValues();
            cb = MakeCopyBuffer(inputsong, newStart, 299, y1, y2);

            int bufferPointer = -1;

            for (int i = newStart; i <= newEnd + 1; i++) {
                bufferPointer++;
                for (int j = y2; j <= y1; j++) {
                    // Calls clear on the existing block, so every cell in this range must be
                    // non-null.
                    blank.Block[i, j].clear();
                }
            }
            blank = PasteOverwrite(blank, cb, newEnd + 1);
            return blank;
        }



        /// <summary>
        /// Compacts the selected rows leftwards, skipping columns x1 to x2; other rows stay as they
        /// are. For example, deleting columns 10 to 12 moves column 13 to 10 and column 14 to 11.
        /// Columns past the last compacted position keep their old contents.
        /// </summary>
        public SongData RippleDelete(SongData inputsong, int CopyStart, int CopyEnd, int topY, int botY) {


            int x1 = Math.Min(CopyStart, CopyEnd);
            int x2 = Math.Max(CopyStart, CopyEnd);
            int y1 = Math.Max(topY, botY);
            int y2 = Math.Min(topY, botY);
            SongData outputsong = new SongData();
            outputsong.InitValues();
            outputsong = CopySong(inputsong);

            int destPointer = -1;
            // In each iteration, column x is copied whole before the compacted write. destPointer
            // never exceeds x, so when destPointer equals x (columns before the selection) the
            // compacted write lands last, and later iterations only copy columns above it.
            for (int x = 0; x < 299; x++) {
                for (int y = 0; y <= 9; y++) {
                    if (BlockCopy(inputsong.Block[x, y]) != null) {
                        outputsong.Block[x, y] = BlockCopy(inputsong.Block[x, y]);
                    };
                }
                if (x < x1 || x > x2) {
                    destPointer++;
                    for (int y = y2; y <= y1; y++) {
                        if (inputsong.Block[x, y] != null) {
                            outputsong.Block[destPointer, y] = BlockCopy(inputsong.Block[x, y]);
                        };
                    }
                }
            }

            return outputsong;
        }


        /// <summary>
        /// Returns null when the list is empty or its first entry is "No files...". Otherwise it
        /// returns an array one longer than the list, where every listed file gets the same fixed
        /// date and the extra last slot keeps DateTime's default value.
        /// </summary>
        public DateTime[] LoadFileDates(ISaveDevice saveDevice, string[] fileList) {
            if (fileList.Length > 0) {
                if (fileList[0] != "No files...") {
                    DateTime[] mf = new DateTime[fileList.Length + 1];

                    int ct = 0;
                    foreach (string fn in fileList) {

                        
                        saveDevice.BuildPath("SelbeVex", fn);
                        mf[ct] = Convert.ToDateTime("01/01/1971");
                        ct++;
                    }
                    return mf;
                } else {
                    return null;
                }
            }
            return null;
        }

        public System.Collections.Generic.IEnumerable<DirObject> LoadFiles(ISaveDevice saveDevice) { return LoadFiles(saveDevice, ""); }


        /// <summary>
        /// Lists .EZ5 files under the given folder, while the folder named "OldSongs" is listed for
        /// .EZ4 files instead. The parameterless overload passes an empty folder, which gives the
        /// path "\".
        /// </summary>
        public System.Collections.Generic.IEnumerable<DirObject> LoadFiles(ISaveDevice saveDevice, string Folder) {
            var fs = saveDevice.GetFilesExtended("SelbeVex", Folder + "\\", ".EZ5");
            if (Folder == "OldSongs") { fs = saveDevice.GetFilesExtended("SelbeVex", "OldSongs\\", ".EZ4"); }
            if (fs != null) {
                return fs;
            } else {
                // With no file list, the caller gets a single "No files..." entry instead of null.
                DirObject dn = new DirObject();
                dn.Filename = "No files...";
                dn.DateModified = Convert.ToDateTime("01/01/1970");
                dn.DateCreated = Convert.ToDateTime("01/01/1970");
                dn.Details = "";
                List<DirObject> d = new List<DirObject>();
                d.Add(dn);
                return d;
            }
        }

        /// <summary>
        /// Loads the whole song from the save device just to format its author and name as
        /// "(Author) Name".
        /// </summary>
        public string SongDetails(string filename) {
            string returnstring = "Error";
            SongData loadedSong = new SongData();
            loadedSong.InitValues();

            System.IO.Stream file = Game1.saveDevice.LoadStream("SelbeVex",Game1.saveDeviceBuildPath("SelbeVex",filename));
            loadedSong = loadedSong.LoadSong(file);
            returnstring = "(" + loadedSong.Author + ") " + loadedSong.Name;
            return returnstring;
        }
        
        public string SongDetailsBlurb(string filename) {
			string returnstring = "Error";          
			SongData loadedSong = new SongData();
                loadedSong.InitValues();
                Stream file = Game1.saveDevice.LoadStream("SelbeVex", Game1.saveDeviceBuildPath("SelbeVex", filename));
                loadedSong = loadedSong.LoadSong(file);

			string blurb = "";
			blurb = loadedSong.Blurb;
			if (blurb == "") { blurb = "No song blurb"; }

			// The column count (SongLength + 1) is multiplied by the truncated getInterval(BPM)
			// and divided by 1000 to get seconds. For example, SongLength 99 and interval 500 give
			// 100 * 500 / 1000 = 50.
			int secs = (loadedSong.SongLength + 1) * (int)loadedSong.getInterval(loadedSong.BPM) / 1000;
			// secs / 60 is integer division, so subtracting just under 0.5 and converting rounds
			// back to that same quotient. For example, 125 seconds gives 2 - 0.4999… ≈ 1.5, which
			// converts to 2, and the remainder 5 is padded to "05", giving "[2:05]".
			int mins = Convert.ToInt32(secs / 60 - 0.499999999999999);
			int secs2 = secs % 60;
			string secsString;
			if (secs2 < 10) { secsString = "0" + Convert.ToString(secs2); } else { secsString = Convert.ToString(secs2); }
			returnstring = "[" + Convert.ToString(mins) + ":" + secsString + "] " + loadedSong.BPM + " BPM " + blurb;



			return returnstring;
		}

    	public string SongDetailsAndBlurb(string filename)
		{

			// Unlike the two methods above, this reads the Details text from the save device's
			// file info without loading the song.
			return Game1.saveDevice.GetFileInfo("SelbeVex",filename).Details;
		}

    }
}
