/*
 * Forwards every Begin, End, Draw and DrawString call to the one SpriteBatch stored by Initialize,
 * so Initialize has to run before any other call. The TextureUnit overloads unwrap their unit
 * through content.texture and then draw as the matching Texture2D call would. The byte overloads
 * turn the alpha into a tint with Alpha. Begin and End only bracket the underlying batch, so
 * SpriteBatch's rule still holds: every draw must come between a Begin and its End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MNCExtend.textureStor;

namespace MNCExtend
{
    /// <summary>
    /// Wraps the game's SpriteBatch so the same calls draw TextureUnits and plain textures. A byte
    /// argument is the alpha the image is drawn with; where no colour is given the image is drawn
    /// white (unchanged).
    /// </summary>
    public class ExtendedSpriteBatch
    {
        /// <summary>
        /// Null until Initialize runs, and every member uses it without a check, so any call before
        /// Initialize throws a NullReferenceException.
        /// </summary>
        SpriteBatch core;

        /// <summary>
        /// Draws through core. A TextureUnit already holds its texture, so cm is not needed here.
        /// </summary>
        public void Initialize(SpriteBatch core, ExtendedContentManager cm)
        {
            this.core = core;
        }

        /// <summary>
        /// Uses SpriteBatch's default settings. Each Begin needs its End before the next Begin.
        /// </summary>
        public void Begin()
        {
            core.Begin();
        }

        /// <summary>
        /// With immediate set, each draw goes to the device as it is called.
        /// </summary>
        public void Begin(bool immediate)
        {
            // Both modes use AlphaBlend and draw in call order, which the shadow in DrawString
            // depends on. Deferred holds the draws until End.
            core.Begin(immediate ? SpriteSortMode.Immediate : SpriteSortMode.Deferred, BlendState.AlphaBlend);
        }

        public void End()
        {
            core.End();
        }

        /// <summary>
        /// Scales all four channels, which gives premultiplied white at that opacity, the form
        /// AlphaBlend expects. Alpha 255 gives opaque white and 0 gives full transparency. Alpha
        /// 128 scales by 128/255 ≈ 0.502, about 128 in each of R, G, B and A.
        /// </summary>
        static Color Alpha(byte alpha)
        {
            return Color.White * (alpha / 255f);
        }

        public void Draw(TextureUnit texture, Vector2 position)
        {
            // content.texture passes a null unit on as a null texture, and core.Draw receives it
            // unchanged. ContentLoad returns such a null unit once quit is set.
            core.Draw(content.texture(texture), position, Color.White);
        }

        public void Draw(TextureUnit texture, Vector2 position, Color color)
        {
            core.Draw(content.texture(texture), position, color);
        }

        public void Draw(TextureUnit texture, Vector2 position, byte alpha)
        {
            core.Draw(content.texture(texture), position, Alpha(alpha));
        }

        /// <summary>
        /// A null sourceRectangle draws the whole texture.
        /// </summary>
        public void Draw(TextureUnit texture, Vector2 position, Rectangle? sourceRectangle, byte alpha)
        {
            core.Draw(content.texture(texture), position, sourceRectangle, Alpha(alpha));
        }

        public void Draw(TextureUnit texture, Vector2 position, Rectangle? sourceRectangle, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            core.Draw(content.texture(texture), position, sourceRectangle, Color.White, rotation, origin, scale, effects, layerDepth);
        }

        public void Draw(TextureUnit texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            core.Draw(content.texture(texture), position, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
        }

        public void Draw(TextureUnit texture, Rectangle destinationRectangle)
        {
            core.Draw(content.texture(texture), destinationRectangle, Color.White);
        }

        public void Draw(TextureUnit texture, Rectangle destinationRectangle, Color color)
        {
            core.Draw(content.texture(texture), destinationRectangle, color);
        }

        public void Draw(TextureUnit texture, Rectangle destinationRectangle, byte alpha)
        {
            core.Draw(content.texture(texture), destinationRectangle, Alpha(alpha));
        }

        /// <summary>
        /// Stretches the source part of the image, or the whole image when the rectangle is null,
        /// over destinationRectangle without tint.
        /// </summary>
        public void Draw(TextureUnit texture, Rectangle destinationRectangle, Rectangle? sourceRectangle)
        {
            core.Draw(content.texture(texture), destinationRectangle, sourceRectangle, Color.White);
        }

        /// <summary>
        /// The Texture2D overloads skip content.texture, and each one needs an explicit Color,
        /// since none takes a byte alpha.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            core.Draw(texture, position, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            core.Draw(texture, position, sourceRectangle, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            core.Draw(texture, position, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            core.Draw(texture, destinationRectangle, color);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            core.Draw(texture, destinationRectangle, sourceRectangle, color);
        }

        /// <summary>
        /// Takes no scale because destinationRectangle already sets the drawn size.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            core.Draw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, effects, layerDepth);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            core.DrawString(spriteFont, text, position, color);
        }

        /// <summary>
        /// With shadow set, the text first goes down in black 2 pixels down and right, at the
        /// colour's alpha, then in its colour on top.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, bool shadow)
        {
            if (shadow)
            {
                // Only the alpha of color carries over to the shadow. A = 255 gives opaque black
                // and A = 128 gives black at about half opacity, so fading text fades its shadow
                // with it. The shadow is drawn first so the coloured text lands on top.
                core.DrawString(spriteFont, text, position + new Vector2(2, 2), Color.Black * (color.A / 255f));
            }
            core.DrawString(spriteFont, text, position, color);
        }

        /// <summary>
        /// Rotation, origin, scale, effects and layerDepth go straight to core, and this form
        /// offers no shadow.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            core.DrawString(spriteFont, text, position, color, rotation, origin, scale, effects, layerDepth);
        }
    }
}
