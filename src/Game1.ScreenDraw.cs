using System;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input.Touch;
#if XBOX360
using EZStorage;
using Microsoft.Xna.Framework.Input;
#endif
namespace selbevex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        private void DrawOld(GameTime gameTime)
        {

            spriteBatch.Begin();
            GraphicsDevice.Clear(new Color(0, 0, 0));
            if (playMode)
            {
                offset = newsystemCurrentPos - 4;
            }

            if (offset < 0) { offset = 0; }

            showLines--;

            int dy = 128;
            int vislines = 9;
            if (HighDetail) { vislines = 13; }

            PrevLoadingCount = LoadingCount;

            float dx = 0;

            try { dx = Convert.ToInt16(timer / MasterSong.Interval * dy); }
            catch { }

            float turboFactor;
            int changeOffset;

            if (!playMode)
            {
                turboFactor = (Math.Abs(tweakoffset - tweakoffsettarget)) / 4;
                turboFactor = Math.Max(1, turboFactor);
                if (tweakoffsettarget > tweakoffset) { tweakoffset += (turboFactor); }
                if (tweakoffsettarget < tweakoffset) { tweakoffset -= (turboFactor); }
                if (tweakoffsettarget == tweakoffset) { dummyoffset = offset; }




                changeOffset = 0;
                if (offset != previousoffset) //switch screens
                {
                    dummyoffset = previousoffset;
                    changeOffset = Math.Abs(offset - previousoffset);
                    if (changeOffset < 2)
                    {
                        if (offset > previousoffset)
                        {
                            tweakoffsettarget += (changeOffset * dy);
                        }
                        if (offset < previousoffset)
                        {
                            tweakoffsettarget -= (changeOffset * dy);
                        }
                        fastscroll = false;
                    }
                    else
                    {
                        tweakoffset = tweakoffsettarget;

                    }
                }

                previousoffset = offset;

            }



            if ((!playMode) || (newsystemCurrentPos < 4) || (perfMode))
            {
                dx = tweakoffset - tweakoffsettarget;
            }


            Vector2 offscreenpos = new Vector2(0, 0);


            if (perfMode == true)
            {
                offset = perfPosition;
            }


            if (padselected > 0 && !creditsmode)
            {

                if (currentmode != 3)
                {
                    vislines = 9;

                    if (HighDetail)
                    {
                        vislines = 13;
                    }

                    DrawSequencer((int)dx, dy, vislines, true);


                }

                int x1 = copyStartX;
                int x2 = copyEndX;
                int y1 = copyStartY;
                int y2 = copyEndY;

                int swap;

                if (x1 > x2)
                {
                    swap = x1;
                    x1 = x2;
                    x2 = swap;
                }

                if (y1 > y2)
                {
                    swap = y1;
                    y1 = y2;
                    y2 = swap;
                }


                // Draw Cursor
                for (int a = 0; a <= 9; a++)
                {
                    int c = -1;
                    for (int b = offset - 1; b <= offset + vislines; b++)
                    {
                        int d = b;
                        if (d < 0)
                        {
                            d = MasterSong.SongLength + d;
                        }

                        if (d > MasterSong.SongLength)
                        {
                            d = d - MasterSong.SongLength - 1;
                        }

                        if (d < 0)
                        {
                            d = 0;
                        }

                        if (!playMode)
                        {
                            if (cursX + offset == b || cursY == a)
                            {
                                if (crosshair == true)
                                {
                                    Vector2 curpos = new Vector2((c * dy) + 168 - dx, 54 + a * 64);
                                    spriteBatch.Draw(iconvs, curpos);
                                    if (b % 4 == 0)
                                    {
                                        spriteBatch.Draw(iconvs, curpos);
                                    }

                                }
                            }
                        }


                        if (!automationmode && !playMode)
                        {
                            if (b >= x1 && b <= x2 && a >= y1 && a <= y2)
                            {
                                Vector2 rowpos = new Vector2((c * dy) + 168 - dx, 54 + a * 64);
                                spriteBatch.Draw(cpmask, rowpos);
                            }
                        }

                        c++;

                    }
                }


                if (currentmode != 99 || !playMode)
                {
                    int z = 0;
                    int c = 0;
                    for (int countz = offset; countz <= offset + vislines; countz++)
                    {

                        c = (countz % 4) + 1;
                        Vector2 drawFrom = new Vector2((z * 128) + 128 - dx, 23);
                        drawFrom.X = 150 + (z * 128) + 21 - dx;
                        drawFrom.Y = 31;

                        int blockNumber = countz / 4;

                        Color mc = Color.White;

                        if (countz < 244)
                        {
                            if (c == 1)
                            {
                                mc = Color.White;
                            }
                            else
                            {
                                mc = Color.Gray;
                            }

                            if (!timeReplacesNumbers)
                            {
                                spriteBatch.DrawString(textule, Convert.ToString(blockNumber) + ":" + Convert.ToString(c), drawFrom + new Vector2(textule.MeasureString(Convert.ToString(blockNumber) + ":" + Convert.ToString(c)).X / 2, 0), mc, 0, new Vector2(textule.MeasureString(Convert.ToString(blockNumber) + ":" + Convert.ToString(c)).X, 0), 1.0f, SpriteEffects.None, 1.0f);
                            }
                            else
                            {
                                spriteBatch.DrawString(sbfont, BlocksToTime(countz), new Vector2(drawFrom.X, drawFrom.Y) + new Vector2(sbfont.MeasureString(BlocksToTime(countz)).X / 2, 0), mc, 0, new Vector2(sbfont.MeasureString(BlocksToTime(countz)).X, 0), 1.0f, SpriteEffects.None, 1.0f);
                            }
                        }
                        else
                        {
                            spriteBatch.DrawString(textule, "END", drawFrom, Color.Gray);
                        }

                        z++;
                    }
                }

                //DRAW AUTO-PREVIEW
                if (automationmode && !menuDisplay && AutomationEndPos > -1 && AutomationStartPos > -1)
                {
                    int startpos = AutomationStartPos;
                    int endpos = AutomationEndPos;

                    if (endpos < startpos)
                    {
                        swap = endpos;
                        endpos = startpos;
                        startpos = swap;
                    }
                    for (int drawAuto = startpos; drawAuto < endpos; drawAuto++)
                    {
                        Vector2 previewpos = new Vector2(152 + (drawAuto * 32) - dx - (offset * 128) + 16, ((54) + (AutomationChannel * 64)));
                        spriteBatch.Draw(acpmask, previewpos);
                    }
                }

                if (!perfMode)
                {
                    spriteBatch.Draw(endMarker, new Vector2(((MasterSong.SongLength + 1 - offset) * dy) - dx + 168, 54));
                }
                else
                {
                    Vector2 loopEndMarkerPos = new Vector2(Convert.ToInt16(dy * perfDistance + 168) - dx, 54);
                    spriteBatch.Draw(loopEndMarker, loopEndMarkerPos);
                }

                Vector2 maskpos = new Vector2(192, 12);

                Vector2 maskpos2 = new Vector2(192, 12);
                maskpos2.X = 0;
                maskpos2.Y = 0;

                if (!playMode || currentmode != 99)
                {
                    spriteBatch.Draw(mask, maskpos2);
                }


                maskpos2.X = rightEdge - 95;
                spriteBatch.Draw(mask2, maskpos2);

                if (automationmode && !menuDisplay)
                {

                    Vector2 cursautopos = new Vector2((cursX * dy) + 152 + (AutomationCursX * 32) - dx, 38 + (cursY * 64));

                    if (NewAutomationCopyBuffer != null && NewAutomationCopyBuffer.GetLength(0) > 0)
                    {
                        spriteBatch.Draw(dacpmask, new Rectangle((int)cursautopos.X + 15, (int)cursautopos.Y + 15, NewAutomationCopyBuffer.GetLength(0) * 32, 64));
                    }

                    spriteBatch.Draw(AutomationCursor, cursautopos);

                    if (AutomationStartValue > -1)
                    {
                        Vector2 markerpos = new Vector2(152 + (AutomationStartPos * 32) - dx - (offset * 128), ((111 + (AutomationChannel * 64)) - (AutomationStartValue * maxlineheight)));
                        spriteBatch.Draw(AutomationStartMarker, markerpos);
                        if (autodisplaycounter > 0)
                        {
                            markerpos.Y = markerpos.Y - 27;
                            markerpos.X = markerpos.X - 7;

                            if (markerpos.X < 168)
                            {
                                markerpos.X = 107;

                                spriteBatch.Draw(volsign_oobright, markerpos);
                                markerpos.X = 113;

                            }
                            else
                            {
                                spriteBatch.Draw(volsign, markerpos);
                            }

                            markerpos.Y = markerpos.Y + 4;

                            string stringy = Convert.ToString(Convert.ToInt16(AutomationStartValue * 100) - 1);

                            if (Convert.ToInt16(AutomationStartValue * 100) - 1 < 10)
                            {
                                stringy = "0" + stringy;
                            }

                            markerpos.X = markerpos.X + 10;

                            spriteBatch.DrawString(sbfont, stringy, markerpos, Color.White);
                        }
                    }

                    if (AutomationEndValue > -1)
                    {
                        Vector2 markerpos = new Vector2(152 + (AutomationEndPos * 32) - dx - (offset * 128), ((111 + (AutomationChannel * 64)) - (AutomationEndValue * maxlineheight)));
                        spriteBatch.Draw(AutomationEndMarker, markerpos);
                        if (autodisplaycounter > 0)
                        {
                            autodisplaycounter--;

                            markerpos.Y = markerpos.Y - 27;
                            markerpos.X = markerpos.X - 7;

                            if (markerpos.X > rightEdge - 150)
                            {
                                markerpos.X = rightEdge - 150;

                                spriteBatch.Draw(volsign_oobright, markerpos);
                                markerpos.X = (rightEdge - 150) + 5;
                            }
                            else
                            {
                                spriteBatch.Draw(volsign, markerpos);
                            }

                            markerpos.Y = markerpos.Y + 4;

                            string stringy = Convert.ToString(Convert.ToInt16(AutomationEndValue * 100) - 1);

                            if (Convert.ToInt16(AutomationEndValue * 100) - 1 < 10)
                            {
                                stringy = "0" + stringy;
                            }

                            markerpos.X = markerpos.X + 10;

                            spriteBatch.DrawString(sbfont, stringy, markerpos, Color.White);
                        }
                    }
                }


                if ((int)dx != 0)
                {
                    maskpos2 = new Vector2(192, 12);
                    maskpos2.X = 0;
                    maskpos2.Y = 0;

                    if (!playMode || currentmode != 99)
                    {
                        spriteBatch.Draw(mask, maskpos2); // Make sure this is drawn AFTER the cursor.
                    }

                    maskpos2.X = rightEdge - 95;
                    spriteBatch.Draw(mask2, maskpos2);
                }



                if (playMode && currentmode != 99)
                {
                    for (int drawVolCAP = 0; drawVolCAP <= 9; drawVolCAP++)
                    {
                        maskpos.X = 148;
                        maskpos.Y = (111 + (drawVolCAP * 64)) - (CurrentAutomationChannelVolume[drawVolCAP] * 64);
                        spriteBatch.Draw(AutomationStartMarker, maskpos);

                        maskpos.X = 162;

                        if (!channelMuted[drawVolCAP])
                        {
                            spriteBatch.Draw(onepixel, new Rectangle(162, 119 + (drawVolCAP * 64) - (getVULevel(drawVolCAP) * 3), 4, getVULevel(drawVolCAP) * 3), Color.White);
                        }
                    }
                }



                if (playMode && currentmode != 99)
                {
                    int xpos = 0;
                    int ypos = 0;

                    if (newsystemCurrentPos > 3 && !perfMode)
                    {
                        if (playMode)
                        {
                            offset = newsystemCurrentPos - 4;
                        }
                        xpos = (dy * 4) + 104;
                        ypos = 54;
                    }
                    else
                    {
                        xpos = (int)(dy * newsystemCurrentPos + timer / MasterSong.Interval * dy) + (64) - (offset * dy) + 40;
                        ypos = 54;
                    }

                    spriteBatch.Draw(mSprite, new Vector2(xpos, ypos));
                }


                if (!playMode && !automationmode && !menuDisplay)
                {

                    Vector2 pos = new Vector2(0, 0);

                    pos.Y = (54) + (cursY * 64);

                    if (newsystemCurrentPos > 3 && playMode && !perfMode)
                    {
                        pos.X = (128) + (cursX * (dy)) + (40) - (timer / MasterSong.Interval * dy);
                    }
                    else
                    {
                        pos.X = (128) + (cursX * (dy)) + (40);
                    }

                    spriteBatch.Draw(cursor, pos);
                }

                if (currentmode != 99 || !playMode)
                {
                    Vector2 linepos = new Vector2(0, 0);


                    linepos.Y = (700) + 0; ;
                    linepos.X = 0;

                    globalVU = 0;

                    if (playMode && squiglyline)
                    {
                        if (prevXVU != Convert.ToInt32(timer / MasterSong.Interval * dy / vures))
                        {
                            if (!playMode)
                            {
                                globalVU = 0;
                            }
                            else
                            {

                                cvol = 0;
                                for (int tabi = 0; tabi <= 9; tabi++)
                                {
                                    if (!channelMuted[tabi])
                                    {
                                        cvol = cvol + (getVULevel(tabi));
                                    }
                                }
                                globalVU = cvol;
                            }
                        }
                        prevXVU = Convert.ToInt32(timer / MasterSong.Interval * dy / vures);

                        globalVU = cvol;

                        VUAPOINTER++;

                        if (VUAPOINTER > 23)
                        {
                            VUAPOINTER = 0;
                        }

                        VUArray[VUAPOINTER] = Convert.ToInt32(globalVU);

                        if (playMode)
                        {
                            Vector2 qpos = new Vector2(192, 12);

                            int counter = 0;
                            int oldcounter = 0;
                            int oldpos1 = 0;
                            int oldpos2 = 0;

                            for (int drawVU = VUAPOINTER + 1; drawVU <= 23; drawVU++)
                            {
                                counter = counter + 5;


                                qpos.X = 600 + counter;
                                qpos.Y = 670 + (64 - (VUArray[drawVU] / 2));

                                if (oldcounter > 0)
                                {
                                    Vector2 oldoldvu = new Vector2(oldpos1, oldpos2);
                                    DrawLine(qpos, oldoldvu, Color.White);
                                }
                                oldcounter = 600 + counter;
                                oldpos1 = 600 + counter;
                                oldpos2 = 670 + (64 - (VUArray[drawVU] / 2));

                            }


                            for (int drawVU = 0; drawVU <= VUAPOINTER; drawVU++)
                            {

                                counter = counter + 5;
                                qpos.X = 600 + counter;
                                qpos.Y = 670 + (64 - (VUArray[drawVU] / 2));

                                if (oldcounter > 0)
                                {
                                    Vector2 oldoldvu = new Vector2(oldpos1, oldpos2);
                                    DrawLine(qpos, oldoldvu, Color.White);
                                }
                                oldcounter = 600 + counter;
                                oldpos1 = 600 + counter;
                                oldpos2 = 670 + (64 - (VUArray[drawVU] / 2));
                            }

                        }

                    }
                    linepos.X = 30;
                    if (playMode)
                    {
                        postimeinsecs = 0;
                        if (newsystemCurrentPos > -1)
                        {
                            postimeinsecs = newsystemCurrentPos * MasterSong.Interval / 1000f;
                        }


                        if (newsystemCurrentPos > -1)
                        {
                            postimeinsecs = newsystemTimer / 1000f;
                        }

                        posmins = Convert.ToInt32((Math.Round(postimeinsecs) / 60f) - 0.49999999999999);
                        possecs = Convert.ToInt32((Math.Round(postimeinsecs) % 60f));

                        timeinsecs = (MasterSong.SongLength + 1) * MasterSong.Interval / 1000f;

                        songmins = Convert.ToInt32(Math.Round(timeinsecs) / 60f - 0.499999999999999);
                        songsecs = Convert.ToInt32(Math.Round(timeinsecs) % 60f);
                    }


                    if (offset < 0)
                    {
                        offset = 0;
                    }

                    if (cursX < 0)
                    { cursX = 0; }

                    if (cursY < 0)
                    { cursY = 0; }

                    statusbar = "";

                    if (currentmode == Modeoption.automationControl)
                    {
                        statusbar = "Hold LB to adjust values. RB to enter edit mode.";
                        if (editreentry)
                        {
                            statusbar = "Automation mode. Release LB to edit patterns.";
                        }
                    }
                    else if (MasterSong.Block[cursX + offset, cursY].loopNumber > -1 && MasterSong.Block[cursX + offset, cursY].packNumber > -1 && MasterSong.Block[cursX + offset, cursY].loopNumber > -1)
                    {
                        statusbar = statusbar + wavName[MasterSong.Block[cursX + offset, cursY].loopNumber, getCtype(cursY), MasterSong.Block[cursX + offset, cursY].packNumber];

                        statusbar = statusbar + " - Slice: " + Convert.ToString(MasterSong.Block[cursX + offset, cursY].sliceNumber);

                        statusbar = statusbar + "   ";
                    }


                    timeText = "";
                    pctimeText = "";

                    try
                    {

                        if (playMode)
                        {
                            statusbar = "";
                        }
                        pctimeText = Convert.ToString(Convert.ToInt32(((newsystemTimer / 1000f) / ((MasterSong.SongLength + 1) * MasterSong.Interval / 1000f)) * 100)) + "%";
                    }

                    catch { }

                    if (playMode)
                    {
                        timeText = posmins.ToString("D2") + ":" + possecs.ToString("D2") + " - " + songmins.ToString("D2") + ":" + songsecs.ToString("D2") + "";
                    }

                    linepos.Y = (700) + 0; ;
                    linepos.X = 200;

                    if (overrideMsg != "")
                    {
                        statusbar = overrideMsg;
                        overrideMsgcount++;
                        if (overrideMsgcount > 120)
                        {
                            overrideMsg = "";
                        }
                    }

                    spriteBatch.Draw(infobar, new Vector2(0, 700));

                    bool isReversed = false;

                    if (!playMode)
                    {
                        if (!isReversed)
                        {
                            spriteBatch.DrawString(largeText, statusbar, new Vector2(linepos.X - 40, linepos.Y), Color.White);
                            spriteBatch.DrawString(largeText, statusbar, new Vector2(linepos.X - 40, linepos.Y), Color.White);

                            if (MasterSong.Block[cursX + offset, cursY].loopNumber > -1 && MasterSong.Block[cursX + offset, cursY].packNumber > -1)
                            {
                                spriteBatch.Draw(allpackimg, new Vector2(90, 692), new Rectangle(MasterSong.Block[cursX + offset, cursY].packNumber * 128 * scalefactor, getCtype(cursY) * 64 * scalefactor, 128, 64), 0, new Vector2(0, 0), 0.5f, SpriteEffects.None, 0);
                            }
                        }
                        else
                        {
                            spriteBatch.DrawString(largeText, statusbar, new Vector2(linepos.X - 40, linepos.Y + 15), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.FlipVertically, 1);


                            if (MasterSong.Block[cursX + offset, cursY].loopNumber > -1 && MasterSong.Block[cursX + offset, cursY].packNumber > -1)
                            {
                                spriteBatch.Draw(allpackimg, new Vector2(90, 725), new Rectangle(MasterSong.Block[cursX + offset, cursY].packNumber * 128 * scalefactor, getCtype(cursY) * 64 * scalefactor, 128, 64), 0, new Vector2(0, 0), 0.5f, SpriteEffects.FlipVertically, 0);
                            }

                            spriteBatch.DrawString(largeText, MasterSong.BPMString, new Vector2(rightEdge - 180 - largeText.MeasureString(MasterSong.BPMString).X, linepos.Y + 15), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.FlipVertically, 1);

                            spriteBatch.Draw(infobar3, new Vector2(0, 700));

                            spriteBatch.Draw(infobar2, new Vector2(0, 700));
                            spriteBatch.DrawString(largeText, statusbar, new Vector2(linepos.X - 40, linepos.Y), Color.White);
                            spriteBatch.DrawString(largeText, MasterSong.BPMString, new Vector2(rightEdge - 180 - largeText.MeasureString(MasterSong.BPMString).X, linepos.Y), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 1);

                            if (MasterSong.Block[cursX + offset, cursY].loopNumber > -1 && MasterSong.Block[cursX + offset, cursY].packNumber > -1)
                            {
                                spriteBatch.Draw(allpackimg, new Vector2(90, 692), new Rectangle(MasterSong.Block[cursX + offset, cursY].packNumber * 128 * scalefactor, getCtype(cursY) * 64 * scalefactor, 128, 64), 0, new Vector2(0, 0), 0.5f, SpriteEffects.None, 0);
                            }
                        }

                    }
                    else
                    {
                        if (!isReversed)
                        {

                            spriteBatch.DrawString(largeText, timeText, new Vector2((rightEdge / 2) - (largeText.MeasureString(timeText).X / 2), linepos.Y), Color.White);
                            spriteBatch.DrawString(largeText, pctimeText, new Vector2(120, linepos.Y), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 1);

                            for (int drawPLED = 0; drawPLED < 4; drawPLED++)
                            {
                                Color cd = Color.White;

                                if (drawPLED == newsystemCurrentPos % 4)
                                {
                                    cd = Color.LightGreen;
                                }
                                if (drawPLED != newsystemAutoPos % 4)
                                {
                                    cd = cd * 0.5f;
                                }


                                spriteBatch.Draw(dot, new Vector2((rightEdge / 2) - (32 - (16 * drawPLED)), linepos.Y + 30), cd);
                            }


                            spriteBatch.DrawString(largeText, MasterSong.BPMString, new Vector2(rightEdge - 180 - largeText.MeasureString(MasterSong.BPMString).X, linepos.Y), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 1);
                        }
                        else
                        {
                            spriteBatch.DrawString(largeText, timeText, new Vector2((rightEdge / 2) - (largeText.MeasureString(timeText).X / 2), linepos.Y + 15), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.FlipVertically, 1);
                            spriteBatch.DrawString(largeText, pctimeText, new Vector2(120, linepos.Y + 15), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.FlipVertically, 1);
                            spriteBatch.DrawString(largeText, MasterSong.BPMString, new Vector2(rightEdge - 180 - largeText.MeasureString(MasterSong.BPMString).X, linepos.Y + 15), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.FlipVertically, 1);

                            spriteBatch.Draw(infobar3, new Vector2(0, 700));
                            spriteBatch.Draw(infobar2, new Vector2(0, 700));

                            spriteBatch.DrawString(largeText, timeText, new Vector2((rightEdge / 2) - (largeText.MeasureString(timeText).X / 2), linepos.Y), Color.White);
                            spriteBatch.DrawString(largeText, pctimeText, new Vector2(120, linepos.Y), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 1);
                            spriteBatch.DrawString(largeText, MasterSong.BPMString, new Vector2(rightEdge - 180 - largeText.MeasureString(MasterSong.BPMString).X, linepos.Y), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 1);

                        }


                    }
                }
            }
            else
            {
                offscreenpos.Y = 0;
                offscreenpos.X = (rightEdge / 2) - 512;

                GraphicsDevice.Clear(Color.Black);

                blink = blink + blinkdir;
                if (blink < 0.1f)
                {
                    blinkdir = 0.008f;
                }
                if (blink > 0.9f)
                {
                    blinkdir = -0.008f;
                }

                if (!creditsmode)
                {
                    spriteBatch.Draw(companylogo, offscreenpos, Color.White);
                    spriteBatch.DrawString(smallerText, "Build:" + build, new Vector2((rightEdge / 2) - (smallerText.MeasureString("Build:" + build).X / 2), 608), Color.White);

                    if ((Convert.ToDouble(LoadingCount) / mxloadingcount) * 100 > (float)30 && mvta > 0)
                    {
                        mvta--;
                    }

                    offscreenpos.Y = 71;
                    offscreenpos.X = (rightEdge / 2) - 512 + 22;
                }
            }

            offscreenpos.Y = 700;
            offscreenpos.X = rightEdge - 370;

            if (currentmode == 3 || currentmode == 10)
            {

                if (padselected > 0)
                {
                    offscreenpos.Y = 0;
                    offscreenpos.X = 0;

                    int extraX = 0;
                    if (!widescreen)
                    {
                        extraX = -110;
                    }

                    int backdrawX = rightEdge;
                    int backdrawY = 768;

                    int fontheight = 64;

                    if (SmallMenu)
                    {
                        fontheight = 32;
                    }

                    spriteBatch.Draw(menuBG, new Rectangle(0, 0, backdrawX, backdrawY));

                    spriteBatch.DrawString(smallerText, "Build " + build, new Vector2(50, 50), Color.White);
                    Vector2 mtpos = new Vector2();

                    mtpos.X = (rightEdge / 2) - 200 + extraX;
                    mtpos.Y = 40;

                    spriteBatch.DrawString(largeText, menutitle, mtpos, Color.White);

                    mtpos.X = mtpos.X + 25;
                    mtpos.Y = mtpos.Y + 15;

                    MenuPixelOffsetTarget = 300 - (currentMenuPos * fontheight);

                    float sppeed = 0;
                    if (FastMenu)
                    {
                        sppeed = (Math.Abs(MenuPixelOffset - MenuPixelOffsetTarget)) / 2;
                    }
                    else
                    {
                        sppeed = (Math.Abs(MenuPixelOffset - MenuPixelOffsetTarget)) / 8;
                    }

                    if (sppeed < .1f)
                    {
                        sppeed = .1f;
                    }

                    if (MenuPixelOffset < MenuPixelOffsetTarget) { MenuPixelOffset += sppeed; }
                    if (MenuPixelOffset > MenuPixelOffsetTarget) { MenuPixelOffset -= sppeed; }

                    int showspreadcol = 0;
                    for (int countz = 0; countz <= menuItemCount; countz++)
                    {
                        mtpos.Y = countz * fontheight + MenuPixelOffset;
                        if (countz > currentMenuPos)
                        {
                            mtpos.Y = mtpos.Y + fontheight;
                        }

                        mtpos.X = (rightEdge / 2) - 800 + extraX;
                        if (countz == currentMenuPos)
                        {



                            if (!SmallMenu)
                            {
                                spriteBatch.Draw(menuSelected, mtpos);
                            }
                            else
                            {
                                spriteBatch.Draw(menuSelectedSmall, mtpos + new Vector2(0, 8));
                            }
                            showspreadcol = (int)mtpos.Y;
                        }



                        mtpos.X = 200 + extraX;


                        mtpos.Y = (int)mtpos.Y + 10;

                        Color thecolor = Color.White;
                        try
                        {

                            if (NMScurrentmenu == 40)
                            {

                                if (countz < 17)
                                {
                                    thecolor = autolinecolor[countz];
                                }

                            }


                            if (SmallMenu)
                            {
                                spriteBatch.DrawString(largeText, menuText[countz] + " ", mtpos, thecolor, true);
                            }
                            else
                            {
                                spriteBatch.DrawString(uberlargeText, menuText[countz] + " ", mtpos, thecolor, true);
                            }

                        }
                        catch
                        {

                        }
                        if (currentMenuPos == countz)
                        {
                            try
                            {
                                if (SmallMenu)
                                {
                                    spriteBatch.DrawString(esfont, menuSubText[countz] + " ", new Vector2(mtpos.X, mtpos.Y + fontheight), thecolor, true);
                                }
                                else
                                {
                                    spriteBatch.DrawString(largeText, menuSubText[countz] + " ", new Vector2(mtpos.X, mtpos.Y + fontheight), thecolor, true);
                                }

                            }
                            catch
                            {

                            }

                            if (menuArrowClause[countz] > 0)
                            {
                                if (!SmallMenu)
                                {
                                    spriteBatch.Draw(menuarrows, new Vector2((rightEdge - 379), mtpos.Y), thecolor);
                                }
                                else
                                {
                                    spriteBatch.Draw(menuarrows, new Vector2((rightEdge - 349), mtpos.Y - 10), null, thecolor, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                                }
                                switch (menuArrowClause[countz])
                                {
                                    case 1:
                                        string bpm = Convert.ToString(MasterSong.BPM) + "BPM";

                                        if (!SmallMenu)
                                        {
                                            spriteBatch.DrawString(largeText, bpm, new Vector2((rightEdge - 267) - largeText.MeasureString(bpm).X / 2, mtpos.Y + 35), thecolor);
                                        }
                                        else
                                        {
                                            spriteBatch.DrawString(smallerText, bpm, new Vector2((rightEdge - 267) - smallerText.MeasureString(bpm).X / 2, mtpos.Y + 15), thecolor);
                                        }
                                        break;
                                    case 5:
                                        string percent = Convert.ToString(vlramp * 100) + "%";

                                        if (!SmallMenu)
                                        {
                                            spriteBatch.DrawString(largeText, percent, new Vector2((rightEdge - 267) - largeText.MeasureString(percent).X / 2, mtpos.Y + 35), thecolor);
                                        }
                                        else
                                        {
                                            spriteBatch.DrawString(largeText, percent, new Vector2((rightEdge - 267) - largeText.MeasureString(percent).X / 2, mtpos.Y + 15), thecolor);
                                        }


                                        break;
                                    case 2:
                                        if (!SmallMenu)
                                        {
                                            spriteBatch.Draw(image_slider, new Rectangle((rightEdge - 287), (int)mtpos.Y + 30, 40, 50), new Rectangle(currentautoline * 20, 0, 18, 18));
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(image_slider, new Rectangle((rightEdge - 287), (int)mtpos.Y + 10, 20, 25), new Rectangle(currentautoline * 20, 0, 18, 18));
                                        }
                                        break;
                                }





                            }
                        }


                        if (!SmallMenu)
                        {
                            if (menuCheckBox[countz] == 1)
                            {
                                spriteBatch.Draw(checkboxoff, new Vector2(rightEdge - 200, mtpos.Y), thecolor);
                            }

                            if (menuCheckBox[countz] == 2)
                            {
                                spriteBatch.Draw(checkboxon, new Vector2(rightEdge - 200, mtpos.Y), thecolor);
                            }
                        }
                        else
                        {

                            if (menuCheckBox[countz] == 1)
                            {
                                spriteBatch.Draw(checkboxoff, new Vector2(rightEdge - 200, mtpos.Y + 10), null, thecolor, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                            }

                            if (menuCheckBox[countz] == 2)
                            {
                                spriteBatch.Draw(checkboxon, new Vector2(rightEdge - 200, mtpos.Y + 10), null, thecolor, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                            }

                        }

                    }

                    spriteBatch.Draw(newmenumask, new Vector2(0, 0));


                    if (NMScurrentmenu == 7)
                    {
                        //show packstuff
                        Vector2 pfpos = new Vector2((rightEdge / 2) - 96, 53);
                        if (YMENUpack > -1)
                        {
                            spriteBatch.Draw(allpackimg, pfpos, new Rectangle(YMENUpack * 128 * scalefactor, YMENUtype * 64 * scalefactor, 128, 64), 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0);
                        }
                        else
                        {
                            spriteBatch.Draw(blankpackimg, pfpos, null, 0, Vector2.Zero, 1.5f, SpriteEffects.None, 0);
                        }

                        pfpos = new Vector2((rightEdge / 2) - 64 - 214, 20);
                        spriteBatch.Draw(xmb_left_button, pfpos, new Color(128, 128, 128));
                        pfpos = new Vector2((rightEdge / 2) - 64 + 256, 20);
                        spriteBatch.Draw(xmb_right_button, pfpos, new Color(128, 128, 128));

                        Vector2 tnt = new Vector2((rightEdge / 2) - (largeText.MeasureString(Convert.ToString(YMENUtype) + "-" + Convert.ToString(YMENUpack)).X / 2), 113);

                        if (showpacknums)
                        {
                            spriteBatch.DrawString(largeText, Convert.ToString(YMENUtype) + "-" + Convert.ToString(YMENUpack), tnt, Color.White);
                        }

                        int tmpPack = YMENUpack;


                        tmpPack--;

                        if (tmpPack < -1)
                        {
                            tmpPack = mxPack[YMENUtype];
                        }


                        showpackicon(YMENUtype, tmpPack, 128, new Vector2((rightEdge / 2) - 64 - 200, 60));

                        tmpPack--;

                        if (tmpPack < -1)
                        {
                            tmpPack = mxPack[YMENUtype];
                        }


                        showpackicon(YMENUtype, tmpPack, 64, new Vector2((rightEdge / 2) - 64 - 400, 60));

                        tmpPack--;

                        if (tmpPack < -1)
                        {
                            tmpPack = mxPack[YMENUtype];
                        }

                        showpackicon(YMENUtype, tmpPack, 32, new Vector2((rightEdge / 2) - 64 - 600, 60));

                        tmpPack = YMENUpack;
                        tmpPack++;

                        if (tmpPack > mxPack[YMENUtype])
                        {
                            tmpPack = -1;
                        }


                        showpackicon(YMENUtype, tmpPack, 128, new Vector2((rightEdge / 2) - 64 + 200, 60));

                        tmpPack++;

                        if (tmpPack > mxPack[YMENUtype])
                        {
                            tmpPack = -1;
                        }


                        showpackicon(YMENUtype, tmpPack, 64, new Vector2((rightEdge / 2) - 64 + 400, 60));

                        tmpPack++;

                        if (tmpPack > mxPack[YMENUtype])
                        {
                            tmpPack = -1;
                        }

                        showpackicon(YMENUtype, tmpPack, 32, new Vector2((rightEdge / 2) - 64 + 600, 60));



                        //MASTER IMAGE HANDLER
                        tmpPack = YMENUpack;
                        if (tmpPack > -1)
                        {
                            int drawwavX = (rightEdge / 2) - 384 - 32;


                            float adjy = 0;
                            if (SmallMenu)
                            {
                                adjy = 17;
                            }



                            for (int countwav = 1; countwav < 5; countwav++)
                            {
                                drawwavX = drawwavX + 128;
                                Vector2 drawwavpos = new Vector2(drawwavX + 90, showspreadcol + 56 - adjy);
                                tmpWavImg = wavImg[YMENUtype, tmpPack];

                                if (tmpWavImg != null)
                                {


                                    int takex = currentMenuPos * 128 * 4 + (128 * (countwav - 1));
                                    int takey = 0;

                                    if (takex > 4095)
                                    {
                                        takey = 64;
                                        takex = takex - 4096;
                                    }

                                    Rectangle rectdrawA = new Rectangle(takex, takey, (128), (64));

                                    Color anicolor = Color.White * 0.5f;
                                    anicolor = Color.Black;


                                    if (!SmallMenu)
                                    {
                                        spriteBatch.Draw(tmpWavImg, drawwavpos - new Vector2(1, 0), rectdrawA, anicolor);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(tmpWavImg, new Rectangle((int)drawwavpos.X - 1, (int)drawwavpos.Y, 128, 32), rectdrawA, anicolor);
                                    }

                                    if (!SmallMenu)
                                    {
                                        spriteBatch.Draw(tmpWavImg, drawwavpos + new Vector2(1, 0), rectdrawA, anicolor);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(tmpWavImg, new Rectangle((int)drawwavpos.X + 1, (int)drawwavpos.Y, 128, 32), rectdrawA, anicolor);
                                    }

                                    if (!SmallMenu)
                                    {
                                        spriteBatch.Draw(tmpWavImg, drawwavpos + new Vector2(0, 1), rectdrawA, anicolor);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(tmpWavImg, new Rectangle((int)drawwavpos.X, (int)drawwavpos.Y + 1, 128, 32), rectdrawA, anicolor);
                                    }

                                    if (!SmallMenu)
                                    {
                                        spriteBatch.Draw(tmpWavImg, drawwavpos - new Vector2(0, 1), rectdrawA, anicolor);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(tmpWavImg, new Rectangle((int)drawwavpos.X, (int)drawwavpos.Y - 1, 128, 32), rectdrawA, anicolor);
                                    }

                                    if (!SmallMenu)
                                    {
                                        spriteBatch.Draw(tmpWavImg, drawwavpos, rectdrawA, anicolor);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(tmpWavImg, new Rectangle((int)drawwavpos.X, (int)drawwavpos.Y, 128, 32), rectdrawA, anicolor);
                                    }

                                    anicolor = (Color.White * 0.5f);

                                    if (YMENUbar == countwav || YMENUbar == 0)
                                    {
                                        anicolor = Color.White * 1f;
                                    }

                                    if (!SmallMenu)
                                    {
                                        spriteBatch.Draw(tmpWavImg, drawwavpos, rectdrawA, anicolor);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(tmpWavImg, new Rectangle((int)drawwavpos.X, (int)drawwavpos.Y, 128, 32), rectdrawA, anicolor);
                                    }
                                }
                                else
                                {
                                    AddLoadRequest(YMENUtype, tmpPack);
                                }



                                drawwavpos = new Vector2(drawwavX + 60, (showspreadcol + 28));
                            }
                        }

                    }



                    spriteBatch.DrawString(smallerText, "Build " + build, new Vector2(50, 50), Color.White);

                }



            }


            if (perfMode)
            {
                for (int drawPC = 0; drawPC < 4; drawPC++)
                {
                    Color perfcolor = new Color(1f, 1f, 1f, 0.45f);
                    float rotalphalpha = 0.45f;

                    if (djheropadstate.IsButtonDown(Buttons.A) && drawPC == 0)
                    {
                        perfcolor = new Color(1f, 1f, 1f, 0.95f);
                        rotalphalpha = 0.95f;
                    }
                    if (djheropadstate.IsButtonDown(Buttons.Y) && drawPC == 1)
                    {
                        perfcolor = new Color(1f, 1f, 1f, 0.95f);
                        rotalphalpha = 0.95f;
                    }
                    if (djheropadstate.IsButtonDown(Buttons.X) && drawPC == 2)
                    {
                        perfcolor = new Color(1f, 1f, 1f, 0.95f);
                        rotalphalpha = 0.95f;
                    }
                    if (djheropadstate.IsButtonDown(Buttons.B) && drawPC == 3)
                    {
                        perfcolor = new Color(1f, 1f, 1f, 0.95f);
                        rotalphalpha = 0.95f;
                    }
                    Vector2 pincer = new Vector2((rightEdge / 2) - 64, 54 + drawPC * (128));
                    spriteBatch.Draw(perf_base, pincer, perfcolor);
                    spriteBatch.Draw(volume_glow, new Vector2((rightEdge / 2) - 54, ((drawPC * 128)) + 93 + 0), new Color(1f, 1f, 1f, (((1 - rotaryOverRide[drawPC * 2]) * rotalphalpha))));

                    spriteBatch.Draw(volume_wheel, new Vector2((rightEdge / 2) - 47, (drawPC * 128) + 99), perfcolor);
                    float notchrot = -rotaryOverRide[drawPC * 2] * 5 + 1;
                    Vector2 notchpos = new Vector2((float)(15 * Math.Cos(notchrot)), (float)(15 * Math.Sin(notchrot)));
                    spriteBatch.Draw(volume_notch, new Vector2((rightEdge / 2) - 20, (drawPC * 128) + 127) + notchpos, null, perfcolor, 0, new Vector2(10, 10), 1, SpriteEffects.None, 1);

                    float xfaderpos = (68f) - ((0 - xfadeOverRide[drawPC * 2] + xfadeOverRide[drawPC * 2 + 1] + 1) / 2) * (68f);
                    spriteBatch.Draw(xfader_base, new Vector2((rightEdge / 2) + 25, (drawPC * 128) + 65), perfcolor);
                    spriteBatch.Draw(xfader_button, new Vector2((rightEdge / 2) + 22, (drawPC * 128) + 72 + xfaderpos), perfcolor);
                }
            }

            for (int drawCTD = 0; drawCTD < 5; drawCTD++)
            {
                if (currentmode == 4 || currentmode == 10)
                {
                    if (contextalpha < 25)
                    {
                        contextalpha++;
                    }
                }
                else
                {
                    if (contextalpha > 0)
                    {
                        contextalpha--;
                    }
                }
            }

            if (contextalpha < 0)
            {
                contextalpha = 0;
            }

            if (contextalpha > 25)
            {
                contextalpha = 25;
            }

            if (contextalpha > 0)
            {
                int endpos = MaxMenuItems;
                int firstItem = 0;

                if (MaxMenuItems > 6)
                {
                    firstItem = contextmenuoffset;
                    endpos = firstItem + 7;
                    if (endpos > MaxMenuItems)
                    {
                        endpos = MaxMenuItems;
                    }
                }
                else
                {
                    contextmenuoffset = 0;
                }

                int contextLines = endpos - firstItem;
                byte alpha = (byte)(contextalpha * 10);

                if (contextmenu_x == 0)
                {
                    contextmenu_x = 380;


                }

                if (contextmenu_y == 0)
                {
                    contextmenu_y = 360;

                }

                int anchorX = contextmenu_x - 40;
                int anchorY = contextmenu_y;

                if (contextmenu_x > (rightEdge - 459))
                {
                    contextmenu_x = contextmenu_x - 459 + 128 - 39;

                    anchorOnRight = true;
                }
                if (contextmenu_y + (contextLines * 35) > 700)
                {
                    anchorOnBottom = true;

                    contextmenu_y = contextmenu_y - 35 - ((contextLines + 2) * 35);
                }

                if (anchorOnBottom)
                {
                    anchorY = contextmenu_y + 4 + (contextLines * 35);


                }

                if (anchorOnRight)
                {
                    anchorX = contextmenu_x + 420;
                }

                contextBody(1, endpos, firstItem, alpha);
                contextBody(2, endpos, firstItem, alpha);

                if (!contextmenu_popup)
                {
                    spriteBatch.Draw(contextmenu_anchor[contextanchor], new Vector2(anchorX, anchorY - 2), alpha);
                }
            }


            if (LoadingMessage != "")
            {
                Vector2 darkvisingpos = new Vector2(0, 0);


                int progressbar = Convert.ToInt32((Convert.ToDouble(LoadingCount) / mxloadingcount) * 100);


                float step = (rightEdge / 100);
                float drawTo = ((progressbar - 1) * step);

                if (drawTo > rightEdge)
                {
                    drawTo = rightEdge;
                }
                for (float drawProgress = 0; drawProgress < drawTo; drawProgress++)
                {

                    if (DialogueProgress != null)
                    {
                        DrawLine(new Vector2(drawProgress, 525), new Vector2(drawProgress, 526), Color.White);
                    }
                }

                Vector2 instrpos = new Vector2((rightEdge / 2) - (sbfont.MeasureString(LoadingMessage + " (" + Convert.ToString(Convert.ToInt32((Convert.ToDouble(LoadingCount) / mxloadingcount) * 100)) + "%)").X / 2), 500);
                spriteBatch.DrawString(sbfont, LoadingMessage + " (" + Convert.ToString(Convert.ToInt32((Convert.ToDouble(LoadingCount) / mxloadingcount) * 100)) + "%)", instrpos, Color.White);

            }

            if (netsesh != null)
            {
                currentmode = 888;

                Vector2 livepos = new Vector2(0, 0);
                spriteBatch.Draw(menuBG, new Rectangle(0, 0, rightEdge, 768));

                livepos.X = (rightEdge / 2) - 367;
                livepos.Y = 200;
                spriteBatch.Draw(livesend, livepos);
                livepos.X = livepos.X + 85;
                livepos.Y = livepos.Y + 35;
                spriteBatch.DrawString(largeText, liveMSG, livepos, Color.White);
                livepos.Y = livepos.Y + 70;
                spriteBatch.DrawString(sbfont, "Press Back to cancel", livepos, Color.Gray);

            }


            if (creditsmode && AllLoaded)
            {

                if (!creditsGFXLoaded)
                {
                    try
                    {
                        CreditsCPL.RootDirectory = "CreditsCPL";
                    }
                    catch
                    {

                    }
                    creditsmask = CreditsCPL.Load<Texture2D>("credits_mask");
                    creditsmusic = CreditsCPL.Load<Song>("credits");
                    try
                    {
                        MediaPlayer.Play(creditsmusic);
                        MediaPlayer.IsRepeating = false;
                    }
                    catch
                    {
                    }
                    creditsGFXLoaded = true;
                }


                CreditsModePosition--;

                if (CreditsModePosition == -3328)
                {
                    CreditsModePosition = 0;

                    if (quitmode == true)
                    {
                        quitGame = true;
                    }
                    else
                    {
                        try
                        {
                            MediaPlayer.Play(creditsmusic);
                            MediaPlayer.IsRepeating = false;
                        }
                        catch
                        {

                        }
                    }
                }

                GraphicsDevice.Clear(Color.Black);

                Vector2 credsPos = new Vector2(200, CreditsModePosition + 768);
                spriteBatch.DrawString(largeText, creditsText, credsPos, Color.White);


                credsPos.Y = 0;
                spriteBatch.Draw(creditsmask, credsPos, Color.White);
            }

            if (padselected == 0 && AllLoaded)
            {
                Vector2 pos = new Vector2((rightEdge / 2) - (largeText.MeasureString("Press back to start selbevex+").X / 2), 50);
                spriteBatch.DrawString(largeText, "Press back to start selbevex+", pos, Color.White);
            }

            if (AllLoaded)
            {
                if (currentmode == 99 && playMode)
                {
                    if (showtitleinvis == true)
                    {
                        spriteBatch.Draw(visinfobar, new Vector2(0, 670));
                        spriteBatch.DrawString(uberlargeText, MasterSong.Author, new Vector2(120, 666), Color.Black);
                        spriteBatch.DrawString(uberlargeText, MasterSong.Author, new Vector2(122, 668), Color.White);
                        spriteBatch.DrawString(uberlargeText, MasterSong.Name.Replace(".EZ5", ""), new Vector2(120, 701), Color.Black);
                        spriteBatch.DrawString(uberlargeText, MasterSong.Name.Replace(".EZ5", ""), new Vector2(122, 703), Color.White);
                    }
                }
                spriteBatch.Draw(logo, new Vector2(rightEdge - 270, 700));
                offscreenpos.X = 50;
                offscreenpos.Y = 670;

                if (currentlyLoading)
                {
                    loadingiconcount = 100;
                }
                if (playMode)
                {
                    spriteBatch.Draw(ClmImage, offscreenpos);
                }
            }

            try
            {
                spriteBatch.End();
            }
            catch
            {
            }
            Messaging.Draw(spriteBatch, largeText, smallerText);
            base.Draw(gameTime);
            gTime = gameTime;

            if (changeGFXmode)
            {
                changegfxctr++;
                if (changegfxctr > 10)
                {
                    changegfxctr = 0;
                    changethegfx();
                }
            }

        }



    }
}
