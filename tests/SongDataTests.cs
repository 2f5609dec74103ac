/*
 * Checks that a song written by SaveSong comes back whole through LoadSong. A song with two placed
 * loops, one automation range and one trick value is saved to a memory stream, and a fresh
 * SongData reads the bytes back, so each field is compared with what was set.
 */
using System.IO;
using Xunit;

namespace selbevex.Tests
{
    public class SongDataTests
    {
        static SongData SongWithLoops()
        {
            SongData song = new SongData();
            song.InitValues();
            song.Name = "Round Trip";
            song.Author = "Tester";
            song.Blurb = "notes";
            song.BPM = 120;
            song.Block[0, 0].packNumber = 0;
            song.Block[0, 0].loopNumber = 3;
            song.Block[0, 0].sliceNumber = 2;
            song.Block[5, 9].packNumber = 0;
            song.Block[5, 9].loopNumber = 7;
            song.Block[5, 9].sliceNumber = 4;
            song.Block[2, 4].Automation[1].start = 0.25f;
            song.Block[2, 4].Automation[1].end = 0.5f;
            song.Block[3, 4].trickData[2] = -5f;
            return song;
        }

        [Fact]
        public void SavedSongLoadsBackWithBlocksAutomationAndTempo()
        {
            MemoryStream stream = new MemoryStream();
            SongWithLoops().SaveSong(stream);

            // Loading reads from a new stream over the saved bytes, so it starts at position 0
            // rather than at the end the save left.
            SongData loaded = new SongData().LoadSong(new MemoryStream(stream.ToArray()));

            Assert.Equal("Round Trip", loaded.Name);
            Assert.Equal("Tester", loaded.Author);
            Assert.Equal("notes", loaded.Blurb);
            Assert.Equal(120, loaded.BPM);
            // The interval follows the tempo: 98 / 120 × 2446 ≈ 1997.6 ms.
            Assert.Equal(98f / 120f * 2446f, loaded.Interval, 1);
            // The length is 5, the index of the last used block, and an unplaced block reads back
            // with pack -1.
            Assert.Equal(5, loaded.SongLength);
            Assert.Equal(3, loaded.Block[0, 0].loopNumber);
            Assert.Equal(2, loaded.Block[0, 0].sliceNumber);
            Assert.Equal(7, loaded.Block[5, 9].loopNumber);
            Assert.Equal(4, loaded.Block[5, 9].sliceNumber);
            Assert.Equal(0.25f, loaded.Block[2, 4].Automation[1].start);
            Assert.Equal(0.5f, loaded.Block[2, 4].Automation[1].end);
            Assert.Equal(-5f, loaded.Block[3, 4].trickData[2]);
            Assert.Equal(-1, loaded.Block[1, 0].packNumber);
        }
    }
}
