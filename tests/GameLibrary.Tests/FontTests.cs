using System;
using System.Globalization;
using GameLibrary.LowLevel;
using HELLYEAH_4_0.GUI;
using HELLYEAH_4_0.PCONLY;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GameLibrary.Tests
{
	/// <summary>
	/// Text (CLASS_FNT), the fades, the control pictograms, the debug overlay, the fps counter,
	/// the language, and the library's own placeholder assets.
	/// </summary>
	public class FontTests
	{
		static readonly GameTime s_frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

		/// <summary>
		/// A screen of the library: its content manager is the one CLASS_GAMECOMPONENT makes.
		/// </summary>
		class Screen : CLASS_GAMECOMPONENT
		{
			public Screen(Game _game, SpriteBatch _spriteBatch) : base(_game, _spriteBatch) { }
			public override void Display(GameTime _gameTime) { }
		}

		/// <summary>
		/// Box of the pixels that differ from the background, or Rectangle.Empty.
		/// </summary>
		static Rectangle Ink(Color[] _pixels, int _width, Color _background)
		{
			int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
			for (int i = 0; i < _pixels.Length; i++)
			{
				if (_pixels[i] == _background) continue;
				int x = i % _width, y = i / _width;
				minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
				minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
			}
			return maxX < 0 ? Rectangle.Empty : new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
		}

		/// <summary>
		/// One z-sorted frame into a render target (the main list goes there), read back.
		/// </summary>
		static Color[] ZSortFrame(TestGame _game, RenderTarget2D _target, params CLASS_FNT[] _fnts)
		{
			foreach (CLASS_FNT fnt in _fnts)
				fnt.Ark_FntDisplayToZSort();
			CLASS_ZSORT.Ark_ZSortDisplay(s_frame, _game.GraphicsDevice, _target);
			return TestGame.Pixels(_target);
		}

		static CLASS_FNT NewText(TestGame _game, string _text)
		{
			CLASS_FNT fnt = new CLASS_FNT("TITLE/FONTS/Menu_(arial)", _game.Content, _game.m_spriteBatch);
			fnt.m_fntShaderGlobalOn = true;
			fnt.m_fntX = 640;
			fnt.m_fntY = 360;
			fnt.Ark_FntSetText(_text);
			return fnt;
		}

		[Fact]
		public void TextIsDrawnInsideItsRectangle()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_ZSORT.Ark_ZSortInit();
				CLASS_ZSORT.ClearColor = Color.Black;
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				CLASS_FNT fnt = NewText(game, "Hello World");
				fnt.m_fntRGBAHexa = 0xFF0000FF;		// rouge opaque

				Color[] pixels = ZSortFrame(game, target, fnt);
				Rectangle ink = Ink(pixels, 1280, Color.Black);
				Rectangle rect = fnt.GetRectangle();

				// Centred on (640,360); the glyphs fill the box's width and stay inside it.
				Assert.InRange(rect.Center.X, 639, 641);
				Assert.InRange(rect.Center.Y, 359, 361);
				Assert.True(rect.Contains(ink), "ink " + ink + " outside " + rect);
				Assert.InRange(ink.Width, rect.Width - 4, rect.Width);
				Assert.InRange(ink.Height, rect.Height / 2, rect.Height);
				Color c = pixels[Array.FindIndex(pixels, p => p.R == 255)];
				Assert.True(c.G == 0 && c.B == 0);
			}
		}

		[Fact]
		public void AlignmentSpacingScaleAndNulEndedText()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_ZSORT.Ark_ZSortInit();
				CLASS_ZSORT.ClearColor = Color.Black;
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				CLASS_FNT fnt = NewText(game, "MENU");
				int width = fnt.GetRectangle().Width;

				// Left: the text starts at m_fntX; right: it ends there.
				fnt.Ark_FntSetAlignmentHoriz(FNT_ALIGNMENT.H_LEFT);
				Rectangle ink = Ink(ZSortFrame(game, target, fnt), 1280, Color.Black);
				Assert.Equal(640, fnt.GetRectangle().X);
				Assert.InRange(ink.X, 640, 643);
				fnt.Ark_FntSetAlignmentHoriz(FNT_ALIGNMENT.H_RIGHT);
				ink = Ink(ZSortFrame(game, target, fnt), 1280, Color.Black);
				Assert.Equal(640, fnt.GetRectangle().Right);
				Assert.InRange(ink.Right, 632, 640);

				// 10 more pixels between each of the 4 characters.
				fnt.Ark_FntSetCharSpace(10);
				Assert.Equal(width + 30, fnt.GetRectangle().Width);
				Assert.InRange(Ink(ZSortFrame(game, target, fnt), 1280, Color.Black).Width, width + 26, width + 30);

				// Scale doubles the box; a char[] text stops at its NUL.
				fnt.Ark_FntSetCharSpace(0);
				fnt.m_fntScaleX = fnt.m_fntScaleY = 2;
				Assert.InRange(fnt.GetRectangle().Width, 2 * width - 1, 2 * width + 1);
				fnt.Ark_FntSetText(new char[] { 'M', 'E', 'N', 'U', '\0', 'X', 'X' });
				Assert.InRange(fnt.GetRectangle().Width, 2 * width - 1, 2 * width + 1);
			}
		}

		[Fact]
		public void FadeInAndOutToBlackAndWhite()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_ZSORT.Ark_ZSortInit();
				CLASS_ZSORT.ClearColor = new Color(100, 100, 100);
				CLASS_MOD_FADE.Mod_FadeInit(game, game.Content, game.m_spriteBatch, 1280, 720);
				Color[] back = new Color[1280 * 720];
				Func<Color> frame = () =>
				{
					CLASS_MOD_FADE.m_fadeCurrent.Update(s_frame);
					CLASS_MOD_FADE.m_fadeCurrent.Display();
					CLASS_ZSORT.Ark_ZSortDisplay(s_frame, game.GraphicsDevice, null);
					game.GraphicsDevice.GetBackBufferData(back);
					// a corner and the centre are covered alike
					Assert.Equal(back[0], back[360 * 1280 + 640]);
					return back[0];
				};

				// Starts covered in black, then fades in over 10 updates.
				Assert.Equal(Color.Black, frame());
				CLASS_MOD_FADE.Mod_FadeStartFadeInBlack(10);
				Color half = Color.Black;
				for (int i = 0; i < 5; i++) half = frame();
				Assert.InRange(half.R, 20, 90);		// part covered
				// landing exactly on 0 ends the fade one update later
				for (int i = 0; i < 6; i++) frame();
				Assert.True(CLASS_MOD_FADE.m_fadeHasFadedIn);
				Assert.Equal(new Color(100, 100, 100), frame());

				// Out to white.
				CLASS_MOD_FADE.Mod_FadeStartFadeOutWhite(4);
				for (int i = 0; i < 5; i++) frame();
				Assert.True(CLASS_MOD_FADE.m_fadeHasFadedOut);
				Assert.Equal(Color.White, frame());
				CLASS_MOD_FADE.Mod_FadeStartFadeInWhite(0);
				Assert.Equal(new Color(100, 100, 100), frame());
			}
		}

		[Fact]
		public void PictogramOfABoundAction()
		{
			using (TestGame game = TestGame.Begin())
			{
				ARKGUIComponent.Init(game.Content, game.m_spriteBatch);
				CLASS_GAMEPAD.InitControlsPC();
				CLASS_SPRITE_BUTTON_PC button = new CLASS_SPRITE_BUTTON_PC();
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				Func<int, Rectangle> draw = (code) =>
				{
					game.GraphicsDevice.SetRenderTarget(target);
					game.GraphicsDevice.Clear(Color.Black);
					CLASS_GPH.m_gphDspFirst = true;
					// inline before a text at (640,360), line height 40
					button.DisplayCustomControl(s_frame, code, false, new Vector2(640, 360), Vector2.Zero, Vector2.One, new Vector2(0, 40), 0, 0xFFFFFFFF);
					CLASS_SPR.Ark_SprEndDisplay();
					game.GraphicsDevice.SetRenderTarget(null);
					return Ink(TestGame.Pixels(target), 1280, Color.Black);
				};

				// JUMP (code 9) is the Space key: a 70 px key cap, its label inside.
				Assert.Equal(new Rectangle(570, 345, 70, 70), draw(9));
				Color[] pixels = TestGame.Pixels(target);
				Assert.Equal(new Color(64, 64, 64), pixels[347 * 1280 + 572]);
				Assert.Contains(Color.White, pixels);
				// SHOOT (code 0) is the left mouse button: the 40 px mouse picto.
				Assert.Equal(new Rectangle(600, 360, 40, 40), draw(0));
				// Code 15 is a stick: 60 px.
				Assert.Equal(new Rectangle(580, 350, 60, 60), draw(15));
				// With the drill flag, code 0 is DRILL: bound to Q, it shows the key Q, as JUMP on Q does.
				button.m_useDrillInstead = true;
				CLASS_GAMEPAD.m_allControlsPC.SetKeyCode(ARKControlActions.DRILL, (int)Keys.Q);
				draw(0);
				Color[] drill = TestGame.Pixels(target);
				CLASS_GAMEPAD.m_allControlsPC.SetKeyCode(ARKControlActions.JUMP, (int)Keys.Q);
				draw(9);
				Assert.Equal(TestGame.Pixels(target), drill);
			}
		}

		[Fact]
		public void DebugOverlayAndFrameRateCounter()
		{
			using (TestGame game = TestGame.Begin())
			{
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				CLASS_GPH.m_gphSpriteBatch = game.m_spriteBatch;
				CLASS_DEBUG.Ark_DebInit(new CLASS_FNT("Fonts/Font", game.Content, game.m_spriteBatch));
				CLASS_DEBUG.Ark_DebReInitIdxText();
				CLASS_DEBUG.Ark_DebReInitStopWatch();
				CLASS_DEBUG.Ark_DebAddStopWatch("UPDATE");
				CLASS_GPH.m_gphDspFirst = true;
				game.GraphicsDevice.SetRenderTarget(target);
				game.GraphicsDevice.Clear(Color.Black);
				CLASS_DEBUG.Ark_DebDisplay(s_frame);
				game.GraphicsDevice.SetRenderTarget(null);
				Color[] pixels = TestGame.Pixels(target);
				// Row 0 at y 20: the label centred on x 100, the ms at 280, the rest at 360.
				Assert.InRange(Ink(pixels, 1280, Color.Black).Bottom, 25, 40);
				Func<int, int, bool> inked = (x0, x1) =>
				{
					for (int y = 10; y < 30; y++)
						for (int x = x0; x < x1; x++)
							if (pixels[y * 1280 + x] != Color.Black) return true;
					return false;
				};
				Assert.True(inked(70, 130) && inked(270, 290) && inked(350, 370));

				// A row "DRAW"; next frame, a 20 ms row and the total under it, in place of "DRAW".
				CLASS_DEBUG.Ark_DebAddStopWatch("DRAW");
				CLASS_DEBUG.Ark_DebReInitIdxText();
				CLASS_DEBUG.Ark_DebAddStopWatch("A");
				CLASS_DEBUG.m_DebValueMs[0] = 20;
				CLASS_DEBUG.Ark_DebAddTotal("T", 0);
				CLASS_GPH.m_gphDspFirst = true;
				game.GraphicsDevice.SetRenderTarget(target);
				CLASS_DEBUG.Ark_DebDisplay(s_frame);
				game.GraphicsDevice.SetRenderTarget(null);
				Func<CLASS_FNT, string, bool> reads = (fnt, text) =>
				{
					CLASS_FNT expected = new CLASS_FNT(fnt);
					expected.Ark_FntSetText(text);
					return expected.GetRectangle() == fnt.GetRectangle();
				};
				Assert.True(reads(CLASS_DEBUG.m_DebFontMs[1], "20") && reads(CLASS_DEBUG.m_DebFontTxt[1], "T"));

				// The fps counter draws "fps: N", N the frames drawn in the last second.
				FrameRateCounter counter = new FrameRateCounter(game);
				counter.Initialize();
				game.GraphicsDevice.SetRenderTarget(target);
				for (int i = 0; i < 3; i++) counter.Draw(s_frame);
				counter.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.1)));
				game.GraphicsDevice.Clear(Color.Black);
				counter.Draw(s_frame);
				game.GraphicsDevice.SetRenderTarget(null);
				Color[] drawn = TestGame.Pixels(target);
				game.GraphicsDevice.SetRenderTarget(target);
				game.GraphicsDevice.Clear(Color.Black);
				game.m_spriteBatch.Begin();
				game.m_spriteBatch.DrawString(game.Content.Load<SpriteFont>("Fonts/Font"), "fps: 3", new Vector2(10, 10), Color.White);
				game.m_spriteBatch.End();
				game.GraphicsDevice.SetRenderTarget(null);
				Assert.Equal(TestGame.Pixels(target), drawn);
			}
		}

		[Fact]
		public void LibraryLanguage()
		{
			ARKLocalization.SetLibraryLanguage(new CultureInfo("ja-JP"));
			Assert.Equal(1041, CLASS_FNT.m_fntCultureLCID);
			Assert.Equal("ja-JP", HY_GameLibrary.TEXTS.SUBTITLES.Culture.Name);
			ARKLocalization.SetLibraryLanguage(new CultureInfo("fr-FR"));
			Assert.Equal(127, CLASS_FNT.m_fntCultureLCID);
			Assert.Equal("fr-FR", CLASS_FNT.m_fntCulture.Name);
		}

		[Fact]
		public void EveryLibraryAssetLoadsInAScreen()
		{
			string[] sprites = {
				"QUADNOIR", "QUADBLANC", "QuadNoir", "QuadBlanc", "PCONLY/MENUS/FLECHEDEFAULT", "PCONLY/MENUS/PCKEY",
				"GAME/HUD/POPUP/POP_U_TRUNG", "GAME/HUD/POPUP/POPUP_CARTOUCHE_NOIR", "GAME/HUD/POPUP/POPUP_BARRE_ROUGES",
				"PCONLY/MENUS/MOUSECENTER", "PCONLY/MENUS/MOUSEDEFAULT", "PCONLY/MENUS/MOUSEDIRECTIONS", "PCONLY/MENUS/MOUSELEFTBT",
				"PCONLY/MENUS/MOUSERIGHTBT", "PCONLY/MENUS/MOUSEWHEELUP", "PCONLY/MENUS/MOUSEWHEELDOWN",
				"PCONLY/MENUS/LS", "PCONLY/MENUS/LS1", "PCONLY/MENUS/LS2", "PCONLY/MENUS/LS360",
				"PCONLY/MENUS/RS1", "PCONLY/MENUS/RS2", "PCONLY/MENUS/RS3", "PCONLY/MENUS/RS4" };
			string[] fonts = {
				"Fonts/Font", "TITLE/FONTS/Menu_(arial)", "GAME/FONTS/MG_Interface_(paper_johnny_eins)",
				"GAME/FONTS/DLG_Name_(trashand)", "GAME/FONTS/INT_Radar_(good_girl)" };
			using (TestGame game = TestGame.Begin())
			{
				Screen screen = new Screen(game, game.m_spriteBatch);
				foreach (string name in sprites)
					Assert.True(new CLASS_SPR(name, screen.Content, game.m_spriteBatch).m_texWidth > 0, name);
				foreach (string name in fonts)
				{
					CLASS_FNT fnt = new CLASS_FNT(name, screen.Content, game.m_spriteBatch);
					fnt.Ark_FntSetText("Éè ç ü 日本");
					Assert.True(fnt.GetRectangle().Width > 0, name);
				}
				// the pictograms that ARKActionInput.GetGamepadInputPath names
				foreach (string stick in new[] { "PAD", "LS", "RS" })
					foreach (string dir in new[] { "UP", "DOWN", "LEFT", "RIGHT" })
						new CLASS_SPR("PCONLY/MENUS/PICTO" + stick + dir, screen.Content, game.m_spriteBatch);
				foreach (string picto in new[] { "A", "B", "BK", "GRR", "LB", "LS", "LT", "RB", "RS", "RT", "ST", "X", "Y" })
					new CLASS_SPR("GAME/FONTS/PICTO/PICTO_" + picto, screen.Content, game.m_spriteBatch);
				screen.Dispose();
			}
		}
	}
}
