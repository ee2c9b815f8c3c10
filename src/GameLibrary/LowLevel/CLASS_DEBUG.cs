/*
 * Keeps a static timing overlay of up to 30 rows, each showing a label, whole milliseconds, a
 * finer remainder and two optional numbers. Ark_DebInit must run first; until it does, every Add
 * and Display call returns at once. Each Ark_DebAddStopWatch call times the interval since the
 * previous call or since Ark_DebReInitStopWatch, writes it into the next row, then restarts the
 * shared stopwatch. Ark_DebAddTotal sums a run of rows into a new row, and Ark_DebDisplay draws
 * the filled rows. Ark_DebReInitIdxText must be called between frames, or the row index stays at
 * its limit and later adds are dropped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;

namespace GameLibrary.LowLevel
{
    public static class CLASS_DEBUG
    {
		//--------------------------------------------------------------
		// ATTRIBUTES                                                   |
		//--------------------------------------------------------------
		private const int m_DEB_MAX_ENTRE = 30;

        /// <summary>
        /// Label per row; it stays null for rows added without text, and Display then leaves that
        /// row's label font unchanged.
        /// </summary>
        private static string[] m_DebText = new string[m_DEB_MAX_ENTRE];
        /// <summary>
        /// The five font arrays are the columns of each row; Ark_DebInit places them at x = 100
        /// (label), 280 (milliseconds), 360 (value), 400 and 500 (the two extra numbers).
        /// </summary>
        static public CLASS_FNT[] m_DebFont = new CLASS_FNT[m_DEB_MAX_ENTRE];
        static public CLASS_FNT[] m_DebFontMs = new CLASS_FNT[m_DEB_MAX_ENTRE];
        static public CLASS_FNT[] m_DebFontTxt = new CLASS_FNT[m_DEB_MAX_ENTRE];
        static public CLASS_FNT[] m_DebFontNum1 = new CLASS_FNT[m_DEB_MAX_ENTRE];
        static public CLASS_FNT[] m_DebFontNum2 = new CLASS_FNT[m_DEB_MAX_ENTRE];
        /// <summary>
        /// Rows added with text store here the part below one millisecond, in 10 µs steps from 0 to
        /// 99; the overload without text stores whole milliseconds here instead.
        /// </summary>
        static public int[] m_DebValue = new int[m_DEB_MAX_ENTRE];
        static public int[,] m_DebValueMoy = new int[20, m_DEB_MAX_ENTRE];
        /// <summary>
        /// Whole milliseconds per row, capped at 999999; Ark_DebAddTotal also stores its sums here.
        /// </summary>
        static public int[] m_DebValueMs = new int[m_DEB_MAX_ENTRE];

        static Stopwatch m_stopWatch = new Stopwatch();
        static char[] TimeString = new char[10];
        static char[] TimeString2 = new char[10];

        private static GraphicsDevice m_debGraphicsDevice;

        private static ContentManager m_debContent;

        private static TimeSpan m_ts;
        /// <summary>
        /// Next free row; rows 0 to m_DebCurIdxText - 1 are the ones Display draws.
        /// </summary>
        private static int m_DebCurIdxText;
        private static int m_DebMoyCounter = 0;
        private static int m_DebFreqUpdate;

        /// <summary>
        /// Stays 0 until Ark_DebInit runs, and while it is 0 every Add and Display call returns
        /// without effect.
        /// </summary>
        static int m_DebInit = 0;

        //--------------------------------------------------------------
        // INTERFACE                                                    |
        //--------------------------------------------------------------
        public static void Ark_DebInit(CLASS_FNT _fnt)
        {
            for (int i = 0; i < m_DEB_MAX_ENTRE; i++)
            {
                //--- text ---
                m_DebFont[i] = new CLASS_FNT(_fnt);
                m_DebFont[i].m_fntX = 360;
                // Rows sit 30 pixels apart starting at y = 20, so row 29, the last, lands at y =
                // 890.
                m_DebFont[i].m_fntY = 20 + ((float)i * 30);
                m_DebFont[i].m_fntZ = 2;
                m_DebFont[i].m_fntShaderGlobalOn = false;
                m_DebFont[i].m_fntCameraOn = false;
                m_DebFont[i].m_fntRGBAHexa = 0xFF0080FF;      // ABGR

                //----
                m_DebFontMs[i] = new CLASS_FNT(_fnt);
                m_DebFontMs[i].m_fntX = 280;
                m_DebFontMs[i].m_fntY = 20 + ((float)i * 30);
                m_DebFontMs[i].m_fntZ = 2;
                m_DebFontMs[i].m_fntShaderGlobalOn = false;
                m_DebFontMs[i].m_fntCameraOn = false;
                m_DebFontMs[i].m_fntRGBAHexa = 0xFF0000FF;      // ABGR

                //----
                m_DebFontTxt[i] = new CLASS_FNT(_fnt);
                m_DebFontTxt[i].m_fntX = 100;
                m_DebFontTxt[i].m_fntY = 20 + ((float)i * 30);
                m_DebFontTxt[i].m_fntZ = 2;
                m_DebFontTxt[i].m_fntShaderGlobalOn = false;
                m_DebFontTxt[i].m_fntCameraOn = false;
                m_DebFontTxt[i].m_fntRGBAHexa = 0xFF8080FF;      // ABGR

                //----
                m_DebFontNum1[i] = new CLASS_FNT(_fnt);
                m_DebFontNum1[i].m_fntX = 400;
                m_DebFontNum1[i].m_fntY = 20 + ((float)i * 30);
                m_DebFontNum1[i].m_fntZ = 2;
                m_DebFontNum1[i].m_fntShaderGlobalOn = false;
                m_DebFontNum1[i].m_fntCameraOn = false;
                m_DebFontNum1[i].m_fntRGBAHexa = 0xFF00FFFF;      // ABGR

                //----
                m_DebFontNum2[i] = new CLASS_FNT(_fnt);
                m_DebFontNum2[i].m_fntX = 500;
                m_DebFontNum2[i].m_fntY = 20 + ((float)i * 30);
                m_DebFontNum2[i].m_fntZ = 2;
                m_DebFontNum2[i].m_fntShaderGlobalOn = false;
                m_DebFontNum2[i].m_fntCameraOn = false;
                m_DebFontNum2[i].m_fntRGBAHexa = 0xFF00FFFF;      // ABGR

                m_DebValue[i] = 0;
                m_DebValueMs[i] = 0;
            }

            // Set only after every row's fonts exist, since the Add and Display methods index
            // these arrays once the flag is 1.
            m_DebInit = 1;

            m_DebFreqUpdate = 0;
            m_DebCurIdxText = 0;
        }
		//------------------------------------------------------------------------------
		// interface : CLASS_DEBUG_ReInitStopWatch
		//
		//------------------------------------------------------------------------------
		public static void Ark_DebReInitStopWatch()
        {
            // Reset then Start makes the next Add call measure from this moment.
            m_stopWatch.Reset();
             m_stopWatch.Start();
        }

		//------------------------------------------------------------------------------
		// interface : CLASS_DEBUG_ReInitIdxText
		//
		//------------------------------------------------------------------------------
		public static void Ark_DebReInitIdxText()
        {
            // Rows refill from the top after this; without it the index stays at its limit and
            // later Add calls add nothing.
            m_DebCurIdxText = 0;
        }

		//------------------------------------------------------------------------------
		// interface : CLASS_DEBUG_ReInitFreq
		//
		//------------------------------------------------------------------------------
		public static void Ark_DebReInitFreq()
        {
            m_DebFreqUpdate = 0;
        }

        //------------------------------------------------------------------------------
        // interface : CLASS_DEBUG_AddStopWatch
        //
        //------------------------------------------------------------------------------
        public static void Ark_DebAddStopWatch()
        {
            if (m_DebInit == 0)
            {
                return;
            }
            // Stopping before reading Elapsed gives one fixed value for both uses below.
            m_stopWatch.Stop();
            m_ts = m_stopWatch.Elapsed;

            if (m_DebCurIdxText < m_DEB_MAX_ENTRE)
            {
                // Milliseconds are rebuilt from the Minutes, Seconds and Milliseconds parts, so
                // whole hours are not counted.
                CLASS_TOOLS.Ark_ToolsToCharArray(m_ts.Minutes * 60000 + m_ts.Seconds * 1000 + m_ts.Milliseconds, TimeString);
                m_DebFont[m_DebCurIdxText].Ark_FntSetText(TimeString);
                m_DebValue[m_DebCurIdxText] = m_ts.Minutes * 60000 + m_ts.Seconds * 1000 + m_ts.Milliseconds;

                m_DebCurIdxText++;
            }
            // The stopwatch restarts even when no row was free, so the next interval still begins
            // here.
            m_stopWatch.Reset();
            m_stopWatch.Start();
        }

		//------------------------------------------------------------------------------
		// interface : CLASS_DEBUG_AddStopWatch
		//
		//------------------------------------------------------------------------------
		public static void Ark_DebAddStopWatch( string _txt)
        {
            if (m_DebInit == 0)
            {
                return;
            }
            m_stopWatch.Stop();
            m_ts = m_stopWatch.Elapsed;

            // This overload stops at index 28, so index 29 stays free for a row written by
            // Ark_DebAddTotal, whose limit is 30.
            if (m_DebCurIdxText < 29)
            {
                int _tmpNumberMS = m_ts.Minutes * 60000 + m_ts.Seconds * 1000 + m_ts.Milliseconds;
                long _tmpNumberTicks = m_ts.Ticks;
                // Ticks are 100 ns, so dividing by 100 counts 10 µs steps, and subtracting ms *
                // 100 leaves the part below a millisecond; 1.2345 ms is 12345 ticks, which gives
                // 123 steps and 123 - 100 = 23.
                _tmpNumberTicks = _tmpNumberTicks / 100;
                _tmpNumberTicks = _tmpNumberTicks - (_tmpNumberMS * 100);
                m_DebValueMs[m_DebCurIdxText] = _tmpNumberMS;

                m_DebValue[m_DebCurIdxText] = (int)_tmpNumberTicks;
                // The remainder exceeds 99 when the interval passes an hour, because the
                // millisecond count leaves out hours; both values are capped here.
                if (m_DebValue[m_DebCurIdxText] > 99) m_DebValue[m_DebCurIdxText] = 99;
                if (m_DebValueMs[m_DebCurIdxText] > 999999) m_DebValueMs[m_DebCurIdxText] = 999999;
                m_DebText[m_DebCurIdxText] = _txt;

                m_DebCurIdxText++;
            }
            m_stopWatch.Reset();
            m_stopWatch.Start();
        }
		//------------------------------------------------------------------------------
		// interface : CLASS_DEBUG_AddStopWatch
		//
		//------------------------------------------------------------------------------
		public static void Ark_DebAddStopWatch( string _txt, int _num1, int _num2)
        {
            if (m_DebInit == 0)
            {
                return;
            }

            // When the call adds a row, index - 1 is that row; when the rows are full it adds none,
            // and the numbers are dropped with the time.
            int idx = m_DebCurIdxText;
            Ark_DebAddStopWatch(_txt);
            if (m_DebCurIdxText == idx)
            {
                return;
            }

            // The numbers go straight into this row's extra fonts and are not stored, so Display
            // only redraws whatever text these fonts last received.
            CLASS_TOOLS.Ark_ToolsToCharArray(_num1, TimeString);
            m_DebFontNum1[m_DebCurIdxText - 1].Ark_FntSetText(TimeString);

            CLASS_TOOLS.Ark_ToolsToCharArray(_num2, TimeString);
            m_DebFontNum2[m_DebCurIdxText - 1].Ark_FntSetText(TimeString);
        }
		//------------------------------------------------------------------------------
		// interface : CLASS_DEBUG_AddTotal
		//
		//------------------------------------------------------------------------------
		public static void Ark_DebAddTotal( string _txt, int _startCalc)
        {
            int i, total;
            // This local buffer hides the static TimeString of the same name.
            char[] TimeString = new char[20];

            if (m_DebInit == 0)
            {
                return;
            }
            total = 0;
            if (m_DebCurIdxText < m_DEB_MAX_ENTRE)
            {
                // Sums milliseconds from row _startCalc up to the last filled row; with rows of 3,
                // 5 and 2 ms and _startCalc 1 the new row gets 7, and a start at or past the
                // current index gives 0.
                for (i = _startCalc; i < m_DebCurIdxText; i++)
                {
                    total += m_DebValueMs[i];
                }
                m_DebValueMs[m_DebCurIdxText] = total;
                CLASS_TOOLS.Ark_ToolsToCharArray(total, TimeString);

                // Display sets this font's text again from m_DebValueMs, so this text only holds
                // until the next draw.
                m_DebFontMs[m_DebCurIdxText].Ark_FntSetText(TimeString);

                m_DebText[m_DebCurIdxText] = _txt;
                m_DebCurIdxText++;
            }
        }

        //------------------------------------------------------------------------------
        // interface : CLASS_DEBUG_Display
        //
        //------------------------------------------------------------------------------
        public static void Ark_DebDisplay(GameTime _gameTime)
        {
            if (m_DebInit == 0)
            {
                return;
            }

            CLASS_GPH.m_gphSpriteBatch.Begin();
            CLASS_GPH.m_gphDspFirst = false;    // les textes s'affichent dans ce Begin
            // Only rows added since the last Ark_DebReInitIdxText are drawn.
            for (int i = 0; i < m_DebCurIdxText; i++)
            {
                //---
                CLASS_TOOLS.Ark_ToolsToCharArray(m_DebValueMs[i], TimeString);
                m_DebFontMs[i].Ark_FntSetText(TimeString);
                //---
                CLASS_TOOLS.Ark_ToolsToCharArray(m_DebValue[i], TimeString2);
                m_DebFont[i].Ark_FntSetText(TimeString2);
                if (m_DebText[i] != null)
                {
                    m_DebFontTxt[i].Ark_FntSetText(m_DebText[i]);
                }

                m_DebFont[i].Ark_FntDisplay(_gameTime);
                m_DebFontMs[i].Ark_FntDisplay(_gameTime); 
                m_DebFontTxt[i].Ark_FntDisplay(_gameTime);
                if (m_DebFontNum1[i] != null)
                {
                    m_DebFontNum1[i].Ark_FntDisplay(_gameTime); 
                }
                if (m_DebFontNum2[i] != null)
                {
                    m_DebFontNum2[i].Ark_FntDisplay(_gameTime); 
                }
            }
            CLASS_GPH.m_gphSpriteBatch.End();
            m_DebFreqUpdate++;
            m_DebMoyCounter++;
            // m_DebMoyCounter cycles from 0 to 10, while m_DebFreqUpdate counts draws since
            // Ark_DebReInitFreq.
            if (m_DebMoyCounter > 10)
            {
                m_DebMoyCounter = 0;
            }
        }
    }
}
