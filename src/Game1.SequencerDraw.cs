/*
 * Draws the sequencer screen and the audio visualiser for this partial Game1 class, and builds the
 * letters for the on-screen keyboard. Draw chooses between DrawOld and VisDraw. DrawSequencer
 * walks ten tracks across the visible columns and draws names, grid, waveform slices and overlays
 * for each block. It then calls DrawAuto, which draws the automation curve through DoAutoDraw
 * using the vertex array cached on each MasterSong.Block entry. DrawSequencer and DrawAuto pass
 * the sprite batch between them: each cell ends the batch and DrawAuto begins it again, so the
 * batch is open on entry and on exit. DrawTheVis keeps a 24-entry ring of summed channel levels
 * and draws it as a mirrored line graph.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MNCExtend;
using System;
using System.Runtime.InteropServices;

namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Called once per frame. It moves the colour fields, may add a new level sample, and
		/// redraws the whole 24-sample history, oldest point on the left.
		/// </summary>
		void DrawTheVis()
            {
				// Each channel moves by its own step. The step's sign flips once the value passes
				// a bound, so the colour sweeps back and forth instead of wrapping.
				visRed += visRedDir;
				if((visRed > 250) || (visRed < 5))
                {
					visRedDir = -visRedDir;
                }

				visGreen += visGreenDir;
				if ((visGreen > 250) || (visGreen < 5))
				{
					visGreenDir = -visGreenDir;
				}

				visBlue += visBlueDir;
				if ((visBlue > 254) || (visBlue < 5))
                {
					visBlueDir = -visBlueDir;
                }

				// The bar colour is fixed here for the whole frame. The later changes to visRed
				// and friends only show up in the next frame's colour.
				Color barcolor = new Color((byte)visRed, (byte)visGreen, (byte)visBlue);
				Color tmparcolor = new Color((byte)visBlue, (byte)visGreen, (byte)visRed);



				int btime = 128;

				Vector2 linePoint = new Vector2(0, 0);

				

                #region VU builder


                    // The playback position is turned into a step index (timer / Interval * 128 /
                    // vures). Channel levels are summed again only when that index changes, so a
                    // frame that stays in the same step reuses the last sum in cvol.
                    if (prevXVU != Convert.ToInt32((timer / (MasterSong.Interval)) * btime / vures))
                    {
                        if (!playMode)
                        {
                            globalVU = 0;
                            cvol = 0;
                        }
                        else
                        {
                            cvol = 0;
                            // Sums getVULevel over the ten channels and skips any channel that is
                            // muted. If all are muted, the sum is 0.
                            for (int i = 0; i <= 9; i++)
                            {
                                if (channelMuted[i] == false)
                                {
                                    cvol += getVULevel(i);
                                }
                            }
                            globalVU = cvol;
                        }

                    }
                    prevXVU = Convert.ToInt32((timer / (MasterSong.Interval)) * btime / vures);
                    // The sum is assigned here as well, so globalVU holds the last computed sum
                    // even on frames where the step did not change.
                    globalVU = cvol;

                    // Circular write index over VUArray's 24 slots. It moves ahead every frame, so
                    // the graph holds the last 24 frames and not the last 24 steps.
                    VUAPOINTER = VUAPOINTER + 1;
                    if (VUAPOINTER > 23)
                    {
                        VUAPOINTER = 0;
                    }
                    VUArray[VUAPOINTER] = Convert.ToInt32(globalVU);



                    Vector2 linePoint1 = new Vector2(192, 24 / 2);

                    Vector2 linePoint2 = new Vector2(192, 24 / 2);

                    int totalXL = 0;

                    int prevXL = 0;

                    int prevYL = 0;

                    int midpoint = 64 * 6;

                    int height_mod = 2;

                    // Maps the level to 128..255 in inverse order. For example, globalVU 40 gives
                    // 80, then 40 after halving, then 215; any level of 128 or more gives 255 →
                    // 127 → 128.
                    int visAlpha = Convert.ToInt32(globalVU * 2);
                    if (visAlpha > 255) { visAlpha = 255; }
                    visAlpha = visAlpha / 2;
                    visAlpha = 255 - visAlpha;

                    if (visAlpha < 255)
                    { blurFactor2 = Convert.ToByte(visAlpha); }
                    else { blurFactor2 = 255; }



                    // Starts one slot after the newest entry and runs to the end of the ring. The
                    // second loop then covers 0 up to the newest entry, so points are drawn from
                    // oldest to newest. When the pointer is 23, this loop does nothing.
                    for (int i = VUAPOINTER + 1; i <= 23; i++)
                    {

                        // Each sample is 30 pixels to the right of the last one. X ends up at
                        // rightEdge / 2 - 360 + totalXL, so 24 samples cover 720 pixels around the
                        // screen centre.
                        totalXL = totalXL + 30;
                        linePoint1.X = totalXL;
                        // The first point has no previous point, so it draws nothing and only
                        // seeds prevXL and prevYL.
                        if (prevXL > 0)
                        {
                            // The upper trace sits above midpoint (384) at twice the level. Level
                            // 50 puts it at y 284.
                            linePoint1.Y = midpoint - (VUArray[i] * height_mod);
                            linePoint1.X = rightEdge / 2 - (360) + totalXL;

                            linePoint2.X = prevXL;
                            linePoint2.Y = midpoint - (prevYL);

                            // Six one-pixel lines, each one pixel higher than the last, make a
                            // band six pixels thick.
                            for (int amp = 0; amp < 6; amp++)
                            {
                                linePoint1.Y = linePoint1.Y - 1;
                                linePoint2.Y = linePoint2.Y - 1;

                                DrawLine(linePoint1, linePoint2, barcolor);
                            }


                            // Mirror of the upper trace below midpoint. Its band also grows upward
                            // from the mirrored point.
                            linePoint1.Y = midpoint + (VUArray[i] * height_mod);
                            linePoint2.Y = midpoint + (prevYL);

                            for (int amp = 0; amp < 6; amp++)
                            {
                                linePoint1.Y = linePoint1.Y - 1;
                                linePoint2.Y = linePoint2.Y - 1;

                                DrawLine(linePoint1, linePoint2, barcolor);
                            }


                            linePoint1.Y = midpoint - (VUArray[i] * height_mod) + 1;
                            linePoint1.X = rightEdge / 2 - (360) + totalXL;

                            linePoint2.X = prevXL;
                            linePoint2.Y = midpoint - (prevYL) + 1;


                            // The one-pixel black lines run just inside each coloured band as an
                            // edge.
                            DrawLine(linePoint1, linePoint2, Color.Black);

                            linePoint1.Y = midpoint + (VUArray[i] * height_mod) - 1;
                            linePoint2.Y = midpoint + (prevYL) - 1;

                            DrawLine(linePoint1, linePoint2, Color.Black);



                        }
                        // prevYL keeps the already-scaled height, which is why the segment code
                        // does not multiply it by height_mod again.
                        prevXL = rightEdge / 2 - (360) + totalXL;

                        prevYL = VUArray[i] * height_mod;

                    }
                    // Second half of the ring, from slot 0 to the newest sample, with the same
                    // segment drawing as the first loop.
                    for (int i = 0; i <= VUAPOINTER; i++)
                    {
                        totalXL = totalXL + 30;
                        linePoint1.X = totalXL;
                        if (prevXL > 0)
                        {
                            // Steps visRed by one for each segment drawn. It carries into visGreen
                            // and then visBlue like a counter, with each channel wrapping to 0
                            // past 254.
                            visRed = visRed + 1;
                            if (visRed > 254)
                            {
                                visGreen = visGreen + 1;
                                visRed = 0;
                                if (visGreen > 254)
                                {
                                    visGreen = 0;
                                    visBlue = visBlue + 1;
                                    if (visBlue > 254)
                                    {
                                        visBlue = 0;
                                    }
                                }
                            }

                            linePoint1.Y = midpoint - (VUArray[i] * height_mod);
                            linePoint1.X = rightEdge / 2 - (360) + totalXL;

                            linePoint2.X = prevXL;
                            linePoint2.Y = midpoint - (prevYL);

                            for (int amp = 0; amp < 6; amp++)
                            {
                                linePoint1.Y = linePoint1.Y - 1;
                                linePoint2.Y = linePoint2.Y - 1;

                                DrawLine(linePoint1, linePoint2, barcolor);
                            }


                            linePoint1.Y = midpoint + (VUArray[i] * height_mod);
                            linePoint2.Y = midpoint + (prevYL);

                            for (int amp = 0; amp < 6; amp++)
                            {
                                linePoint1.Y = linePoint1.Y - 1;
                                linePoint2.Y = linePoint2.Y - 1;

                                DrawLine(linePoint1, linePoint2, barcolor);
                            }


                            linePoint1.Y = midpoint - (VUArray[i] * height_mod) + 1;
                            linePoint1.X = rightEdge / 2 - (360) + totalXL;

                            linePoint2.X = prevXL;
                            linePoint2.Y = midpoint - (prevYL) + 1;


                            DrawLine(linePoint1, linePoint2, Color.Black);

                            linePoint1.Y = midpoint + (VUArray[i] * height_mod) - 1;
                            linePoint2.Y = midpoint + (prevYL) - 1;

                            DrawLine(linePoint1, linePoint2, Color.Black);



                        }
                        prevXL = rightEdge / 2 - (360) + totalXL;

                        prevYL = VUArray[i] * height_mod;

                    }


                    #endregion;

            }			
		
		/// <summary>
		/// Draws ten 64-pixel-high track rows for the visible columns. Each cell is width pixels
		/// wide, starting at x 168 - nonooffset. Column -1 (cpos) lies one cell to the left of
		/// that, so horizontal scrolling shows no gap. drawAuto picks full-strength waveforms and
		/// automation curves, or faded waveforms with no curve.
		/// </summary>
		void DrawSequencer(int nonooffset, int width, int nocol, bool drawAuto)
        {

			if (playMode)
            {
				dummyoffset = offset;
            }


			for (int h = 0; h <= 9; h++)
            {
				prevlinePoint2 = new Vector2(0, 0);
				int cpos = -1;
				// The last column is the scroll start plus the visible count, capped at 243. For
				// the first track in edit mode, this uses dummyoffset as it was before the
				// reassignment just below.
				int nooff = dummyoffset + nocol;
				if (nooff > 243) { nooff = 243; }

				

				// From here on every track starts at offset. In play mode offset can change while
				// a row is drawn, so later tracks may start from the updated position.
				dummyoffset = offset;

				// Starts one column before the scroll position so a partly scrolled-off cell can
				// show on the left.
				for (int nw = dummyoffset - 1; nw <= nooff; nw++)
				{

					int nof = nw;
					if (nof < 0) { nof = 0; }
					// Clamps the block index to 0..255-nocol. Repeated clamped indices draw the
					// same block again, and the grid check below uses that to skip them.
					if (nof > 255 - nocol) { nof = 255 - nocol; }

					// Rows are 64 pixels apart, starting at y 54. cpos is -1 for the first column
					// drawn.
					Vector2 newpos = new Vector2((cpos * width) + 168 - (nonooffset), 54 + (h * 64));
					
					int nol = MasterSong.Block[nof, h].loopNumber;
					int nos = MasterSong.Block[nof, h].sliceNumber;
					int noc = getCtype(h);
					int nop = MasterSong.Block[nof, h].packNumber;

					bool droploopname = true;

					

					if (nof > 0)
					{
						// A name is drawn only where a run of the same loop and pack starts. A
						// column that repeats the previous column's loop and pack shows no name.
						if ((MasterSong.Block[nof, h].loopNumber == MasterSong.Block[nof - 1, h].loopNumber) && (MasterSong.Block[nof, h].packNumber == MasterSong.Block[nof - 1, h].packNumber))
						{
							droploopname = false;
						}
					}

					// In mode 99 during playback no names or backgrounds are drawn. This is the
					// same condition under which Draw uses VisDraw.
					if ((currentmode == 99) && (playMode == true))
                    {
						droploopname = false;
                    }

					if (nof > 0)
					{
						// A block with loop or pack -1 is empty and gets a black background.
						// Column 0 is left out of this check.
						if ((MasterSong.Block[nof, h].loopNumber == -1) || (MasterSong.Block[nof, h].packNumber == -1))
						{
							if ((currentmode != 99) || (playMode == false))
							{
								spriteBatch.Draw(LoopNameBG2, new Rectangle((int)newpos.X, (int)newpos.Y, 128, 64), Color.Black);
							}
						}
					}



					Vector2 tmpoff = new Vector2(0, 0);
					
					// The leftmost visible column always shows its name. tmpoff moves the text
					// right so it stays on screen when that cell's start is scrolled off: by
					// nonooffset + 128 in edit mode, or by nonooffset in play mode.
					if (playMode == false)
					{
						if (nof == dummyoffset - 1)
						{
							
							droploopname = true;
							tmpoff = new Vector2(nonooffset + 128, 0);

						}
					}
					else
					{
						
						if (nof == dummyoffset)
						{
							droploopname = true;
							tmpoff = new Vector2(nonooffset, 0);
						}

					}
					

					string tmpstring;
					
					if ((droploopname == true) && (nof > -1) && (MasterSong.Block[nof, h].packNumber > -1) && (MasterSong.Block[nof, h].loopNumber > -1))
					{
						// Adding "." turns a null or empty name into ".", so this asks for sample
						// names for the channel type and pack when none are loaded yet.
						if (wavName[MasterSong.Block[nof, h].loopNumber, getCtype(h), MasterSong.Block[nof, h].packNumber] + "." == ".")
						{
							LoadSampleNames(getCtype(h), MasterSong.Block[nof, h].packNumber, false);
						}

						tmpstring = "";

						// Any exception from the lookup is swallowed, leaving the name empty so
						// nothing is drawn for it.
						try
						{
							tmpstring = wavName[MasterSong.Block[nof, h].loopNumber, getCtype(h), MasterSong.Block[nof, h].packNumber];
						}
						catch
						{
						}
						if (tmpstring != "")
						{


							if ((currentmode != 99) || (playMode == false))
							{


								// The name strip is 1360 pixels wide and reaches into later cells.
								// Those cells are drawn afterwards and cover it, so it shows only
								// until the next drawn background.
								spriteBatch.Draw(LoopNameBG, new Rectangle((int)newpos.X, (int)newpos.Y, 1360, esfontheight));
								spriteBatch.Draw(LoopNameBG2, new Rectangle((int)newpos.X, (int)newpos.Y + esfontheight, 1360, 64 - esfontheight));
								if (showloopnames == true)
								{
									spriteBatch.DrawString(esfont, tmpstring, newpos + new Vector2(3, 0) + tmpoff, Color.White);
								}                      
							}


						}
					}



					// Compares with the next column. Where the loop or pack changes, a 32-pixel
					// shadow is drawn at the right edge of the 128-pixel cell, marking the end of
					// a run.
					if ((MasterSong.Block[nof, h].loopNumber != MasterSong.Block[nof + 1, h].loopNumber) || (MasterSong.Block[nof, h].packNumber != MasterSong.Block[nof + 1, h].packNumber))
					{
						if ((currentmode != 99) || (playMode == false))
						{
							spriteBatch.Draw(LoopNameBGshadow, new Rectangle((int)newpos.X - 32 + 128, (int)newpos.Y, 32, esfontheight));
						}
					}

					// The grid is drawn only for columns whose index was not clamped, so a cell
					// repeated by clamping gets no grid.
					if (nof == nw)
					{
						if (nof < 244)
						{
							if ((currentmode != 99) || (playMode == false))
							{
								if ((grid == true) || (currentmode == Modeoption.automationControl))
								{
									spriteBatch.Draw(gridPattern, newpos);
								}
								else
								{
									spriteBatch.Draw(gridPattern2, newpos);
								}
							}
						}
					}

					if ((nol > -1) && (nop > -1) && (noc > -1))
                    {
						tmpWavImg = wavImg[noc, nop];
						if (tmpWavImg != null)
						{
							int loopwid = 128;
							// Source rectangle in the pack's waveform sheet. Each loop takes 512
							// pixels, made of four 128-pixel slices, and slice numbers start at 1.
							// For example, loop 8 slice 2 gives x 4224, which goes past 4095 and
							// becomes x 128 on the second 64-pixel row.
							int tmpoffx = (nol << 9) + ((nos - 1) << 7);
							int tmpoffy = 0;
							if (tmpoffx > 4095)
                            {
								tmpoffy = 64;
								tmpoffx -= 4096;
                            }
							Rectangle tmpr = new Rectangle(tmpoffx, tmpoffy, loopwid, 64);

							// Without automation, the waveform is drawn with a white tint at alpha
							// 64 so it stays in the background.
							if (drawAuto == true)
                            {
								spriteBatch.Draw(tmpWavImg, newpos, tmpr, Color.White);
							}
							else
                            {
								spriteBatch.Draw(tmpWavImg, newpos, tmpr, new Color(255, 255, 255, 64));
							}
							
						}
						else
						{
							
							// The sheet is not loaded yet, so a load is requested and the cell
							// shows no waveform this frame.
							AddLoadRequest(noc, nop);
						}
					}

					if ((channelMuted[h] == true) && (playMode == false))
                    {
						spriteBatch.Draw(cmmask, newpos);
                    }


					float imageheight = 32;

					float brushSize = imageheight / 8;

					if ((currentmode != 99) || (playMode == false))
                    {
					GraphicsDevice.SetRenderTarget(null);
                    }


					

					// Ends the batch before the curve is drawn with the effect. DrawAuto begins a
					// new batch, so the caller must have the batch open on entry and leaves it
					// open on return.
					spriteBatch.End();


					if (drawAuto == false)
                    {
						if (playMode == true)
						{                        

							// During playback without automation, the scroll follows the playback
							// position minus four columns, floored at 0. This is set on every
							// cell, and the next track picks it up.
							offset = newsystemCurrentPos - 4;
							
						}
						
						if (offset < 0) { offset = 0; }
					}

					DrawAuto(nof, h, newpos, drawAuto);

					cpos++;

				} //x
            } //y

		}

		/// <summary>
		/// Draws one cell's automation curve at pos. It first reopens the sprite batch that
		/// DrawSequencer ended, so that must happen in every case, even when drawAuto is false.
		/// </summary>
		void DrawAuto(int nof, int h, Vector2 pos, bool drawAuto)
        {

			spriteBatch.Begin();
			
				if (MasterSong.Block[nof, h].packNumber > -1)
                {
					int nol = MasterSong.Block[nof, h].loopNumber;
				}

				// Vertex arrays are cached on the block and rebuilt only when VertexValid is
				// false, using the current line colour. The rebuild happens even when drawAuto is
				// false, so the cache stays ready.
				if (MasterSong.Block[nof, h].VertexValid == false)
				{
					MasterSong.Block[nof, h].VertexArray = MasterSong.CalculateVertex(MasterSong, nof, h, autolinecolor[currentautoline]);
					MasterSong.Block[nof, h].VertexValid = true;
				}

				if (drawAuto == true)
				{

					if ((MasterSong.Block[nof, h].packNumber > -1) && (MasterSong.Block[nof, h].loopNumber > -1))
					{
						effect.DiffuseColor = (autolinecolor[currentautoline]).ToVector3();
					}
					else
					{
						if (currentmode == Modeoption.automationControl)
						{
							effect.DiffuseColor = (new Color((int)autolinecolor[currentautoline].R, (int)autolinecolor[currentautoline].G, (int)autolinecolor[currentautoline].B, autolinecolor[currentautoline].A / 4)).ToVector3();
						}
						else
						{
							effect.DiffuseColor = (new Color((int)autolinecolor[currentautoline].R, (int)autolinecolor[currentautoline].G, (int)autolinecolor[currentautoline].B, autolinecolor[currentautoline].A / 2)).ToVector3();
						}
					}

					effect.VertexColorEnabled = false;
					effect.View = viewMatrix;
					effect.Projection = projectionMatrix;

					effect.VertexColorEnabled = false;


					// Two vertices that join this cell's curve to the previous column's. They are
					// used only when there is a previous column (nof > 0).
					VertexPositionColor[] linejoin = new VertexPositionColor[2];

					bool dlj = false;

					if (nof > 0)
					{
						if (MasterSong.Block[nof - 1, h].packNumber > -1)
						{
							int nol1 = MasterSong.Block[nof - 1, h].loopNumber;
						}

						// The previous cell's last vertex (index 127) is moved left by 128, one
						// cell width in local coordinates. Both cells are then drawn in the same
						// World translation, so the join spans the cell border.
						float fromX = MasterSong.Block[nof - 1, h].VertexArray[127].Position.X - 128;
						float toX = (MasterSong.Block[nof, h].VertexArray[0].Position.X);

						float fromY = MasterSong.Block[nof - 1, h].VertexArray[127].Position.Y;
						float toY = MasterSong.Block[nof, h].VertexArray[0].Position.Y;

						VertexPositionColor fromPos = new VertexPositionColor(new Vector3(fromX, fromY, 0), Color.White);
						VertexPositionColor toPos = new VertexPositionColor(new Vector3(toX, toY, 0), Color.White);

						linejoin[0] = fromPos;
						linejoin[1] = toPos;

						dlj = true;
					}

					// Four extra passes offset by one pixel left, right, down and up, at half the
					// colour's alpha, draw a halo before the main curve is drawn on top. The +14
					// puts the curve's baseline inside the 64-pixel row.
					if (linepop == true)
					{
						Color col = autolinecolor[currentautoline];
						float alpha = (col.A / 255f) / 2f;
						Color col2 = new Color((int)col.R, col.G, col.B);
						effect.DiffuseColor = col2.ToVector3();
						effect.Alpha = alpha;
						effect.View = viewMatrix;
						effect.Projection = projectionMatrix;

						effect.World = Matrix.CreateTranslation(pos.X + 1, pos.Y + 0 + 14, 0);


						DoAutoDraw(nof, h, linejoin, dlj);

						effect.World = Matrix.CreateTranslation(pos.X - 1, pos.Y + 0 + 14, 0);

						DoAutoDraw(nof, h, linejoin, dlj);


						effect.World = Matrix.CreateTranslation(pos.X, pos.Y + 1 + 14, 0);


						DoAutoDraw(nof, h, linejoin, dlj);

						effect.World = Matrix.CreateTranslation(pos.X, pos.Y - 1 + 14, 0);


						DoAutoDraw(nof, h, linejoin, dlj);



					}

					if (MasterSong != null)
                    {

						if ((currentmode != 99) || (playMode == false))
                        {

							// A filled block gets the curve at full colour and opacity. An empty
							// block gets the colour at a quarter of its strength with alpha 0.25.
							if ((MasterSong.Block[nof, h].packNumber > -1) && (MasterSong.Block[nof, h].loopNumber > -1))
							{
								effect.DiffuseColor = (autolinecolor[currentautoline]).ToVector3();
								effect.World = Matrix.CreateTranslation(pos.X, pos.Y + 0 + 14, 0);
								effect.Alpha = 1;


								DoAutoDraw(nof, h, linejoin, dlj);
							}
							else
							{
								effect.DiffuseColor = (new Color((int)autolinecolor[currentautoline].R / 4, autolinecolor[currentautoline].G / 4, autolinecolor[currentautoline].B / 4, autolinecolor[currentautoline].A / 4)).ToVector3();
								effect.World = Matrix.CreateTranslation(pos.X, pos.Y + 0 + 14, 0);
								effect.Alpha = 0.25f;

								DoAutoDraw(nof, h, linejoin, dlj);
							}

						}
                    }
				}
			

		}

		/// <summary>
		/// Turns a character into its (column, row) in a 10-wide grid of "a".."z" followed by
		/// ".,!?". A character not in the string gives (-1, 0), and null gives (-1, -1).
		/// </summary>
		private Vector2 GetCharPos(string Char)
		{
			if (Char == null) { return new Vector2(-1, -1); }
			Vector2 outdata = new Vector2(0, 0);

			string cs = ("abcdefghijklmnopqrstuvwxyz.,!?");

			int csp = cs.IndexOf(Char);

			int csp2 = csp;
			int csp3 = 0;
			// Two subtractions are enough because the string has 30 characters. For example, "m"
			// is at index 12 and gives (2, 1), and "?" is at index 29 and gives (9, 2).
			if (csp2 > 9)
			{
				csp3++;
				csp2 -= 10;
			}
			if (csp2 > 9)
			{
				csp3++;
				csp2 -= 10;
			}


			outdata = new Vector2((float)csp2, (float)csp3);

			return outdata;
		}		

		/// <summary>
		/// Draws the cached curve, plus the join when dlj is set, for every pass of the effect's
		/// current technique. If a block's cache is not valid, nothing is drawn.
		/// </summary>
		void DoAutoDraw(int nof, int h, VertexPositionColor[] linejoin, bool dlj)
        {
			if ((MasterSong != null) && (MasterSong.Block[nof, h].VertexValid == true))
			{

				try
				{
					foreach (var pass in effect.CurrentTechnique.Passes)
					{
						pass.Apply();

						if (dlj == true)
						{

							// One line primitive, from the previous cell's end to this cell's
							// start.
							GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, linejoin, 0, 2 / 2);
						}

						// Any exception from these draw calls is caught and ignored, so only this
						// cell's curve is lost and the frame goes on.
						GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, MasterSong.Block[nof, h].VertexArray, 0, 129);

					}
				}
				catch
				{

				}
			}
		
		}

		/// <summary>
		/// Draws the visualiser only in mode 99 while playing, and the editor screen otherwise. It
		/// then points rendering back at the back buffer.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{
			if ((currentmode != 99) || (playMode == false))
            {
				DrawOld(gameTime);
            }
			else
            {
				VisDraw(gameTime);
            }

			GraphicsDevice.SetRenderTarget(null);



        }
	    /// <summary>
	    /// Fills kb_buttons (13 columns by 4 rows) from a 52-character string for the current
	    /// kb_mode and case. It also picks the matching normal and pressed keyboard textures. For
	    /// any kb_mode other than 0, 1 or 2, the letters are the upper-case alphabet string and the
	    /// textures stay as they were.
	    /// </summary>
	    private void SetLayout()
		{

		string tmpLetters = "ABCDEFGHIJ123KLMNOPQRST456UVWXYZ.,!?789±±±±±±±   *0#";

			switch (kb_mode)
			{
				case (0):
					if (kb_caps == false)
					{
						// Changing case affects only letters, so digits, symbols and ± filler keep
						// their key positions.
						tmpLetters = "ABCDEFGHIJ123KLMNOPQRST456UVWXYZ.,!?789±±±±±±±   *0#".ToLower();
						kb_off = kb_alpha_LOWER;
						kb_on = kb_alpha_LOWER_pressed;
					}
					else
					{
						tmpLetters = "ABCDEFGHIJ123KLMNOPQRST456UVWXYZ.,!?789±±±±±±±   *0#";
						kb_off = kb_alpha_UPPER;
						kb_on = kb_alpha_UPPER_pressed;
					}
				break;
				case (1):
					tmpLetters = "@.,!?&¡¿()'\"`©:;*^$%~[]☺∞•#+-=_|/\\<>±±±±±±±±±±±±±±±±";
					kb_off = kb_sym;
					kb_on = kb_sym_pressed;
				break;
					case (2):
					if (kb_caps == false)
					{
						tmpLetters = "àáâãäåìíîïñþβèéêëùúûüšæœooōòóôõổøçμ?ýÿā±±±±±±±±±±*x#";
						kb_off = kb_accent_LOWER;
						kb_on = kb_accent_LOWER_pressed;
					}
					else
					{
						tmpLetters = "àáâãäåìíîïñþβèéêëùúûüšæœooōòóôõổøçμ?ýÿā±±±±±±±±±±*x#".ToUpper();
						kb_off = kb_accent_UPPER;
						kb_on = kb_accent_UPPER_pressed;
					}
				break;
			}

			int pos2 = -1;

			// The string is read row by row, 13 characters per row. For example, the letter grid
			// puts "1" at kb_buttons[10, 0] and "K" (index 13) at kb_buttons[0, 1].
			for (int tmpO = 0; tmpO < 4; tmpO++)
			{
				for (int tmpI = 0; tmpI < 13; tmpI++)
				{
					pos2 = pos2 + 1;
					kb_buttons[tmpI, tmpO] = tmpLetters.Substring(pos2, 1);
				}
			}


		}

		/// <summary>
		/// White with the given byte as alpha, for tinting textures by transparency alone.
		/// </summary>
		private Color AlphaByteToColor(byte ac)
		{
			return (new Color(255, 255, 255, (int)ac));
		}

	}

}
