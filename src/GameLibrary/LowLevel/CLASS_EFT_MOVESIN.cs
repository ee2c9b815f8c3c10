/*
 * Moves the graphic's position offset along a sine wave on each axis, either as an endless wobble
 * or as a run of set length. The SetMoveSin variants set per-axis phase steps from frames per
 * cycle. They either mark the run as endless with limits of -1 or set a limit in the same phase
 * units. SetCycle changes the cycle length, and the steps are computed from it, so it only takes
 * effect on a later SetMoveSin. Process advances a wrapped phase per axis that drives the sine,
 * and a separate elapsed counter per axis that is compared with the limit.
 */
using Microsoft.Xna.Framework;
using System;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_MOVESIN : CLASS_EFFECT
    {
        /// <summary>
        /// Phase units per full cycle, 360 by default; it is both the wrap point and the numerator
        /// of every step.
        /// </summary>
        private float m_cycle;
        /// <summary>
        /// Phases kept within 0 to m_cycle, which feed the sine.
        /// </summary>
        private float m_timerCurX;
        private float m_timerCurY;
        /// <summary>
        /// Elapsed phase, never wrapped in a timed run; these are the values compared with the
        /// limits.
        /// </summary>
        private float m_timerX;
        private float m_timerY;
        private float m_timerIncX;
        private float m_timerIncY;
        private float m_timerMaxX;
        private float m_timerMaxY;
        private float m_ampX;
        private float m_ampY;

        #region "Constructors"

        public CLASS_EFT_MOVESIN(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.MOVESIN;
            m_cycle = 360f;
            m_timerCurX = 0;
            m_timerCurY = 0;
            m_timerX = 0;
            m_timerY = 0;
            m_timerIncX = 0;
            m_timerIncY = 0;
            m_ampX = 0;
            m_ampY = 0;
        }

        public CLASS_EFT_MOVESIN(CLASS_GPH _graph, int _freq, float _ampX, float _ampY) : this(_graph)
        {
            SetMoveSin(_freq, _ampX, _ampY);
        }

        public CLASS_EFT_MOVESIN(CLASS_GPH _graph, int _freq, float _ampX, float _ampY, float _duree) : this(_graph)
        {
            SetMoveSin(_freq, _ampX, _ampY, _duree);
        }

        public CLASS_EFT_MOVESIN(CLASS_GPH _graph, int _freqX, int _freqY, float _ampX, float _ampY, float _duree) : this(_graph)
        {
            SetMoveSin(_freqX, _freqY, _ampX, _ampY, _duree);
        }

        #endregion

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_MOVESIN effect = new CLASS_EFT_MOVESIN(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_MOVESIN effect = (CLASS_EFT_MOVESIN)_effect;
            m_cycle = effect.m_cycle;
            m_timerCurX = effect.m_timerCurX;
            m_timerCurY = effect.m_timerCurY;
            m_timerX = effect.m_timerX;
            m_timerY = effect.m_timerY;
            m_timerIncX = effect.m_timerIncX;
            m_timerIncY = effect.m_timerIncY;
            m_timerMaxX = effect.m_timerMaxX;
            m_timerMaxY = effect.m_timerMaxY;
            m_ampX = effect.m_ampX;
            m_ampY = effect.m_ampY;

            base.Clone(_effect, _graph);
        }

        public void SetCycle(float _cycle)
        {
            m_cycle = _cycle;
        }

        public void SetMoveSin(int _freq, float _ampX, float _ampY)
        {
            m_timerCurX = m_timerCurY = 0;
            m_timerX = m_timerY = 0;
            // With the default cycle, a _freq of 60 gives 6 degrees per frame on both axes.
            m_timerIncX = m_timerIncY = m_cycle / _freq;
            m_timerMaxX = m_timerMaxY = -1;
            m_ampX = _ampX;
            m_ampY = _ampY;
        }

        public void SetMoveSin(int _freq, float _ampX, float _ampY, float _duree)
        {
            m_timerCurX = m_timerCurY = 0;
            m_timerX = m_timerY = 0;
            m_timerIncX = m_timerIncY = m_cycle / _freq;
            // The limit is in phase units: a step of 6 times a _duree of 120 gives 720, which the
            // elapsed counter reaches after 120 frames.
            m_timerMaxX = m_timerMaxY = m_timerIncX * _duree;
            m_ampX = _ampX;
            m_ampY = _ampY;
        }

        public void SetMoveSin(int _freqX, int _freqY, float _ampX, float _ampY, float _duree)
        {
            m_timerCurX = m_timerCurY = 0;
            m_timerX = m_timerY = 0;
            // A frequency of 0 or less gives that axis a zero step, so its phase stays at 0 and
            // its offset stays at 0.
            m_timerIncX = _freqX > 0 ? m_cycle / _freqX : 0;
            m_timerIncY = _freqY > 0 ? m_cycle / _freqY : 0;
            // Both limits use the X step times _duree, or the Y step when X is frozen. With _freqX
            // 60 and _freqY 30 the limit is 6 * _duree, which the Y counter, at 12 a frame,
            // reaches in half the frames; the run then ends when X reaches it.
            m_timerMaxX = m_timerMaxY = m_timerIncX > 0 ? m_timerIncX * _duree : m_timerIncY * _duree;
            m_ampX = _ampX;
            m_ampY = _ampY;
        }

        /// <summary>
        /// Steps and limits are kept, so the same run plays again from phase zero.
        /// </summary>
        public override void Reset()
        {
            m_timerCurX = m_timerCurY = 0;
            m_timerX = m_timerY = 0;
            m_graph.m_gphDecX = 0;
            m_graph.m_gphDecY = 0;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                m_timerCurX += m_timerIncX * _nbFrames;
                m_timerCurY += m_timerIncY * _nbFrames;
                m_timerX += m_timerIncX * _nbFrames;
                m_timerY += m_timerIncY * _nbFrames;

                if (m_timerCurX > m_cycle)
                {
                    m_timerCurX -= m_cycle;
                }
                if (m_timerCurY > m_cycle)
                {
                    m_timerCurY -= m_cycle;
                }

                // In endless mode the elapsed counters simply follow the wrapped phases instead of
                // growing.
                if (m_timerMaxX == -1)
                {
                    m_timerX = m_timerCurX;
                }
                if (m_timerMaxY == -1)
                {
                    m_timerY = m_timerCurY;
                }

                // The phase is read as degrees: at phase 90 with an amplitude of 10 the offset is
                // 10. A m_cycle other than 360 therefore wraps at a point that is not a whole sine
                // period.
                m_graph.m_gphDecX = (float)Math.Sin(MathHelper.ToRadians(m_timerCurX)) * m_ampX;
                m_graph.m_gphDecY = (float)Math.Sin(MathHelper.ToRadians(m_timerCurY)) * m_ampY;

                // Only m_timerMaxX is checked for the timed case, because both limits are always
                // set together. The run ends once the elapsed counter of each axis that moves
                // reaches the limit (a frozen axis counts nothing), and the offsets are then cleared.
                if (m_timerMaxX > -1 && (m_timerX >= m_timerMaxX || m_timerIncX == 0) && (m_timerY >= m_timerMaxY || m_timerIncY == 0))
                {
                    m_graph.m_gphDecX = m_graph.m_gphDecY = 0;
                    m_effectOn = false;
                }
            }
        }
    }
}
