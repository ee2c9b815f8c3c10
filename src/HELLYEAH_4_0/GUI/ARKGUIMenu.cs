/*
 * A vertical menu that stacks ARKGUIMenuItem rows inside a fixed rectangle and can page them. When
 * paging, it shows countPerPage rows starting at m_startCount; when countPerPage is 0 or less, it
 * shows all rows. Each Add method appends an item, marks it selected if its index equals the
 * current selection, recomputes the page count and repositions rows. Each frame the caller runs
 * Update, which ticks the visible items and the bobbing scroll arrows. It then runs ManageInputs,
 * which moves the selection or changes item values and returns an activated index, and Draw, which
 * submits the visible rows and arrows for z-sorted display.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameLibrary.LowLevel;

namespace HELLYEAH_4_0.GUI
{
	public class ARKGUIMenu : ARKGUIComponent
	{
		/// <summary>
		/// The menu owns these items and disposes them with itself; the Add methods and
		/// ManageInputs return indices into this list.
		/// </summary>
		public List<ARKGUIMenuItem> m_listComponents = new List<ARKGUIMenuItem>();

		/// <summary>
		/// Y where the next added item is placed. It only grows, so in top-aligned paged mode,
		/// items past the first page sit below the box until UpdatePage restacks the visible
		/// window.
		/// </summary>
		private int m_currentY;
		private int m_selection;
		/// <summary>
		/// Index of the row under the mouse when it last moved or scrolled, or -1; a click counts
		/// only when this equals m_selection.
		/// </summary>
		private int m_mouseSelection;
		private int m_countPerPage;
		private int m_startCount;
		private int m_numPages;
		private bool m_centerY;

		private int m_lastUserEvent;

		CLASS_SPR m_sprUpArrow;
		CLASS_SPR m_sprDownArrow;

		int m_animTimer;
		int m_shiftValue;
		int m_arrowMoveHeight = 15;

		int m_upArrowY;
		int m_downArrowY;

		int m_largestMenuItemX;
		int m_largestMenuItemWidth;

		public int GetLastUserEvent()
		{
			return m_lastUserEvent;
		}

		public void ResetLastUserEvent()
		{
			m_lastUserEvent = EVENT_NONE;
		}

		public override void SetZ(float newZ)
		{
			for(int i = 0 ; i < m_listComponents.Count ; i++)
			{
				if(m_listComponents[i] != null)
				{
					m_listComponents[i].SetZ(newZ);
				}
			}

			if(m_sprUpArrow != null)
			{
				m_sprUpArrow.m_sprZ = newZ;
			}
			if(m_sprDownArrow != null)
			{
				m_sprDownArrow.m_sprZ = newZ;
			}
		}

		/// <summary>
		/// Both arrows use one texture rotated 270 and 90 degrees. The bob distance is replaced by
		/// the arrow's scaled texture width. Each arrow is horizontally centred and rests inside
		/// the box's top or bottom edge by half the texture plus that distance.
		/// </summary>
		public ARKGUIMenu(Rectangle boundingBox, bool centerMenuY, int countPerPage)
		{
			m_boundingBox = boundingBox;
			m_currentY = m_boundingBox.Y;
			m_selection = 0;
			m_mouseSelection = -1;
			m_countPerPage = countPerPage;
			m_startCount = 0;
			// Every Add recomputes this, and scrolling requires it above 1.
			m_numPages = 1;
			m_centerY = centerMenuY;

			m_sprUpArrow = NewCenteredSpritePC("PCONLY/MENUS/FLECHEDEFAULT");
			m_sprUpArrow.m_gphRotation = 270;

			m_sprDownArrow = NewCenteredSpritePC("PCONLY/MENUS/FLECHEDEFAULT");
			m_sprDownArrow.m_gphRotation = 90;

			m_arrowMoveHeight = (int)(m_sprUpArrow.m_sprScaleX * m_sprUpArrow.m_texWidth);

			m_upArrowY = boundingBox.Y + m_sprUpArrow.m_texWidth / 2 + m_arrowMoveHeight;
			m_downArrowY = boundingBox.Y + boundingBox.Height - m_sprDownArrow.m_texHeight / 2 - m_arrowMoveHeight;

			m_sprUpArrow.m_sprX = boundingBox.X + (boundingBox.Width - m_sprUpArrow.m_texWidth) / 2;
			m_sprUpArrow.m_sprY = m_upArrowY;

			m_sprDownArrow.m_sprX = boundingBox.X + (boundingBox.Width - m_sprDownArrow.m_texWidth) / 2;
			m_sprDownArrow.m_sprY = m_downArrowY;

			m_animTimer = 0;
			m_shiftValue = 0;

			m_lastUserEvent = EVENT_NONE;
		}

		/// <summary>
		/// Disposes every item and then both arrows; the arrow fields are left null.
		/// </summary>
		public override void Dispose()
		{
			for(int i = 0 ; i < m_listComponents.Count ; i++)
			{
				m_listComponents[i].Dispose();
			}
			m_listComponents.Clear();

			m_sprUpArrow.Dispose();
			m_sprUpArrow = null;

			m_sprDownArrow.Dispose();
			m_sprDownArrow = null;
		}

		/// <summary>
		/// Only rows startCount to endCount-1 are drawn. The up arrow shows when rows are hidden
		/// above and the down arrow when rows remain below, each pushed outward by m_shiftValue.
		/// </summary>
		public override void Draw()
		{
			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			for(int i = startCount ; i < endCount ; i++)
			{
				m_listComponents[i].Draw();
			}

			if(m_countPerPage > 0)
			{
				if(m_startCount > 0)
				{
					m_sprUpArrow.m_sprY = m_upArrowY - m_shiftValue;
					m_sprUpArrow.Ark_SprDisplayToZSort();
				}

				if(endCount < m_listComponents.Count)
				{
					m_sprDownArrow.m_sprY = m_downArrowY + m_shiftValue;
					m_sprDownArrow.Ark_SprDisplayToZSort();
				}

			}
		}

		public override void Update(GameTime gameTime)
		{
			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			for(int i = startCount ; i < endCount ; i++)
			{
				m_listComponents[i].Update(gameTime);
			}

			// Ticks are 100 ns, so dividing by 100000 counts elapsed hundredths of a second,
			// truncated per frame. At 60 frames per second, about 16.7 ms adds 1 per frame. The
			// offset climbs to m_arrowMoveHeight and then the timer restarts, so the arrows drift
			// outward and jump back.
			m_animTimer += (int)(gameTime.ElapsedGameTime.Ticks / 100000);
			m_shiftValue = m_animTimer;
			if(m_shiftValue >= m_arrowMoveHeight)
			{
				m_animTimer = 0;
			}
		}

		/// <summary>
		/// Re-lays out the rows after m_startCount changes.
		/// </summary>
		void UpdatePage()
		{
			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			ResetMenuY();
		}

		/// <summary>
		/// Records the left edge and width of the widest visible row, which ManageInputs uses as
		/// the horizontal mouse hit zone. With no visible rows the width stays 0, so no mouse X
		/// matches.
		/// </summary>
		private void UpdateLargestMenuItem()
		{
			int startCount = 0;
			int endCount = m_listComponents.Count;
			m_largestMenuItemWidth = 0;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			for(int i = startCount ; i < endCount; i++)
			{
				if(m_largestMenuItemWidth < m_listComponents[i].m_boundingBox.Width)
				{
					m_largestMenuItemX = m_listComponents[i].m_boundingBox.X;
					m_largestMenuItemWidth = m_listComponents[i].m_boundingBox.Width;
				}
			}
		}

		/// <summary>
		/// Top-aligned mode stacks the visible rows from the box's top, each centred on the box's
		/// middle X and placed directly below the previous row's bounding box.
		/// </summary>
		public void ResetMenuY()
		{
			if(m_centerY == false)
			{
				int startCount = 0;
				int endCount = m_listComponents.Count;
				if(m_countPerPage > 0)
				{
					startCount = m_startCount;
					endCount = startCount + m_countPerPage;
					if(endCount > m_listComponents.Count)
					{
						endCount = m_listComponents.Count;
					}
				}

				int positionX = m_boundingBox.X + m_boundingBox.Width / 2;
				int positionY = m_boundingBox.Y;
				for(int i = startCount ; i < endCount ; i++)
				{
					m_listComponents[i].SetPositionCenterX(positionX, positionY);
					positionY += m_listComponents[i].m_boundingBox.Height;
				}
				UpdateLargestMenuItem();
			}
			else
			{
				CenterMenuY();
			}
		}

		/// <summary>
		/// Centres the visible rows as one block. Example: a box with Y=100 and Height=400 and
		/// three rows of height 50 give a total of 150, so the first row lands at 100 + 125 = 225.
		/// A block taller than the box gets a negative offset and starts above it.
		/// </summary>
		public void CenterMenuY()
		{
			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			int totalHeight = 0;
			for(int i = startCount ; i < endCount ; i++)
			{
				totalHeight += m_listComponents[i].m_boundingBox.Height;
			}

			int positionX = m_boundingBox.X + m_boundingBox.Width / 2;
			int positionY = m_boundingBox.Y + (m_boundingBox.Height - totalHeight) / 2;

			for(int i = startCount ; i < endCount ; i++)
			{
				m_listComponents[i].SetPositionCenterX(positionX, positionY);
				positionY += m_listComponents[i].m_boundingBox.Height;
			}
			UpdateLargestMenuItem();
		}

		/// <summary>
		/// Returns the new item's index. With paging, the page count rounds up: 7 items at 3 per
		/// page give 1 + 6/3 = 3 pages, and 6 items give 1 + 5/3 = 2.
		/// </summary>
		public int AddLabel(string strLabel, string resFont, float fontSpacing, float scaleX, float scaleY)
		{
			int menuPosition = m_listComponents.Count;
			ARKGUILabel newLabel = new ARKGUILabel(strLabel, resFont, fontSpacing, scaleX, scaleY);
			newLabel.SetPositionCenterX(m_boundingBox.X + m_boundingBox.Width / 2, m_currentY);
			m_currentY += newLabel.m_boundingBox.Height;
			m_listComponents.Add(newLabel);

			if(menuPosition == m_selection)
			{
				newLabel.SetSelection(true);
			}

			if(m_countPerPage > 0)
			{
				m_numPages = 1 + (m_listComponents.Count - 1) / m_countPerPage;
			}

			if(m_centerY)
			{
				CenterMenuY();
			}
			UpdateLargestMenuItem();

			return menuPosition;
		}

		public int AddCarousel(string strLabel, string[] strChoices, string resFont, float fontSpacing, float scaleX, float scaleY)
		{
			int menuPosition = m_listComponents.Count;
			ARKGUICarousel newCarousel = new ARKGUICarousel(strLabel, strChoices,   resFont, fontSpacing, scaleX, scaleY);
			newCarousel.SetPositionCenterX(m_boundingBox.X + m_boundingBox.Width / 2, m_currentY);
			m_currentY += newCarousel.m_boundingBox.Height;
			m_listComponents.Add(newCarousel);

			if(menuPosition == m_selection)
			{
				newCarousel.SetSelection(true);
			}

			if(m_countPerPage > 0)
			{
				m_numPages = 1 + (m_listComponents.Count - 1) / m_countPerPage;
			}

			if(m_centerY)
			{
				CenterMenuY();
			}
			else
			{
				UpdateLargestMenuItem();
			}

			return menuPosition;
		}

		/// <summary>
		/// The three backgrounds are attached before the item is placed and before its height is
		/// added to m_currentY.
		/// </summary>
		public int AddInput(string strLabel, CLASS_SPR backgroundLabel, string strValue, CLASS_SPR backgroundValue, string strValue2, CLASS_SPR backgroundValue2, int bigWidth, string resFont, float fontSpacing, float scaleX, float scaleY)
		{
			int menuPosition = m_listComponents.Count;
			ARKGUIInput newInput = new ARKGUIInput(strLabel, strValue, strValue2, bigWidth, resFont, fontSpacing, scaleX, scaleY);
			newInput.AddBackground(backgroundLabel, backgroundValue, backgroundValue2);
			newInput.SetPositionCenterX(m_boundingBox.X + m_boundingBox.Width / 2, m_currentY);
			m_currentY += newInput.m_boundingBox.Height;
			m_listComponents.Add(newInput);

			if(menuPosition == m_selection)
			{
				newInput.SetSelection(true);
			}

			if(m_countPerPage > 0)
			{
				m_numPages = 1 + (m_listComponents.Count - 1) / m_countPerPage;
			}

			if(m_centerY)
			{
				CenterMenuY();
			}
			else
			{
				UpdateLargestMenuItem();
			}

			return menuPosition;
		}

		public int AddGauge(string strLabel, string resFont, float fontSpacing, float scaleX, float scaleY, int gaugeWidth, int gaugeHeight, int steps)
		{
			int menuPosition = m_listComponents.Count;
			ARKGUIGauge newGauge = new ARKGUIGauge(strLabel, resFont, fontSpacing, scaleX, scaleY, gaugeWidth, gaugeHeight, steps);
			newGauge.SetPositionCenterX(m_boundingBox.X + m_boundingBox.Width / 2, m_currentY);
			m_currentY += newGauge.m_boundingBox.Height;
			m_listComponents.Add(newGauge);

			if(menuPosition == m_selection)
			{
				newGauge.SetSelection(true);
			}

			if(m_countPerPage > 0)
			{
				m_numPages = 1 + (m_listComponents.Count - 1) / m_countPerPage;
			}

			if(m_centerY)
			{
				CenterMenuY();
			}
			else
			{
				UpdateLargestMenuItem();
			}
			return menuPosition;
		}

		/// <summary>
		/// Only records the flag and leaves the items alone; the private SetSelection(int) overload
		/// is what changes the highlighted row.
		/// </summary>
		public override void SetSelection(bool bSelected)
		{
			m_isSelected = bSelected;
		}

		/// <summary>
		/// Returns the index of an item activated this frame, or -1. An item is activated by a
		/// mouse click on an item without mouse value changes, or by the AA button. Value and
		/// selection changes are reported through m_lastUserEvent instead, which stays set until
		/// ResetLastUserEvent.
		/// </summary>
		public int ManageInputs()
		{
			int prevSelection = m_selection;

			// These window bounds are taken before any wheel scroll below, so the hover search and
			// the left/right range check use the window as it was on entry.
			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			// Mouse handling runs only when the mouse was the last device used; the keyboard and
			// pad checks below run in every case.
			if(CLASS_GAMEPAD.GetLastUsedPad() == -1)
			{//souris
				int mouseX = CLASS_GAMEPAD.GetLogicalMouseX();
				int mouseY = CLASS_GAMEPAD.GetLogicalMouseY();
				int mouseWheelDiff = CLASS_GAMEPAD.GetMouseWheelDiff();

				if(mouseWheelDiff != 0)
				{
					if(mouseWheelDiff > 0)
					{
						// Wheel up scrolls one row toward the start, and pulls a selection that
						// fell below the new window up to its last row. Example: 3 per page, start
						// 2, selection 4: the start becomes 1 and the selection 3.
						if(m_countPerPage > 0 && m_numPages > 1 && m_startCount > 0)
						{
							--m_startCount;
							UpdatePage();
							if(m_selection >= m_startCount + m_countPerPage)
							{
								SetSelection(m_startCount + m_countPerPage - 1);
							}
						}
					}
					else if(mouseWheelDiff < 0)
					{
						// Scrolls down only while another full window fits; with 7 items at 3 per
						// page, the start can reach 4. A selection left above the window moves to
						// its first row.
						if(m_countPerPage > 0 && m_numPages > 1 && m_startCount <= m_listComponents.Count - m_countPerPage - 1)
						{
							++m_startCount;
							UpdatePage();
							if(m_selection < m_startCount)
							{
								SetSelection(m_startCount);
							}
						}
					}
				}

				if(CLASS_GAMEPAD.HasMouseMoved() || CLASS_GAMEPAD.GetMouseWheelDiff() != 0)
				{
					m_mouseSelection = -1;
					// X is tested against the widest visible row's span and Y against each row.
					// The first row whose Y range contains the mouse becomes the selection.
					if(mouseX >= m_largestMenuItemX && mouseX < m_largestMenuItemX + m_largestMenuItemWidth)
					{
						for(int i = startCount ; i < endCount ; i++)
						{
							if(m_listComponents[i].IsMouseYInside(mouseY))
							{
								SetSelection(i);
								m_mouseSelection = m_selection;
								break;
							}
						}
					}
				}

				// Items that support mouse value changes receive the click coordinates and report
				// whether their value changed; any other item is activated by returning its index.
				if(m_mouseSelection == m_selection && CLASS_GAMEPAD.IsMouseLeftButtonPressed())
				{
					if(m_listComponents[m_mouseSelection].SupportsMouseButtonIncDecMenuChoice())
					{
						if(m_listComponents[m_mouseSelection].OnLButtonPressed(mouseX, mouseY))
						{
							this.m_lastUserEvent = EVENT_VALUE_CHANGED;
						}
					}
					else
					{
						return m_mouseSelection;
					}
				}
			}

			//clavier ou manettes

			if((CLASS_GAMEPAD.m_gpad.m_gpadButtons[GAMEPAD_KEYS.GAMEPAD_UP_BYTEINDEX] & GAMEPAD_STATE.PRESSED) != 0)
			{
				// Up, down and AA are checked in that order and only one acts. AA returns the
				// selection at once, skipping the left/right and event handling.
				DecSelection();
			}
			else if((CLASS_GAMEPAD.m_gpad.m_gpadButtons[GAMEPAD_KEYS.GAMEPAD_DOWN_BYTEINDEX] & GAMEPAD_STATE.PRESSED) != 0)
			{
				IncSelection();
			}
			else if((CLASS_GAMEPAD.m_gpad.m_gpadButtons[GAMEPAD_KEYS.GAMEPAD_AA_BYTEINDEX] & GAMEPAD_STATE.PRESSED) != 0)
			{
				return m_selection;
			}

			if((CLASS_GAMEPAD.m_gpad.m_gpadButtons[GAMEPAD_KEYS.GAMEPAD_LEFT_BYTEINDEX] & GAMEPAD_STATE.PRESSED) != 0)
			{
				// Left and right change a value only when the selected row lies in the window
				// computed on entry and the item has choices.
				if(m_selection >= startCount && m_selection < endCount)
				{
					if(m_listComponents[m_selection].HasMenuChoice())
					{
						this.m_lastUserEvent = EVENT_VALUE_CHANGED;
						m_listComponents[m_selection].DecMenuChoice();
					}
				}
			}
			else if((CLASS_GAMEPAD.m_gpad.m_gpadButtons[GAMEPAD_KEYS.GAMEPAD_RIGHT_BYTEINDEX] & GAMEPAD_STATE.PRESSED) != 0)
			{
				if(m_selection >= startCount && m_selection < endCount)
				{
					if(m_listComponents[m_selection].HasMenuChoice())
					{
						this.m_lastUserEvent = EVENT_VALUE_CHANGED;
						m_listComponents[m_selection].IncMenuChoice();
					}
				}
			}

			// A selection change from mouse or pad in this call is reported as
			// EVENT_SELECTION_CHANGED and replaces a value-change event set earlier in the same
			// call.
			if(m_selection != -1 && m_selection != prevSelection)
			{
				this.m_lastUserEvent = EVENT_SELECTION_CHANGED;
			}

			return -1;
		}

		/// <summary>
		/// Indices outside the current window are ignored and leave the selection unchanged.
		/// </summary>
		private void SetSelection(int selection)
		{
			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			if(selection >= startCount && selection < endCount)
			{
				m_selection = selection;
				UpdateSelection();
			}
		}

		/// <summary>
		/// Moving down from the last visible row scrolls one row; past the last full window, the
		/// page wraps to 0 and the selection wraps to the top. Example: 7 items, 3 per page, start
		/// 4, selection 6: the start becomes 0, the window is rows 0 to 2, and the selection of 7
		/// wraps to 0. Without paging, the selection simply wraps at the end.
		/// </summary>
		private void IncSelection()
		{
			if(m_selection == m_startCount + m_countPerPage - 1 && m_countPerPage > 0 && m_numPages > 1)
			{
				++m_startCount;
				if(m_startCount > m_listComponents.Count - m_countPerPage)
				{
					m_startCount = 0;
				}
				UpdatePage();
			}

			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			++m_selection;
			if(m_selection >= endCount)
			{
				m_selection = startCount;
			}

			UpdateSelection();
		}

		/// <summary>
		/// Mirrors IncSelection. From the first visible row the window scrolls up and wraps to the
		/// last full window. Example: 7 items, 3 per page, start 0, selection 0: the start becomes
		/// 4 and the selection wraps to 6.
		/// </summary>
		private void DecSelection()
		{
			if(m_selection == m_startCount && m_countPerPage > 0 && m_numPages > 1)
			{
				--m_startCount;
				if(m_startCount < 0)
				{
					m_startCount = m_listComponents.Count - m_countPerPage;
				}
				UpdatePage();
			}

			int startCount = 0;
			int endCount = m_listComponents.Count;
			if(m_countPerPage > 0)
			{
				startCount = m_startCount;
				endCount = startCount + m_countPerPage;
				if(endCount > m_listComponents.Count)
				{
					endCount = m_listComponents.Count;
				}
			}

			--m_selection;
			if(m_selection < startCount)
			{
				m_selection = endCount - 1;
			}

			UpdateSelection();
		}

		/// <summary>
		/// Pushes the flag to every item, hidden ones included, so only the row at m_selection
		/// shows as selected.
		/// </summary>
		private void UpdateSelection()
		{
			for(int i = 0 ; i < m_listComponents.Count ; i++)
			{
				if(m_selection == i)
				{
					m_listComponents[i].SetSelection(true);
				}
				else
				{
					m_listComponents[i].SetSelection(false);
				}
			}
		}

		public override void UpdateBoundingBox()
		{
			for(int i = 0 ; i < m_listComponents.Count ; i++)
			{
				m_listComponents[i].UpdateBoundingBox();
			}
		}

		/// <summary>
		/// True as soon as any item reports a PC control change.
		/// </summary>
		public override bool HasControlsChangedPC()
		{
			for(int i = 0 ; i < m_listComponents.Count ; i++)
			{
				if(m_listComponents[i].HasControlsChangedPC())
				{
					return true;
				}
			}

			return false;
		}
	}
}
