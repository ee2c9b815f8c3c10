/*
 * A menu row that shows one line of text, optionally with a background sprite that the label then
 * owns and disposes. Positioning works on the combined area of text and background.
 * SetPositionCenterX turns a centre X into a left edge using the wider of the two, and SetPosition
 * puts the font coordinate at the middle of that area and centres the background inside it. Each
 * placement ends with UpdateBoundingBox, so the menu's stacking and mouse tests see current
 * extents. Selection only swaps the font tint.
 */
using Microsoft.Xna.Framework;

using GameLibrary.LowLevel;

namespace HELLYEAH_4_0.GUI
{
	public class ARKGUILabel : ARKGUIMenuItem
	{
		public CLASS_FNT m_fnt;
		public CLASS_SPR m_background;

		public ARKGUILabel(string strLabel, string resFont, float fontSpacing, float scaleX, float scaleY)
		{
			m_background = null;

			m_fnt = NewFontPC(DEFAULT_COLOR_ENUM, resFont, fontSpacing);
			m_fnt.m_fntScaleX = scaleX;
			m_fnt.m_fntScaleY = scaleY;
			m_fnt.Ark_FntSetText(strLabel);

			// The box is taken from the font before any position is set; the menu's later
			// SetPositionCenterX call recomputes it.
			UpdateBoundingBox();
		}

		public override void SetZ(float newZ)
		{
			if(m_fnt != null)
			{
				m_fnt.m_fntZ = newZ;
			}
			if(m_background != null)
			{
				m_background.m_sprZ = newZ;
			}
		}

		public override void Dispose()
		{
			m_fnt.Dispose();
			m_fnt = null;
			if(m_background != null)
			{
				m_background.Dispose();
				m_background = null;
			}
		}

		/// <summary>
		/// Returns the wider of the text rectangle and the background texture scaled by
		/// m_sprScaleX, truncated to an integer.
		/// </summary>
		public int GetLargestWidth()
		{
			int width = m_fnt.GetRectangle().Width;
			if(m_background != null)
			{
				int backWidth = (int)(m_background.m_sprScaleX * m_background.m_texWidth);
				if(width < backWidth)
				{
					return backWidth;
				}
			}
			return width;
		}

		public int GetLargestHeight()
		{
			int height = m_fnt.GetRectangle().Height;
			if(m_background != null)
			{
				int backHeight = (int)(m_background.m_sprScaleY * m_background.m_texHeight);
				if(height < backHeight)
				{
					return backHeight;
				}
			}

			return height;
		}

		/// <summary>
		/// x and y are the top-left of the combined area. Example: a 100-wide font with a 160-wide
		/// background gives width 160, so the font X is x+80 and the background X is x. A 200-wide
		/// font with the same background puts the font at x+100 and the background at x+20.
		/// </summary>
		public void SetPosition(int x, int y)
		{
			if(m_background != null)
			{
				int width = GetLargestWidth();
				int height = GetLargestHeight();

				m_fnt.m_fntX = x + width / 2;
				m_fnt.m_fntY = y + height / 2;
				m_background.m_sprX = x + (width - m_background.m_sprScaleX * m_background.m_texWidth) / 2;
				m_background.m_sprY = y + (height - m_background.m_sprScaleY * m_background.m_texHeight) / 2;
			}
			else
			{
				m_fnt.m_fntX = x + m_fnt.GetRectangle().Width / 2;
				m_fnt.m_fntY = y + m_fnt.GetRectangle().Height / 2;
			}

			UpdateBoundingBox();
		}

		public override void SetPositionCenterX(int centerX, int y)
		{
			if(m_background != null)
			{
				int width = GetLargestWidth();
				SetPosition(centerX - width / 2, y);
			}
			else
			{
				SetPosition(centerX - m_fnt.GetRectangle().Width / 2, y);
			}
		}

		/// <summary>
		/// Only the bounding box is refreshed here; the label keeps its old position until
		/// SetPosition or SetPositionCenterX runs again.
		/// </summary>
		public void AddBackground(CLASS_SPR background)
		{
			m_background = background;
			UpdateBoundingBox();
		}

		public override void Draw()
		{
			m_fnt.Ark_FntDisplayToZSort();

			if(m_background != null)
			{
				m_background.Ark_SprDisplayToZSort();
			}
		}

		public override void Update(GameTime gameTime)
		{
		}

		public override void SetSelection(bool bSelected)
		{
			if(bSelected)
			{
				m_fnt.m_fntRGBA = GetColorEnum(SELECT_COLOR_ENUM);
				m_isSelected = true;
			}
			else
			{
				m_fnt.m_fntRGBA = GetColorEnum(DEFAULT_COLOR_ENUM);
				m_isSelected = false;
			}
		}

		public override void UpdateBoundingBox()
		{
			m_boundingBox = m_fnt.GetRectangle();
			if(m_background != null)
			{
				Rectangle rect = new Rectangle((int)m_background.m_sprX, (int)m_background.m_sprY, (int)(m_background.m_sprScaleX * m_background.m_texWidth), (int)(m_background.m_sprScaleY * m_background.m_texHeight));
				AddRectangleToBoundingBox(rect);
			}
		}

		public override bool HasControlsChangedPC()
		{
			return m_fnt.m_hasPadChangedPC;
		}
	}
}
