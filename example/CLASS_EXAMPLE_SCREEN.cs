using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLibrary.LowLevel;
using HELLYEAH_4_0.GUI;

namespace Example
{
	/// <summary>
	/// One screen: a menu (a label, a carousel, a gauge) with its soft keys, and a popup on Escape.
	/// Only the library's own placeholder assets are used.
	/// </summary>
	public class CLASS_EXAMPLE_SCREEN : CLASS_GAMECOMPONENT
	{
		private const string FONT = "TITLE/FONTS/Menu_(arial)";

		private ARKGUIMenu m_menu;
		private ARKGUISoftkeys m_softKeys;
		private ARKGUIPopup m_popup;
		private CLASS_FNT m_fntStatus;

		public CLASS_EXAMPLE_SCREEN(Game _game, SpriteBatch _spriteBatch)
			: base(_game, _spriteBatch)
		{
		}

		public override void Initialize()
		{
			base.Initialize();

			m_menu = new ARKGUIMenu(new Rectangle(340, 160, 600, 360), false, 0);
			m_menu.AddLabel("START", FONT, 0, 1, 1);
			m_menu.AddCarousel("LANGUAGE", new string[] { "ENGLISH", "FRANCAIS", "JAPANESE" }, FONT, 0, 1, 1);
			m_menu.AddGauge("VOLUME", FONT, 0, 1, 1, 200, 20, 10);
			m_menu.SetSelection(true);
			// Le popup (z 1) passe devant son voile (z 5), qui passe devant l'ecran (z 10).
			m_menu.SetZ(10);

			m_softKeys = new ARKGUISoftkeys(340, 600);
			m_softKeys.InitOkCancel("OK", null, "QUIT", null, FONT);
			m_softKeys.SetCenterY(600);
			m_softKeys.SetZ(10);

			m_popup = new ARKGUIPopup();
			m_popup.SetZ(1);

			m_fntStatus = ARKGUIComponent.NewFontPC(ARKGUIComponent.CHOICE_COLOR_ENUM, FONT, 0);
			m_fntStatus.m_fntX = 640;
			m_fntStatus.m_fntY = 100;
			m_fntStatus.m_fntZ = 10;
			m_fntStatus.Ark_FntSetText("ARROWS, ENTER, ESCAPE");
		}

		public override void Update(GameTime _gameTime)
		{
			// Le popup ouvert prend les entrees.
			if (m_popup.IsVisible)
			{
				m_popup.Update(_gameTime);
				return;
			}

			if (CLASS_GAMEPAD.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape))
			{
				m_popup.Open("QUIT THE EXAMPLE ?", 600, "YES", "NO", null, 0, OnPopupClosed);
				return;
			}

			m_menu.Update(_gameTime);
			int choice = m_menu.ManageInputs();
			if (choice >= 0)
			{
				m_fntStatus.Ark_FntSetText("CHOSEN: " + choice);
			}

			m_softKeys.Update(_gameTime);
			if (m_softKeys.ManageInputs() == ARKGUISoftkeys.BUTTON_CANCEL)
			{
				m_popup.Open("QUIT THE EXAMPLE ?", 600, "YES", "NO", null, 0, OnPopupClosed);
			}
		}

		private void OnPopupClosed(int _result)
		{
			if (_result == 0)
			{
				Game.Exit();
			}
		}

		public override void Display(GameTime _gameTime)
		{
			m_fntStatus.Ark_FntDisplayToZSort();
			m_menu.Draw();
			m_softKeys.Draw();
			m_popup.Draw();
		}
	}
}
