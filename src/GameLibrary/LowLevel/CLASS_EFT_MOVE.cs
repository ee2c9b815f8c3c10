/*
 * Slides the graphic's position offset, m_gphDecX and m_gphDecY, in a straight line between zero
 * and a set offset over a number of frames. SetMovement stores the target and the per-frame step,
 * and MoveIn or MoveOut picks the direction. Process moves an elapsed-frame counter up to the
 * duration or down to zero. It sets the offset to counter times step and stops the effect at
 * either end.
 */
using Microsoft.Xna.Framework;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_MOVE : CLASS_EFFECT
    {
        private float m_duration;
        private float m_durationMax;
        private float m_offsetX;
        private float m_offsetY;
        private float m_offsetIncX;
        private float m_offsetIncY;
        private bool m_movingIn;

        public CLASS_EFT_MOVE(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.MOVE;
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_MOVE effect = new CLASS_EFT_MOVE(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_MOVE effect = (CLASS_EFT_MOVE)_effect;
            m_duration = effect.m_duration;
            m_durationMax = effect.m_durationMax;
            m_offsetX = effect.m_offsetX;
            m_offsetY = effect.m_offsetY;
            m_offsetIncX = effect.m_offsetIncX;
            m_offsetIncY = effect.m_offsetIncY;
            m_movingIn = effect.m_movingIn;

            base.Clone(_effect, _graph);
        }

        /// <summary>
        /// Clears the counter, steps, direction and the graphic's offset, so SetMovement must be
        /// called again before this effect moves anything.
        /// </summary>
        public override void Reset()
        {
            m_duration = 0;
            m_durationMax = 0;
            m_offsetX = m_offsetY = 0;
            m_offsetIncX = m_offsetIncY = 0;
            m_movingIn = false;

            m_graph.m_gphDecX = 0;
            m_graph.m_gphDecY = 0;
        }

        /// <summary>
        /// The counter restarts at 0, so a MoveOut right after this ends on its first frame with
        /// the offset at zero.
        /// </summary>
        public void SetMovement(float _duration, float _offsetX, float _offsetY)
        {
            m_offsetX = _offsetX;
            m_offsetY = _offsetY;
            m_duration = 0;
            m_durationMax = _duration > 0 ? _duration : 1;
            // This is the step per frame. For example, an offset of 100 over 20 frames moves 5 per
            // frame; a _duration of 0 or less moves the whole way in one frame.
            m_offsetIncX = _offsetX / m_durationMax;
            m_offsetIncY = _offsetY / m_durationMax;
        }

        public void MoveIn()
        {
            m_movingIn = true;
        }

        public void MoveOut()
        {
            m_movingIn = false;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                if (m_movingIn == true)
                {
                    // The offset is derived from the counter rather than accumulated, so it lands
                    // exactly on the target when the counter is clamped.
                    m_duration += _nbFrames;

                    if (m_duration >= m_durationMax)
                    {
                        m_duration = m_durationMax;
                        m_effectOn = false;
                    }
                }
                else
                {
                    // Moving out counts back from wherever the counter stands, so reversing
                    // partway retraces from the current position.
                    m_duration -= _nbFrames;

                    if (m_duration <= 0)
                    {
                        m_duration = 0;
                        m_effectOn = false;
                    }
                }

                m_graph.m_gphDecX = m_duration * m_offsetIncX;
                m_graph.m_gphDecY = m_duration * m_offsetIncY;
            }
        }
    }
}
