using System;
using System.IO;
using Microsoft.Xna.Framework.Content;
using MNCExtend.textureStor;

namespace MNCExtend
{
    /// <summary>
    /// A ContentManager that also hands out GUI images as TextureUnits.
    /// </summary>
    public class ExtendedContentManager : ContentManager
    {
        public ExtendedContentManager(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        /// <summary>
        /// Loads the image assetName under the current RootDirectory.
        /// </summary>
        public TextureUnit ContentLoad(string assetName)
        {
            if (content.quit) return null;
            string path = Path.Combine(RootDirectory, assetName).Replace('\\', '/').Replace("//", "/");
            return content.Keep(path, this, assetName);
        }
    }
}
