/*
 * Row of up to three labelled softkeys (OK, Cancel, Apply), laid out across m_x to m_x + m_width
 * and centred vertically on m_centerY. Each Init method rebuilds the labels it uses and disposes
 * the rest, then UpdatePositions places them and recomputes the combined bounding box. The owner
 * calls ManageInputs each frame: it hit-tests the mouse, highlights the hovered label, and returns
 * the BUTTON_* code of a clicked label or of a pressed pad button. Update is empty. Draw re-runs
 * the layout whenever a label reports that the PC controls changed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameLibrary.LowLevel;

namespace HELLYEAH_4_0.GUI
{
    public class ARKGUISoftkeys : ARKGUIComponent
	{
		/// <summary>
		/// Return values of ManageInputs and values of m_mouseSelection.
		/// </summary>
		public const int BUTTON_NONE 		= -1;
		public const int BUTTON_OK 			= 0;
		public const int BUTTON_CANCEL		= 1;
		public const int BUTTON_APPLY		= 2;
		
		public ARKGUILabel m_buttonOk 		= null;
		public ARKGUILabel m_buttonCancel 	= null;
		public ARKGUILabel m_buttonApply 	= null;
		
		int m_lastUserEvent; //0->no, !0->yes
		/// <summary>
		/// BUTTON_* code of the label under the mouse; it keeps its last value while a pad is in
		/// use.
		/// </summary>
		int m_mouseSelection;
		/// <summary>
		/// Horizontal span and vertical centre used by UpdatePositions; they change only through
		/// the setters below, each of which re-lays the labels out.
		/// </summary>
		int m_x, m_width, m_centerY;
		
		public int GetLastUserEvent()
		{
			return m_lastUserEvent;
		}
		
		public void ResetLastUserEvent()
		{
			m_lastUserEvent = 0;
		}
		
		/// <summary>
		/// Passed to labels when they are built, so SetScale affects only labels created by later
		/// Init calls.
		/// </summary>
		float m_scale = 1.0f;
		
		public ARKGUISoftkeys(int x, int width)
		{
			m_x = x;
			m_width = width;
			
			m_lastUserEvent = 0;
		}
		
		public override void SetZ(float newZ)
		{
			if (m_buttonOk != null)
				m_buttonOk.SetZ(newZ);
			if (m_buttonCancel != null)
				m_buttonCancel.SetZ(newZ);
			if (m_buttonApply != null)
				m_buttonApply.SetZ(newZ);
		}
		
		/// <summary>
		/// Reports the first existing label in the order OK, Cancel, Apply, or 0 with no labels;
		/// all labels are assumed to share one height.
		/// </summary>
		public int GetHeight()
		{
			if (m_buttonOk != null)
				return m_buttonOk.m_boundingBox.Height;
			if (m_buttonCancel != null)
				return m_buttonCancel.m_boundingBox.Height;
			if (m_buttonApply != null)
				return m_buttonApply.m_boundingBox.Height;
			return 0;
		}
		
		/// <summary>
		/// Same order as GetHeight, but reads the label's font Y.
		/// </summary>
		public int GetY()
		{
			if (m_buttonOk != null)
				return (int)m_buttonOk.m_fnt.m_fntY;
			if (m_buttonCancel != null)
				return (int)m_buttonCancel.m_fnt.m_fntY;
			if (m_buttonApply != null)
				return (int)m_buttonApply.m_fnt.m_fntY;
			return 0;
		}
		
		public void SetNewXCoordinates(int x, int width)
		{
			m_x = x;
			m_width = width;
			
			UpdatePositions();
		}
		
		public void AddYValue(int additionalY)
		{
			m_centerY = m_centerY + additionalY;
			
			UpdatePositions();
		}
		
		public void SetCenterY(int centerY)
		{
			m_centerY = centerY;
			
			UpdatePositions();
		}
		
		/// <summary>
		/// Sets the flag on each existing label's font; labels created by a later Init call do not
		/// get it.
		/// </summary>
		public void ForbidShiftYPC()
		{
			if (m_buttonOk != null)
				m_buttonOk.m_fnt.m_fntForbidShiftYPC = true;
			if (m_buttonCancel != null)
				m_buttonCancel.m_fnt.m_fntForbidShiftYPC = true;
			if (m_buttonApply != null)
				m_buttonApply.m_fnt.m_fntForbidShiftYPC = true;
		}

		/// <summary>
		/// Lays out up to three centre-aligned fonts between startX and endX. With three, fnt1
		/// touches startX, fnt3 touches endX, and fnt2 is centred in the gap between them; with
		/// two, they take the two ends; with one, it goes to the midpoint. Example: if the updated
		/// rectangles of fnt1 and fnt3 span 0–60 and 220–300, fnt2 gets X 220 - (220 - 60) / 2 =
		/// 140. A null fnt1 skips everything, and a null fnt2 leaves fnt3 unplaced.
		/// </summary>
		public static void SetFontToSoftkeysPositions(CLASS_FNT fnt1, CLASS_FNT fnt2, CLASS_FNT fnt3, int startX, int endX)
		{
			if (fnt1 != null)
			{
				fnt1.Ark_FntSetAlignmentHoriz(FNT_ALIGNMENT.H_CENTER);
				
				if (fnt2 != null)
				{
					fnt2.Ark_FntSetAlignmentHoriz(FNT_ALIGNMENT.H_CENTER);
	
	
					if (fnt3 != null)
					{
						fnt3.Ark_FntSetAlignmentHoriz(FNT_ALIGNMENT.H_CENTER);
						
						fnt1.m_fntX = startX + fnt1.GetRectangle().Width / 2;
						fnt3.m_fntX = endX - fnt3.GetRectangle().Width / 2;
						
						// The outer fonts are updated before their rectangles are read to place
						// the middle one.
						fnt1.Ark_FntUpdateSize();
						fnt3.Ark_FntUpdateSize();
						
						
						fnt2.m_fntX = fnt3.GetRectangle().X - (fnt3.GetRectangle().X - (fnt1.GetRectangle().X + fnt1.GetRectangle().Width)) / 2;
						
						fnt2.Ark_FntUpdateSize();
					}
					else
					{
						fnt1.m_fntX = startX + fnt1.GetRectangle().Width / 2;
						fnt2.m_fntX = endX - fnt2.GetRectangle().Width / 2;
						
						fnt1.Ark_FntUpdateSize();
						fnt2.Ark_FntUpdateSize();
					}
				}
				else
				{
					fnt1.m_fntX = (startX+endX) / 2;
					fnt1.Ark_FntUpdateSize();
				}
			}
		}
		
		/// <summary>
		/// Cancel goes to the left edge and OK to the right edge; Apply, when present, is centred
		/// in the gap between them. OK alone is centred in the span. Each label's top is m_centerY
		/// minus half its height, so centerY 600 and height 40 give 580.
		/// </summary>
		public void UpdatePositions()
		{
			if (m_buttonOk != null)
			{
				if (m_buttonCancel != null)
				{
					if (m_buttonApply != null)
					{
						int posY;
						
						posY = m_centerY - m_buttonCancel.m_boundingBox.Height / 2;
						m_buttonCancel.SetPosition(m_x, posY);
						
						posY = m_centerY - m_buttonOk.m_boundingBox.Height / 2;
						m_buttonOk.SetPosition(m_x + m_width - m_buttonOk.m_boundingBox.Width, posY);
						
						posY = m_centerY - m_buttonApply.m_boundingBox.Height / 2;
						// This reads the Cancel and OK boxes after their SetPosition calls above,
						// so those calls must come first. Example: Cancel at X 0 with Width 100,
						// OK at X 400, Apply Width 80 gives 100 + (400 - 100 - 80) / 2 = 210.
						m_buttonApply.SetPosition(
							m_buttonCancel.m_boundingBox.X + m_buttonCancel.m_boundingBox.Width +
								(m_buttonOk.m_boundingBox.X - (m_buttonCancel.m_boundingBox.X + m_buttonCancel.m_boundingBox.Width) - m_buttonApply.m_boundingBox.Width) / 2,
							posY);
					}
					else
					{
						int posY;
						
						posY = m_centerY - m_buttonCancel.m_boundingBox.Height / 2;
						m_buttonCancel.SetPosition(m_x, posY);
						
						posY = m_centerY - m_buttonOk.m_boundingBox.Height / 2;
						m_buttonOk.SetPosition(m_x + m_width - m_buttonOk.m_boundingBox.Width, posY);
					}
				}
				else if (m_buttonApply == null)
				{
					int posY;
					posY = m_centerY - m_buttonOk.m_boundingBox.Height / 2;
					m_buttonOk.SetPosition(m_x + (m_width - m_buttonOk.m_boundingBox.Width) / 2, posY);
				}
			}
			else if (m_buttonCancel != null)
			{
				if (m_buttonApply != null)
				{
					int posY;
					
					posY = m_centerY - m_buttonCancel.m_boundingBox.Height / 2;
					m_buttonCancel.SetPosition(m_x, posY);
					
					posY = m_centerY - m_buttonApply.m_boundingBox.Height / 2;
					m_buttonApply.SetPosition(m_x + m_width - m_buttonApply.m_boundingBox.Width, posY);
				}				
				else
				{
					int posY;
					posY = m_centerY - m_buttonCancel.m_boundingBox.Height / 2;
					m_buttonCancel.SetPosition(m_x, posY);
				}
			}
			
			UpdateBoundingBox();
		}
		
		public void SetScale(float scale)
		{
			m_scale = scale;
		}
		
		/// <summary>
		/// Leaves OK as the only label: it replaces OK and disposes any Cancel or Apply. Each Init
		/// call also clears the mouse selection.
		/// </summary>
		public void InitOk(string strOk, CLASS_SPR sprOk, string resFont, float fontSpacing = 0f)
		{
			m_mouseSelection = BUTTON_NONE;
			
			if (m_buttonOk != null)
				m_buttonOk.Dispose();
			m_buttonOk = new ARKGUILabel(strOk, resFont, fontSpacing, m_scale, m_scale);
			if (sprOk != null)
				m_buttonOk.AddBackground(sprOk);
			
			if (m_buttonCancel != null)
			{
				m_buttonCancel.Dispose();
				m_buttonCancel = null;
			}
			if (m_buttonApply != null)
			{
				m_buttonApply.Dispose();
				m_buttonApply = null;
			}
			
			UpdatePositions();
		}
		
		/// <summary>
		/// Leaves Cancel as the only label; fontSpacing has no default here, unlike the other Init
		/// methods.
		/// </summary>
		public void InitCancel(string strCancel, CLASS_SPR sprCancel, string resFont, float fontSpacing)
		{
			m_mouseSelection = BUTTON_NONE;
			
			if (m_buttonCancel != null)
				m_buttonCancel.Dispose();
			m_buttonCancel = new ARKGUILabel(strCancel, resFont, fontSpacing, m_scale, m_scale);
			if (sprCancel != null)
				m_buttonCancel.AddBackground(sprCancel);
			
			if (m_buttonOk != null)
			{
				m_buttonOk.Dispose();
				m_buttonOk = null;
			}
			if (m_buttonApply != null)
			{
				m_buttonApply.Dispose();
				m_buttonApply = null;
			}
			
			UpdatePositions();
		}
		
		public void InitOkCancel(string strOk, CLASS_SPR sprOk, 
								string strCancel, CLASS_SPR sprCancel,
								string resFont, float fontSpacing = 0f)
		{
			m_mouseSelection = BUTTON_NONE;
			
			if (m_buttonOk != null)
				m_buttonOk.Dispose();
			m_buttonOk = new ARKGUILabel(strOk, resFont, fontSpacing, m_scale, m_scale);
			if (sprOk != null)
				m_buttonOk.AddBackground(sprOk);
			
			if (m_buttonCancel != null)
				m_buttonCancel.Dispose();
			m_buttonCancel = new ARKGUILabel(strCancel, resFont, fontSpacing, m_scale, m_scale);
			if (sprCancel != null)
				m_buttonCancel.AddBackground(sprCancel);
			
			if (m_buttonApply != null)
			{
				m_buttonApply.Dispose();
				m_buttonApply = null;
			}
			
			UpdatePositions();
		}
		
		public void InitOkCancelApply(string strOk, CLASS_SPR sprOk, 
									string strCancel, CLASS_SPR sprCancel,
									string strApply, CLASS_SPR sprApply,
									string resFont, float fontSpacing = 0f)
		{
			m_mouseSelection = BUTTON_NONE;
			
			if (m_buttonOk != null)
				m_buttonOk.Dispose();
			m_buttonOk = new ARKGUILabel(strOk, resFont, fontSpacing, m_scale, m_scale);
			if (sprOk != null)
				m_buttonOk.AddBackground(sprOk);
			
			if (m_buttonCancel != null)
				m_buttonCancel.Dispose();
			m_buttonCancel = new ARKGUILabel(strCancel, resFont, fontSpacing, m_scale, m_scale);
			if (sprCancel != null)
				m_buttonCancel.AddBackground(sprCancel);
			
			if (m_buttonApply != null)
				m_buttonApply.Dispose();
			m_buttonApply = new ARKGUILabel(strApply, resFont, fontSpacing, m_scale, m_scale);
			if (sprApply != null)
				m_buttonApply.AddBackground(sprApply);
			
			UpdatePositions();
		}
		
		/// <summary>
		/// Apply and Cancel without OK; UpdatePositions then puts Cancel at the left edge and Apply
		/// at the right edge.
		/// </summary>
		public void InitApplyCancel(string strCancel, CLASS_SPR sprCancel,
									string strApply, CLASS_SPR sprApply,
									string resFont, float fontSpacing = 0f)
		{
			if (m_buttonOk != null)
			{
				m_buttonOk.Dispose();
				m_buttonOk = null;
			}
			
			m_mouseSelection = BUTTON_NONE;
			
			if (m_buttonCancel != null)
				m_buttonCancel.Dispose();
			m_buttonCancel = new ARKGUILabel(strCancel, resFont, fontSpacing, m_scale, m_scale);
			if (sprCancel != null)
				m_buttonCancel.AddBackground(sprCancel);
			
			if (m_buttonApply != null)
				m_buttonApply.Dispose();
			m_buttonApply = new ARKGUILabel(strApply, resFont, fontSpacing, m_scale, m_scale);
			if (sprApply != null)
				m_buttonApply.AddBackground(sprApply);
			
			UpdatePositions();
		}
		
		public override void Dispose()
		{
			if (m_buttonOk != null)
			{
				m_buttonOk.Dispose();
				m_buttonOk = null;
			}
			if (m_buttonApply != null)
			{
				m_buttonApply.Dispose();
				m_buttonApply = null;
			}
			if (m_buttonCancel != null)
			{
				m_buttonCancel.Dispose();
				m_buttonCancel = null;
			}
		}
		
		/// <summary>
		/// Only records the flag; the labels' own highlight is driven by UpdateSelection from mouse
		/// hover.
		/// </summary>
		public override void SetSelection(bool bSelected)
		{
			m_isSelected = bSelected;
		}
		
		public override void Draw()
		{
			// Bounding boxes are refreshed before layout, so UpdatePositions sees the labels'
			// current sizes.
			if (HasControlsChangedPC())
			{
				UpdateBoundingBox();
				UpdatePositions();
			}
			
			if (m_buttonOk != null)
				m_buttonOk.Draw();
			if (m_buttonCancel != null)
				m_buttonCancel.Draw();
			if (m_buttonApply != null)
				m_buttonApply.Draw();
		}
		
		/// <summary>
		/// Highlights the label matching m_mouseSelection and clears the others; BUTTON_NONE clears
		/// all of them.
		/// </summary>
		void UpdateSelection()
		{
			if (m_buttonOk != null)
			{
				if (m_mouseSelection == BUTTON_OK)
				{
					m_buttonOk.SetSelection(true);
				}
				else
				{
					m_buttonOk.SetSelection(false);
				}
			}
			if (m_buttonCancel != null)
			{
				if (m_mouseSelection == BUTTON_CANCEL)
				{
					m_buttonCancel.SetSelection(true);
				}
				else
				{
					m_buttonCancel.SetSelection(false);
				}
			}
			if (m_buttonApply != null)
			{
				if (m_mouseSelection == BUTTON_APPLY)
				{
					m_buttonApply.SetSelection(true);
				}
				else
				{
					m_buttonApply.SetSelection(false);
				}
			}
		}
		
		/// <summary>
		/// Returns the BUTTON_* code of the button activated this frame, or BUTTON_NONE. A mouse
		/// click returns at once, before the hover flag and highlight are updated. Pad presses are
		/// checked after the mouse: A gives OK, X gives Apply and B gives Cancel, in that order,
		/// each only if that label exists.
		/// </summary>
		public int ManageInputs()
		{
			Rectangle boundBttn;
			int prevMouseSelection = m_mouseSelection;
			
			if (CLASS_GAMEPAD.GetLastUsedPad() == -1)
			{
				int mouseX = CLASS_GAMEPAD.GetLogicalMouseX();
				int mouseY = CLASS_GAMEPAD.GetLogicalMouseY();
				
				// Later matches overwrite earlier ones, so where boxes overlap, Apply beats Cancel
				// and Cancel beats OK.
				m_mouseSelection = BUTTON_NONE;
				
				if (m_buttonOk != null)
				{
					boundBttn = m_buttonOk.m_boundingBox;
					// Inclusive test: Right is X + Width, so the pixel just past the box also
					// counts, unlike the layout's half-open test.
					if ((mouseX >= boundBttn.Left) && (mouseX <= boundBttn.Right) &&
						(mouseY >= boundBttn.Top) && (mouseY <= boundBttn.Bottom))
					{
						m_mouseSelection = BUTTON_OK;
					}
				}
				if (m_buttonCancel != null)
				{
					boundBttn = m_buttonCancel.m_boundingBox;
					if ((mouseX >= boundBttn.Left) && (mouseX <= boundBttn.Right) &&
						(mouseY >= boundBttn.Top) && (mouseY <= boundBttn.Bottom))
					{
						m_mouseSelection = BUTTON_CANCEL;
					}
				}
				if (m_buttonApply != null)
				{
					boundBttn = m_buttonApply.m_boundingBox;
					if ((mouseX >= boundBttn.Left) && (mouseX <= boundBttn.Right) &&
						(mouseY >= boundBttn.Top) && (mouseY <= boundBttn.Bottom))
					{
						m_mouseSelection = BUTTON_APPLY;
					}
				}
				
				if (m_mouseSelection != BUTTON_NONE)
				{
					if (CLASS_GAMEPAD.IsMouseLeftButtonPressed())
					{
						return m_mouseSelection;
					}
				}
			}
			// In pad mode m_mouseSelection keeps its last value, so the flag is raised only when
			// the mouse hovers onto a different label.
			if (m_mouseSelection != BUTTON_NONE)
			{
				if (m_mouseSelection != prevMouseSelection)
				{
					m_lastUserEvent = 1;
				}
			}
			
			UpdateSelection();
			
			if (m_buttonOk != null)
			{
				if ((CLASS_GAMEPAD.m_gpad.m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_A] & GAMEPAD_STATE.PRESSED) != 0)
				{
					return BUTTON_OK;
				}
			}
			
			if (m_buttonApply != null)
			{
				if ((CLASS_GAMEPAD.m_gpad.m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_X] & GAMEPAD_STATE.PRESSED) != 0)
				{
					return BUTTON_APPLY;
				}
			}
						
			if (m_buttonCancel != null)
			{
				if ((CLASS_GAMEPAD.m_gpad.m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_B] & GAMEPAD_STATE.PRESSED) != 0)
				{
					return BUTTON_CANCEL;
				}
			}
			
			return BUTTON_NONE;
		}
		
		public override void Update(GameTime gameTime)
		{
		}
		
		/// <summary>
		/// The first existing label in the order OK, Cancel, Apply seeds m_boundingBox, and the
		/// rest are merged into it. With no labels, the box is left as it was.
		/// </summary>
		public override void UpdateBoundingBox()
		{
			bool isFirst = false;
			
			if (m_buttonOk != null)
			{
				m_buttonOk.UpdateBoundingBox();
				m_boundingBox = m_buttonOk.m_boundingBox;
				isFirst = true;
			}
			
			if (m_buttonCancel != null)
			{
				m_buttonCancel.UpdateBoundingBox();
				if (!isFirst)
				{
					m_boundingBox = m_buttonCancel.m_boundingBox;
					isFirst = true;
				}
				else
					AddRectangleToBoundingBox(m_buttonCancel.m_boundingBox);
			}
			
			if (m_buttonApply != null)
			{
				m_buttonApply.UpdateBoundingBox();
				if (!isFirst)
				{
					m_boundingBox = m_buttonApply.m_boundingBox;
					isFirst = true;
				}
				else
					AddRectangleToBoundingBox(m_buttonApply.m_boundingBox);
			}
		}
		
		/// <summary>
		/// Reports a change as soon as any label does, checking OK, then Cancel, then Apply.
		/// </summary>
		public override bool HasControlsChangedPC()
		{
			if (m_buttonOk != null)
			{
				if (m_buttonOk.HasControlsChangedPC())
				{
					return true;
				}
			}
			
			if (m_buttonCancel != null)
			{
				if (m_buttonCancel.HasControlsChangedPC())
				{
					return true;
				}
			}
			
			if (m_buttonApply != null)
			{
				if (m_buttonApply.HasControlsChangedPC())
				{
					return true;
				}
			}
			
			return false;
		}
	}
}
