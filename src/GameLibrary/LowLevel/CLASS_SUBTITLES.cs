/*
 * Shows timed subtitle lines over a video. The constructor loads a subtitle set and builds its
 * font. Process moves through the entries in order as m_subElapsed grows, and Display draws
 * whatever line Process last switched on, positioned and scaled relative to the CLASS_VID. Process
 * only reads m_subElapsed, so the caller must advance it; ReInit rewinds to the first entry and
 * blanks the text.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLibrary.LowLevel
{
    public class CLASS_SUBTITLES
    {
        #region ATTRIBUTES
        private CLASS_VID m_video;
        private STRUCT_SUBTITLES_LOAD m_subSubtitles;
        private CLASS_FNT m_subFont;
        private string m_subStrEmpty = "";

        private float m_subX;
        private float m_subY;
        private float m_subZ;
        private float m_subScaleX;
        private float m_subScaleY;
        private bool m_subTxtOn;
        /// <summary>
        /// Index of the entry being waited on or shown. It only increases, and once it reaches the
        /// entry count, Process does nothing more.
        /// </summary>
        private int m_subCurrent;
        /// <summary>
        /// Public and never advanced by this class. It is compared against each entry's start and
        /// stop times.
        /// </summary>
        public float m_subElapsed;
        #endregion

        #region CONSTRUCTOR
        public CLASS_SUBTITLES(string _fichier, CLASS_VID _video, ContentManager _content, SpriteBatch _spriteBatch)
        {
            m_video = _video;
            m_subSubtitles = _content.Load<SUBTITLES_CONTENT>(_fichier).m_subtitles;
            m_subFont = new CLASS_FNT(m_subSubtitles.m_font, _content, _spriteBatch);
            m_subFont.Ark_FntSetCharSpace(m_subSubtitles.m_charSpace);
            m_subCurrent = 0;
            m_subElapsed = 0.0f;
            m_subX = 0.0f;
            m_subY = 0.0f;
            m_subZ = 0.0f;
            m_subScaleX = 1.0f;
            m_subScaleY = 1.0f;
            m_subTxtOn = false;
        }
        #endregion

        #region PUBLIC METHODS
        public void Dispose()
        {
            if (m_subFont != null)
            {
                m_subFont.Dispose();
                m_subFont = null;
            }
        }

        public void ReInit()
        {
            m_subCurrent = 0;
            m_subElapsed = 0.0f;
            m_subTxtOn = false;
            m_subFont.Ark_FntSetText(m_subStrEmpty);
        }
        #endregion

        #region PRIVATE METHODS
        public void Process(GameTime _gameTime)
        {
            // Each call makes at most one transition: it shows the current entry once its start
            // time is reached, or hides it once its stop time is reached. An entry therefore stays
            // on for at least one call, even when both times have already passed.
            if (m_subCurrent < m_subSubtitles.m_subtitles.Count)
            {
                if (m_subTxtOn)
                {
                    if (m_subElapsed >= m_subSubtitles.m_subtitles[m_subCurrent].m_timingStop)
                    {
                        m_subTxtOn = false;
                        m_subFont.Ark_FntSetText(m_subStrEmpty);
                        ++m_subCurrent;
                    }
                }
                else
                {
                    if (m_subElapsed >= m_subSubtitles.m_subtitles[m_subCurrent].m_timingStart)
                    {
                        m_subTxtOn = true;
                        // The entry's text field is an index into the shared SUBTITLES_TEXTS_DICT
                        // table. Positions add the entry's offset to the set's base, and scales
                        // multiply. Example: base X 100 with offset 20 gives 120, and base scale 2
                        // with relative 0.5 gives 1.
                        m_subFont.Ark_FntSetText(SUBTITLES_TEXTS_DICT.m_subtitlesTexts[(int)m_subSubtitles.m_subtitles[m_subCurrent].m_text]);
                        m_subX = m_subSubtitles.m_posX + m_subSubtitles.m_subtitles[m_subCurrent].m_relX;
                        m_subY = m_subSubtitles.m_posY + m_subSubtitles.m_subtitles[m_subCurrent].m_relY;
                        m_subZ = m_subSubtitles.m_posZ;
                        m_subScaleX = m_subSubtitles.m_scaleX * m_subSubtitles.m_subtitles[m_subCurrent].m_relScaleX;
                        m_subScaleY = m_subSubtitles.m_scaleY * m_subSubtitles.m_subtitles[m_subCurrent].m_relScaleY;
                    }
                }
            }
        }

        public void Display()
        {
            if (m_subTxtOn)
            {
                // Offsets are measured from (vidX - width / 2, vidY - height / 2). Example: with
                // vidX 640 and width 1280, a subtitle X of 100 lands at 100. Depth, scale, camera
                // and shader settings are taken from the video as well.
                m_subFont.m_fntX = m_subX + m_video.m_vidX - (m_video.m_vidWidth / 2.0f);
                m_subFont.m_fntY = m_subY + m_video.m_vidY - (m_video.m_vidHeight / 2.0f);
                m_subFont.m_fntZ = m_subZ + m_video.m_vidZ;
                m_subFont.m_fntScaleX = m_subScaleX * m_video.m_vidScaleX;
                m_subFont.m_fntScaleY = m_subScaleY * m_video.m_vidScaleY;
                m_subFont.m_fntCameraOn = m_video.m_vidCameraOn;
                m_subFont.m_fntShaderType = m_video.m_vidShaderType;
                m_subFont.Ark_FntDisplayToZSort();
            }
        }
        #endregion
    }
}
