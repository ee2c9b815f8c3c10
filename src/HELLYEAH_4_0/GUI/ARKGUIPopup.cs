using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GameLibrary;
using GameLibrary.LowLevel;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace HELLYEAH_4_0.GUI
{
    /// <summary>
    /// ARKGUIPopup : a box to display messages to the user
    /// There can be Soft Keys for validation, or a countdown before automatically calling a callback fonction
    /// </summary>
    public class ARKGUIPopup : IDisposable
    {
        public static ARKGUIPopup DefaultPopup = null;

        /// <summary>
        /// Attach a function to call when the popup closes
        /// </summary>
        /// <param name="_result"></param>
        public delegate void TYPE_POPUP_CALLBACK(int _result);
        TYPE_POPUP_CALLBACK m_closeCallback;

        /// <summary>
        /// True while the popup is displayed
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return m_visible;
            }
        }
        /// <summary>
        /// If WaitForResult returns true, the Result may be set (to GUISoftkeys.KEY_OK for example)
        /// Else the countdown ended, the default choice is OK
        /// </summary>
        public bool WaitForResult
        {
            get
            {
                return m_waitForResult;
            }
        }
        const int DEFAULT_CARTOUCHE_HEIGHT = 70;

        public int Result
        {
            get
            {
                return m_result;
            }
        }
        int m_borderDepth = 40;
        int m_softKeysHeight = 70;
        float m_textScale = 1f;
        float m_softKeysScale = 1f;
        int m_cartoucheHeight = DEFAULT_CARTOUCHE_HEIGHT;

        Rectangle m_boundingBox;

        bool[] m_centerTexts;

        private const char CARRIAGE_RETURN = '\n';

        public static CLASS_FNT m_strCutFnt;

        CLASS_FNT[] m_fntTexts;
        CLASS_FNT m_fntTitle;
        CLASS_SPR m_bgFinal;
        CLASS_SPR m_bgTitleFinal;
        CLASS_SPR m_bgCartoucheFinal;
        CLASS_SPR m_bgCartoucheFinal2;
        CLASS_SPR m_bgCartoucheFinal3;

        ARKGUISoftkeys m_softKeys;

        bool m_firstFrame;

        bool m_visible;
        bool m_waitForResult;

        int m_result;

        long m_countDown;
        int m_countDownIndex;

        int m_cartoucheLargestWidth;
        CLASS_SPR m_fadeBlack;

        /// <summary>
        /// Constructor
        /// </summary>
        public ARKGUIPopup()
        {
            m_countDown = 0;
            m_countDownIndex = -1;
            m_waitForResult = false;
            m_visible = false;

            m_closeCallback = null;

            // Popup box
            m_boundingBox = new Rectangle(0, 0, m_borderDepth, m_borderDepth);

            //Libérée quand on appelle m_bgFinal.Dispose()
            m_bgFinal = ARKGUIComponent.NewCenteredSpritePC("GAME/HUD/POPUP/POP_U_TRUNG");
            // Sprites are placed on the 1280×720 layout that Open also assumes, and 640,360 is its
            // centre.
            m_bgFinal.m_sprX = 640;
            m_bgFinal.m_sprY = 360;

            // Bouton Noir

            //Libérées quand on appelle m_bgCartoucheFinal.Dispose()
            m_bgCartoucheFinal = ARKGUIComponent.NewCenteredSpritePC("GAME/HUD/POPUP/POPUP_CARTOUCHE_NOIR");
            m_bgCartoucheFinal2 = ARKGUIComponent.NewCenteredSpritePC("GAME/HUD/POPUP/POPUP_CARTOUCHE_NOIR");
            m_bgCartoucheFinal3 = ARKGUIComponent.NewCenteredSpritePC("GAME/HUD/POPUP/POPUP_CARTOUCHE_NOIR");

            //Libérée quand on appelle m_bgTitleFinal.Dispose()
            m_bgTitleFinal = ARKGUIComponent.NewCenteredSpritePC("GAME/HUD/POPUP/POPUP_BARRE_ROUGES");
            m_bgTitleFinal.m_sprX = 640;

            m_fadeBlack = ARKGUIComponent.NewCenteredSpritePC("QUADNOIR");
            m_fadeBlack.m_sprX = 640;
            m_fadeBlack.m_sprY = 360;
            // The dim layer is scaled 80 by 45, the 16:9 ratio of that layout, and starts at alpha
            // 0 so nothing is dimmed before Open. Its Z stays 5 because SetZ does not touch it.
            m_fadeBlack.m_sprZ = 5;
            m_fadeBlack.m_sprScaleX = 80;
            m_fadeBlack.m_sprScaleY = 45;
            m_fadeBlack.m_sprRGBA = new Microsoft.Xna.Framework.Color(255, 255, 255, 0);
            m_fadeBlack.AddEffect(new CLASS_EFT_FADE(m_fadeBlack));
            m_fadeBlack.m_gphHoldCategory = HOLD_CATEGORY.LIBRARY;
			// The wrapping font is static and shared by every instance. The first constructor
			// creates it and Dispose never frees it, so StrCut needs an instance to have been
			// built first.
			if (m_strCutFnt == null)
			{
				// Initialisation m_strCutFnt
				m_strCutFnt = ARKGUIComponent.NewFontPC(ARKGUIComponent.DEFAULT_COLOR_ENUM, "TITLE/FONTS/Menu_(arial)", 0);
			}
        }

        /// <summary>
        /// Free all the memory previously allocated
        /// </summary>
        public void Dispose()
        {
            // Dispose drops the callback without calling it. The sprites are made only in the
            // constructor, so the instance cannot be opened again afterwards.
            m_visible = false;
            m_closeCallback = null;

            if (m_fntTexts != null)
            {
                for (int i = 0; i < m_fntTexts.Length; i++)
                {
                    m_fntTexts[i].Dispose();
                    m_fntTexts[i] = null;
                }
                m_fntTexts = null;
            }

            if (m_fntTitle != null)
            {
                m_fntTitle.Dispose();
                m_fntTitle = null;
            }

            m_centerTexts = null;

            if (m_softKeys != null)
            {
                m_softKeys.Dispose();
                m_softKeys = null;
            }

            if (m_bgFinal != null)
            {
                m_bgFinal.Dispose();
                m_bgFinal = null;
            }

            if (m_bgCartoucheFinal != null)
            {
                m_bgCartoucheFinal.Dispose();
                m_bgCartoucheFinal = null;
            }

            if (m_bgCartoucheFinal2 != null)
            {
                m_bgCartoucheFinal2.Dispose();
                m_bgCartoucheFinal2 = null;
            }

            if (m_bgCartoucheFinal3 != null)
            {
                m_bgCartoucheFinal3.Dispose();
                m_bgCartoucheFinal3 = null;
            }

            if (m_bgTitleFinal != null)
            {
                m_bgTitleFinal.Dispose();
                m_bgTitleFinal = null;
            }

            if (m_fadeBlack != null)
            {
                m_fadeBlack.Dispose();
                m_fadeBlack = null;
            }
        }

        /// <summary>
        /// Called at each touch on the popup
        /// </summary>
        /// <returns>The last event of the soft keys, 0 when there are no soft keys</returns>
        public int GetLastUserEvent()
        {
            if (m_softKeys == null)
            {
                return 0;
            }

            return m_softKeys.GetLastUserEvent();
        }

        /// <summary>
        /// Call after GetLastUserEvent, to reset it (the last action done by the user)
        /// </summary>
        public void ResetLastUserEvent()
        {
            if (m_softKeys != null)
            {
                m_softKeys.ResetLastUserEvent();
            }
        }

        /// <summary>
        /// Set the popup and title Z
        /// </summary>
        /// <param name="newZ">Popup Z and Title Z</param>
        public void SetZ(float newZ)
        {
            // This font is shared, so this Z also applies to the wrapping font of every other
            // instance.
            if (m_strCutFnt != null)
            {
                m_strCutFnt.m_fntZ = newZ;
            }
            if (m_fntTexts != null)
            {
                for (int i = 0; i < m_fntTexts.Length; i++)
                {
                    if (m_fntTexts[i] != null)
                    {
                        m_fntTexts[i].m_fntZ = newZ;
                    }
                }
            }

            if (m_fntTitle != null)
            {
                m_fntTitle.m_fntZ = newZ;
            }


            if (m_bgFinal != null)
            {
                m_bgFinal.m_sprZ = newZ;
            }

            if (m_bgTitleFinal != null)
            {
                m_bgTitleFinal.m_sprZ = newZ;
            }

            if (m_bgCartoucheFinal != null)
            {
                m_bgCartoucheFinal.m_sprZ = newZ;
            }

            if (m_bgCartoucheFinal2 != null)
            {
                m_bgCartoucheFinal2.m_sprZ = newZ;
            }

            if (m_bgCartoucheFinal3 != null)
            {
                m_bgCartoucheFinal3.m_sprZ = newZ;
            }

            if (m_softKeys != null)
            {
                m_softKeys.SetZ(newZ);
            }
        }

        /// <summary>
        /// Change the graphic texts and buttons scale
        /// </summary>
        /// <param name="textScale">Text scale, if 0, autoresize the popup window for the text</param>
        /// <param name="softKeysScale">Buttons scale</param>
        public void SetParameters(float textScale, float softKeysScale, int borderDepth, int softkeysHeight)
        {
            // These values take effect on the next Open. A text scale of 0 skips the padding step
            // there.
            m_textScale = textScale;
            m_softKeysScale = softKeysScale;
            m_borderDepth = borderDepth;
            m_softKeysHeight = softkeysHeight;
        }

        /// <summary>
        /// Display a title on the popup, null to remove the title
        /// </summary>
        /// <param name="strTitle">Title of the popup, null to remove the title</param>
        public void SetTitle(string strTitle)
        {
            if (m_fntTitle != null)
            {
                m_fntTitle.Dispose();
                m_fntTitle = null;
            }

            if (strTitle != null)
            {
                // The title has to be set before Open, which reads it to size the box.
                m_fntTitle = ARKGUIComponent.NewFontPC(ARKGUIComponent.DEFAULT_COLOR_ENUM, "GAME/FONTS/DLG_Name_(trashand)", -12);
                m_fntTitle.m_fntX = 640;
                m_fntTitle.m_fntRGBA = new Microsoft.Xna.Framework.Color(255, 255, 0, 255);
                m_fntTitle.Ark_FntSetText(strTitle);
            }
        }


        /// <summary>
        /// The popup height may have changed, the black cartouches on the soft keys are moved to fit the new size
        /// </summary>
        protected void UpdateCartouchesPos()
        {
            if (m_softKeys != null)
            {
                //Set the largest button width to the 3 cartouches
                m_cartoucheLargestWidth = 0;
                // All three cartouches share one width: the widest button plus 20, times 1.38,
                // truncated. A 100 px button gives 120, then 165.
                if (m_softKeys.m_buttonOk != null && m_cartoucheLargestWidth < m_softKeys.m_buttonOk.m_boundingBox.Width)
                    m_cartoucheLargestWidth = m_softKeys.m_buttonOk.m_boundingBox.Width;
                if (m_softKeys.m_buttonCancel != null && m_cartoucheLargestWidth < m_softKeys.m_buttonCancel.m_boundingBox.Width)
                    m_cartoucheLargestWidth = m_softKeys.m_buttonCancel.m_boundingBox.Width;
                if (m_softKeys.m_buttonApply != null && m_cartoucheLargestWidth < m_softKeys.m_buttonApply.m_boundingBox.Width)
                    m_cartoucheLargestWidth = m_softKeys.m_buttonApply.m_boundingBox.Width;

                //Take a margin (arbitrary)
                m_cartoucheLargestWidth += 20;

                //And use the so big cartouche
                m_cartoucheLargestWidth = (int)(1.38f * m_cartoucheLargestWidth);


                //place the black cartouche in order to be centered
                if (m_softKeys.m_buttonOk != null)
                {
                    // With both OK and Cancel, the OK cartouche is placed so its right edge lies
                    // 20 px past the end of the OK text. A lone button gets a cartouche centred on
                    // its text.
                    if(m_softKeys.m_buttonCancel != null)
                        m_bgCartoucheFinal.m_sprX = m_softKeys.m_buttonOk.m_fnt.GetRectangle().X + m_softKeys.m_buttonOk.m_fnt.GetRectangle().Width - m_cartoucheLargestWidth/2+20; //arbitray margin to change the cartouche shape
                    else
                        m_bgCartoucheFinal.m_sprX = m_softKeys.m_buttonOk.m_fnt.GetRectangle().X + m_softKeys.m_buttonOk.m_fnt.GetRectangle().Width / 2;
                    m_bgCartoucheFinal.m_sprY = m_softKeys.m_buttonOk.m_fnt.GetRectangle().Y + m_softKeys.m_buttonOk.m_fnt.GetRectangle().Height / 2;

                    m_bgCartoucheFinal.m_sprScaleX = (float)(m_cartoucheLargestWidth) / m_bgCartoucheFinal.m_texWidth;
                    m_bgCartoucheFinal.m_sprScaleY = (float)m_cartoucheHeight / m_bgCartoucheFinal.m_texHeight;
                }

                if (m_softKeys.m_buttonCancel != null)
                {
                    // With both buttons, the Cancel cartouche's left edge lies 20 px before the
                    // start of the Cancel text.
                    if(m_softKeys.m_buttonOk != null)
                        m_bgCartoucheFinal2.m_sprX = m_softKeys.m_buttonCancel.m_fnt.GetRectangle().X + m_cartoucheLargestWidth/2-20; //arbitray margin to change the cartouche shape
                    else
                        m_bgCartoucheFinal2.m_sprX = m_softKeys.m_buttonCancel.m_fnt.GetRectangle().X + m_softKeys.m_buttonCancel.m_fnt.GetRectangle().Width/2;
                    m_bgCartoucheFinal2.m_sprY = m_softKeys.m_buttonCancel.m_fnt.GetRectangle().Y + m_softKeys.m_buttonCancel.m_fnt.GetRectangle().Height / 2;
                    
                    m_bgCartoucheFinal2.m_sprScaleX = (float)(m_cartoucheLargestWidth) / m_bgCartoucheFinal2.m_texWidth;
                    m_bgCartoucheFinal2.m_sprScaleY = (float)m_cartoucheHeight / m_bgCartoucheFinal2.m_texHeight;
                }

                if (m_softKeys.m_buttonApply != null)
                {
                    m_bgCartoucheFinal3.m_sprX = m_softKeys.m_buttonApply.m_fnt.GetRectangle().X + m_softKeys.m_buttonApply.m_fnt.GetRectangle().Width/2;
                    m_bgCartoucheFinal3.m_sprY = m_softKeys.m_buttonApply.m_fnt.GetRectangle().Y + m_softKeys.m_buttonApply.m_fnt.GetRectangle().Height / 2;
                    m_bgCartoucheFinal3.m_sprScaleX = (float)(m_cartoucheLargestWidth) / m_bgCartoucheFinal3.m_texWidth;
                    m_bgCartoucheFinal3.m_sprScaleY = (float)m_cartoucheHeight / m_bgCartoucheFinal3.m_texHeight;
                }

            }
        }

        /// <summary>
        /// Appel MadPopup
        /// </summary>
        /// <param name="strToCut">Must contain '\n' to cut at window length</param>
        /// <param name="popupWidth">window length</param>
        /// <param name="labelOk">OK Button</param>
        /// <param name="labelCancel">Cancel Button</param>
        /// <param name="labelApply">Apply Button</param>
        /// <param name="countDown">Countdown (in seconds)</param>
        public void Open(string strToCut, int popupWidth, string labelOk, string labelCancel, string labelApply, int countDown)
        {
            Open(strToCut, popupWidth, labelOk, labelCancel, labelApply, countDown, null);
        }

        /// <summary>
        /// Appel MadPopup
        /// </summary>
        /// <param name="strToCut">Must contain '\n' to cut at window length</param>
        /// <param name="popupWidth">window length</param>
        /// <param name="labelOk">OK Button</param>
        /// <param name="labelCancel">Cancel Button</param>
        /// <param name="labelApply">Apply Button</param>
        /// <param name="countDown">Countdown (in seconds)</param>
        /// <param name="_closeCallback">Callback function, when the user answered TYPE_POPUP_CALLBACK(int _result)</param>
        public void Open(string strToCut, int popupWidth, string labelOk, string labelCancel, string labelApply, int countDown, TYPE_POPUP_CALLBACK _closeCallback)
        {
            // In this overload lines are measured at m_textScale, but the array overload draws
            // them at 1.25 times that scale. A line cut just under 400 px can therefore draw close
            // to 500 px wide, and the box follows the drawn width.
            List<string> messageList = StrCut(strToCut, popupWidth, m_textScale);
            string[] messageArray = new string[messageList.Count];
            for (int i = 0; i < messageList.Count; i++)
            {
                messageArray[i] = messageList[i];
            }
            
            Open(messageArray, labelOk, labelCancel, labelApply, countDown, _closeCallback);
        }

        /// <summary>
        /// Appel MadPopup
        /// </summary>
        /// <param name="messageArray">Array of words</param>
        /// <param name="labelOk">OK Button</param>
        /// <param name="labelCancel">Cancel Button</param>
        /// <param name="labelApply">Apply Button</param>
        /// <param name="countDown">Countdown (in seconds)</param>
        public void Open(string[] messageArray, string labelOk, string labelCancel, string labelApply, int countDown)
        {
            Open(messageArray, labelOk, labelCancel, labelApply, countDown, null);
        }

        /// <summary>
        /// Appel MadPopup
        /// </summary>
        /// <param name="messageArray">Array of words</param>
        /// <param name="labelOk">OK Button</param>
        /// <param name="labelCancel">Cancel Button</param>
        /// <param name="labelApply">Apply Button</param>
        /// <param name="countDown">Countdown (in seconds)</param>
        /// <param name="_closeCallback">Callback function, when the user answered TYPE_POPUP_CALLBACK(int _result)</param>
        public void Open(string[] messageArray, string labelOk, string labelCancel, string labelApply, int countDown, TYPE_POPUP_CALLBACK _closeCallback)
        {
            int textWidth;
            int textHeight = 0;
            int width = 0;
            int height = 0;
            int lineCount = messageArray.Length;

            // Seconds become milliseconds. A countDown of 0 or less means no countdown line and no
            // automatic close.
            m_countDown = countDown * 1000;
            if (m_countDown > 0)
            {
                // Decount index
                m_countDownIndex = lineCount;
                // The countdown gets one extra line after the message, e.g. 3 message lines give 4
                // fonts, with the countdown at index 3.
                lineCount++;
            }

            if (m_fntTexts != null)
            {
                for (int i = 0; i < m_fntTexts.Length; i++)
                {
                    m_fntTexts[i].Dispose();
                }
            }
            m_fntTexts = new CLASS_FNT[lineCount];
            m_centerTexts = new bool[lineCount];

            for (int i = 0; i < lineCount; i++)
            {
                m_fntTexts[i] = ARKGUIComponent.NewFontPC(ARKGUIComponent.DEFAULT_COLOR_ENUM, "TITLE/FONTS/Menu_(arial)", 0);
				m_fntTexts[i].m_fntScaleX = m_textScale*1.25f;
				m_fntTexts[i].m_fntScaleY = m_textScale*1.25f;
                // Every slot but the last holds a message line, and the last one holds the
                // countdown only when a countdown runs. The shown value is m_countDown / 1000 + 1,
                // so a countDown of 3 opens on "4" and drops to "3" once the first frame's time is
                // subtracted.
                if (m_countDown <= 0 || (i < lineCount - 1))
                {
                    m_fntTexts[i].Ark_FntSetText(messageArray[i]);
                    m_centerTexts[i] = true;
                }
                else
                {
                    // Decount
                    m_fntTexts[m_countDownIndex].Ark_FntSetText((m_countDown / 1000 + 1).ToString());
                    m_centerTexts[i] = true;
                }

                if (i == 0)
                {
                    // Only the first line's height is measured, and every line, the countdown
                    // included, is given that same height.
                    textHeight = m_fntTexts[0].GetRectangle().Height;
                }
                textWidth = m_fntTexts[i].GetRectangle().Width;
                height += textHeight;

                if (width < textWidth)
                {
                    width = textWidth;
                }
            }

            // The box is the widest line plus one border on each side, centred on a 1280×720
            // layout. A border of 40 and a widest line of 500 give a width of 580 and X = (1280 −
            // 580) / 2 = 350.
            m_boundingBox.Width = 2 * m_borderDepth + width;
            m_boundingBox.Height = 2 * m_borderDepth + height;
            m_boundingBox.X = (ARKGUIComponent.m_physGameWidth - m_boundingBox.Width) / 2;
            m_boundingBox.Y = (ARKGUIComponent.m_physGameHeight - m_boundingBox.Height) / 2;

            // This is taken before the soft-key band is added, so the keys are centred in the band
            // just below the text.
            int heightWithTextOnly = m_boundingBox.Height;

            if (m_softKeys != null)
            {
                m_softKeys.Dispose();
                m_softKeys = null;
            }

            // Soft keys exist only when an OK or Cancel label is given, and an Apply label alone
            // shows no buttons. With no buttons and a countDown of 0 or less, only an outside call
            // to Close hides the popup.
            if (labelOk != null || labelCancel != null)
            {
                m_waitForResult = true;

                m_softKeys = new ARKGUISoftkeys(m_boundingBox.X + m_borderDepth, m_boundingBox.Width - m_borderDepth * 2);

                m_softKeys.SetScale(m_softKeysScale);

                if (labelCancel != null)
                {
                    if (labelApply != null)
                    {
                        if (labelOk != null)
                        {
                            m_softKeys.InitOkCancelApply(labelOk + " [A]", null, "[B] " + labelCancel, null, "[X] " + labelApply, null, "TITLE/FONTS/Menu_(arial)");
                        }
                        else
                        {
                            m_softKeys.InitApplyCancel("[B] " + labelCancel, null, "[X] " + labelApply, null, "TITLE/FONTS/Menu_(arial)");
                        }
                    }
                    else
                    {
                        m_softKeys.InitOkCancel(labelOk + " [A]", null, "[B] " + labelCancel, null, "TITLE/FONTS/Menu_(arial)");
                    }
                }
                else
                {
                    m_softKeys.InitOk("[A] " + labelOk, null, "TITLE/FONTS/Menu_(arial)");
                }

                m_boundingBox.Height += m_softKeysHeight;

                //Center horizontaly
                m_boundingBox.X = (ARKGUIComponent.m_physGameWidth - m_boundingBox.Width) / 2;
                // The box is recentred because its height just grew by m_softKeysHeight.
                m_boundingBox.Y = (ARKGUIComponent.m_physGameHeight - m_boundingBox.Height) / 2;

                //Pour que les SoftKeys soit sur 2 lignes quand il y a beaucoups de texte
                m_softKeys.SetCenterY(m_boundingBox.Y + heightWithTextOnly + m_softKeysHeight / 2);

                m_softKeys.ForbidShiftYPC();
            }
            else
            {
                m_waitForResult = false;
            }

            // Lines stack down from the top border, each textHeight tall, with the font Y at the
            // middle of the line.
            int currentY = m_borderDepth + m_boundingBox.Y;
            for (int i = 0; i < lineCount; i++)
            {
                SetCenterText(i, m_centerTexts[i]);
                m_fntTexts[i].m_fntY = currentY + textHeight / 2;
                currentY += textHeight;
            }

            m_visible = true;
            m_firstFrame = true;

            // Button font sizes are refreshed here so that the rectangles UpdateCartouchesPos
            // reads below match their labels.
            if (m_softKeys != null)
            {
                if (m_softKeys.m_buttonOk != null)
                    m_softKeys.m_buttonOk.m_fnt.Ark_FntUpdateSize();
                if (m_softKeys.m_buttonCancel != null)
                    m_softKeys.m_buttonCancel.m_fnt.Ark_FntUpdateSize();
                if (m_softKeys.m_buttonApply != null)
                    m_softKeys.m_buttonApply.m_fnt.Ark_FntUpdateSize();
            }

            if (m_fntTitle != null)
            {
                // With a title, the box grows by the bar height and moves down by half of it, and
                // the text and keys move down by the same half, so the whole popup stays centred
                // with the bar on top.
                int titleHeight = (int)(m_bgTitleFinal.m_sprScaleY * m_bgTitleFinal.m_texHeight);
                m_boundingBox.Height += titleHeight;
                m_boundingBox.Y += titleHeight / 2;

                for (int i = 0; i < lineCount; i++)
                {
                    m_fntTexts[i].m_fntY += titleHeight / 2;
                }
                if (m_softKeys != null)
                {
                    m_softKeys.AddYValue(titleHeight / 2);
                }

                // The bar's centre sits half its height above the box top, so its lower edge meets
                // the box.
                m_bgTitleFinal.m_sprY = m_boundingBox.Y - m_bgTitleFinal.m_texHeight * m_bgTitleFinal.m_sprScaleY / 2;

                m_fntTitle.m_fntScaleX = m_textScale * 0.9f;
                m_fntTitle.m_fntScaleY = m_textScale * 0.9f;
                m_fntTitle.m_fntY = m_bgTitleFinal.m_sprY + 5;

                if (m_boundingBox.Width < m_fntTitle.GetRectangle().Width)
                {
                    //le titre est plus long
                    m_boundingBox.X = m_fntTitle.GetRectangle().X;
                    // If the title is wider than the box, the box takes the title's rectangle and
                    // the background widens to fit it.
                    m_boundingBox.Width = m_fntTitle.GetRectangle().Width;
                }
            }

            // The 610–1200 clamp applies only to the background sprite; m_boundingBox keeps its
            // computed width.
            int newPopupWidth = m_boundingBox.Width;
            if (newPopupWidth < 610)
            {
                //le popup doit être large même s'il y a peu de texte
                newPopupWidth = 610;
            }
            else if (newPopupWidth > 1200)
            {
                //sinon le popup ne rentre pas dans l'écran
                newPopupWidth = 1200;
            }
			
            // These scales are overwritten below whenever m_textScale is not 0.
            m_bgFinal.m_sprScaleX = (float)(newPopupWidth) / m_bgFinal.m_texWidth;
            m_bgFinal.m_sprScaleY = (float)(m_boundingBox.Height) / m_bgFinal.m_texHeight;


            if (m_textScale != 0)
            {
                // The padding grows with the box height. For a box 610 wide and 300 tall the
                // padding is 2, so the background becomes 610 + 72 = 682 wide and 300 + 102 = 402
                // tall.
                float newBorderDepth = m_boundingBox.Height / 150f;
                m_bgFinal.m_sprScaleX = (newPopupWidth + 36 * newBorderDepth) / m_bgFinal.m_texWidth;
                m_bgFinal.m_sprScaleY = (m_boundingBox.Height + 51 * newBorderDepth) / m_bgFinal.m_texHeight;

                if (m_softKeys != null)
                {
                    // The soft-key span is rebuilt from the padded background. For 682 px, a
                    // border of 40 and a padding of 2, it starts at 640 − 341 + 40 + 20 = 359 and
                    // is 682 − 80 − 40 = 562 wide.
                    int popupPixelWidth = (int)(m_bgFinal.m_texWidth * m_bgFinal.m_sprScaleX);

                    //maj les limites horizontales des softkeys avec les nouvelles coordonnées du popup
                    m_softKeys.SetNewXCoordinates((int)(m_bgFinal.m_sprX - popupPixelWidth / 2 + m_borderDepth + newBorderDepth * 10), (int)(popupPixelWidth - m_borderDepth * 2 - newBorderDepth * 10 * 2));
                }
            }

            // On calcule ou doivent etre afficher les cartouches noirs en fonction de la position des boutons et de leur largeur
            UpdateCartouchesPos();

            m_closeCallback = _closeCallback;

            ((CLASS_EFT_FADE)m_fadeBlack.GetEffect(EFFECT_TYPE.FADE)).SetFadeIn(20, 0, 175);
            // The dim fades in from alpha 0, and Update ignores input until the fade has ended.
            m_fadeBlack.StartEffect(GameLibrary.LowLevel.EFFECT_TYPE.FADE);
        }

        /// <summary>
        /// Center or left align the text
        /// </summary>
        /// <param name="index">The index of the text</param>
        /// <param name="center">True to center the text</param>
        public void SetCenterText(int index, bool center)
        {
            // index must be below the line count of the last Open, countdown line included.
            m_centerTexts[index] = center;
            if (center)
            {
                // The two m_borderDepth terms cancel, so a centred line sits on the box's midline.
                // Font X is the text's centre, which is why left alignment adds half the width.
                m_fntTexts[index].m_fntX = m_borderDepth + m_boundingBox.X + m_boundingBox.Width / 2 - m_borderDepth;
                return;
            }

            m_fntTexts[index].m_fntX = m_borderDepth + m_boundingBox.X + m_fntTexts[index].GetRectangle().Width / 2;
        }

        /// <summary>
        /// Close the popup and call the callback function
        /// </summary>
        public void Close(int result)
        {
            // Close also drops the title, so SetTitle has to be called again before each Open that
            // should show one.
            m_cartoucheHeight = DEFAULT_CARTOUCHE_HEIGHT;
            if (m_fntTitle != null)
            {
                m_fntTitle.Dispose();
                m_fntTitle = null;
            }
            m_result = result;
            m_visible = false;
            // The dim fades out here, so it also does after a Close called from outside, and a
            // callback's Open can start the next fade-in over it.
            ((CLASS_EFT_FADE)m_fadeBlack.GetEffect(EFFECT_TYPE.FADE)).SetFadeOut(20, 0);
            m_fadeBlack.StartEffect(GameLibrary.LowLevel.EFFECT_TYPE.FADE);
            // The callback runs after m_result is set and m_visible is cleared, so inside it
            // Result already holds the choice and IsVisible is false. It is cleared before it
            // runs, so it fires at most once per Open, and one that opens the popup again keeps
            // the callback of that new Open.
            if (m_closeCallback != null)
            {
                TYPE_POPUP_CALLBACK closeCallback = m_closeCallback;
                m_closeCallback = null;
                closeCallback(m_result);
            }
        }

        /// <summary>
        /// Add Popup graphics in the zsort list
        /// </summary>
        public void Draw()
        {
            if (!IsVisible)
            {
                // After Close, the dim layer keeps being drawn while its alpha is above zero, so
                // the fade-out started by Close stays visible.
                if (m_fadeBlack.m_sprRGBA.A > 0)
                {
                    m_fadeBlack.Ark_SprDisplayToZSort();
                }
                return;
            }

            m_fadeBlack.Ark_SprDisplayToZSort();

            if (m_fntTitle != null)
            {
                m_fntTitle.Ark_FntDisplayToZSort();
                m_bgTitleFinal.Ark_SprDisplayToZSort();
            }

            if (m_fntTexts != null)
            {
                for (int i = 0; i < m_fntTexts.Length; i++)
                {
                    m_fntTexts[i].Ark_FntDisplayToZSort();
                }
            }

            // Open sets WaitForResult to true only when it also creates m_softKeys.
            if (WaitForResult)
            {
                m_softKeys.Draw();
                // Positions are recomputed on every drawn frame, after the soft keys draw, so the
                // cartouches follow the button rectangles as they currently are.
                UpdateCartouchesPos();
                if (m_softKeys.m_buttonOk != null)
                    m_bgCartoucheFinal.Ark_SprDisplayToZSort();
                if (m_softKeys.m_buttonCancel != null)
                    m_bgCartoucheFinal2.Ark_SprDisplayToZSort();
                if (m_softKeys.m_buttonApply != null)
                    m_bgCartoucheFinal3.Ark_SprDisplayToZSort();
            }

            m_bgFinal.Ark_SprDisplayToZSort();
        }

        /// <summary>
        /// Update the popup
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns>Return true when the event has been used, so it will no be analysed twice</returns>
        public bool Update(GameTime gameTime)
        {
            if (!IsVisible)
            {
                return true;
            }
            // While the dimming fade is still running, both input and the countdown are frozen, so
            // a countdown starts ticking only once the fade-in has ended.
            if (m_fadeBlack.GetEffect(EFFECT_TYPE.FADE).EffectOn)
            {
                return false;
            }

            if (m_countDown > 0)
            {
                // Milliseconds is only the 0–999 part of the elapsed TimeSpan, not its total.
                m_countDown -= gameTime.ElapsedGameTime.Milliseconds;
                if (m_countDown <= 0)
                {
                    m_countDown = 0;
                    // The countdown always closes with result 1.
                    Close(1);
                    return true;
                }
                else
                {
                    // The text width changes with the digits, so the line is recentred after each
                    // update.
                    m_fntTexts[m_countDownIndex].Ark_FntSetText((m_countDown / 1000 + 1).ToString());

                    // Center the decount value
                    SetCenterText(m_countDownIndex, true);
                }
            }

            if (!WaitForResult)
            {
                return false;
            }

            //Au premier frame, le gamepad joue sa malice (GamePad A pressé), il faut l'ignorer.
            if (m_firstFrame)
            {
                CLASS_GAMEPAD.m_gpad.Update(gameTime);
                m_firstFrame = false;
            }

            m_result = m_softKeys.ManageInputs();
            // m_result takes whatever ManageInputs returns on every frame, so Result holds the
            // last poll while the popup is open. Only 0, 1 and 2 close it; any other value keeps
            // it open and lets the soft keys update.
            if (m_result == 0 || m_result == 1 || m_result == 2)
            {
                Close(m_result);
                return true;
            }

            m_softKeys.Update(gameTime);
            return false;
        }

        /// <summary>
        /// Cut the str into lines frendly with the specified length
        /// </summary>
        /// <param name="str"></param>
        /// <param name="scr_width">Maximum window width</param>
        /// <returns>The message is seperated into lines</returns>
        public static List<string> StrCut(string str, int scr_width, float scale)
        {
            //Result
            List<string> result = new List<string>();
            int nb_lines = 0;

            char c;
            int x;
            int str_width = 0;
            int str_lastWord_width;

            bool isWellCut = false;

            string str_lastWord = null;
            StringBuilder str_word = new StringBuilder();
            StringBuilder str_line = new StringBuilder();

            // StrCut leaves the shared font at this scale.
            m_strCutFnt.m_fntScaleX = m_strCutFnt.m_fntScaleY = scale;

            int spaceWidth = 0;
            if (!isWellCut)
            {
                // The space width is measured once per call at this scale and counted in every fit
                // test, even for the first word of a line.
                m_strCutFnt.Ark_FntSetText(" ");
                spaceWidth = m_strCutFnt.GetRectangle().Width;
            }

            bool endOfString;

            // An empty string gives an empty list, and a null string throws.
            for (x = 0; x < str.Length; ++x)
            {
                endOfString = x == str.Length - 1;
                c = str[x];
                //Space word cutter or CarriageReturn or end of string
                if (c == ' ' || c == CARRIAGE_RETURN || endOfString)
                {
                    // Only a space or '\n' ends a word. The last character of the string is kept
                    // when it is neither.
                    switch (c)
                    {
                        case '\n':
                            break;
                        case ' ':
                            break;
                        default:
                            // if it is the last char of the string
                            if (endOfString)
                                str_word.Append(c);
                            break;
                    }

                    // Measure the width of the item that is cutted
                    str_lastWord = str_word.ToString();
                    m_strCutFnt.Ark_FntSetText(str_lastWord);
                    str_lastWord_width = m_strCutFnt.GetRectangle().Width;

                    m_strCutFnt.Ark_FntSetText(str_line.ToString());
                    str_width = m_strCutFnt.GetRectangle().Width;

                    //Check lenght of current line and the item cutted, if more, create a new line
                    if (str_width + spaceWidth + str_lastWord_width >= scr_width)
                    {
                        // With a limit of 100, a space of 5, a line of 60 and a word of 40: 60 + 5
                        // + 40 = 105 ≥ 100, so the word starts a new line. A word wider than the
                        // limit is never split and gets a line of its own.
                        if (str_line.Length > 0)
                        {
                            result.Add(str_line.ToString());
                            nb_lines++;
                            str_line.Length = 0;
                        }

                        str_line.Append(str_lastWord);
                    }
                    else
                    {
                        if (!isWellCut && str_line.Length > 0)
                        {
                            str_line.Append(' ');
                        }

                        str_line.Append(str_lastWord);
                    }

                    // Si le caractere qui vient d'être testé est un saut de ligne : on l'ajoute toujours à part
                    if (c == CARRIAGE_RETURN)
                    {
                        // A '\n' closes the line after its word is placed, so two in a row give an
                        // empty line.
                        result.Add(str_line.ToString());
                        nb_lines++;
                        str_line.Length = 0;
                    }

                    // Reinitialisation du tampon
                    str_word.Length = 0;
                }
                else
                {
                    //add the char to the item
                    str_word.Append(c);
                }
            }

            // S'il reste du texte... on rajoute une ligne
            if (str_line.Length > 0)
            {
                result.Add(str_line.ToString());
                nb_lines++;
                str_line.Length = 0;
            }

            return result;
        }

    }
}
