/*
 * Shows a label with one string from a fixed list below it, flanked by two arrow sprites that step
 * through the list. The constructor builds two fonts and two copies of the same arrow texture,
 * with the right copy flipped horizontally. SetPositionCenterX lays these out and records each
 * arrow's resting x in m_leftArrowX and m_rightArrowX. While the item is selected, Update slides
 * the arrows outward from those resting points. Every choice change goes through UpdateMenuChoice,
 * which swaps the text, re-anchors the arrows to the new text width and rebuilds the bounding box;
 * Inc and Dec wrap around the list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.LowLevel;
using GameLibrary;

namespace HELLYEAH_4_0.GUI
{
    // MENU ITEM UN CAROUSEL / liste deroulante
    public class ARKGUICarousel : ARKGUIMenuItem
    {
        public CLASS_FNT m_fnt;
        public CLASS_FNT m_fntChoice;
        private CLASS_SPR m_sprLeftArrow;
        private CLASS_SPR m_sprRightArrow;
        /// <summary>
        /// Choices are shown in array order, starting at index 0. The array must hold at least one
        /// entry, because the constructor reads m_strChoices[0].
        /// </summary>
        protected string[] m_strChoices;
        /// <summary>
        /// Kept within 0 .. m_strChoices.Length - 1 by SetMenuChoice, IncMenuChoice and
        /// DecMenuChoice.
        /// </summary>
        protected int m_choiceIndex;

        // computing vars for faster update
        private int m_animTimer;
        /// <summary>
        /// Resting x of each arrow, saved whenever the arrows are placed. Update offsets from these
        /// each frame, not from the current, already shifted position.
        /// </summary>
        private int m_leftArrowX;
        private int m_rightArrowX;
        
        public ARKGUICarousel(string strLabel, string[] strChoices,
            string resFont, float fontSpacing, float scaleX, float scaleY)
        {
            m_fnt = ARKGUIComponent.NewFontPC(ARKGUIComponent.m_largeMenuFontNumber,
                resFont, fontSpacing);
            m_fnt.m_fntScaleX = scaleX;
            m_fnt.m_fntScaleY = scaleY;
            m_fnt.Ark_FntSetText(strLabel);

            m_strChoices = strChoices;
            m_choiceIndex = 0;

            m_fntChoice = ARKGUIComponent.NewFontPC(ARKGUIComponent.m_menuChoicesFontNumber,
                resFont, fontSpacing);
            m_fntChoice.m_fntScaleX = scaleX;
            m_fntChoice.m_fntScaleY = scaleY;
            m_fntChoice.Ark_FntSetText(m_strChoices[m_choiceIndex]);
            
            // arrows
            m_sprLeftArrow = ARKGUIComponent.NewSpritePC("PCONLY/MENUS/FLECHEDEFAULT");
            m_sprRightArrow = ARKGUIComponent.NewSpritePC("PCONLY/MENUS/FLECHEDEFAULT");
            // Both arrows share one texture, so flipping the right copy makes it point the other
            // way.
            m_sprRightArrow.m_gphFlg |= FLG_GPH.FLIPH;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Disposes both fonts and both arrows and nulls them. Only SetZ checks for null, so Draw,
        /// Update and the layout methods throw NullReferenceException if called after this.
        /// </summary>
        public override void Dispose()
        {
            m_fnt.Dispose();
            m_fnt = null;
            m_fntChoice.Dispose();
            m_fntChoice = null;

            m_sprLeftArrow.Dispose();
            m_sprLeftArrow = null;
            m_sprRightArrow.Dispose();
            m_sprRightArrow = null;

            m_strChoices = null;
        }

        // ----------------------

        public override void SetZ(float newZ)
        {
            if (m_fnt != null)
            {
                m_fnt.m_fntZ = newZ;
            }
            if (m_fntChoice != null)
            {
                m_fntChoice.m_fntZ = newZ;
            }
            if (m_sprLeftArrow!=null)
            {
                m_sprLeftArrow.m_sprZ = newZ;
            }
            if (m_sprRightArrow!=null)
            {
                m_sprRightArrow.m_sprZ = newZ;
            }

        }
        /// <summary>
        /// Places the label centred on centerX with its top at y, the choice text one label-height
        /// lower, and the arrows on either side of the choice text, centred vertically on it. r and
        /// rChoice are read before the fonts move, so only their sizes matter. Example: centerX
        /// 400, choice width 120, arrow 16 px at scale 1: left arrow x = 400 - 60 - 16 = 324, right
        /// arrow x = 400 + 60 = 460.
        /// </summary>
        public override void SetPositionCenterX(int centerX, int y)
        {
            Rectangle r = m_fnt.GetRectangle();
            Rectangle rChoice = m_fntChoice.GetRectangle();

            m_fnt.m_fntX = centerX;
            m_fnt.m_fntY = y + r.Height/2;

            m_fntChoice.m_fntX = centerX;
            m_fntChoice.m_fntY = m_fnt.m_fntY + r.Height;

            m_sprLeftArrow.m_sprX = m_fntChoice.m_fntX
                - rChoice.Width/2
                - m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth;
            m_sprLeftArrow.m_sprY = y + r.Height
                + (rChoice.Height - m_sprLeftArrow.m_sprScaleY * m_sprLeftArrow.m_texHeight)/2;
            m_sprRightArrow.m_sprX = m_fntChoice.m_fntX + rChoice.Width/2;
            m_sprRightArrow.m_sprY = m_sprLeftArrow.m_sprY;

            m_leftArrowX = (int)m_sprLeftArrow.m_sprX;
            m_rightArrowX = (int)m_sprRightArrow.m_sprX;

            UpdateBoundingBox();
        }
        public override void Draw()
        {
            // The box depends on the font rectangles, so it is rebuilt only when either font
            // reports m_hasPadChangedPC.
            if (HasControlsChangedPC())
            {
                UpdateBoundingBox();
            }
            m_fnt.Ark_FntDisplayToZSort();
            m_fntChoice.Ark_FntDisplayToZSort();

            m_sprLeftArrow.Ark_SprDisplayToZSort();
            m_sprRightArrow.Ark_SprDisplayToZSort();
        }

        public override void Update(GameTime gameTime)
        {
            // ElapsedGameTime.Ticks are 100 ns units, so dividing by 100000 counts in 10 ms steps.
            // At 60 frames a second each frame adds 1 (166666 / 100000, remainder dropped).
            m_animTimer += (int)(gameTime.ElapsedGameTime.Ticks / 100000L);

            int shift = m_animTimer;
            // shift holds the value from before the reset. With a 16 px arrow the offset climbs
            // from 0 to 16 and then starts again at 0.
            if (shift >= m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth)
            {
                m_animTimer = 0;
            }
            // When the item is not selected, the arrows are pinned at rest so they don't stay
            // shifted after selection moves away.
            if (m_isSelected)
            {
                m_sprLeftArrow.m_sprX = m_leftArrowX - shift;
                m_sprRightArrow.m_sprX = m_rightArrowX + shift;
            }
            else
            {
                m_sprLeftArrow.m_sprX = m_leftArrowX;
                m_sprRightArrow.m_sprX = m_rightArrowX;
            }
        }

        // selected
        public override void SetSelection(bool bSelected)
        {
            if (bSelected)
            {
                m_fnt.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_LABEL_SELECTED);
                m_fntChoice.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_SELECTED);
                m_isSelected = true;
            }
            else
            {
                m_fnt.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_LABEL_NOTSELECTED);
                m_fntChoice.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_NOTSELECTED);
                m_isSelected = false;
            }
        }

        /// <summary>
        /// Union of the label, the choice text and one arrow-width box beside each arrow. The left
        /// box runs from one arrow width left of the left arrow's x up to that x; the right box
        /// starts one width right of the right arrow's x. The right box reuses r's Y and Height
        /// from the left arrow. They match because both arrows share the texture and
        /// SetPositionCenterX gives them the same y.
        /// </summary>
        public override void UpdateBoundingBox()
        {
            Rectangle r = new Rectangle();


            m_boundingBox = m_fnt.GetRectangle();

            AddRectangleToBoundingBox(m_fntChoice.GetRectangle());

            r.X = (int)m_sprLeftArrow.m_sprX;
            r.Y = (int)m_sprLeftArrow.m_sprY;
            r.Width = (int)(m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth);
            r.X -= r.Width;
            r.Height = (int)(m_sprLeftArrow.m_sprScaleY * m_sprLeftArrow.m_texHeight);

            AddRectangleToBoundingBox(r);

            r.X = (int)m_sprRightArrow.m_sprX;
            r.Width = (int)(m_sprRightArrow.m_sprScaleX * m_sprRightArrow.m_texWidth);
            r.X += r.Width;

            AddRectangleToBoundingBox(r);
        }

        // --------------
        // Touch
        // --------------
        public override bool HasControlsChangedPC()
        {
            return (m_fnt.m_hasPadChangedPC || m_fntChoice.m_hasPadChangedPC);
        }

        public override bool HasMenuChoice()
        {
            return (true);
        }

        public override bool OnLButtonPressed(int mouseX, int mouseY)
        {
            // Any click at or below the top of the choice text changes the value. A click left of
            // the left arrow's x plus two arrow widths steps back; anywhere else steps forward.
            // Clicks above the choice text go to the base handler.
            if (mouseY >= m_fntChoice.GetRectangle().Y)
            {
                if (mouseX < m_sprLeftArrow.m_sprX + m_sprLeftArrow.m_texWidth * m_sprLeftArrow.m_sprScaleX * 2)
                {
                    DecMenuChoice();
                    return (true);
                }
                else
                {
                    IncMenuChoice();
                    return (true);
                }
            }

            return base.OnLButtonPressed(mouseX, mouseY);
        }
        // --------------

        // MENU CHOICE
        public override void SetMenuChoice(int choice)
        {
            // Out-of-range indices are ignored and the current choice stays.
            if (choice >= 0 && choice < m_strChoices.Length)
            {
                m_choiceIndex = choice;
                UpdateMenuChoice();
            }
        }

        public override void IncMenuChoice()
        {
            // Wraps from the last choice to 0; DecMenuChoice wraps from 0 to the last.
            m_choiceIndex++;
            if (m_choiceIndex >= m_strChoices.Length)
            {
                m_choiceIndex = 0;
            }
            UpdateMenuChoice();
        }
        public override void DecMenuChoice()
        {
            m_choiceIndex--;
            if (m_choiceIndex < 0)
            {
                m_choiceIndex = m_strChoices.Length - 1;
            }

            UpdateMenuChoice();
        }

        public override int GetMenuChoice()
        {
            return (m_choiceIndex);
        }

        /// <summary>
        /// Re-anchors both arrows horizontally to the new text width and keeps their y. This also
        /// moves the resting positions, so a longer choice pushes both arrows outward.
        /// </summary>
        public override void UpdateMenuChoice()
        {
            m_fntChoice.Ark_FntSetText(m_strChoices[m_choiceIndex]);
            m_sprLeftArrow.m_sprX = m_fntChoice.m_fntX
                - m_fntChoice.GetRectangle().Width / 2
                - m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth;
            m_sprRightArrow.m_sprX = m_fntChoice.m_fntX + m_fntChoice.GetRectangle().Width / 2;

            m_leftArrowX = (int)m_sprLeftArrow.m_sprX;
            m_rightArrowX = (int)m_sprRightArrow.m_sprX;

            UpdateBoundingBox();
        }

    }
}
