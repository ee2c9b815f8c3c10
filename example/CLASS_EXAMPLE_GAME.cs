/*
 * Sizes the window from PC_GFX_PARAMS, starts the library's shared static systems once in
 * Initialize, then runs a single screen. Each Update refreshes the timer and the input before the
 * screen and the fade. Each Draw lets the screen add its objects to the zsort, draws the zsort,
 * then draws the fade.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLibrary.LowLevel;
using HELLYEAH_4_0.GUI;

namespace Example
{
	/// <summary>
	/// The game's part and no more: a 1280x720 window, the library's set-up, and one screen.
	/// </summary>
	public class CLASS_EXAMPLE_GAME : Game
	{
		private GraphicsDeviceManager m_graphics;
		private SpriteBatch m_spriteBatch;
		private CLASS_EXAMPLE_SCREEN m_screen;

		public CLASS_EXAMPLE_GAME()
		{
			m_graphics = new GraphicsDeviceManager(this);
			m_graphics.PreferredBackBufferWidth = PC_GFX_PARAMS.m_physGameWidth;
			m_graphics.PreferredBackBufferHeight = PC_GFX_PARAMS.m_physGameHeight;
			Content.RootDirectory = "Content";
			IsMouseVisible = true;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Le buffer de jeu est l'ecran : les matrices restent a Identity.
			PC_GFX_PARAMS.m_gameBufferWidth = PC_GFX_PARAMS.m_screenBufferWidth = PC_GFX_PARAMS.m_physGameWidth;
			PC_GFX_PARAMS.m_gameBufferHeight = PC_GFX_PARAMS.m_screenBufferHeight = PC_GFX_PARAMS.m_physGameHeight;

			m_spriteBatch = new SpriteBatch(GraphicsDevice);
			// Every CLASS_GPH object draws through this one shared batch, so it is set before any
			// screen is made.
			CLASS_GPH.m_gphSpriteBatch = m_spriteBatch;
			CLASS_TOOLS.Ark_ToolsRandomInit();
			CLASS_ZSORT.Ark_ZSortInit();

			CLASS_GAMEPAD.Ark_GpadInit(this);
			CLASS_GAMEPAD.InitControlsPC();
			CLASS_GAMEPAD.m_gpad.Initialize();
			ARKGUIComponent.Init(Content, m_spriteBatch);

			CLASS_PARTICULE.Ark_PartInit(256);
			CLASS_SOUND_MANAGER.Initialize(this);
			Components.Add(CLASS_SOUND_MANAGER.SoundManager);
			CLASS_MOD_FADE.Mod_FadeInit(this, Content, m_spriteBatch, PC_GFX_PARAMS.m_physGameWidth, PC_GFX_PARAMS.m_physGameHeight);

			// Made after ARKGUIComponent.Init, since the screen's Initialize creates its font
			// through ARKGUIComponent.NewFontPC.
			m_screen = new CLASS_EXAMPLE_SCREEN(this, m_spriteBatch);
			m_screen.Initialize();
			CLASS_MOD_FADE.Mod_FadeStartFadeInBlack(60);
		}

		protected override void Update(GameTime gameTime)
		{
			// Comes first because UpdateControlsPC reads the frame count computed here; otherwise
			// the input would use the previous frame's value.
			ARKTimerPC.Ark_TimerUpdate(gameTime);
			CLASS_GAMEPAD.UpdateControlsPC(IsActive);
			CLASS_GAMEPAD.m_gpad.Update(gameTime);

			m_screen.Update(gameTime);
			CLASS_MOD_FADE.m_fadeCurrent.Update(gameTime);
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			// The screen's status text is only queued in the zsort here; Ark_ZSortDisplay on the
			// next line draws it.
			m_screen.Display(gameTime);
			CLASS_ZSORT.Ark_ZSortDisplay(gameTime, GraphicsDevice, null);
			CLASS_MOD_FADE.m_fadeCurrent.Display();
			base.Draw(gameTime);
		}
	}
}
