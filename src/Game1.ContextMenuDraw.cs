/*
 * Draws the context menu, or in popup mode a centred dialog, onto the shared spriteBatch, in
 * 35-pixel rows. The pass argument splits the work into layers: pass 1 draws the dimmed backdrop,
 * shadows, row plates and popup gradient, and pass 2 draws the highlight, text, images, on-screen
 * keyboard and bottom edge. Both passes redo the same position arithmetic, so both place rows at
 * the same places. Items from index cmnp up to the smaller of cmmp and MaxMenuItems are drawn.
 * Popup mode sets contextmenu_x and contextmenu_y from the size of its content rather than using
 * the stored position. Layout and input state reach the method only through fields such as
 * currentcmMenuPos, crscount and the kb_ fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System;
using MNCExtend;

namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        private void contextBody(int pass, int cmmp, int cmnp, byte contextalphatempcolour)
        {
            // Only pass 1 in mode 10 dims the whole screen behind a popup, so the dimming sits
            // under everything drawn later.
            if (pass == 1)
            {
                if (currentmode == 10)
                {
                    if (contextmenu_popup)
                    {
                        spriteBatch.Draw(menuBG, new Rectangle(0, 0, rightEdge, 768), (byte)192);
                    }
                }
            }

            // Text colour follows the menu's fade byte, so labels fade in step with the textures.
            Color bnw = AlphaByteToColor(contextalphatempcolour);

            int initialY = 0;
            int initialMH = 0;
            // Ending the caller's batch flushes what it queued and begins a default-state batch,
            // so the menu is layered over it.
            spriteBatch.End();
            spriteBatch.Begin();
            if (contextmenu_popup == false)
            {
                // A nonzero offset means earlier items are scrolled off, so an up arrow replaces
                // the plain top border.
                if (contextmenuoffset == 0)
                {
                    spriteBatch.Draw(contextmenu_border, new Vector2(contextmenu_x, contextmenu_y - 2), contextalphatempcolour);
                }
                else
                {
                    spriteBatch.Draw(contextmenu_scrollup, new Vector2(contextmenu_x, contextmenu_y - 17), contextalphatempcolour);
                }
            }
            else
            {
                // Popup mode overrides any stored position: x centres a 900-pixel panel, and y is
                // recomputed below once the height is known.
                contextmenu_y = 100;
                contextmenu_x = rightEdge / 2 - 450;

                int cmph = 0;

                Texture2D contextmenu_popup_video_image = null;
                contextmenu_popup_video_image = content.texture(contextmenu_popup_body_image);
                if (contextmenu_popup_video_image != null)
                {
                    // Body height is built from the image height, the popup text height, and 250
                    // for the text editor or a 5-pixel pad otherwise.
                    cmph = Convert.ToInt16(contextmenu_popup_video_image.Height);
                }

                if (popuptext != "")
                {
                    cmph += (short)largeText.MeasureString(popuptext.Replace("ɮ", "\n\r")).Y;
                }

                if (GR_KB_Enabled)
                {
                    cmph += 250;
                }
                else
                {
                    cmph += 5;
                }




                // Rounds the body height up to a whole number of rows, for example 100 gives 2,
                // then 3, then 105. An exact multiple such as 70 still gains a row and becomes
                // 105.
                cmph = Convert.ToInt16(cmph / 35);
                cmph++;
                cmph *= 35;

                // Panel height is the body plus one row per visible item plus 35 for the extra
                // body row drawn by the inclusive loop below. With body 105, cmnp 0, cmmp 3 and
                // MaxMenuItems 10, that is 105 + 4×35 + 35 = 280.
                initialMH = cmph + ((Math.Min(cmmp + 1, MaxMenuItems + 1) - cmnp) * 35) + 35;

                // 384 is half of the 768-pixel height used for the backdrop, so a 280-high panel
                // starts at y 244.
                contextmenu_y = 384 - initialMH / 2;
                initialY = contextmenu_y;
                spriteBatch.Draw(contextmenu_popup_header_image, new Vector2(contextmenu_x, contextmenu_y - 35), contextalphatempcolour);
                int xVoff = (int)smallerText.MeasureString("+" + menutitle).X;

                // The title is right-aligned to end 880 pixels in. Its "+" is then overdrawn in
                // magenta so only the prefix is coloured.
                spriteBatch.DrawString(smallerText, "+" + menutitle, new Vector2(contextmenu_x + (880) - xVoff, contextmenu_y - 32), new Color(1.0f, 1.0f, 1.0f, Convert.ToByte(contextalpha * 10) / 255f));
                spriteBatch.DrawString(smallerText, "+", new Vector2(contextmenu_x + (880) - xVoff, contextmenu_y - 32), new Color(1.0f, 0.0f, 1.0f, Convert.ToByte(contextalpha * 10) / 255f));

                // vpos keeps the top of the body, because contextmenu_y is moved past the body
                // rows next.
                int vpos = contextmenu_y;

                // The loop is inclusive, so a body of 105 draws the rows at 0, 35, 70 and 105,
                // four in all. contextmenu_y advances in every pass, even though only pass 1
                // draws, so the item rows below start at the same place in both passes.
                for (int a = 0; a <= cmph; a = a + 35)
                {
                    if (pass == 1)
                    {
                        spriteBatch.Draw(popupmenu_shadow, new Vector2(contextmenu_x + 10, contextmenu_y + 10), contextalphatempcolour);

                        spriteBatch.Draw(filemenubodybg, new Vector2(contextmenu_x, contextmenu_y), contextalphatempcolour);
                    }
                    contextmenu_y += 35;
                }

                if (pass == 2)
                {
                    if (contextmenu_popup_video_image != null)
                    {
                        // The image's top-left and bottom-right corners are stored in fields as
                        // well as used for drawing.
                        VideoPos = new Vector2(Convert.ToInt16((rightEdge / 2) - (contextmenu_popup_video_image.Width / 2)), vpos + 10);
                        BOTVideoPos = new Vector2(Convert.ToInt16((rightEdge / 2) - (contextmenu_popup_video_image.Width / 2)) + contextmenu_popup_video_image.Width, vpos + 10 + contextmenu_popup_video_image.Height);

                        spriteBatch.Draw(contextmenu_popup_video_image, VideoPos, Color.White);
                    }
                    if (popuptext != "")
                    {
                        // The ɮ marker is replaced in the field itself, so the stored popup text
                        // changes after the first pass 2.
                        popuptext = popuptext.Replace("ɮ", "\r\n");
                        spriteBatch.DrawString(largeText, popuptext, new Vector2(Convert.ToInt16(((rightEdge / 2) - (largeText.MeasureString(popuptext).X / 2))), vpos + 10), bnw);
                    }
                    if (GR_KB_Enabled)
                    {
                        // The editor is 692 pixels wide, centred, and sits below the popup text.
                        spriteBatch.Draw(textEditor, new Vector2(Convert.ToInt16((rightEdge / 2) - (692 / 2)), vpos + 10 + (largeText.MeasureString(popuptext).Y)), contextalphatempcolour);
                        string filteredtext = WordWrap(textEntry);

                        // The cursor character is inserted at the edit position. Spaces next to
                        // the ɮ marker are dropped before wrapping and scrolling, then markers
                        // become line breaks.
                        filteredtext = BeforeCursor() + "│" + AfterCursor();

                        filteredtext = filteredtext.Replace(" ɮ", "ɮ");
                        filteredtext = filteredtext.Replace("ɮ ", "ɮ");
                        filteredtext = WordWrap(filteredtext);
                        filteredtext = ScrollControl(filteredtext);
                        filteredtext = filteredtext.Replace("ɮ", "\n\r");
                        // Cursor blink: after the increment, counts 1 to 30 show the cursor and 31
                        // to 61 hide it, and 61 resets to 0. The count only advances in pass 2
                        // calls while the editor is on.
                        crscount++;
                        if (crscount > 30)
                        {
                            filteredtext = filteredtext.Replace("│", " ");
                        }
                        if (crscount > 60) { crscount = 0; }
                        spriteBatch.DrawString(TextEntryFont, filteredtext, new Vector2(30, 30) + new Vector2(Convert.ToInt16((rightEdge / 2) - (692 / 2)), vpos + 10 + (largeText.MeasureString(popuptext).Y)), Color.Black);
                    }
                }
            }


            int s = 0;
            int newYoff = 0;
            // s and newYoff both count drawn rows. newYoff is the zero-based screen row, which is
            // what currentcmMenuPos is compared with, not the item index a.
            for (int a = cmnp; a < Math.Min(cmmp + 1, MaxMenuItems + 1); a++)
            {
                s++;
                if (pass == 1)
                {
                    if (contextmenu_popup == false)
                    {
                        spriteBatch.Draw(contextmenu_shadow, new Vector2(contextmenu_x + 10, contextmenu_y + 10 + ((newYoff) * 35)), contextalphatempcolour);
                    }
                    else
                    {
                        spriteBatch.Draw(popupmenu_shadow, new Vector2(contextmenu_x + 10, contextmenu_y + 10 + ((newYoff) * 35)), contextalphatempcolour);

                    }
                }

                // The highlight is skipped for null rows and for rows whose text starts with
                // "KB:", so those rows never look selected.
                if (newYoff == currentcmMenuPos && pass == 2)
                {
                    if (contextmenuText[a] != null && !contextmenuText[a].StartsWith("KB:", StringComparison.Ordinal))
                    {
                        if (contextmenu_popup == false)
                        {
                            spriteBatch.Draw(contextmenu_selected, new Vector2(contextmenu_x, contextmenu_y + ((newYoff) * 35)), contextalphatempcolour);
                        }
                        else
                        {
                            spriteBatch.Draw(filemenuSelected, new Vector2(contextmenu_x, contextmenu_y + ((newYoff) * 35)), contextalphatempcolour);
                        }
                    }
                }


                // This branch only acts in pass 1, where every row, the selected one included,
                // gets its plain background; pass 2 lays the highlight over it.
                if (newYoff != currentcmMenuPos || pass == 1)
                {
                    if (pass == 1)
                    {
                        if (contextmenu_popup == false)
                        {
                            spriteBatch.Draw(contextmenu_unselected, new Vector2(contextmenu_x, contextmenu_y + ((newYoff) * 35)), contextalphatempcolour);
                        }
                        else
                        {
                            spriteBatch.Draw(filemenuUnselected, new Vector2(contextmenu_x, contextmenu_y + ((newYoff) * 35)), contextalphatempcolour);
                        }
                    }

                }


                if (pass == 2)
                {
                    if (contextmenu_popup == false)
                    {
                        // Null text concatenates to a single space here, so a null item draws as
                        // blank.
                        spriteBatch.DrawString(textule, contextmenuText[a] + " ", new Vector2(contextmenu_x + 3, contextmenu_y + ((newYoff) * 35)), bnw);
                    }
                    else
                    {
                        // The "KB:5" row draws the on-screen keyboard. Its origin is shifted 142
                        // right and 174 up from the row.
                        if (contextmenuText[a] + " " == "KB:5 ")

                        {
                            Vector2 kbPos = new Vector2(contextmenu_x, contextmenu_y + ((newYoff) * 35)) - new Vector2(-142, 174);
                            string validChars = "";

                            if (kb_off == null || kb_on == null)
                            {
                                // kb_off and kb_on are set up by SetLayout if either is missing,
                                // before their first use.
                                SetLayout();
                            }
                            spriteBatch.Draw(kb_off, kbPos, contextalphatempcolour);
                            int iYCount = -1;

                            if (kb_mode == 0)
                            {


                                // In mode 0 the 30 characters fill a 10-by-3 grid of 41-pixel
                                // keys, starting one key row down. kb_buttons records each key's
                                // character. The glyph is cut from the texture at the grid cell
                                // GetCharPos gives, one row lower.
                                validChars = "qwertyuiopasdfghjkl!zxcvbnm,.?";
                                for (int ac = 0; ac < 3; ac++)
                                {
                                    for (int ab = 0; ab < 10; ab++)
                                    {
                                        iYCount++;
                                        Vector2 pos = GetCharPos(validChars.Substring(iYCount, 1));
                                        kb_buttons[ab, ac] = validChars.Substring(iYCount, 1);
                                        spriteBatch.Draw(kb_off.GetTexture(), kbPos + new Vector2(ab * 41, (ac + 1) * 41), new Rectangle((41 * (int)pos.X), ((int)(pos.Y + 1) * 41), 41, 41), Color.White);
                                    }
                                }
                            }
                            // Only rows 0 to 5 highlight a key. The row becomes kb_Ypos, and the
                            // default highlight is one 41-pixel cell at column kb_Xpos.
                            if ((currentcmMenuPos < 6) && (currentcmMenuPos > -1))
                            {
                                int iSizeX = 41;
                                int iSizeY = 41;
                                int iXPos = kb_Xpos;
                                kb_Ypos = (currentcmMenuPos);
                                // Row 0 has two 3-cell-wide keys: columns below 5 snap to column
                                // 0, and the rest snap to column 10.
                                if (currentcmMenuPos == 0)
                                {
                                    iSizeX = 123;
                                    if (kb_Xpos < 5)
                                    {
                                        iXPos = 0;
                                    }
                                    else
                                    {
                                        iXPos = 10;
                                    }
                                }
                                // Column 13 is one tall key, 2 cells wide and 4 high, always
                                // anchored at row 1.
                                if (kb_Xpos == 13)
                                {
                                    iSizeX = 82;
                                    iSizeY = 164;
                                    kb_Ypos = 1;
                                    iXPos = 13;
                                }
                                // On row 4, columns 0–2, 3–6 and 7–9 snap to wide keys of 3, 4 and
                                // 3 cells. Columns 10 to 12 keep single cells.
                                if ((currentcmMenuPos == 4) && (kb_Xpos < 13))
                                {
                                    if (kb_Xpos < 3)
                                    {
                                        iXPos = 0;
                                        iSizeX = 123;
                                    }
                                    if ((kb_Xpos > 2) && (kb_Xpos < 7))
                                    {
                                        iXPos = 3;
                                        iSizeX = 164;
                                    }
                                    if ((kb_Xpos > 6) && (kb_Xpos < 10))
                                    {
                                        iXPos = 7;
                                        iSizeX = 123;
                                    }


                                }
                                kb_current_char = "";
                                // Row 0 and column 13 have no entry in kb_buttons, so the current
                                // character stays empty for them.
                                if ((iXPos < 13) && (kb_Ypos > 0))
                                {
                                    kb_current_char = kb_buttons[iXPos, (kb_Ypos - 1)];
                                }
                                Vector2 pos2 = GetCharPos(kb_current_char);
                                if (kb_Ypos < 5)
                                {
                                    // A key with a known glyph in mode 0 is lit by drawing its
                                    // glyph cell from kb_on; a negative component from GetCharPos
                                    // counts as not found. Any other key is lit by copying the
                                    // same-placed, same-sized region of kb_on. Row 5 draws no
                                    // highlight.
                                    if ((pos2.X > -1) && (pos2.Y > -1) && (kb_Ypos > 0) && (kb_mode == 0) && (kb_Xpos < 13))
                                    {
                                        spriteBatch.Draw(kb_on, kbPos + new Vector2(41 * iXPos, kb_Ypos * 41), new Rectangle(41 * (int)pos2.X, ((int)(pos2.Y + 1) * 41), 41, 41), contextalphatempcolour);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(kb_on, kbPos + new Vector2(41 * iXPos, kb_Ypos * 41), new Rectangle(41 * iXPos, (kb_Ypos * 41), iSizeX, iSizeY), contextalphatempcolour);

                                    }
                                }
                            }

                        }
                        else
                        {
                            if (contextmenuText[a] != null && !contextmenuText[a].StartsWith("KB:", StringComparison.Ordinal))
                            {
                                // If the main font cannot draw the text the row is drawn again
                                // with TextEntryFont, centred by that font's measure.
                                try
                                {
                                    // Popup labels are centred on the screen rather than
                                    // left-aligned. Other rows starting with "KB:" draw no label.
                                    spriteBatch.DrawString(textule, contextmenuText[a] + " ", new Vector2(Convert.ToInt16(((rightEdge / 2) - (textule.MeasureString(contextmenuText[a] + " ").X / 2))), contextmenu_y + ((newYoff) * 35) + 2), bnw);
                                }
                                catch
                                {
                                    spriteBatch.DrawString(TextEntryFont, contextmenuText[a] + " ", new Vector2(Convert.ToInt16(((rightEdge / 2) - (TextEntryFont.MeasureString(contextmenuText[a] + " ").X / 2))), contextmenu_y + ((newYoff) * 35) + 2), bnw);

                                }
                            }
                        }
                    }
                    if (contextmenuImg[a] != null)
                    {
                        // A row's image is drawn 346 pixels in from the menu's left edge, in
                        // either mode.
                        spriteBatch.Draw(contextmenuImg[a], new Vector2(contextmenu_x + 346, contextmenu_y + ((newYoff) * 35)), contextalphatempcolour);
                    }
                }
                newYoff++;
            }
            if (pass == 2)
            {
                // contextmenu_y + s*35 is just below the last row. A down arrow replaces the
                // border there when MaxMenuItems exceeds cmmp, meaning items remain below.
                if (MaxMenuItems > cmmp)
                {
                    spriteBatch.Draw(contextmenu_scrolldown, new Vector2(contextmenu_x, contextmenu_y + (s * 35)), contextalphatempcolour);
                }
                else
                {
                    if (contextmenu_popup == false)
                    {
                        spriteBatch.Draw(contextmenu_border, new Vector2(contextmenu_x, contextmenu_y + (s * 35)), contextalphatempcolour);
                    }
                    else
                    {
                        spriteBatch.Draw(popupmenu_border, new Vector2(contextmenu_x, contextmenu_y + (s * 35)), contextalphatempcolour);
                    }
                }
            }

            if (pass == 1)
            {
                if (contextmenu_popup)
                {
                    // The gradient covers the whole popup panel and is drawn after the pass 1
                    // plates, so it shades them but not the pass 2 text. Its alpha is 0.8 of the
                    // fade byte over 256.
                    spriteBatch.Draw(gradient, new Rectangle(contextmenu_x + 1, initialY, 899, initialMH), new Color(1.0f, 1.0f, 1.0f, 0.8f * (bnw.A / 256f)));
                }
            }
            // The batch is flushed and a new one left open for the caller.
            spriteBatch.End();
            spriteBatch.Begin();
        }
    }
}
