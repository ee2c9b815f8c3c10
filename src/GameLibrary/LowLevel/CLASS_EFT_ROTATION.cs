/*
 * Spins the graphic by adding a fixed angle per frame to its rotation offset m_gphDecRotation,
 * either endlessly or for a set number of turns. SetRotation stores the signed speed, and the
 * distance turned is tracked in a separate non-negative timer. Process advances that timer and
 * adds the speed to the offset until the limit is passed. It keeps the offset within 0 to 360.
 */
using Microsoft.Xna.Framework;
using System;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_ROTATION : CLASS_EFFECT
    {
        private float m_timer;
        private float m_timerInc;
        private float m_timerLimit;
        private float m_rotationSpeed;

        public CLASS_EFT_ROTATION(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.ROTATION;
            m_timer = 0;
            m_timerInc = 0;
            m_timerLimit = 0;
            m_rotationSpeed = 0;
        }

        public CLASS_EFT_ROTATION(CLASS_GPH _graph, float _rotationSpeed) : this(_graph)
        {
            SetRotation(_rotationSpeed);
        }

        public CLASS_EFT_ROTATION(CLASS_GPH _graph, float _rotationSpeed, float _nbCycles) : this(_graph)
        {
            SetRotation(_rotationSpeed, _nbCycles);
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_ROTATION effect = new CLASS_EFT_ROTATION(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_ROTATION effect = (CLASS_EFT_ROTATION)_effect;
            m_timer = effect.m_timer;
            m_timerInc = effect.m_timerInc;
            m_timerLimit = effect.m_timerLimit;
            m_rotationSpeed = effect.m_rotationSpeed;

            base.Clone(_effect, _graph);
        }

        public void SetRotation(float _rotationSpeed)
        {
            // A turn count of -1 marks an endless spin.
            SetRotation(_rotationSpeed, -1);
        }

        public void SetRotation(float _rotationSpeed, float _nbCycles)
        {
            m_timer = 0;
            if (_nbCycles != -1)
            {
                // The timer counts absolute degrees, so a negative speed still reaches the limit:
                // a speed of -4 with 2 turns stops once the timer passes 720, after about 180
                // frames.
                m_timerInc = Math.Abs(_rotationSpeed);
                m_timerLimit = 360f * _nbCycles;
            }
            else
            {
                m_timerInc = Math.Abs(_rotationSpeed);
                m_timerLimit = -1;
            }
            m_rotationSpeed = _rotationSpeed;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                m_timer += m_timerInc * _nbFrames;
                if (m_timerLimit != -1)
                {
                    // The frame that passes the limit adds no rotation and turns the effect off,
                    // leaving the offset where it is.
                    if (m_timer > m_timerLimit)
                    {
                        m_effectOn = false;
                    }
                    else
                    {
                        m_graph.m_gphDecRotation += m_rotationSpeed * _nbFrames;
                    }
                }
                else
                {
                    if (m_timer > 360f)
                    {
                        m_timer = m_timer - 360f;
                    }
                    m_graph.m_gphDecRotation += m_rotationSpeed * _nbFrames;
                }

                // One add or subtract of 360 is enough while a frame's change stays under 360
                // degrees: -3 becomes 357.
                if (m_graph.m_gphDecRotation < 0)
                {
                    m_graph.m_gphDecRotation += 360f;
                }
                else if (m_graph.m_gphDecRotation >= 360f)
                {
                    m_graph.m_gphDecRotation -= 360f;
                }
            }
        }
    }
}
