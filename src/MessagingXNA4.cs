/*
 * Shows one pop-up alert at a time from a queue. AlertComponents.Initialize must run first, since
 * it supplies the fonts NewMessage measures with and loads the frame, LED, icon and sound assets.
 * NewMessage builds an alert and appends it unless it repeats the one at the head; UpdateMessages,
 * called each frame, slides the head in from the top or bottom edge, fades it in, plays the alert
 * sound on arrival, then slides it out and removes it; Draw renders the head's background, player
 * LEDs, icon and centred text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

using MNCExtend;

namespace selbevex
{
	/// <summary>
	/// Per-alert state: AlertTLL is the frame countdown UpdateMessages uses to start the exit and
	/// to remove the alert, AlertCurrentY eases toward AlertTargetY, AlphaVal eases toward
	/// AlphaTarget, and hasBooped keeps the sound to one play.
	/// </summary>
	internal class MessageObject{
		public string headline;
		public string message;
		public Texture2D messageIcon;
		public int Playerindex;

		public int AlertX;
		public int AlertY;

		public int AlertTargetY;
		public int AlertCurrentY;
		public int AlertTTL;
		public int AlertTLL;
		public int AlertDirection;

		public int TextWidth;
		public int TotalWidth;

		public float AlphaVal;
		public float AlphaTarget;

		public bool hasBooped;
	}

	public static class AlertTypes
	{
		//Textures are kept inside this class so they don't get re-loaded each time a message is created.

		public static Texture2D exclamation;
		public static Texture2D award;
		public static Texture2D cross;
		public static Texture2D disk;
		public static Texture2D happyface;
		public static Texture2D headset;
		public static Texture2D pad;
		public static Texture2D paintbrush;
		public static Texture2D poof;
		public static Texture2D question;
		public static Texture2D sadface;
		public static Texture2D saxamaboom;
		public static Texture2D tick;
		public static Texture2D transmit;

		/// <summary>
		/// Loads exclamation, cross, disk, pad, poof, tick and transmit; the remaining icon fields
		/// stay null unless assigned.
		/// </summary>
		public static void Initialize(ContentManager content)
		{
			//This method will be called before any messages are created,
			//to make the texture objects' initialisation independent of Game1:

            exclamation = content.Load<Texture2D>(@"Interface\Alert\Icons\alert_Alert");
            cross = content.Load<Texture2D>(@"Interface\Alert\Icons\alert_cross");
            disk = content.Load<Texture2D>(@"Interface\Alert\Icons\alert_disk");
            pad = content.Load<Texture2D>(@"Interface\Alert\Icons\alert_pad");
            poof = content.Load<Texture2D>(@"Interface\Alert\Icons\alert_poof");
            tick = content.Load<Texture2D>(@"Interface\Alert\Icons\alert_tick");
            transmit = content.Load<Texture2D>(@"Interface\Alert\Icons\alert_transmit");
        }


    }

	public static class AlertComponents
	{
        public static Texture2D AlertBGLeft;
        public static Texture2D AlertBGCenter;
        public static Texture2D AlertBGRight;
        public static Texture2D AlertLEDON;
        public static Texture2D AlertLEDOFF;

        public static SoundEffect Alert;

		public static SpriteFont SmallFont;
        public static SpriteFont LargeFont;

		/// <summary>
		/// Stores the fonts NewMessage measures with, loads the frame parts, LEDs and sound, then
		/// the icons, so one call prepares everything the alerts use.
		/// </summary>
		public static void Initialize(ContentManager content, SpriteFont InputLargeFont, SpriteFont InputSmallFont)
		{
			//This method will be called before any messages are created,
			//to make the texture objects' initialisation independent of Game1:

            LargeFont = InputLargeFont;
            SmallFont = InputSmallFont;
            AlertBGLeft = content.Load<Texture2D>(@"Interface\\Alert\left");
            AlertBGRight = content.Load<Texture2D>(@"Interface\\Alert\right");
            AlertBGCenter = content.Load<Texture2D>(@"Interface\\Alert\center");

            AlertLEDON = content.Load<Texture2D>(@"Interface\\Alert\LED_ON");
            AlertLEDOFF = content.Load<Texture2D>(@"Interface\\Alert\LED_OFF");

            Alert = content.Load<SoundEffect>(@"sfx\\alert");
            AlertTypes.Initialize(content);
        }
    }

	public static class Messaging{

		public static void killAlert(){
		}
		
		public static void stopAlert(){

		}

		public static int AlertXOffset = 684;
		public static int AlertYoffset = 590;


		/// <summary>
		/// Acts as a queue: only the head at index 0 is animated and drawn, so later entries wait
		/// in order of arrival.
		/// </summary>
		private static List<MessageObject> messageList = new List<MessageObject>();

		public static void NewMessage(string headline, string message, Texture2D icon, int Playerindex)
		{
			//Handle "Null" messages.
			if (headline == null || message == null) return;

			//Check for a repeat
			bool shouldstartnew = true;

			// Only the head is compared, so a repeat of the alert on screen is dropped while a
			// repeat of a later queued alert is still added.
			if(messageList.Count > 0)
			{
				MessageObject testobject = messageList[0];

				if (testobject.headline == headline && testobject.message == message)
				{
					shouldstartnew = false;
				}
			}

			if(shouldstartnew)
			{
				#region object assembly

				MessageObject nextMessage = new MessageObject();

				nextMessage.headline = headline;
				nextMessage.message = message;

				int HLwidth = (int)AlertComponents.LargeFont.MeasureString(headline).X;
				int Mwidth = (int)AlertComponents.SmallFont.MeasureString(message).X;

				nextMessage.AlphaVal = 0;       //This value must start at zero
				nextMessage.AlphaTarget = 1f;   //This value must end up at one

				nextMessage.TextWidth = Math.Max(HLwidth, Mwidth);
				// Adds 240 pixels around the text and centres on AlertXOffset: with TextWidth 300,
				// TotalWidth is 540 and AlertX is 684 - 270 = 414.
				nextMessage.TotalWidth = nextMessage.TextWidth + 240;

				if (icon == null) icon = AlertTypes.exclamation;

				nextMessage.messageIcon = icon;
				
				nextMessage.Playerindex = Playerindex;

				// AlertTLL counts updates: from 350 the alert stays for 300 updates before its
				// exit starts at 50.
				nextMessage.AlertTTL = 350;
				nextMessage.AlertTLL = 350;

				nextMessage.AlertDirection = 0;

				// The target Y decides the entry side: an offset below 360 starts above the screen
				// at -90, anything else starts below at 810.
				if (AlertYoffset < 360)
				{
					nextMessage.AlertCurrentY = -90;
					nextMessage.AlertDirection = 1;
				}
				if (AlertYoffset > 359)
				{
					nextMessage.AlertCurrentY = 810;
					nextMessage.AlertDirection = -1;
				}

				nextMessage.AlertY = AlertYoffset;

				nextMessage.AlertTargetY = nextMessage.AlertY;

				nextMessage.AlertX = AlertXOffset - (nextMessage.TotalWidth / 2);

				messageList.Add(nextMessage);

				#endregion
			}
		}


		public static void UpdateMessages(GameTime gameTime)
		{
			// Nothing advances while the system Guide is shown, including the lifetime countdown.
			if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == false)
			{
				int speed = 8;

				if (messageList.Count > 0)
				{
					MessageObject thisMessage = messageList[0];

					// Fifty updates before removal the target moves off the edge the alert entered
					// from and the opacity target drops to zero.
					if(thisMessage.AlertTLL == 50)
					{
						thisMessage.AlphaTarget = 0f;

						if (AlertYoffset < 360)
						{
							thisMessage.AlertTargetY = -125;
							thisMessage.AlertDirection = 1;
						}
						if (AlertYoffset > 359)
						{
							thisMessage.AlertTargetY = 720;
							thisMessage.AlertDirection = -1;
						}
					}

					// Position step is one eighth of the remaining distance, at least 1: from 810
					// to 590 the first step is 220 / 8 = 27 pixels.
					int difference = Math.Abs(thisMessage.AlertCurrentY - thisMessage.AlertTargetY);
					int ageoffset = difference / speed;
					ageoffset = Math.Max(ageoffset, 1);

					// Opacity step uses the same easing with a floor of 0.1; fading in from 0 to 1
					// gives 1 / 8 = 0.125, then divided by 4 below.
					float opacifier = Math.Abs(thisMessage.AlphaVal - thisMessage.AlphaTarget);
					float opacifyage = opacifier / speed;
					opacifyage = Math.Max(opacifyage, 0.1f);

					// On reaching the target Y, movement and fading stop and the alert sound plays
					// on the first such update only.
					if (thisMessage.AlertCurrentY == thisMessage.AlertTargetY)
					{
						ageoffset = 0;
						opacifyage = 0;

						if (thisMessage.hasBooped == false)
						{
							AlertComponents.Alert.Play();
							thisMessage.hasBooped = true;
						}
					}

					if (thisMessage.AlertCurrentY < thisMessage.AlertTargetY)
					{
						thisMessage.AlertCurrentY += 1;
					}
					// The step never exceeds the remaining distance, so upward moves land exactly
					// on the target.
					if (thisMessage.AlertCurrentY > thisMessage.AlertTargetY)
					{
						thisMessage.AlertCurrentY -= ageoffset;
					}

					if (thisMessage.AlphaVal < thisMessage.AlphaTarget)
					{
						thisMessage.AlphaVal += opacifyage /4f;
					}
					if (thisMessage.AlphaVal > thisMessage.AlphaTarget)
					{
						thisMessage.AlphaVal -= opacifyage;
					}

					thisMessage.AlertTLL--;

					// From 350 the alert is removed on the 351st update, when AlertTLL reaches -1;
					// the next queued alert becomes the head on the following call.
					if (thisMessage.AlertTLL < 0)
					{
						messageList.Remove(thisMessage);
					}
				}
			}
		}



		public static void Draw(ExtendedSpriteBatch spriteBatch, SpriteFont LargeFont, SpriteFont SmallFont)
		{
			spriteBatch.Begin();

			if (messageList.Count > 0)
			{
				MessageObject thisMessage = messageList[0];

				Color tempColour = new Color(1f, 1f, 1f, thisMessage.AlphaVal);

				Vector2 thisLocation = new Vector2(0, 0);
				thisLocation.X = thisMessage.AlertX;
				thisLocation.Y = thisMessage.AlertCurrentY;

				spriteBatch.Draw(AlertComponents.AlertBGLeft, thisLocation, tempColour);

				int gap = -5;

				// Tiles the 5-pixel centre piece: with TextWidth 300 the loop runs for i from 0 to
				// 96, gap ends at 485 after the extra step, and the right cap sits 585 pixels from
				// AlertX.
				for (int i = 0;i <= (thisMessage.TextWidth+180)/5;i++)
				{
					gap += 5;
					spriteBatch.Draw(AlertComponents.AlertBGCenter, new Vector2(thisLocation.X + 100, thisLocation.Y) + new Vector2(gap, 0), tempColour);
				}
				gap += 5;

				spriteBatch.Draw(AlertComponents.AlertBGRight, thisLocation + new Vector2(100 + gap, 0), tempColour);

				int width = gap + 100;

				// Centre of the text area right of the 173-pixel left section: width 585 gives
				// (585 - 173) / 2 = 206.
				int center = (width - 173) / 2;

				// Four LEDs for player indexes 1 to 4, 17 pixels apart; a Playerindex outside that
				// range lights none.
				for (int i = 1; i < 5; i++)
				{
					Texture2D thisled = AlertComponents.AlertLEDOFF;
					if (i == thisMessage.Playerindex) thisled = AlertComponents.AlertLEDON;
					spriteBatch.Draw(thisled, thisLocation + new Vector2(12, (i * 17) + 21), tempColour);
				}

				spriteBatch.Draw(thisMessage.messageIcon, thisLocation, tempColour);

				// Each text line is centred on this X by subtracting half its measured width.
				thisLocation.X = thisMessage.AlertX + 173 + center;
				thisLocation.Y = thisMessage.AlertCurrentY + 36;

				if(thisMessage.headline != "")
				{
					int width2 = (int)(LargeFont.MeasureString(thisMessage.headline).X / 2f);
					spriteBatch.DrawString(LargeFont, thisMessage.headline, thisLocation - new Vector2(width2, 0), tempColour);
				}

				thisLocation.Y = thisMessage.AlertCurrentY + 70;
				if (thisMessage.message != "")
				{
					int messageHalfWidth = (int)(SmallFont.MeasureString(thisMessage.message).X/2f);
					spriteBatch.DrawString(SmallFont, thisMessage.message, thisLocation - new Vector2(messageHalfWidth, 0), tempColour);
				}
			}

			spriteBatch.End();
		}
	}
}
