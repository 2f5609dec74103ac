using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace selbevex.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// The pack list and loop-name files load, through the program's loader, into the loop
        /// names the insert menu lists for a lead channel.
        /// </summary>
        [Fact]
        public void PackListsAndLoopNamesFillTheInsertMenu()
        {
            GameHost.ToEditor();
            string[] pack = File.ReadAllLines("C/lead.txt");
            string[] loops = File.ReadAllLines("C/PackLoopNames/lead_" + pack[0] + ".txt").Select(l => l.Split('|')[0]).ToArray();
            GameHost.Run(g =>
            {
                GameHost.Call("clearSong");
                GameHost.Set("cursY", 2);
                GameHost.Get<bool[]>("contextmenu_popup_have_seen_this_session")[2] = true;
                GameHost.Call("InsertMenuIncTuts", 0);
            });
            GameHost.WaitFor(() => GameHost.Get<short>("NMScurrentmenu") == 7 && GameHost.Get<bool>("MenuListIsValid"), 10);
            string[] shown = GameHost.Get<string[]>("menuText").Take(loops.Length).ToArray();
            Assert.Equal(pack[1], GameHost.Get<string[,]>("packnames")[1, 0]);
            Assert.Equal(loops, shown);
            GameHost.ToEditor();

            // A folder list of two packs loads the loop names of both.
            try
            {
                File.WriteAllLines("C/lead.txt", pack.Concat(pack).ToArray());
                GameHost.Run(g => GameHost.Call("LoadAllNames", false));
                Assert.Equal(loops[0], GameHost.Get<string[,,]>("wavName")[0, 1, 1]);
            }
            finally
            {
                File.WriteAllLines("C/lead.txt", pack);
                GameHost.Run(g => { GameHost.Call("LoadAllNames", false); GameHost.Get<bool[,]>("packActive")[1, 1] = false; });
            }
        }

        /// <summary>
        /// For every folder, the cue the play core builds for the pack's last loop and last slice
        /// is in that folder's sound bank.
        /// </summary>
        [Fact]
        public void PlayCoreCueNamesExistInEverySoundBank()
        {
            GameHost.ToEditor();
            string[] played = GameHost.Run(g =>
            {
                int[,] highest = GameHost.Get<int[,]>("mxSounds");
                string[] names = new string[6];
                for (int type = 0; type < 6; type++)
                {
                    Cue cue = (Cue)GameHost.Call("PlaySound", type, 0, highest[type, 0], 4, 0f);
                    names[type] = cue == null ? null : cue.Name;
                    if (cue != null) cue.Stop(AudioStopOptions.Immediate);
                }
                return names;
            });
            string[] folders = { "breaks", "lead", "bass", "atmos", "vocals", "oneshot" };
            for (int type = 0; type < 6; type++)
            {
                string packName = File.ReadAllLines("C/" + folders[type] + ".txt")[1];
                int last = int.Parse(File.ReadAllLines("C/" + folders[type] + ".txt")[2]);
                Assert.Equal(string.Format("{0}_{1}_{2:00}-04", folders[type], packName, last), played[type]);
            }
        }
    }
}
