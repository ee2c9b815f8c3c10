/*
 * Shared base for the menu widgets. Init stores one content manager and one sprite batch in
 * statics, and NewFontPC, NewSpritePC and NewCenteredSpritePC pass those statics into every font
 * and sprite they build, so Init must run before any widget is created. Four integer colour
 * indices map through GetColorEnum to writable static colours, which lets selection changes swap a
 * font's tint. Each instance has a bounding box and a selected flag. Subclasses implement drawing,
 * update, disposal, depth and selection, and they can use AddRectangleToBoundingBox to grow the
 * box over extra sprites.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using GameLibrary.LowLevel;

namespace HELLYEAH_4_0.GUI
{
	public abstract class ARKGUIComponent : IDisposable
	{
		public static string s_resFont = "GAME/FONTS/MG_Interface_(paper_johnny_eins)";

		public const int m_physGameWidth = 1280;
		public const int m_physGameHeight = 720;

		/// <summary>
		/// These colours are static and writable, so changing one affects every later GetColorEnum
		/// call. Fonts tinted earlier keep the struct value that was copied into them.
		/// </summary>
		public static Color s_colorFont = new Color(255, 255, 255, 255); //white
		public static Color s_colorFontSelection = new Color(255, 0, 0, 255); //red
		public static Color s_colorFontChoice = new Color(255, 255, 255, 255); //white
		public static Color s_colorFontChoiceSelection = new Color(255, 255, 0, 255); //yellow

		public const int DEFAULT_COLOR_ENUM = 0;
		public const int SELECT_COLOR_ENUM = 1;
		public const int CHOICE_COLOR_ENUM = 2;
		public const int SELECT_CHOICE_COLOR_ENUM = 3;

		public const int m_largeMenuFontNumber = DEFAULT_COLOR_ENUM;
		public const int m_menuChoicesFontNumber = CHOICE_COLOR_ENUM;

		public const int eARK_GUI_COLOR_LABEL_NOTSELECTED = DEFAULT_COLOR_ENUM;
		public const int eARK_GUI_COLOR_LABEL_SELECTED = SELECT_COLOR_ENUM;
		public const int eARK_GUI_COLOR_SELECTOPT_NOTSELECTED = CHOICE_COLOR_ENUM;
		public const int eARK_GUI_COLOR_SELECTOPT_SELECTED = SELECT_CHOICE_COLOR_ENUM;

		public const float DEFAULT_CHAR_SPACING = -8f;

		/// <summary>
		/// ARKGUIMenu stores these values in its last-user-event field and reports them through
		/// GetLastUserEvent.
		/// </summary>
		public const int EVENT_NONE = 0;
		public const int EVENT_SELECTION_CHANGED = 1;
		public const int EVENT_VALUE_CHANGED = 2;

		public Rectangle m_boundingBox;
		public bool m_isSelected;

		/// <summary>
		/// Any index other than 1, 2 or 3, negatives included, falls through to s_colorFont.
		/// </summary>
		public static Color GetColorEnum(int colorEnum)
		{
			switch(colorEnum)
			{
			case SELECT_COLOR_ENUM:
				return s_colorFontSelection;

			case CHOICE_COLOR_ENUM:
				return s_colorFontChoice;

			case SELECT_CHOICE_COLOR_ENUM:
				return s_colorFontChoiceSelection;

			default:
				return s_colorFont;
			}
		}

		public static ContentManager	s_contentManager;
		public static SpriteBatch		s_spriteBatch;

		public static void Init(ContentManager contentManager, SpriteBatch spriteBatch)
		{
			ARKGUIComponent.s_contentManager = contentManager;
			ARKGUIComponent.s_spriteBatch = spriteBatch;
		}

		public abstract void Draw();
		public abstract void Update(GameTime gameTime);
		public abstract void Dispose();

		/// <summary>
		/// Builds a screen-space font with camera and global shader off, a unit horizontal scale
		/// factor, the tint for colorEnum and the given character spacing. It depends on the shared
		/// objects that Init set.
		/// </summary>
		public static CLASS_FNT NewFontPC(int colorEnum, string resFont, float charSpacing)
		{
			CLASS_FNT newFont = new CLASS_FNT(resFont, s_contentManager, s_spriteBatch);

			newFont.m_fntCameraOn = false;
			newFont.m_fntShaderGlobalOn = false;

			newFont.m_fntScaleFactorX = 1f;

			newFont.m_fntRGBA = GetColorEnum(colorEnum);
			newFont.Ark_FntSetCharSpace(charSpacing);

			return newFont;
		}

		/// <summary>
		/// Reuses the centred factory and then zeroes the origin, so the two factories differ only
		/// in the origin they leave on the sprite.
		/// </summary>
		public static CLASS_SPR NewSpritePC(string strResource)
		{
			CLASS_SPR newSpr = NewCenteredSpritePC(strResource);

			newSpr.m_sprOriginX = 0;
			newSpr.m_sprOriginY = 0;

			return newSpr;
		}

		public static CLASS_SPR NewCenteredSpritePC(string strResource)
		{
			CLASS_SPR newSpr = new CLASS_SPR(strResource, s_contentManager, s_spriteBatch);

			newSpr.m_sprCameraOn = false;
			newSpr.m_sprShaderGlobalOn = false;

			newSpr.Ark_SprRecalcOneFrameAnim();

			return newSpr;
		}

		/// <summary>
		/// Grows the box just enough to enclose newRectangle and never shrinks it, checking each
		/// edge separately. Example: a box with X=10, Width=20 (right edge 30) and a new rectangle
		/// with X=5, Width=40 (right edge 45). The width first grows by 15 to 35, then by 5 to 40
		/// with X set to 5, so the right edge ends at 45.
		/// </summary>
		public void AddRectangleToBoundingBox(Rectangle newRectangle)
		{
			if(newRectangle.X + newRectangle.Width > m_boundingBox.X + m_boundingBox.Width)
			{
				m_boundingBox.Width += newRectangle.X + newRectangle.Width - (m_boundingBox.X + m_boundingBox.Width);
			}
			if(newRectangle.X < m_boundingBox.X)
			{
				m_boundingBox.Width += m_boundingBox.X - newRectangle.X;
				m_boundingBox.X = newRectangle.X;
			}
			if(newRectangle.Y + newRectangle.Height > m_boundingBox.Y + m_boundingBox.Height)
			{
				m_boundingBox.Height += newRectangle.Y + newRectangle.Height - (m_boundingBox.Y + m_boundingBox.Height);
			}
			if(newRectangle.Y < m_boundingBox.Y)
			{
				m_boundingBox.Height += m_boundingBox.Y - newRectangle.Y;
				m_boundingBox.Y = newRectangle.Y;
			}
		}

		public abstract void SetSelection(bool bSelected);
		public abstract void UpdateBoundingBox();

		public abstract bool HasControlsChangedPC();

		public abstract void SetZ(float newZ);
	}
}
