using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using MNCExtend.textureStor;

namespace MNCExtend
{
    /// <summary>
    /// The library's shared state: the TextureUnits that ContentLoad has handed out, one per
    /// asset path, so an image that is asked for again (a pop-up's picture) is not wrapped twice.
    /// </summary>
    public static class content
    {
        static Dictionary<string, TextureUnit> units;

        /// <summary>
        /// Set when the program shuts down; ContentLoad then loads nothing more. The library
        /// starts no threads of its own, so nothing else is left running.
        /// </summary>
        public static bool quit;

        public static void init()
        {
            units = new Dictionary<string, TextureUnit>();
            quit = false;
        }

        public static Texture2D texture(TextureUnit unit)
        {
            return unit == null ? null : unit.GetTexture();
        }

        internal static TextureUnit Keep(string path, ExtendedContentManager cm, string assetName)
        {
            lock (units)
            {
                TextureUnit unit;
                if (!units.TryGetValue(path, out unit))
                {
                    unit = new TextureUnit(cm.Load<Texture2D>(assetName));
                    units.Add(path, unit);
                }
                return unit;
            }
        }
    }
}
