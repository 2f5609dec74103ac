/*
 * Menu and popup callbacks for the game, each taking one int argument (which many ignore) so it
 * can be stored as a MenuAction and run from a menu row with that row's argument. Most of them
 * finish by writing the shared navigation fields: the current menu number, cursor position, pixel
 * scroll offset, the list-valid flag and the mode. Menus are built in a fixed order: beginmenu
 * resets the item index, each AddMenuItem call fills the next slot of parallel arrays, and endmenu
 * records the last index and whether the result is a context menu. GuideReplacement uses that
 * sequence to build a text-entry popup, and the file also holds song-name filtering for saving and
 * a hex-string helper.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using EZStorage;
using MNCExtend;
using MNCExtend.textureStor;

namespace selbevex
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
        private void SetFolderPopup(int argnum)
		{
            // Opens menu 66 as a context popup pinned at (380, 360), with 6 recorded as the menu
            // to go back to.
            currentcmMenuPos = 0;
            // Scroll offset formula used throughout: 300 minus 64 pixels per row, so position 0
            // gives 300 and position 2 gives 172.
            MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
            MenuListIsValid = false;
            NMScurrentmenu = 66;
            NMSpreviousmenu = 6;
            currentmode = 10;
            contextanchor = 2;
            anchorOnRight = false;
            anchorOnBottom = false;
            contextmenu_x = 380;
            contextmenu_y = 360;
            // The chosen file index goes into both selection fields so either one can be read
            // later.
            selectedfilenum = argnum;
            currentlyselectedfile = argnum;
        }
        private void InsertSelectedSlices(int argnum)
        {
            // The highlighted row of the pattern list becomes the loop number written into the
            // block under the cursor.
            YMENUpattern = currentMenuPos;

            if (YMENUbar > 0)
            {
				// A running audition is stopped at once before the block changes.
				if (currentlyPlayingAudition != null)
				{
                    currentlyPlayingAudition.Stop(AudioStopOptions.Immediate);
				}
				MasterSong.Block[cursX + offset, cursY].loopNumber = YMENUpattern;
                if (YMENUbar < 1)
                {
                    YMENUbar = 1;
                }
                MasterSong.Block[cursX + offset, cursY].sliceNumber = YMENUbar;
                MasterSong.Block[cursX + offset, cursY].packNumber = YMENUpack;
                // The copy range collapses to the single edited cell.
                copyStartX = cursX+offset; copyStartY = cursY; copyEndX = cursX + offset; copyEndY = cursY;
                currentmode = 1;
                stopaudition = true;

			}
            else
            {
                MasterSong.Block[cursX + offset, cursY].loopNumber = YMENUpattern;
                // On this path the bar is at most 0, so it is always raised to 1 before being
                // stored; for example -1 becomes slice 1.
                if (YMENUbar < 1)
                {
                    YMENUbar = 1;
                }
                MasterSong.Block[cursX + offset, cursY].sliceNumber = YMENUbar;
                MasterSong.Block[cursX + offset, cursY].packNumber = YMENUpack;
                copyStartX = cursX + offset; copyStartY = cursY; copyEndX = cursX + offset; copyEndY = cursY;
                YMenuOn = false;

                // Auto-fill runs only when both a pack and a pattern have been chosen, meaning
                // both are 0 or more.
                if (YMENUpack > -1 && YMENUpattern > -1)
                {
                    autoFill();
                }

                currentmode = 1;
                stopaudition = true;
            }
            menuDisplay = false;

            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            // Song end is recomputed after the edit.
            MasterSong.DoSongEnd();
        }

		private void ShowInsertMenu(int dummy)
		{
			// The first call in a session shows help popup 2 (menu 12) and returns, unless that
			// popup is suppressed; the next call skips it because it is now marked seen.
			if (!contextmenu_popup_have_seen_this_session[2] && !contextmenu_popup_dont_show[2])
			{
				currentMenuPos = 0;
				MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
				MenuListIsValid = false;
				NMScurrentmenu = 12;
				currentMenuPos = 0;
				currentmode = 4;
				contextmenu_popup_have_seen_this_session[2] = true;
				return;
			}

            // The block under the cursor seeds the slice, pack and pattern selections, so the
            // insert menu opens on the current contents.
            YMENUbar = MasterSong.Block[cursX + offset, cursY].sliceNumber;
            YMENUpack = MasterSong.Block[cursX + offset, cursY].packNumber;
            YMENUpattern = MasterSong.Block[cursX + offset, cursY].loopNumber;
            currentMenuPos = YMENUpattern; 
            // A negative loop number (an empty block) is clamped to pattern 0.
            if (YMENUpattern < 0)
            {
                YMENUpattern = 0; 
            }

            MenuListIsValid = false;
            NMScurrentmenu = 7;
            currentmode = 3;
            // The seeded selection is auditioned immediately, and afterwards the list cursor is
            // put back at the top.
            AuditionInstant();
            
            MenuListIsValid = false;
            NMScurrentmenu = 7;
            currentMenuPos = 0;
            currentmode = 3;

        }
        private void VoidPopup(int argnum)
		{
            // Marks popup number argnum as never to be shown again and saves settings right away
            // so this holds after a restart; the variants below then go on to the editor, to
            // automation mode, or to menu 7.
            contextmenu_popup_dont_show[argnum] = true;
            DoSaveSettings();
        }
        private void VoidPopupWithResetToEditor(int argnum)
		{
            contextmenu_popup_dont_show[argnum] = true;
			DoSaveSettings();
            ResetToEditor(0);
        }
        private void VoidPopupWithResetToAutomation(int argnum)
		{
            contextmenu_popup_dont_show[argnum] = true;
            DoSaveSettings();
            GoToAutomationMode(0);
        }
        private void VoidPopupWithResetToInsert(int argnum)
		{
            contextmenu_popup_dont_show[argnum] = true;
            DoSaveSettings();
			ShowMenu(7);
        }
        private void SwitchToAutoMode(int argnum)
		{
            // An argument of 0 enters automation mode without suppressing any popup; a positive
            // value also suppresses that popup.
            if (argnum > 0)
			{
                VoidPopup(argnum);
            }
            currentmode = Modeoption.automationControl;
			previousmode = Modeoption.automationControl;
			editreentry = false;
			editreentrycounter = 0;
			hasreleasedsinceentry = false;
			// The range is used only when both ends of the copy selection are set, that is, both
			// are above -1.
			if (copyStartX > -1 && copyEndX > -1)
			{
				AutomationChannel = cursY;
				// The ends are swapped so the start is never after the end; for example, start 5
				// and end 2 become start 2 and end 5.
				if (copyEndX < copyStartX)
				{
					int tempvar = copyStartX; copyStartX = copyEndX; copyEndX = tempvar;
				}
                AutomationStartValue = MasterSong.Block[copyStartX, AutomationChannel].Automation[0].start;
                // Automation positions are four per block: block 2 starts at position 8, and block
                // 5 ends at 5*4+4 = 24, past the block's last step.
                AutomationStartPos = (copyStartX * 4);

                AutomationEndValue = MasterSong.Block[copyEndX, AutomationChannel].Automation[0].end;
                AutomationEndPos = (copyEndX * 4) + 4;
			}
		}
		/// <summary>
		/// Deletes the copied area and returns to the editor.
		/// </summary>
		private void DeleteCopyArea(int dummy)
		{
			deletecopyarea();
			ResetToEditor(0);
		}private void SetLanguage(int argnum)
		{
            // The new language takes effect on return to mode 1.
            language = argnum;
            currentmode = 1;
        }
		private void FillPasteAutoCopyBuffer(int dummy)
		{
            // The three paste handlers call different copy or paste routines on the automation
            // copy buffer and then reset the menu and stay in automation mode.
            fillautomationcopybuffer();
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = Modeoption.automationControl;
        }
		private void CopyAndPasteAutoCopyBuffer(int dummy)
		{
            copyandpastautomationcopybuffer();
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = Modeoption.automationControl;
        }
		private void PasteAutoCopyBuffer(int dummy)
		{
            pastautomationcopybuffer();
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = Modeoption.automationControl;
        }
		private void ResetAutomation(int dummy)
		{
            // Main automation is drawn flat at 0.75 across the stored range and the second
            // ("Trick") curve flat at 0, both on the stored channel.
            interpolate(AutomationStartPos, 0.75f, AutomationEndPos, 0.75f, AutomationChannel);
            Trickinterpolate(AutomationStartPos, 0, AutomationEndPos, 0, AutomationChannel);
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = Modeoption.automationControl;
        }
		private void ResetAutomationToZero(int dummy)
		{
            // Same as ResetAutomation except that both curves are set to 0.
            interpolate(AutomationStartPos, 0, AutomationEndPos, 0, AutomationChannel);
            Trickinterpolate(AutomationStartPos, 0, AutomationEndPos, 0, AutomationChannel);
            currentMenuPos = 0;
            MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
            MenuListIsValid = false;
            NMScurrentmenu = 1;
            currentmode = Modeoption.automationControl;
        }

		#region Initialization
        private void LoadDemo(int DemoNum)
		{

            string DemoNumString = "demo";
            // Demo 0 or less loads "demo"; demo 3 loads "demo3".
            if (DemoNum > 0)
            {
                DemoNumString += System.Convert.ToString(DemoNum);
            }

            DoLoadDemo(DemoNumString);
			currentMenuPos = 0;
			currentMenuPos = 0;
			MenuPixelOffset = 300 - (currentMenuPos * 64.0f);
			MenuListIsValid = false;
			NMScurrentmenu = 1;
			currentmode = 1;
			menuDisplay = false;
        }
		void SetSortType(int argnum)
		{
            // The list is re-sorted as soon as the sort type changes.
            sortType = argnum;
            sortFileList();
        }
		void SaveSongSubmit(int dummy)
		{

            string name = textEntry;
            // A null entry is treated as empty, so it takes the alert path below.
            if (name == null)
            {
                name = "";
            }
            // Whitelist of letters, digits, underscore, hyphen and space; any other character is
            // dropped from the name.
            string allowable = "abcdefghijklmnopqrstuvwyxz0192837465QWERTYUIOPASDFGHJKLZXCVBNM_- ";
            if (name != "")
            {
                string filteredName = "";
                for (int i = 0; i < name.Length; i++)
                {
                    // Only the first 30 characters are examined, so longer input is cut; "My
                    // Song!" becomes "My Song".
                    if (i < 30)
                    {
                        if (allowable.IndexOf(name.Substring(i, 1)) > -1)
                        {
                            filteredName += name.Substring(i, 1);
                        }
                    }
                }
                name = filteredName;
                // A name left empty after filtering gets the same alert as empty input.
                if (name != "")
                {

                    NMScurrentmenu = NMSpreviousmenu;
                    MasterSong.Name = name;
                    while (Guide.IsVisible) ;
                    string fileName = MasterSong.Name + ".EZ5";
                    // An existing file with the ".EZ5" extension in the "SelbeVex" container goes
                    // through the overwrite prompt instead of a direct save.
                    if (saveDevice.FileExists("SelbeVex", fileName))
                    {

                        ReallyOverwrite(fileName);
                    }
                    else
                    {

                        DoSaveGame(name);
                    }
                }
                else
                {
                    EZSetAlert(Translate(46), Translate(47), AlertTypes.exclamation);
                }
            }
            else
            {
                EZSetAlert(Translate(46), Translate(47), AlertTypes.exclamation);
            }
        }
		#endregion

		#region Context menus
		void beginmenu()
		{
			//mpos holds the number of the LAST menu item, when it's -1, there are no menu items.
			mpos = -1;
			// Resets the popup flag too, so any caller building a popup must set it again after
			// this call.
			contextmenu_number = 0;
			contextmenu_popup = false;
		}void endmenu(bool isContext)
		{

			//runs when menu is complete.
			if (isContext)
			{
				// The last item index goes to menuItemCount when the mode is 3 and to MaxMenuItems
				// otherwise; it is one less than the item count, and -1 when the menu is empty.
				if (currentmode != 3)
				{
					MaxMenuItems = mpos;
				}
				else
				{
					menuItemCount = mpos;
				}
				contextdisplay = true;
			}
			else
			{
				if (currentmode != 3)
				{
					MaxMenuItems = mpos;
				}
				else
				{
					menuItemCount = mpos;
				}
				contextdisplay = false;
			}
		}

		/// <summary>
		/// Overload that passes -1 for the arrow clause, which is stored as 0.
		/// </summary>
		public void AddMenuItem(TextureUnit mimg, string mtext, string msubtext, MenuAction menuAction, short marg, short mtbox, bool isContext = false)
		{
			AddMenuItem(mimg, mtext, msubtext, menuAction, marg, mtbox, isContext, -1);
		}
		public void AddMenuItem(TextureUnit mimg, string mtext, string msubtext, MenuAction menuAction, short marg, short mtbox, bool isContext, int arrowClause)
		{

			//used to add an item to the menu.

			mpos += 1;
			// The image slot is cleared on every add, so a leftover image from an earlier menu
			// cannot show; only context items outside mode 3 set it again.
			contextmenuImg[mpos] = null;
			if (!isContext)
			{
				menuText[mpos] = mtext;
				menuSubText[mpos] = msubtext;

				menuCheckBox[mpos] = mtbox;
				// For normal menus the action, argument and arrow clause are stored only in mode
				// 3; in other modes only text, subtext and the checkbox value are written.
				if (currentmode == 3)
				{
					MenuFunction[mpos] = menuAction;
					menuArg[mpos] = marg;

					if (arrowClause > -1)
					{
						menuArrowClause[mpos] = arrowClause;
					}
					else
					{
						menuArrowClause[mpos] = 0;
					}
				}
			}
			else
			{
				contextmenuText[mpos] = mtext;
				contextmenuSubText[mpos] = msubtext;

                // For context menus the action, argument, image and arrow clause are stored only
                // outside mode 3.
                if (currentmode != 3)
				{
					ContextMenuFunction[mpos] = menuAction;
					contextmenuArg[mpos] = marg;
					contextmenuImg[mpos] = mimg;
					if (arrowClause > -1)
					{
						contextmenuArrowClause[mpos] = arrowClause;
					}
					else
					{
						contextmenuArrowClause[mpos] = 0;
					}
				}
			}
		}
		#endregion


		#region GuideReplacement

		void GuideReplacement(string Title, string Message, string Text, MenuAction SaveCMD, MenuAction CancelCMD, bool KBenabled)
		{
			// Two-button form: "Save" and "Cancel", each called with argument 0.
			GRButtons[] buttons = new GRButtons[2];
			buttons[0] = new GRButtons();
			buttons[0].Text = "Save";
			buttons[0].Action = SaveCMD;
			buttons[0].Argument = 0;
			buttons[1] = new GRButtons();
			buttons[1].Text = "Cancel";
			buttons[1].Action = CancelCMD;
			buttons[1].Argument = 0;
			GuideReplacement(Title, Message, Text, KBenabled, buttons);
		}
		void GuideReplacement(string Title, string Message, string Text, bool KBenabled, GRButtons[] Buttons)
		{
			// Overload with no body image.
			GuideReplacement(Title, Message, Text, KBenabled, (string)null, Buttons);
		}
		void GuideReplacement(string Title, string Message, string Text, bool KBenabled, string ImageName, params GRButtons[] Buttons)
		{
            contextmenu_popup_body_image = null;
			if (ImageName != null)
			{
                // An optional body image is loaded from the Interface\ContextImages content
                // folder; it is cleared first so an earlier popup's image does not carry over.
                contextmenu_popup_body_image = contentManager.ContentLoad("Interface\\ContextImages\\" + ImageName);
			}
			textEntry = Text;
			menutitle = Title;
			popuptext = Message;
			// A popup opened from mode 3 or 10 uses mode 10, and from any other mode mode 4.
			if (currentmode == 3 || currentmode == 10)
			{
				currentmode = 10;
				contextmenu_popup = true;
			}
			else
			{
				currentmode = 4;
				contextmenu_popup = true;
			}
            currentcmMenuPos = 0;
			NMScurrentmenu = 141;
			MenuListIsValid = true;
            contextmenu_popup = true;
            beginmenu();
            // Set again because beginmenu clears it.
            contextmenu_popup = true;
			GR_KB_Enabled = KBenabled;
            currentcmMenuPos = 0;
			if (KBenabled)
			{
				// With the keyboard enabled, five OSKClick rows (arguments 0 to 4, arrow clause 3)
				// take indices 0 to 4, so the buttons start at index 5 and the cursor begins on
				// the first button.
				currentcmMenuPos = 5;
				AddMenuItem(null, "KB:1", "", new MenuAction(OSKClick), 0, 0, true, 3);
				AddMenuItem(null, "KB:2", "", new MenuAction(OSKClick), 1, 0, true, 3);
				AddMenuItem(null, "KB:3", "", new MenuAction(OSKClick), 2, 0, true, 3);
				AddMenuItem(null, "KB:4", "", new MenuAction(OSKClick), 3, 0, true, 3);
				AddMenuItem(null, "KB:5", "", new MenuAction(OSKClick), 4, 0, true, 3);
			}
			for (int i = 0; i < Buttons.Length; i++)
			{
				// Each button's argument is cast to short to match the menu argument arrays.
				AddMenuItem(null, Buttons[i].Text, "", Buttons[i].Action, (short)Buttons[i].Argument, 0, true);
			}

			endmenu(true);
		}
		#endregion

		#region Helper Functions


		public static string ConvertToHex(string asciiString)
		{
			string hex = "";
			foreach (char c in asciiString)
			{
				int code = c;
				// Each character code is turned to decimal text, parsed back to a number and
				// written as lowercase hex with at least two digits; 'A' (65) gives "41", so "AB"
				// gives "4142", and codes above 255 give more than two digits.
				hex += String.Format("{0:x2}", Convert.ToUInt32(code.ToString()));
			}
			return hex;
		}
		#endregion

	}
}
