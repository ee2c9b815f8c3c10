/*
 * Drives the graphic's scale offsets, m_gphDecScaleX and m_gphDecScaleY, with a sine wave to give
 * a bouncing pulse. SetBounce sets a per-frame phase step from a frequency. It also sets either a
 * total phase limit from a cycle count or -1 for an endless bounce. Process adds the step each
 * frame and writes sine times amplitude into both offsets. A limited bounce turns itself off and
 * clears the offsets once the phase passes the limit, and an endless one wraps its phase at 360.
 */
using Microsoft.Xna.Framework;
using System;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_BOUNCE : CLASS_EFFECT
    {
        private float m_timer;
        private float m_timerInc;
        private float m_timerLimit;
        private float m_ampScaleX;
        private float m_ampScaleY;

        public CLASS_EFT_BOUNCE(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.BOUNCE;

            m_timer = 0;
            m_timerInc = 0;
            m_timerLimit = 0;
            m_ampScaleX = 0;
            m_ampScaleY = 0;
        }

        public CLASS_EFT_BOUNCE(CLASS_GPH _graph, float _freq, float _ampScaleX, float _ampScaleY, float _nbCycles) : this(_graph)
        {
            SetBounce(_freq, _ampScaleX, _ampScaleY, _nbCycles);
        }

        public CLASS_EFT_BOUNCE(CLASS_GPH _graph, float _freq, float _ampScaleX, float _ampScaleY, float _startCycle, float _stopCycle) : this(_graph)
        {
            SetBounce(_freq, _ampScaleX, _ampScaleY, _startCycle, _stopCycle);
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_BOUNCE effect = new CLASS_EFT_BOUNCE(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_BOUNCE effect = (CLASS_EFT_BOUNCE)_effect;
            m_timer = effect.m_timer;
            m_timerInc = effect.m_timerInc;
            m_timerLimit = effect.m_timerLimit;
            m_ampScaleX = effect.m_ampScaleX;
            m_ampScaleY = effect.m_ampScaleY;

            base.Clone(_effect, _graph);
        }

        public void SetBounce(float _freq, float _ampScaleX, float _ampScaleY, float _nbCycles)
        {
            m_timer = 0;
            if (_nbCycles != -1)
            {
                // _freq is the number of frames per full 360-degree cycle: 30 gives 12 degrees a
                // frame, and 2 cycles give a limit of 720.
                m_timerInc = 360f / _freq;
                m_timerLimit = 360f * _nbCycles;
            }
            else
            {
                m_timerInc = 360f / _freq;
                // -1 is the marker that Process and Restart test for an endless bounce, so only an
                // exact -1 for _nbCycles selects it.
                m_timerLimit = -1;
            }
            m_ampScaleX = _ampScaleX;
            m_ampScaleY = _ampScaleY;
        }

        public void SetBounce(float _freq, float _ampScaleX, float _ampScaleY, float _startCycle, float _stopCycle)
        {
            // Both cycle values count whole turns: start 0.5 and stop 2 begin at 180 degrees and
            // stop past 720. The step is stretched by the span, so _freq 30 gives 12 * 1.5 = 18
            // degrees, and the 540 degrees of the run take 30 frames.
            m_timer = _startCycle * 360f;
            m_timerInc = (360f / _freq) * (_stopCycle - _startCycle);
            m_timerLimit = 360f * _stopCycle;
            m_ampScaleX = _ampScaleX;
            m_ampScaleY = _ampScaleY;
        }

        public void Restart()
        {
            if (m_timerLimit != -1)
            {
                // In a limited bounce, a phase past the 90 mark inside its 180-degree block is
                // mirrored about that mark. The sine value stays the same and the phase moves
                // back: 120 becomes 60, and 300 becomes 240.
                if (m_timer % 180 >= 90)
                {
                    m_timer = (float)Math.Floor(m_timer / 180f) * 180f + (180f - m_timer % 180f);
                }
            }
        }

        public override void Reset()
        {
            // The offsets are cleared directly, so the graphic is back at its base scale before
            // the next Process.
            m_timer = 0;
            m_graph.m_gphDecScaleX = 0;
            m_graph.m_gphDecScaleY = 0;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                m_timer += m_timerInc * _nbFrames;

                if (m_timerLimit != -1)
                {
                    // The frame that overshoots the limit applies no sine. It ends the effect with
                    // both offsets at zero.
                    if (m_timer > m_timerLimit)
                    {
                        m_effectOn = false;
                        m_graph.m_gphDecScaleX = 0;
                        m_graph.m_gphDecScaleY = 0;
                        return;
                    }
                    m_graph.m_gphDecScaleX = (float)Math.Sin(MathHelper.ToRadians(m_timer)) * m_ampScaleX;
                    m_graph.m_gphDecScaleY = (float)Math.Sin(MathHelper.ToRadians(m_timer)) * m_ampScaleY;
                }
                else
                {
                    // Wrapping keeps the endless phase small, and because the sine repeats every
                    // 360 degrees the output does not change.
                    if (m_timer > 360)
                    {
                        m_timer = m_timer - 360;
                    }
                    m_graph.m_gphDecScaleX = (float)Math.Sin(MathHelper.ToRadians(m_timer)) * m_ampScaleX;
                    m_graph.m_gphDecScaleY = (float)Math.Sin(MathHelper.ToRadians(m_timer)) * m_ampScaleY;
                }
            }
        }
    }
}
