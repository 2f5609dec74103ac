using Microsoft.Xna.Framework.Graphics;

namespace MNCExtend.textureStor
{
    /// <summary>
    /// One GUI image, as handed out by ExtendedContentManager.ContentLoad.
    /// </summary>
    public class TextureUnit
    {
        readonly Texture2D texture;

        public TextureUnit(Texture2D texture)
        {
            this.texture = texture;
        }

        public Texture2D GetTexture()
        {
            return texture;
        }
    }
}
