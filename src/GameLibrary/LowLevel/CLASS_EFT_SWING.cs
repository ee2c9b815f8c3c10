/*
 * Rocks the graphic back and forth by writing the sine of a phase, times an amplitude in degrees,
 * into m_gphDecRotation. It runs either endlessly or for a set number of frames. SetSwing sets the
 * per-frame phase step from frames per cycle, and a limit of -1 for endless or step times
 * duration. Process advances the phase and wraps it only in endless mode. A timed run clears the
 * rotation and stops once it reaches the limit.
 */
using Microsoft.Xna.Framework;
using System;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_SWING : CLASS_EFFECT
    {
        private float m_timer;
        private float m_timerInc;
        private float m_timerMax;
        private int m_amp;

        public CLASS_EFT_SWING(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.SWING;
            m_timer = 0;
            m_timerInc = 0;
            m_amp = 0;
        }

        public CLASS_EFT_SWING(CLASS_GPH _graph, int _freq, int _amp) : this(_graph)
        {
            SetSwing(_freq, _amp);
        }

        public CLASS_EFT_SWING(CLASS_GPH _graph, int _freq, int _amp, float _duree) : this(_graph)
        {
            SetSwing(_freq, _amp, _duree);
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_SWING effect = new CLASS_EFT_SWING(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_SWING effect = (CLASS_EFT_SWING)_effect;
            m_timer = effect.m_timer;
            m_timerInc = effect.m_timerInc;
            m_timerMax = effect.m_timerMax;
            m_amp = effect.m_amp;

            base.Clone(_effect, _graph);
        }

        public void SetSwing(int _freq, int _amp)
        {
            m_timer = 0;
            // A _freq of 40 gives 9 degrees a frame, one full swing every 40 frames.
            m_timerInc = 360f / _freq;
            m_timerMax = -1;
            m_amp = _amp;
        }

        public void SetSwing(int _freq, int _amp, float _duree)
        {
            m_timer = 0;
            m_timerInc = 360f / _freq;
            // The limit is in phase units, so _duree counts frames: 9 times 80 gives 720, two full
            // swings.
            m_timerMax = m_timerInc * _duree;
            m_amp = _amp;
        }

        public override void Reset()
        {
            m_timer = 0;
            // The rotation offset is set to zero outright, not reduced by this effect's share.
            m_graph.m_gphDecRotation = 0;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                m_timer += m_timerInc * _nbFrames;
                if (m_timer > 360f && m_timerMax == -1)
                {
                    m_timer = m_timer - 360f;
                }

                // An amplitude of 15 moves the offset between -15 and 15 degrees.
                m_graph.m_gphDecRotation = (float)Math.Sin(MathHelper.ToRadians(m_timer)) * m_amp;

                if (m_timerMax > -1 && m_timer >= m_timerMax)
                {
                    m_graph.m_gphDecRotation = 0;
                    m_effectOn = false;
                }
            }
        }
    }
}
