/*
 * Shows a label on the left and two value texts in fixed-width columns at the right end of a row
 * m_bigWidth pixels wide, with an optional background sprite behind each value. Layout uses the
 * fixed column sizes from the GetLargest methods rather than the current text size, so the columns
 * stay in place whatever text is shown. The item has no animation and no choice of its own;
 * selection only recolours the texts and forwards to the embedded ARKGUILabel. Backgrounds arrive
 * later through AddBackground, after which this item disposes them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.LowLevel;
using GameLibrary;

namespace HELLYEAH_4_0.GUI
{
    public class ARKGUIInput : ARKGUIMenuItem
    {
        // composants
        public CLASS_FNT m_fnt;
        /// <summary>
        /// Optional: null until AddBackground supplies it, and every use checks for null.
        /// </summary>
        public CLASS_SPR m_background;

        public CLASS_FNT m_fnt2;
        public CLASS_SPR m_background2;

        /// <summary>
        /// Holds its own font and background; this item forwards position, z, selection, drawing
        /// and disposal to it.
        /// </summary>
        public ARKGUILabel m_label;

        /// <summary>
        /// Total row width; both value columns are measured back from x + m_bigWidth.
        /// </summary>
        private int m_bigWidth;

        public ARKGUIInput(string strLabel, string strValue, string strValue2, 
            int bigWidth,
            string resFont, float fontSpacing, float scaleX, float scaleY)
        {
            m_label = new ARKGUILabel(strLabel,
                resFont, fontSpacing, scaleX, scaleY);

            m_bigWidth = bigWidth;

            m_background = null;
            m_fnt = ARKGUIComponent.NewFontPC(
                ARKGUIComponent.m_largeMenuFontNumber, resFont, fontSpacing);
            m_fnt.m_fntScaleX = scaleX;
            m_fnt.m_fntScaleY = scaleY;
            m_fnt.Ark_FntSetText(strValue);
            // Initial colour only; SetSelection replaces it.
            m_fnt.m_fntRGBA = ARKGUIComponent.s_colorFontChoice;

            m_background2 = null;
            m_fnt2 = ARKGUIComponent.NewFontPC(
               ARKGUIComponent.m_largeMenuFontNumber, resFont, fontSpacing);
            m_fnt2.m_fntScaleX = scaleX;
            m_fnt2.m_fntScaleY = scaleY;
            m_fnt2.Ark_FntSetText(strValue2);

            UpdateBoundingBox();
        }

        public override void SetZ(float newZ)
        {
            if (m_fnt != null)
            {
                m_fnt.m_fntZ = newZ;
            }
            if (m_fnt2 != null)
            {
                m_fnt2.m_fntZ = newZ;
            }
            if (m_background != null)
            {
                m_background.m_sprZ = newZ;
            }
            if (m_background2 != null)
            {
                m_background2.m_sprZ = newZ;
            }

            m_label.SetZ(newZ);
        }

        /// <summary>
        /// Changes only the first value's text. It does no relayout and no bounding-box rebuild;
        /// Draw rebuilds the box only when HasControlsChangedPC reports a change.
        /// </summary>
        public void UpdateValues(string strValue)
        {
            m_fnt.Ark_FntSetText(strValue);
        }

        /// <summary>
        /// Disposes the label, both fonts and any backgrounds given through AddBackground, then
        /// nulls them.
        /// </summary>
        public override void Dispose()
        {
            m_label.Dispose();
            m_label = null;

            m_fnt.Dispose();
            m_fnt = null;
            if (m_background != null)
            {
                m_background.Dispose();
                m_background = null;
            }

            m_fnt2.Dispose();
            m_fnt2 = null;
            if (m_background2 != null)
            {
                m_background2.Dispose();
                m_background2 = null;
            }
        }

        // highest width of all language labels - similar for height
        public int GetLargestValueWidth()
        {
            // Fixed column sizes used by SetPosition: the first value column is 200 x 80 and the
            // second is 175 x 75.
            return (200);
        }

        public int GetLargestValueHeight()
        {
            return (80);
        }

        public int GetLargestValue2Width()
        {
            return (175);
        }

        public int GetLargestValue2Height()
        {
            return 75;
        }

        /// <summary>
        /// The second value column takes the rightmost w2 px of the row and the first value column
        /// takes the w px to its left. Each text is centred in its column, and each background is
        /// centred on the same column centre. Example: x 100, m_bigWidth 600 gives m_fnt2 x = 700 -
        /// 87 = 613 and m_fnt x = 700 - 175 - 100 = 425. The label goes at x, centred vertically on
        /// m_fnt2's y.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            int w2 = GetLargestValue2Width();
            int h2 = GetLargestValue2Height();
            m_fnt2.m_fntX = x + m_bigWidth - w2/ 2;
            m_fnt2.m_fntY = y + h2 / 2 + 10;
            if (m_background2 != null)
            {
                m_background2.m_sprX = x + m_bigWidth - (w2 + m_background2.m_sprScaleX * m_background2.m_texWidth) / 2;
                m_background2.m_sprY = y + (h2 - m_background2.m_sprScaleY * m_background2.m_texHeight) / 2;
            }

            int w = GetLargestValueWidth();
            int h = GetLargestValueHeight();
            m_fnt.m_fntX = x + m_bigWidth - w2 - w / 2;
            m_fnt.m_fntY = y + h / 2;
            if (m_background != null)
            {
                m_background.m_sprX = x + m_bigWidth - w2 - (w + m_background.m_sprScaleX * m_background.m_texWidth) / 2;
                m_background.m_sprY = y + (h - m_background.m_sprScaleY * m_background.m_texHeight) / 2;
            }

            m_label.SetPosition(x, (int)m_fnt2.m_fntY - m_label.m_fnt.GetRectangle().Height / 2);
            UpdateBoundingBox();
        }
        /// <summary>
        /// Treats centerX as the middle of the m_bigWidth row.
        /// </summary>
        public override void SetPositionCenterX(int centerX, int y)
        {
            SetPosition(centerX - m_bigWidth / 2, y);
        }

        /// <summary>
        /// Takes the three sprites as this item's own, so they are disposed with it. Only
        /// SetPosition places them, so call it after adding them.
        /// </summary>
        public void AddBackground(CLASS_SPR backgroundLabel, 
            CLASS_SPR backgroundValue, CLASS_SPR backgroundValue2)
        {
            m_label.AddBackground(backgroundLabel);
            m_background = backgroundValue;
            m_background2 = backgroundValue2;
            UpdateBoundingBox();
        }

        public override void Draw()
        {
            if (HasControlsChangedPC())
            {
                UpdateBoundingBox();
            }

            m_label.Draw();

            m_fnt.Ark_FntDisplayToZSort();
            if (m_background != null)
            {
                m_background.Ark_SprDisplayToZSort();
            }

            m_fnt2.Ark_FntDisplayToZSort();
            if (m_background2 != null)
            {
                m_background2.Ark_SprDisplayToZSort();
            }
        }
        public override void Update(GameTime gameTime)
        {
        }

        // selected
        public override void SetSelection(bool bSelected)
        {
            m_label.SetSelection(bSelected);
            if (bSelected)
            {
                m_fnt.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_SELECTED);
                m_fnt2.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_SELECTED);
                m_isSelected = true;
            }
            else
            {
                m_fnt.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_NOTSELECTED);
                m_fnt2.m_fntRGBA = ARKGUIComponent.GetColorEnum(
                    ARKGUIComponent.eARK_GUI_COLOR_SELECTOPT_NOTSELECTED);
                m_isSelected = false;
            }
        }

        /// <summary>
        /// Union of both value texts, any backgrounds and the label's stored m_boundingBox, taken
        /// as the label last computed it.
        /// </summary>
        public override void UpdateBoundingBox()
        {
            m_boundingBox = m_fnt.GetRectangle();

            AddRectangleToBoundingBox(m_fnt2.GetRectangle());

            Rectangle r = new Rectangle();
            if (m_background != null)
            {
                r.X = (int)m_background.m_sprX;
                r.Y = (int)m_background.m_sprY;
                r.Width = (int)(m_background.m_sprScaleX * m_background.m_texWidth);
                r.Height = (int)(m_background.m_sprScaleY * m_background.m_texHeight);

                AddRectangleToBoundingBox(r);
            }

            if (m_background2 != null)
            {
                r.X = (int)m_background2.m_sprX;
                r.Y = (int)m_background2.m_sprY;
                r.Width = (int)(m_background2.m_sprScaleX * m_background2.m_texWidth);
                r.Height = (int)(m_background2.m_sprScaleY * m_background2.m_texHeight);

                AddRectangleToBoundingBox(r);
            }

            AddRectangleToBoundingBox(m_label.m_boundingBox);
        }

        public override bool HasControlsChangedPC()
        {
            // label is variable - can change to another language - need to check also
            return (m_label.HasControlsChangedPC() || m_fnt.m_hasPadChangedPC || m_fnt2.m_hasPadChangedPC);
        }
    }
}
