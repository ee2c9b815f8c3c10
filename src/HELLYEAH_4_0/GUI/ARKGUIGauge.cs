/*
 * Shows a label above a horizontal bar whose filled length shows an integer value from 0 to
 * m_steps, with an arrow sprite on each side. The bar is a white quad drawn over a black quad;
 * both come from the same texture and are sized by scaling. UpdateMenuChoice rescales the fill to
 * value / steps of m_gaugeWidth. SetPositionCenterX places everything and records the arrows'
 * resting x, which Update uses to slide them while the item is selected. A click on the bar jumps
 * straight to a step and a click beside it steps by one; Inc and Dec stop at the ends instead of
 * wrapping.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.LowLevel;
using GameLibrary;

namespace HELLYEAH_4_0.GUI
{
    public class ARKGUIGauge : ARKGUIMenuItem
    {
        public CLASS_FNT m_fnt;
        public CLASS_SPR m_sprGauge;
        public CLASS_SPR m_sprGaugeBk;

        /// <summary>
        /// Current step, from 0 to m_steps inclusive. It starts at m_steps, so a new gauge is full.
        /// </summary>
        protected int m_value;
        /// <summary>
        /// Full bar size in pixels. The fill sprite's scale is derived from these and the texture
        /// width.
        /// </summary>
        protected int m_gaugeWidth;
        protected int m_gaugeHeight;
        /// <summary>
        /// Number of steps across the full width, which gives m_steps + 1 possible settings.
        /// </summary>
        public int m_steps;

        private CLASS_SPR m_sprLeftArrow;
        private CLASS_SPR m_sprRightArrow;

        // computing vars for faster update
        private int m_animTimer;
        private int m_leftArrowX;
        private int m_rightArrowX;

        public ARKGUIGauge(string strLabel,
            string resFont, float fontSpacing, float scaleX, float scaleY,
            int gaugeWidth, int gaugeHeight, int steps)
        {
            m_fnt = ARKGUIComponent.NewFontPC(ARKGUIComponent.m_largeMenuFontNumber,
                resFont, fontSpacing);
            m_fnt.m_fntScaleX = scaleX;
            m_fnt.m_fntScaleY = scaleY;
            m_fnt.Ark_FntSetText(strLabel);

            m_gaugeWidth = gaugeWidth;
            m_gaugeHeight = gaugeHeight;
            m_steps = steps;
            m_value = steps;
            m_sprGauge = ARKGUIComponent.NewSpritePC("QUADBLANC");
            m_sprGauge.m_sprRGBA = new Color(255, 255, 255);
            m_sprGauge.m_sprScaleX = gaugeWidth / m_sprGauge.m_texWidth;
            m_sprGauge.m_sprScaleY = (float)gaugeHeight / m_sprGauge.m_texWidth;
            
            // The background is 6 px wider and 3 px taller than the bar, and SetPositionCenterX
            // places it 3 px left of and above the bar.
            m_sprGaugeBk = ARKGUIComponent.NewSpritePC("QUADBLANC");
            m_sprGaugeBk.m_sprRGBA = new Color(0, 0, 0);
            m_sprGaugeBk.m_sprScaleX = (float)(gaugeWidth + 6) / m_sprGauge.m_texWidth;
            m_sprGaugeBk.m_sprScaleY = (float)( gaugeHeight + 3 )/ m_sprGauge.m_texWidth;

            // Sets the fill's horizontal scale from m_value. It runs before the arrows exist,
            // which works because UpdateMenuChoice here touches only m_sprGauge.
            UpdateMenuChoice();

            // arrows
            m_sprLeftArrow = ARKGUIComponent.NewSpritePC("PCONLY/MENUS/FLECHEDEFAULT");
            m_sprRightArrow = ARKGUIComponent.NewSpritePC("PCONLY/MENUS/FLECHEDEFAULT");
            m_sprRightArrow.m_gphFlg |= FLG_GPH.FLIPH;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Disposes and nulls the label font, both arrows and both bar sprites. Only SetZ checks
        /// for null, so the other methods throw if called after this.
        /// </summary>
        public override void Dispose()
        {
            m_fnt.Dispose();
            m_fnt = null;

            m_sprLeftArrow.Dispose();
            m_sprLeftArrow = null;
            m_sprRightArrow.Dispose();
            m_sprRightArrow = null;

            m_sprGauge.Dispose();
            m_sprGauge = null;
            m_sprGaugeBk.Dispose();
            m_sprGaugeBk = null;
        }

        // ----------------------

        public override void SetZ(float newZ)
        {
            if (m_fnt != null)
            {
                m_fnt.m_fntZ = newZ;
            }
            if (m_sprGauge != null)
            {
                m_sprGauge.m_sprZ = newZ;
            }
            if (m_sprGaugeBk != null)
            {
                m_sprGaugeBk.m_sprZ = newZ;
            }
            if (m_sprLeftArrow != null)
            {
                m_sprLeftArrow.m_sprZ = newZ;
            }
            if (m_sprRightArrow != null)
            {
                m_sprRightArrow.m_sprZ = newZ;
            }

        }
        /// <summary>
        /// Places the label centred on centerX with its top at y, then the bar below it with its
        /// left edge at centerX - m_gaugeWidth / 2, then the arrows beyond the bar's ends. Only
        /// gauge.Height is used, so it does not matter that the bar's old position is read here.
        /// </summary>
        public override void SetPositionCenterX(int centerX, int y)
        {
            Rectangle r = m_fnt.GetRectangle();
            Rectangle gauge = new Rectangle(
                (int)(m_sprGauge.m_gphX - m_sprGauge.m_sprOriginX),
                (int)(m_sprGauge.m_gphY - m_sprGauge.m_sprOriginY),
                m_gaugeWidth,
                (int)(m_sprGauge.m_texHeight * m_sprGauge.m_gphScaleY));

            m_fnt.m_fntX = centerX;
            m_fnt.m_fntY = y + r.Height / 2;

            m_sprGauge.m_gphX = centerX - m_gaugeWidth / 2;
            m_sprGauge.m_gphY = y + r.Height + m_gaugeHeight / 2;

            m_sprGaugeBk.m_gphX = m_sprGauge.m_gphX - 3;
            m_sprGaugeBk.m_gphY = m_sprGauge.m_gphY - 3;

            // The left arrow sits one and a half arrow widths left of the bar's left edge, and the
            // right arrow starts half an arrow width past the bar's right edge. With a 16 px arrow
            // and a bar from 300 to 500: left x = 300 - 24 = 276, right x = 500 + 8 = 508.
            m_sprLeftArrow.m_sprX = m_sprGauge.m_gphX
                - m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth*1.5f;
            m_sprLeftArrow.m_sprY = y + r.Height
                + m_gaugeHeight / 2
                + (gauge.Height - m_sprLeftArrow.m_sprScaleY * m_sprLeftArrow.m_texHeight) / 2;
            m_sprRightArrow.m_sprX = m_sprGauge.m_gphX + m_gaugeWidth
                + m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth /2;
            m_sprRightArrow.m_sprY = m_sprLeftArrow.m_sprY;

            m_leftArrowX = (int)m_sprLeftArrow.m_sprX;
            m_rightArrowX = (int)m_sprRightArrow.m_sprX;

            UpdateBoundingBox();
        }
        public override void Draw()
        {
            if (HasControlsChangedPC())
            {
                UpdateBoundingBox();
            }

            m_fnt.Ark_FntDisplayToZSort();

            m_sprGauge.Ark_SprDisplayToZSort();
            m_sprGaugeBk.Ark_SprDisplayToZSort();

            m_sprLeftArrow.Ark_SprDisplayToZSort();
            m_sprRightArrow.Ark_SprDisplayToZSort();
        }

        public override void Update(GameTime gameTime)
        {
            // Counts elapsed time in 10 ms units (ticks are 100 ns), so a selected item's arrows
            // move about one pixel per 10 ms.
            m_animTimer += (int)(gameTime.ElapsedGameTime.Ticks / 100000L);

            int shift = m_animTimer;
            // shift keeps the value read before the reset, so the arrows slide outward by up to one
            // full arrow width, then snap back on the next frame.
            if (shift >= m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth)
            {
                m_animTimer = 0;
            }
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
            // The fill takes the option colour, so selection also recolours the bar; the black
            // background keeps its colour.
            if (bSelected)
            {
                m_fnt.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_LABEL_SELECTED);
                m_sprGauge.m_sprRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_SELECTED);
                m_isSelected = true;
            }
            else
            {
                m_fnt.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_LABEL_NOTSELECTED);
                m_sprGauge.m_sprRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_NOTSELECTED);
                m_isSelected = false;
            }
        }

        /// <summary>
        /// Union of the label, the bar at its full m_gaugeWidth whatever the current value, and an
        /// arrow-width box beside each arrow. The right box keeps the left arrow's Y and Height
        /// from r.
        /// </summary>
        public override void UpdateBoundingBox()
        {
            m_boundingBox = m_fnt.GetRectangle();
            Rectangle gauge = new Rectangle(
                (int)(m_sprGauge.m_gphX - m_sprGauge.m_sprOriginX),
                (int)(m_sprGauge.m_gphY - m_sprGauge.m_sprOriginY),
                m_gaugeWidth,
                (int)(m_sprGauge.m_texHeight * m_sprGauge.m_gphScaleY));

            AddRectangleToBoundingBox(gauge);

            Rectangle r = new Rectangle();
            {
                r.X = (int)m_sprLeftArrow.m_sprX;
                r.Y = (int)m_sprLeftArrow.m_sprY;
                r.Width = (int)(m_sprLeftArrow.m_sprScaleX * m_sprLeftArrow.m_texWidth);
                r.X -= r.Width;
                r.Height = (int)(m_sprLeftArrow.m_sprScaleY * m_sprLeftArrow.m_texHeight);

                AddRectangleToBoundingBox(r);
            }

            {
                r.X = (int)m_sprRightArrow.m_sprX;
                r.Width = (int)(m_sprRightArrow.m_sprScaleX * m_sprRightArrow.m_texWidth);
                r.X += r.Width;

                AddRectangleToBoundingBox(r);
            }
        }

        // --------------
        // Touch
        // --------------
        public override bool HasControlsChangedPC()
        {
            return (m_fnt.m_hasPadChangedPC);
        }

        public override bool HasMenuChoice()
        {
            return (true);
        }

        public override bool OnLButtonPressed(int mouseX, int mouseY)
        {
            // track jauge
            Rectangle r = new Rectangle(
                (int)m_sprGauge.m_sprX,
                (int)m_sprGauge.m_sprY,
                m_gaugeWidth,
                m_gaugeHeight);
            // A click inside the bar rectangle, built from m_sprX and m_sprY, picks a step
            // directly. Values above m_steps are dropped by SetMenuChoice.
            if (mouseX >= r.X && mouseX < (r.X + r.Width)
                && mouseY >= r.Y && mouseY < (r.Y + r.Height))
            {
                float stepWidth = m_gaugeWidth / (float)m_steps;
                // choice = 1 + (mouseX - 10 - r.X) / stepWidth, truncated toward zero by the int
                // cast. With width 200 and 10 steps, stepWidth is 20: a click 55 px in gives 1 + 2
                // = 3, one 5 px in gives 1 + 0 = 1, and one 199 px in gives 1 + 9 = 10.
                int choice = (1 + (int)(((float)((mouseX - 10) - r.X) / stepWidth)));
                
                SetMenuChoice(choice);
                return (true);
            }
            else if (mouseY >= r.Y)
            {
                // Covers clicks below the bar's top but outside the bar. A click from one arrow
                // width left of the right arrow's x rightward steps up; a click left of the left
                // arrow's x plus two widths steps down. Anything in between goes to the base
                // handler.
                if (mouseX >= m_sprRightArrow.m_sprX - m_sprRightArrow.m_texWidth * m_sprRightArrow.m_sprScaleX)
                {
                    IncMenuChoice();
                    return (true);
                }
                else if (mouseX < m_sprLeftArrow.m_sprX + m_sprLeftArrow.m_texWidth * m_sprLeftArrow.m_sprScaleX * 2)
                {
                    DecMenuChoice();
                    return (true);
                }
            }

            return base.OnLButtonPressed(mouseX, mouseY);
        }
        // --------------

        // MENU CHOICE
        public override void SetMenuChoice(int choice)
        {
            // Accepts 0 to m_steps inclusive; any other value is ignored and the gauge is left
            // unchanged.
            if (choice >= 0 && choice <= m_steps)
            {
                m_value = choice;
                UpdateMenuChoice();
            }
        }

        public override void IncMenuChoice()
        {
            // Stops at m_steps. The fill is recomputed even when the value did not move.
            if (m_value < m_steps)
            {
                m_value++;
            }
            UpdateMenuChoice();
        }
        public override void DecMenuChoice()
        {
            if (m_value > 0)
            {
                m_value--;
            }
            UpdateMenuChoice();
        }

        public override int GetMenuChoice()
        {
            return (m_value);
        }

        public override void UpdateMenuChoice()
        {
            // Fill width is value / steps of m_gaugeWidth, turned into a scale by dividing by the
            // texture width. Example: value 3, steps 10, width 200, 8 px texture gives 0.3 * 200 /
            // 8 = 7.5, which draws 60 px.
            m_sprGauge.m_sprScaleX = ((float)m_value / (float)m_steps) * m_gaugeWidth / m_sprGauge.m_texWidth;
        }

    }
}
