/*
 * Squeezes the graphic's scale from its maximum toward its minimum and back along half a sine
 * wave, like a card flip, then stops. SetFlip chooses where in the half-turn to begin and the
 * per-frame phase step. Process adds the step and writes both scale axes from the sine. It clamps
 * the phase at 180 degrees to finish.
 */
using Microsoft.Xna.Framework;
using System;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_FLIP : CLASS_EFFECT
    {
        private float m_timer;
        private float m_timerInc;
        private float m_scaleXMin;
        private float m_scaleXMax;
        private float m_scaleYMin;
        private float m_scaleYMax;

        public CLASS_EFT_FLIP(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.FLIP;

            m_timer = 0;
            m_timerInc = 0;
            m_scaleXMin = 0;
            m_scaleXMax = 0;
            m_scaleYMin = 0;
            m_scaleYMax = 0;
        }

        public CLASS_EFT_FLIP(CLASS_GPH _graph, float _duree, float _scaleXMin, float _scaleXMax, float _scaleYMin, float _scaleYMax, bool _startMilieu) : this(_graph)
        {
            SetFlip(_duree, _scaleXMin, _scaleXMax, _scaleYMin, _scaleYMax, _startMilieu);
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_FLIP effect = new CLASS_EFT_FLIP(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_FLIP effect = (CLASS_EFT_FLIP)_effect;
            m_timer = effect.m_timer;
            m_timerInc = effect.m_timerInc;
            m_scaleXMin = effect.m_scaleXMin;
            m_scaleXMax = effect.m_scaleXMax;
            m_scaleYMin = effect.m_scaleYMin;
            m_scaleYMax = effect.m_scaleYMax;

            base.Clone(_effect, _graph);
        }

        public void SetFlip(float _duree, float _scaleXMin, float _scaleXMax, float _scaleYMin, float _scaleYMax, bool _startMilieu)
        {
            if (_startMilieu == true)
            {
                // Starting at 90 degrees begins at the minimum scale, so only the return half
                // plays.
                m_timer = 90f;
            }
            else
            {
                m_timer = 0;
            }
            if (_duree > 0)
            {
                // 180 over 20 frames gives 9 degrees per frame; a _duree of 0 or less finishes in
                // one frame.
                m_timerInc = 180f / _duree;
            }
            else
            {
                m_timerInc = 180f;
            }
            m_scaleXMin = _scaleXMin;
            m_scaleXMax = _scaleXMax;
            m_scaleYMin = _scaleYMin;
            m_scaleYMax = _scaleYMax;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                m_timer += m_timerInc * _nbFrames;

                // The frame that crosses 180 ends the flip at 180, back at the maximum scale.
                if (m_timer > 180f)
                {
                    m_timer = 180f;
                    m_effectOn = false;
                }

                // At 0 and 180 degrees the sine is 0 and the scale is at its max; at 90 it is 1
                // and the scale is at its min. For example, min 0, max 1 and phase 30 give -0.5 *
                // 1 + 1 = 0.5.
                m_graph.m_gphScaleX = ((float)-Math.Sin(MathHelper.ToRadians(m_timer)) * (m_scaleXMax - m_scaleXMin)) + m_scaleXMax;
                m_graph.m_gphScaleY = ((float)-Math.Sin(MathHelper.ToRadians(m_timer)) * (m_scaleYMax - m_scaleYMin)) + m_scaleYMax;
            }
        }
    }
}
