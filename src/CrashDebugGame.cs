/*
 * Shows a fallback crash screen in place of the normal game. The constructor keeps the exception
 * and sets the main game's quitGame flag. Initialize asks for a 1280x720 back buffer, and
 * LoadContent loads a background texture and a font. Draw shows a fixed apology, then cycles
 * through five fading pages of detail about the exception. Update exits when Back is pressed on
 * any of the four gamepads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class CrashDebugGame : Game
{
	readonly Exception exception;

	GraphicsDeviceManager graphics;

	SpriteBatch spriteBatch;
	SpriteFont font;
	Texture2D bg;
	int ctr, page;
    public CrashDebugGame(Exception exception)
	{
		this.exception = exception;
		graphics = new GraphicsDeviceManager(this);
		Content.RootDirectory = "C";
        selbevex.Game1.quitGame = true;

	}

	protected override void Initialize()
	{
		graphics.PreferredBackBufferHeight = 720;
		graphics.PreferredBackBufferWidth = 1280;
		graphics.ApplyChanges();
		base.Initialize();
	}

	protected override void LoadContent()
	{
		bg = Content.Load<Texture2D>("crashbg");
		font = Content.Load<SpriteFont>("SpriteFont4");
		spriteBatch = new SpriteBatch(GraphicsDevice);

	}

	protected override void Update(GameTime gameTime)
	{
		if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
		{
			this.Exit();
		}
		if (GamePad.GetState(PlayerIndex.Two).Buttons.Back == ButtonState.Pressed)
		{
			this.Exit();
		}

		if (GamePad.GetState(PlayerIndex.Three).Buttons.Back == ButtonState.Pressed)
		{
			this.Exit();
		}
		if (GamePad.GetState(PlayerIndex.Four).Buttons.Back == ButtonState.Pressed) { this.Exit(); };

		base.Update(gameTime);
	}

	// We then override Draw() to use our font
	protected override void Draw(GameTime gameTime)
	{
		float fade = 1;
		// ctr rises by 5 on each draw and resets once it passes 1000, so each page lasts 201
		// draws: at 1005 ctr resets to 0 and page moves on, wrapping from 4 back to 0.
		ctr += 5;
		if (ctr > 1000)
		{
			ctr = 0;

			page++;
			if (page > 4)
			{
				page = 0;
			}
		}
		// The fade ramps in over the first 100 counts of a page and out over the last 100. For
		// example, ctr 50 gives 0.5 and ctr 950 gives 0.5, while anything from 100 to 900 keeps 1.
		if (ctr < 100) { fade = ((float)(ctr) / 100); }
		if (ctr > 900) { fade = (1000 - ctr) / 100f; }

		Vector2 coords = new Vector2(240f, 50f);
		GraphicsDevice.Clear(Color.Black);
		spriteBatch.Begin();
		spriteBatch.Draw(bg, new Vector2(0f, 0f), Color.White);
		spriteBatch.DrawString(font, "selbevex+ has crashed", coords + new Vector2(20, 100f), Color.White);
		spriteBatch.DrawString(font, "We are REALLY sorry for the trouble. However, weve saved what you were working\r\n on as 'crash.EZ5' and it should auto load when you restart selbevex.\r\n\r\nPress Back to quit to dash.", coords + new Vector2(40, 150f), Color.White);
		spriteBatch.DrawString(font, "Showing: " + page, coords + new Vector2(100f, 250), Color.White * fade);
		// Pages 3 and 4 read InnerException, which may be null. The empty catch swallows any throw
		// from this switch, so such a page shows only the "Showing" line, and spriteBatch.End
		// still runs.
		try
		{
			switch (page)
			{
				case 0: spriteBatch.DrawString(font, "Exception: " + exception.Message, coords + new Vector2(100f, 280), Color.White * fade); break;
				case 1: spriteBatch.DrawString(font, "Stack Trace:\n" + exception.StackTrace, coords + new Vector2(100f, 280), Color.White * fade); break;
				case 2: spriteBatch.DrawString(font, "Inner Exception:\n" + exception.GetType().FullName, coords + new Vector2(100f, 280), Color.White * fade); break;
				case 3: spriteBatch.DrawString(font, "Inner Exception:\n" + exception.InnerException.Message, coords + new Vector2(100f, 280), Color.White * fade); break;
				case 4: spriteBatch.DrawString(font, "Inner Exception Trace:\n" + exception.InnerException.StackTrace, coords + new Vector2(100f, 280), Color.White * fade); break;
			}
		} catch { }
		spriteBatch.End();
		base.Draw(gameTime);
	}
}
