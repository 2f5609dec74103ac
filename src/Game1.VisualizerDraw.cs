/*
 * Renders each frame of the music visualizer, plus small drawing and message helpers used by the
 * rest of the game. VisDraw reads last frame's image from one render target and draws it into
 * another, rotated and zoomed according to viscounter2, then layers the sequencer and DrawTheVis
 * on top. The result goes to the back buffer through the fxfun effect, in a mirrored or repeated
 * layout chosen by viscounter. The targets are then swapped for the next frame, and Titles
 * overlays song details and the logo. DrawLine builds lines from a one-pixel texture, with an
 * optional soft halo, and showMessage opens a one-button Guide box for the active pad.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using EZStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;
using System.IO.Compression;
using MNCExtend;
#endregion

namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void showpackicon2(int packtype, int packnum, byte bright, Vector2 iconpos)
        {
            // A packnum of -1 means there is no icon, so nothing is drawn.
            if (packnum == -1)
            {
                return;
            }

            // The sheet is a grid: the column comes from packnum and the row from packtype, both
            // scaled by scalefactor, and a 128x64 cell is drawn at half size. For example, packnum
            // 2 and packtype 1 with scalefactor 1 read from (256, 64).
            spriteBatch.Draw(allpackimg, iconpos, new Rectangle(packnum*128*scalefactor, packtype*64*scalefactor, 128, 64), 0, new Vector2(0, 0), 0.5f, SpriteEffects.None, 0);
        }

        public void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            // The solid line is drawn first and drawn again at the end, so the faint halo copies
            // cannot soften or cover it.
            DrawLine2(start, end, color);

            if (linepop)
            {
                int startAlpha = color.A;
                // Integer division gives the halo alphas. A start alpha of 255 gives 63 for the
                // quarter copies and 31 for the eighth copies.
                byte quarterAlpha = Convert.ToByte(startAlpha / 4);
                Color alphaQuarter = new Color((int)color.R, (int)color.G, (int)color.B, (int)quarterAlpha);

                byte oneEighthAlpha = Convert.ToByte(startAlpha / 8);
                Color alphaEighth = new Color((int)color.R, (int)color.G, (int)color.B, (int)oneEighthAlpha);



                // Four copies shifted one pixel up, down, left and right at quarter alpha, then
                // four shifted two pixels at eighth alpha, make a glow that fades outward.
                DrawLine2(start + new Vector2(0, 1), end + new Vector2(0, 1), alphaQuarter);
                DrawLine2(start + new Vector2(0, -1), end + new Vector2(0, -1), alphaQuarter);
                DrawLine2(start + new Vector2(1, 0), end + new Vector2(1, 0), alphaQuarter);
                DrawLine2(start + new Vector2(-1, 0), end + new Vector2(-1, 0), alphaQuarter);

                DrawLine2(start + new Vector2(0, 2), end + new Vector2(0, 2), alphaEighth);
                DrawLine2(start + new Vector2(0, -2), end + new Vector2(0, -2), alphaEighth);
                DrawLine2(start + new Vector2(2, 0), end + new Vector2(2, 0), alphaEighth);
                DrawLine2(start + new Vector2(-2, 0), end + new Vector2(-2, 0), alphaEighth);
            }





            DrawLine2(start, end, color);

        }

        public void DrawLine2(Vector2 start, Vector2 end, Color color)
        {
            try
            {
                // The length is truncated to whole pixels, so a segment shorter than one pixel
                // gets width 0 and draws nothing.
                int width = (int)Vector2.Distance(start, end);

                // calculate angle to rotate line
                float angle = (float)Math.Atan2(
                    (double)(end.Y - start.Y),
                    (double)(end.X - start.X));

                // The pixel texture is loaded on first use and cached in the field for later
                // calls.
                if (pixel == null)
                    pixel = Content.Load<Texture2D>("pixel");

                // A 1-pixel-high rectangle as long as the segment is rotated about its top-left
                // origin, which sits at start. From (0,0) to (3,4) this gives width 5 and an angle
                // of about 0.927 radians.
                if (pixel != null)
                    spriteBatch.Draw(pixel,
                        new Rectangle(
                            (int)start.X,
                            (int)start.Y,
                            width,
                            1),
                        null,
                        color,
                        angle,
                        new Vector2(0f, 0f),
                        SpriteEffects.None, 0);
            }
            catch
            {
            }
        }


        void showMessage(string msg, string btntxt)
        {
            // The box only opens when no Guide screen is already showing.
            if (!Guide.IsVisible)
            {
                // padselected picks the PlayerIndex that owns the box. Values other than 1 to 4
                // open no box, and the result is not read because no callback is given.
                if (padselected == 1)
                {
                    Guide.BeginShowMessageBox(
                        PlayerIndex.One,
                        "SelbeVex",
                        msg,
                        new List<string> { btntxt }, 0,
                        MessageBoxIcon.Alert,
                        null, null);
                }
                if (padselected == 2)
                {
                    Guide.BeginShowMessageBox(
                       PlayerIndex.Two,
                       "SelbeVex",
                       msg,
                       new List<string> { btntxt }, 0,
                       MessageBoxIcon.Alert,
                       null, null);
                }

                if (padselected == 3)
                {
                    Guide.BeginShowMessageBox(
                       PlayerIndex.Three,
                       "SelbeVex",
                       msg,
                       new List<string> { btntxt }, 0,
                       MessageBoxIcon.Alert,
                       null, null);
                }


                if (padselected == 4)
                {
                    Guide.BeginShowMessageBox(
                       PlayerIndex.Four,
                       "SelbeVex",
                       msg,
                       new List<string> { btntxt }, 0,
                       MessageBoxIcon.Alert,
                       null, null);
                }
            }
        }


        void VisDraw(GameTime gameTime)
        {
            GraphicsDevice device = GraphicsDevice;

            // visBuffer3 takes last frame's finished image and is the source of the feedback pass
            // below. visBuffer2 is reassigned before it is next read.
            visBuffer3 = visBuffer2;
            visBuffer2 = visBuffer0;

            // This frame is built in visBuffer1, which is never the target holding last frame, so
            // the image can read from itself without one target being both read and written.
            device.SetRenderTarget(visBuffer1);
            device.Clear(Color.Black);
            
            spriteBatch.Begin();

            // If visBuffer3 is null, the feedback step is skipped and the frame starts from plain
            // black.
            if (visBuffer3 != null)
            {
                // Each case redraws the previous frame around the point (rightEdge/2, 384), which
                // serves as both position and origin, so rotation and scale pivot there. Values of
                // viscounter2 outside 0 to 11 match no case and only the final small copy is
                // drawn.
                switch (viscounter2)
                {
                    #region Boring

                    case 0:
                        // tuff runs 150, 147 and so on down to 3, giving 50 copies. Their rotation
                        // falls from 1.5 to 0.03 radians and their scale from 2.23 to 0.76, which
                        // makes a spiral tunnel.
                        for (int tuff = 150; tuff > 0; tuff -= 3)
                        {
                            spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, tuff * 0.01f,
                                                new Vector2(rightEdge / 2, 384), (0.73f + tuff * 0.01f), SpriteEffects.None, 1);
                        }
                        break;

                    case 1:
                        // This gives 20 copies, turning slightly backwards from -0.06 to -0.003
                        // radians and shrinking from 0.93 to 0.74.
                        for (int tuff = 20; tuff > 0; tuff--)
                        {
                            spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, tuff * -0.003f,
                                                new Vector2(rightEdge / 2, 384), (0.73f + tuff * 0.01f), SpriteEffects.None, 1);
                        }
                        break;

                    case 2:
                        //zoom
                        for (int tuff = 10; tuff > 0; tuff--)
                        {
                            // Ten copies at a fixed small twist, scaled from 1.303 down to 0.853.
                            spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                                new Vector2(rightEdge / 2, 384), (0.803f + tuff * 0.05f), SpriteEffects.None, 1);
                        }
                        break;

                    case 3:
                        //drizzle

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 2.03f, SpriteEffects.None, 1);

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);



                        break;
                    case 4:

                        //fade
                        for (int tuff = 10; tuff > 0; tuff--)
                        {
                            // Ten copies scaled from 1.53 down to 1.08, so the earlier image
                            // always spreads outward.
                            spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                                new Vector2(rightEdge / 2, 384), (1.03f + tuff * 0.05f), SpriteEffects.None, 1);
                        }
                        break;
                    case 5:

                        //pow1
                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 0.103f, SpriteEffects.None, 1);

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 2.03f, SpriteEffects.FlipVertically, 1);

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);
                        break;

                    case 6:
                        //trailpow

                        for (int tuff = 250; tuff > 0; tuff -= 4)
                        {
                            // tuff runs 250, 246 and so on down to 2, giving 63 copies with
                            // rotation from 0.2 to 0.0016 radians and scale from 1.78 to 0.044.
                            spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, tuff * 0.0008f,
                                                new Vector2(rightEdge / 2, 384), (0.03f + tuff * 0.007f), SpriteEffects.None, 1);
                        }
                        break;

                    case 7:
                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);


                        // A second copy is mirrored left to right and turned about one radian
                        // further than the first.
                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -1.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.FlipHorizontally, 1);
                        break;

                    case 8:
                        //zoomz

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                          new Vector2(rightEdge / 2, 384), 0.83f, SpriteEffects.None, 1);
                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);
                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.23f, SpriteEffects.None, 1);


                        break;

                    case 9:
                        //duff

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);
                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 2.03f, SpriteEffects.None, 1);
                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);

                        break;

                    case 10:
                        // This gives 150 copies that differ only in scale, from 1.553 down to
                        // 0.808.
                        for (int tuff = 150; tuff > 0; tuff--)
                        {
                            spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                                new Vector2(rightEdge / 2, 384), (0.803f + tuff * 0.005f), SpriteEffects.None, 1);
                        }
                        break;
                    case 11:
                        //pow2

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 0.103f, SpriteEffects.None, 1);

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                            new Vector2(rightEdge / 2, 384), 2.03f, SpriteEffects.None, 1);

                        spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, -0.003f,
                                            new Vector2(rightEdge / 2, 384), 1.03f, SpriteEffects.None, 1);

                        break;

                    #endregion
                }


                // Whatever case ran, a tenth-size copy of the previous frame is drawn at the
                // centre.
                spriteBatch.Draw(visBuffer3, new Vector2(rightEdge / 2, 384), null, ohninesevenalpha, 0.003f,
                                    new Vector2(rightEdge / 2, 384), 0.103f, SpriteEffects.None, 1);
            }

            if (showloopsinvis)
            {
                int maxseq = 128;
                int newsequencersize = 9;

                if (HighDetail)
                {
                    // With HighDetail on, the sequencer is drawn at size 13 instead of 9.
                    newsequencersize = 13;
                }
                

                PrevLoadingCount = LoadingCount;
                float cp = 0;

                try
                {
                    // The playhead is the fraction of the loop interval that has passed, mapped
                    // onto 128 steps, so a ratio of 0.5 gives step 64. If the conversion throws,
                    // for example because the value is outside the Int16 range, cp stays 0.
                    cp = Convert.ToInt16((timer / MasterSong.Interval) * maxseq);
                }
                catch
                {
                }


                DrawSequencer(Convert.ToInt32(cp), maxseq, newsequencersize, false);
            }

            // The batch is closed and reopened so that DrawTheVis draws in its own batch over the
            // feedback and sequencer.
            spriteBatch.End();
            
            spriteBatch.Begin();
            
            DrawTheVis();
            spriteBatch.End();

            // The batch must be ended before the render target is released, because its draws are
            // sent to the device at End.
            device.SetRenderTarget(null);

            // From here until the swap, visBuffer2 and visBuffer1 refer to this frame's finished
            // image.
            visBuffer2 = visBuffer1;

            
            // PeakVolume only ever rises, so the foo value below is the current level measured
            // against the loudest level seen so far.
            if (globalVU > PeakVolume)
            {
                PeakVolume = globalVU;
            }
            

            fxfun.Parameters["foo"].SetValue((globalVU / PeakVolume));
            // The time parameter repeats through the range from 0 to 4 as newsystemCurrentPos
            // advances.
            fxfun.Parameters["time"].SetValue(newsystemCurrentPos % 4);
            // Sampler slot 15 is loaded with fxtexture so that the effect can read it alongside
            // the sprite texture.
            GraphicsDevice.Textures[15] = fxtexture;
            
          
            // Immediate mode sends each draw at once with fxfun applied, so the parameters set
            // above take effect on the draws that follow.
            FxSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, fxfun);

            Color halfAlpha = new Color(1f, 1f, 1f, 0.5f);

            // Every layout pivots on the same centre point. Unlisted values, including 0, fall
            // through to a single unmodified copy.
            switch (viscounter)
            {
                default:

                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    break;

                case 1:
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.FlipHorizontally, 1);
                    break;

                case 2:
                    // step runs 1, 4 and so on up to 43, giving 15 copies. In case 2 they are
                    // scaled from 0.05 to 2.15, in case 3 rotated from 0.1 to 4.3 radians, and in
                    // case 4 both together.
                    for (int step = 1; step < 45; step += 3)
                    {
                        FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                           new Vector2(rightEdge / 2, 384), step / 20f, SpriteEffects.None, 1);
                    }
                    break;

                case 3:
                    for (int step = 1; step < 45; step += 3)
                    {
                        FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, step / 10f,
                                           new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    }
                    break;

                case 4:
                    for (int step = 1; step < 45; step += 3)
                    {
                        FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, step / 10f,
                                           new Vector2(rightEdge / 2, 384), step / 20f, SpriteEffects.None, 1);
                    }
                    break;

                case 5:
                    // Cases 5 to 8 draw the full image and add a half-alpha mirrored copy at 0.9
                    // or 1.1 scale, flipped left to right or top to bottom.
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, halfAlpha, 0,
                                       new Vector2(rightEdge / 2, 384), 0.9f, SpriteEffects.FlipHorizontally, 1);
                    break;

                case 6:
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, halfAlpha, 0,
                                       new Vector2(rightEdge / 2, 384), 1.1f, SpriteEffects.FlipHorizontally, 1);
                    break;

                case 7:
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, halfAlpha, 0,
                                       new Vector2(rightEdge / 2, 384), 0.9f, SpriteEffects.FlipVertically, 1);
                    break;

                case 8:
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, halfAlpha, 0,
                                       new Vector2(rightEdge / 2, 384), 1.1f, SpriteEffects.FlipVertically, 1);
                    break;

                case 9:
                    // Case 9 adds both vertically flipped half-alpha copies, one smaller than the
                    // full image and one larger.
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, halfAlpha, 0,
                                       new Vector2(rightEdge / 2, 384), 0.9f, SpriteEffects.FlipVertically, 1);
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, Color.White, 0,
                                       new Vector2(rightEdge / 2, 384), 1f, SpriteEffects.None, 1);
                    FxSpriteBatch.Draw(visBuffer2, new Vector2(rightEdge / 2, 384), null, halfAlpha, 0,
                                       new Vector2(rightEdge / 2, 384), 1.1f, SpriteEffects.FlipVertically, 1);
                    break;
            }


            FxSpriteBatch.End();


            FxSpriteBatch.Begin();

            // This frame's target is drawn again without the effect, at its own size from the
            // top-left corner.
            FxSpriteBatch.Draw(visBuffer1, Vector2.Zero, Color.White);
            
            FxSpriteBatch.End();


            // Swapping the targets makes this frame's image visBuffer0, which becomes the feedback
            // source next frame, while visBuffer1 points at the other target to be cleared and
            // drawn into.
            RenderTarget2D temp = visBuffer0;

            visBuffer0 = visBuffer1;
            visBuffer1 = temp;

            



            // Titles runs after all render-target work, so its text and logo are drawn over the
            // finished frame.
            Titles();
        }


        void visSetup()
        {
            if (globalVU > 0)
            {
                // Convert.ToByte rounds the level to a byte and throws for values above 255.
                // Levels of 0 or below give 0.
                blurFactor = Convert.ToByte(globalVU);
            }
            else
            {
                blurFactor = 0;
            }

            rotfactor = 0.25f;
            zoomfactor = 1.15f;

            // The second pair of assignments is the one that stays in effect: no rotation and a
            // zoom of 1.
            rotfactor = 0;
            zoomfactor = 1;

        }


        void Titles()
        {
            
            spriteBatch.Begin(true);
            Vector2 logoPos = new Vector2(0, 0);
            

            // The song bar appears only when the mode is 99, playback is on, and title display in
            // the visualizer is enabled. The non-short-circuit & evaluates all three tests.
            if ((currentmode == 99)&(playMode)&showtitleinvis)
            {
                spriteBatch.Draw(visinfobar, new Vector2(0, 650), Color.White);


                // Each line is drawn in black and then in white two pixels right and down, which
                // gives the white text a drop shadow.
                spriteBatch.DrawString(uberlargeText, MasterSong.Author, new Vector2(120, 646), Color.Black);
                spriteBatch.DrawString(uberlargeText, MasterSong.Author, new Vector2(122, 648), Color.White);

                // The .EZ5 extension is removed so that only the song's name is shown.
                spriteBatch.DrawString(uberlargeText, MasterSong.Name.Replace(".EZ5",""), new Vector2(120, 696), Color.Black);
                spriteBatch.DrawString(uberlargeText, MasterSong.Name.Replace(".EZ5",""), new Vector2(122, 698), Color.White);
            }

            logoPos.X = 50;
            logoPos.Y = 670;
            
            if (currentlyLoading)
            {
                // While loading is under way, loadingiconcount is held at 100 on every frame.
                loadingiconcount = 100;
            }


            if (playMode)
            {
                // The logo is drawn at (50, 670) only during playback.
                spriteBatch.Draw(ClmImage,logoPos);
            }
            spriteBatch.End();

        }
        
    }
}
