/*
 * Changes the graphic's scale linearly from its current value to a target over a number of frames,
 * then stops. SetScale computes per-axis steps from the current m_gphScaleX and m_gphScaleY at
 * call time, and SetScaleIn and SetScaleOut target 1 and 0. Process adds the steps each frame.
 * When an axis reaches its target, it snaps both axes to their targets and turns the effect off.
 */
namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_SCALE : CLASS_EFFECT
    {
        private float m_scaleToX;
        private float m_scaleToY;
        private float m_scaleIncX;
        private float m_scaleIncY;

        public CLASS_EFT_SCALE(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.SCALE;
            m_scaleToX = 0;
            m_scaleToY = 0;
            m_scaleIncX = 0;
            m_scaleIncY = 0;
        }

        /// <summary>
        /// true scales to 1 and false scales to 0.
        /// </summary>
        public CLASS_EFT_SCALE(CLASS_GPH _graph, int _duree, bool _scaleIn) : this(_graph)
        {
            if (_scaleIn == true)
            {
                SetScaleIn(_duree);
            }
            else
            {
                SetScaleOut(_duree);
            }
        }

        public CLASS_EFT_SCALE(CLASS_GPH _graph, int _duree, float _scaleTo) : this(_graph)
        {
            SetScale(_duree, _scaleTo);
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_SCALE effect = new CLASS_EFT_SCALE(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_SCALE effect = (CLASS_EFT_SCALE)_effect;
            m_scaleToX = effect.m_scaleToX;
            m_scaleToY = effect.m_scaleToY;
            m_scaleIncX = effect.m_scaleIncX;
            m_scaleIncY = effect.m_scaleIncY;

            base.Clone(_effect, _graph);
        }

        public void SetScaleIn(int _duree)
        {
            SetScale(_duree, 1);
        }

        public void SetScaleOut(int _duree)
        {
            SetScale(_duree, 0);
        }

        public void SetScale(int _duree, float _scaleTo)
        {
            m_scaleToX = m_scaleToY = _scaleTo;
            // Both axes take a step computed from the X scale alone, so Y moves by the same amount
            // per frame as X. Going from 0.5 to 1 over 10 frames gives 0.05 per frame.
            m_scaleIncX = m_scaleIncY = (_scaleTo - m_graph.m_gphScaleX) / _duree;
        }

        public void SetScale(int _duree, float _scaleToX, float _scaleToY)
        {
            m_scaleToX = _scaleToX;
            m_scaleToY = _scaleToY;
            // For example, X from 1 to 2 and Y from 1 to 0.5 over 10 frames give steps of 0.1 and
            // -0.05. Process picks the direction for both axes from the sign of the X step only.
            m_scaleIncX = (_scaleToX - m_graph.m_gphScaleX) / _duree;
            m_scaleIncY = (_scaleToY - m_graph.m_gphScaleY) / _duree;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                m_graph.m_gphScaleX += m_scaleIncX * _nbFrames;
                m_graph.m_gphScaleY += m_scaleIncY * _nbFrames;

                // Either axis reaching its target ends the effect for both axes. Both are snapped
                // exactly to their targets, which drops any overshoot from a large _nbFrames.
                if (m_scaleIncX < 0)
                {
                    if (m_graph.m_gphScaleX <= m_scaleToX || m_graph.m_gphScaleY <= m_scaleToY)
                    {
                        m_graph.m_gphScaleX = m_scaleToX;
                        m_graph.m_gphScaleY = m_scaleToY;
                        m_scaleIncX = 0;
                        m_scaleIncY = 0;
                        m_effectOn = false;
                    }
                }
                else
                {
                    if (m_graph.m_gphScaleX >= m_scaleToX || m_graph.m_gphScaleY >= m_scaleToY)
                    {
                        m_graph.m_gphScaleX = m_scaleToX;
                        m_graph.m_gphScaleY = m_scaleToY;
                        m_scaleIncX = 0;
                        m_scaleIncY = 0;
                        m_effectOn = false;
                    }
                }
            }
        }
    }
}
