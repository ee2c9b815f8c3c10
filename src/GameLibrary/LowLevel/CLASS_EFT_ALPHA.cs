/*
 * Pulses the alpha channel of the graphic's color between a minimum and a maximum along a sine
 * arc. Ark_EftSet, or a constructor that calls it, stores the range and a per-frame phase step in
 * degrees. Each Process call advances the phase and wraps it within 0 to 180. It then writes the
 * resulting alpha into m_gphRGBA and keeps red, green and blue. Reset puts the phase back at zero.
 */
using Microsoft.Xna.Framework;
using System;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_ALPHA : CLASS_EFFECT
    {
        private float m_timer;
        private float m_alphaInc;
        private float m_alphaCur;
        private int m_alphaMin;
        private int m_alphaMax;

        public CLASS_EFT_ALPHA(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.ALPHA;
            m_timer = 0;
            m_alphaInc = 0;
            m_alphaCur = 0;
            m_alphaMin = 0;
            m_alphaMax = 0;
        }

        public CLASS_EFT_ALPHA(CLASS_GPH _graph, int _min, int _max, int _dureeCycle) : this(_graph)
        {
            Ark_EftSet(_min, _max, _dureeCycle);
        }

        public CLASS_EFT_ALPHA(CLASS_GPH _graph, int _min, int _max, int _dureeCycle, int _startCycle) : this(_graph)
        {
            Ark_EftSet(_min, _max, _dureeCycle, _startCycle);
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_ALPHA effect = new CLASS_EFT_ALPHA(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_ALPHA effect = (CLASS_EFT_ALPHA)_effect;
            m_timer = effect.m_timer;
            m_alphaInc = effect.m_alphaInc;
            m_alphaCur = effect.m_alphaCur;
            m_alphaMin = effect.m_alphaMin;
            m_alphaMax = effect.m_alphaMax;

            base.Clone(_effect, _graph);
        }

        public void Ark_EftSet(int _min, int _max, int _dureeCycle)
        {
            m_alphaMin = _min;
            m_alphaMax = _max;
            // One cycle spans 180 degrees of phase, so a _dureeCycle of 60 gives a step of 3
            // degrees per frame.
            m_alphaInc = 180f / _dureeCycle;
            m_alphaCur = _min;
            m_timer = 0;
        }

        public void Ark_EftSet(int _min, int _max, int _dureeCycle, int _startCycle)
        {
            m_alphaMin = _min;
            m_alphaMax = _max;
            m_alphaInc = 180f / _dureeCycle;
            m_alphaCur = _min;
            // _startCycle is counted in frames and offsets the phase by that many steps: with a
            // step of 3, a start of 10 begins at 30 degrees.
            m_timer = _startCycle * m_alphaInc;
        }

        public override void Reset()
        {
            m_alphaCur = m_alphaMin;
            m_timer = 0;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                m_timer += m_alphaInc * _nbFrames;
                // The sine over 0 to 180 rises from 0 to 1 and falls back, so wrapping at 180
                // takes the alpha from min up to max and back to min on each cycle.
                if (m_timer > 180f)
                {
                    m_timer = m_timer - 180f;
                }

                // For example, min 50, max 250 and phase 90 give 1 * 200 + 50 = 250, and phase 30
                // gives 0.5 * 200 + 50 = 150.
                m_alphaCur = ((float)Math.Sin(MathHelper.ToRadians(m_timer)) * (m_alphaMax - m_alphaMin)) + m_alphaMin;

                // Only the alpha component is replaced; red, green and blue are copied from the
                // current color.
                m_graph.m_gphRGBA = new Color((int)m_graph.m_gphRGBA.R, (int)m_graph.m_gphRGBA.G, (int)m_graph.m_gphRGBA.B, (int)(byte)m_alphaCur);
            }
        }
    }
}
