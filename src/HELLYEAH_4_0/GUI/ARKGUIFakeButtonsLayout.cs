/*
 * Lets a screen treat plain rectangles, sprites and text as mouse-clickable areas. Each area is
 * wrapped in an ARKGUIFakeButton subclass that reports a bounding box and can highlight itself,
 * and a group merges several areas under one code and one combined box. ARKGUIFakeButtonsLayout
 * keeps an ordered list of these wrappers. On each Update, while it is enabled and the last used
 * pad is -1, it hit-tests the cursor against each box, highlights the first hit and, if the left
 * mouse button is pressed, stores that entry's code. Callers poll GetClickedButtonCode and clear
 * it with ClearClickedButtonCode, and GetLastUserEvent reports that the hovered entry changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLibrary.LowLevel;

namespace HELLYEAH_4_0.GUI
{
    /// <summary>
    /// Base for every clickable area; the layout only uses its code, its bounding box and its
    /// highlight toggle.
    /// </summary>
    public abstract class ARKGUIFakeButton : IDisposable
    {
        /// <summary>
        /// Value the layout reports as the clicked button code; a group keeps -1 here until the
        /// layout's AddGroup assigns one.
        /// </summary>
        protected int m_buttonCode;
        
        public int GetButtonCode()
        {
            return m_buttonCode;
        }
        
        public abstract Rectangle GetBoundingBox();
        public abstract void SetSelected(bool selected);

        public abstract void Dispose();
    }

    /// <summary>
    /// A bare rectangle has nothing to recolour, so SetSelected is empty and the area only takes
    /// part in hit-testing.
    /// </summary>
    public class ARKGUIFakeButtonRectangle : ARKGUIFakeButton
    {
        protected Rectangle m_boundingBox;

        public ARKGUIFakeButtonRectangle(int buttonCode, Rectangle rect)
        {
            this.m_buttonCode = buttonCode;
            this.m_boundingBox = rect;
        }

        public override Rectangle GetBoundingBox()
        {
            return m_boundingBox;
        }

        public override void SetSelected(bool selected)
        {
        }

        public override void Dispose()
        {
            SetSelected(false);
        }
    }

    public class ARKGUIFakeButtonSprite : ARKGUIFakeButton
    {
        /// <summary>
        /// Guards the saved colour: without it, selecting twice would save the red highlight as the
        /// "original", and deselecting would leave the sprite red.
        /// </summary>
        private bool m_selected = false;
        private Color m_originalRGBA;

        protected CLASS_SPR m_sprite;

        public ARKGUIFakeButtonSprite(int buttonCode, CLASS_SPR spr)
        {
            this.m_buttonCode = buttonCode;
            this.m_sprite = spr;
        }

        /// <summary>
        /// Box is recomputed from the sprite's current draw state on every call, so a moved or
        /// rescaled sprite is hit-tested where it now is.
        /// </summary>
        public override Rectangle GetBoundingBox()
        {
            // Left/top is the draw position minus the origin; size is texture size times scale,
            // with each value truncated to int. Example: gphX 100, originX 16, texWidth 32, scaleX
            // 2 gives X 84, Width 64.
            return new Rectangle((int)(m_sprite.m_gphX - m_sprite.m_sprOriginX),
                                (int)(m_sprite.m_gphY - m_sprite.m_sprOriginY),
                                (int)(m_sprite.m_texWidth * m_sprite.m_gphScaleX),
                                (int)(m_sprite.m_texHeight * m_sprite.m_gphScaleY));
        }

        public override void SetSelected(bool selected)
        {
            if (selected != m_selected)
            {
                if (selected)
                {
                    // Remember the current tint before overwriting it with opaque red, so
                    // deselecting restores it exactly.
                    m_originalRGBA = m_sprite.m_sprRGBA;
                    m_sprite.m_sprRGBA = new Color(255, 0, 0, 255);
                }
                else
                {
                    m_sprite.m_sprRGBA = m_originalRGBA;
                }

                m_selected = selected;
            }
        }

        public override void Dispose()
        {
            SetSelected(false);
            // Restores the colour first, then drops the sprite reference; the wrapper must not be
            // hit-tested or selected after this.
            m_sprite = null;
        }
    }

    /// <summary>
    /// Same highlight scheme as the sprite wrapper, applied to the text colour; the box comes from
    /// the font's own rectangle.
    /// </summary>
    public class ARKGUIFakeButtonFont : ARKGUIFakeButton
    {
        private bool m_selected = false;
        private Color m_originalRGBA;

        protected CLASS_FNT m_font;

        public ARKGUIFakeButtonFont(int buttonCode, CLASS_FNT fnt)
        {
            this.m_buttonCode = buttonCode;
            this.m_font = fnt;
        }

        public override Rectangle GetBoundingBox()
        {
            return m_font.GetRectangle();
        }

        public override void SetSelected(bool selected)
        {
            if (selected != m_selected)
            {
                if (selected)
                {
                    m_originalRGBA = m_font.m_fntRGBA;
                    m_font.m_fntRGBA = new Color(255, 0, 0, 255);
                }
                else
                {
                    m_font.m_fntRGBA = m_originalRGBA;
                }

                m_selected = selected;
            }
        }

        public override void Dispose()
        {
            SetSelected(false);
            m_font = null;
        }
    }

    /// <summary>
    /// Several areas that act as one button: they share one code, are hit-tested through one
    /// combined box, and highlight together.
    /// </summary>
    public class ARKGUIFakeButtonGroup : ARKGUIFakeButton
    {
        /// <summary>
        /// True until the first element is added; the first element's box seeds m_boundingBox, and
        /// later ones only enlarge it.
        /// </summary>
        private bool m_firstButton = true;
        List<ARKGUIFakeButton> m_listFakeButtons = new List<ARKGUIFakeButton>();
        private Rectangle m_boundingBox;

        public ARKGUIFakeButtonGroup()
        {
            this.m_buttonCode = -1;
        }

        public void AddRectangle(Rectangle rect)
        {
            // Each child gets the group's code as it stands now; the layout reads the group's own
            // code, not the children's.
            ARKGUIFakeButtonRectangle tmpFakeButton = new ARKGUIFakeButtonRectangle(m_buttonCode, rect);
            m_listFakeButtons.Add(tmpFakeButton);

            if (m_firstButton)
            {
                // Boxes are captured when elements are added, so if a sprite or text moves later
                // the group box does not follow it.
                m_boundingBox = tmpFakeButton.GetBoundingBox();
                m_firstButton = false;
            }
            else
            {
                AddRectangleToBoundingBox(tmpFakeButton.GetBoundingBox());
            }
        }

        public void AddSprite(CLASS_SPR spr)
        {
            ARKGUIFakeButtonSprite tmpFakeButton = new ARKGUIFakeButtonSprite(m_buttonCode, spr);
            m_listFakeButtons.Add(tmpFakeButton);

            if (m_firstButton)
            {
                m_boundingBox = tmpFakeButton.GetBoundingBox();
                m_firstButton = false;
            }
            else
            {
                AddRectangleToBoundingBox(tmpFakeButton.GetBoundingBox());
            }
        }

        public void AddFont(CLASS_FNT fnt)
        {
            ARKGUIFakeButtonFont tmpFakeButton = new ARKGUIFakeButtonFont(m_buttonCode, fnt);
            m_listFakeButtons.Add(tmpFakeButton);

            if (m_firstButton)
            {
                m_boundingBox = tmpFakeButton.GetBoundingBox();
                m_firstButton = false;
            }
            else
            {
                AddRectangleToBoundingBox(tmpFakeButton.GetBoundingBox());
            }
        }

        /// <summary>
        /// Grows m_boundingBox to the union with newRectangle, keeping the current right/bottom
        /// edge fixed when the left/top moves. Example: box (10,10,20,20) plus (0,5,15,10): right
        /// 15 &lt; 30 is unchanged; X 0 &lt; 10 gives Width 30 and X 0; Y 5 &lt; 10 gives Height 25
        /// and Y 5, so the result is (0,5,30,25).
        /// </summary>
        protected void AddRectangleToBoundingBox(Rectangle newRectangle)
        {
            if ((newRectangle.X + newRectangle.Width) > (m_boundingBox.X + m_boundingBox.Width))
                m_boundingBox.Width += (newRectangle.X + newRectangle.Width) - (m_boundingBox.X + m_boundingBox.Width);

            if (newRectangle.X < m_boundingBox.X)
            {
                m_boundingBox.Width += m_boundingBox.X - newRectangle.X;
                m_boundingBox.X = newRectangle.X;
            }
            if ((newRectangle.Y + newRectangle.Height) > (m_boundingBox.Y + m_boundingBox.Height))
                m_boundingBox.Height += (newRectangle.Y + newRectangle.Height) - (m_boundingBox.Y + m_boundingBox.Height);

            if (newRectangle.Y < m_boundingBox.Y)
            {
                m_boundingBox.Height += m_boundingBox.Y - newRectangle.Y;
                m_boundingBox.Y = newRectangle.Y;
            }
        }

        public void SetButtonCode(int buttonCode)
        {
            m_buttonCode = buttonCode;
        }

        public override Rectangle GetBoundingBox()
        {
            return m_boundingBox;
        }

        /// <summary>
        /// Forwards the highlight to each child, so all parts of the group light up together.
        /// </summary>
        public override void SetSelected(bool selected)
        {
            if (m_listFakeButtons != null)
            {
                for (int i = 0; i < m_listFakeButtons.Count; i++)
                {
                    if (m_listFakeButtons[i] != null)
                    {
                        m_listFakeButtons[i].SetSelected(selected);
                    }
                }
            }
        }

        /// <summary>
        /// Restores and releases every child, then clears the list and re-arms m_firstButton so the
        /// group can be refilled; the next add overwrites the old box.
        /// </summary>
        public override void Dispose()
        {
            for (int i = 0; i < m_listFakeButtons.Count; i++)
            {
                if (m_listFakeButtons != null)
                {
                    m_listFakeButtons[i].SetSelected(false);
                    m_listFakeButtons[i].Dispose();
                    m_listFakeButtons[i] = null;
                }
            }
            m_listFakeButtons.Clear();
            m_firstButton = true;
        }
    }

    /// <summary>
    /// Ordered list of clickable areas polled once per frame; earlier entries win where their boxes
    /// overlap.
    /// </summary>
    public class ARKGUIFakeButtonsLayout : IDisposable
    {
        private bool m_enabled = false;
        
        /// <summary>
        /// When true, Update hit-tests against m_cursorPosX/m_cursorPosY, which the caller sets,
        /// instead of the logical mouse position.
        /// </summary>
        private bool m_manualCursorXY = false;
        public int m_cursorPosX = 0;
        public int m_cursorPosY = 0;

        /// <summary>
        /// Set to 1 by Update when the hovered entry changes to a different entry; it stays set
        /// until ResetLastUserEvent or EnableLayout.
        /// </summary>
        private int m_lastUserEvent; //0->no, !0->yes
        public int GetLastUserEvent()
        {
            return m_lastUserEvent;
        }
        
        public void ResetLastUserEvent()
        {
            m_lastUserEvent = 0;
        }

        List<ARKGUIFakeButton> m_listFakeButtons = new List<ARKGUIFakeButton>();
        /// <summary>
        /// Index into m_listFakeButtons of the hovered entry, or -1 for none.
        /// </summary>
        int m_currentSelection = -1;
        /// <summary>
        /// Code of the last clicked entry; it persists across frames until ClearClickedButtonCode
        /// or Reset.
        /// </summary>
        int m_clickedButtonCode = -1;

        public ARKGUIFakeButtonsLayout()
        {
            m_lastUserEvent = 0;
        }

        public void Dispose()
        {
        }
        
        public void SetManualCursorXY(bool manual)
        {
            m_manualCursorXY = manual;
        }

        /// <summary>
        /// Does not clear the clicked code; GetClickedButtonCode hides it by returning -1 while the
        /// layout is disabled.
        /// </summary>
        public void EnableLayout(bool enabled)
        {
            ResetLastUserEvent();
            m_enabled = enabled;
        }

        public void ClearClickedButtonCode()
        {
            m_clickedButtonCode = -1;
        }

        public int GetClickedButtonCode()
        {
            if (IsEnabled())
            {
                return m_clickedButtonCode;
            }
            else
            {
                return -1;
            }
        }

        public bool IsEnabled()
        {
            return m_enabled;
        }

        /// <summary>
        /// Disposes every entry, including groups handed to AddGroup, which are emptied. It leaves
        /// m_enabled unchanged.
        /// </summary>
        public void Reset()
        {
            m_manualCursorXY = false;
            m_currentSelection = -1;

            ClearClickedButtonCode();

            for (int i = 0; i < m_listFakeButtons.Count; i++)
            {
                if (m_listFakeButtons[i] != null)
                {
                    m_listFakeButtons[i].Dispose();
                    m_listFakeButtons[i] = null;
                }
            }

            m_listFakeButtons.Clear();
        }

        public void AddRectangle(int buttonCode, Rectangle rect)
        {
            m_listFakeButtons.Add(new ARKGUIFakeButtonRectangle(buttonCode, rect));
        }

        public void AddSprite(int buttonCode, CLASS_SPR spr)
        {
            m_listFakeButtons.Add(new ARKGUIFakeButtonSprite(buttonCode, spr));
        }

        public void AddFont(int buttonCode, CLASS_FNT fnt)
        {
            m_listFakeButtons.Add(new ARKGUIFakeButtonFont(buttonCode, fnt));
        }

        /// <summary>
        /// The group's code is set here and is what a click on any part of the group reports.
        /// </summary>
        public void AddGroup(int buttonCode, ARKGUIFakeButtonGroup group)
        {
            group.SetButtonCode(buttonCode);

            m_listFakeButtons.Add(group);
        }

        /// <summary>
        /// Only the mouse path can select or click. When a pad was used last, any highlight is
        /// dropped. Does nothing while the layout is disabled.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!m_enabled)
            {
                return;
            }

            int prevSelection = m_currentSelection;

            // A last-used pad of -1 is the case treated as mouse input here.
            if (CLASS_GAMEPAD.GetLastUsedPad() == -1)
            {
                int mouseX;
                int mouseY;

                if (m_manualCursorXY)
                {
                    mouseX = m_cursorPosX;
                    mouseY = m_cursorPosY;
                }
                else
                {
                    mouseX = CLASS_GAMEPAD.GetLogicalMouseX();
                    mouseY = CLASS_GAMEPAD.GetLogicalMouseY();
                }

                Rectangle boundBttn;

                int i;
                // Stops at the first hit, so on overlap the entry added earliest is chosen.
                for (i = 0; i < m_listFakeButtons.Count; i++)
                {
                    if (m_listFakeButtons[i] != null)
                    {
                        boundBttn = m_listFakeButtons[i].GetBoundingBox();

                        // Half-open test: a box with X 10 and Width 20 covers mouseX 10 through
                        // 29.
                        if ((mouseX >= boundBttn.X) && (mouseX < (boundBttn.X + boundBttn.Width)) &&
                            (mouseY >= boundBttn.Y) && (mouseY < (boundBttn.Y + boundBttn.Height)))
                        {
                            // Unhighlight the previously hovered entry before highlighting the new
                            // one, so at most one entry is lit.
                            if (m_currentSelection != -1 && m_currentSelection != i)
                            {
                                m_listFakeButtons[m_currentSelection].SetSelected(false);
                            }

                            m_currentSelection = i;
                            m_listFakeButtons[i].SetSelected(true);

                            break;
                        }
                    }
                }

                // The index reaches Count only when no box was hit; the selection is then cleared
                // and every entry unhighlighted.
                if (i >= m_listFakeButtons.Count)
                {
                    //click invalid

                    m_currentSelection = -1;
                    for (i = 0; i < m_listFakeButtons.Count; i++)
                    {
                        if (m_listFakeButtons[i] != null)
                        {
                            m_listFakeButtons[i].SetSelected(false);
                        }
                    }
                }
                else
                {
                    if (m_currentSelection != -1)
                    {
                        // The code is stored on every frame the button reads as pressed while
                        // hovering, and it stays stored after the cursor leaves.
                        if (CLASS_GAMEPAD.IsMouseLeftButtonPressed())
                        {
                            if (m_listFakeButtons[m_currentSelection] != null)
                            {
                                m_clickedButtonCode = m_listFakeButtons[m_currentSelection].GetButtonCode();
                            }
                        }
                    }
                }
            }
            else
            {
                //No mouse usage!
                if (m_currentSelection != -1)
                {
                    // Switching to a pad drops the mouse highlight; m_clickedButtonCode is not
                    // touched.
                    m_currentSelection = -1;
                    for (int i = 0; i < m_listFakeButtons.Count; i++)
                    {
                        if (m_listFakeButtons[i] != null)
                        {
                            m_listFakeButtons[i].SetSelected(false);
                        }
                    }
                }
            }
            // The event flag is raised only on moving onto a different entry, not when the cursor
            // leaves all entries.
            if (m_currentSelection != -1)
            {
                if (prevSelection != m_currentSelection)
                {
                    m_lastUserEvent = 1;
                }
            }
        }
    }
}
