/*
 * Fades the graphic's alpha at a fixed per-frame rate, after an optional delay. It can fade toward
 * full opacity, toward a chosen alpha, or toward zero. The SetFadeIn and SetFadeOut variants take
 * the starting alpha from the graphic's current color and choose a signed step. Process counts the
 * delay down first. Then it adds the step each frame and, when the alpha passes the top or drops
 * below zero, clamps to the target and stops the effect. Each active frame writes the current
 * alpha back into m_gphRGBA.
 */
using Microsoft.Xna.Framework;

namespace GameLibrary.LowLevel
{
    public class CLASS_EFT_FADE : CLASS_EFFECT
    {
        private float m_fadeInc;
        private float m_alphaCur;
        private float m_alphaMax;
        private float m_timerStart;

        public CLASS_EFT_FADE(CLASS_GPH _graph) : base(_graph)
        {
            m_type = EFFECT_TYPE.FADE;
            m_fadeInc = 0;
            m_alphaCur = 0;
            m_alphaMax = 0;
            m_timerStart = 0;
        }

        public CLASS_EFT_FADE(CLASS_GPH _graph, int _duree, float _startTimer, bool _fadeIn) : this(_graph)
        {
            if (_fadeIn == true)
            {
                SetFadeIn(_duree, _startTimer);
            }
            else
            {
                SetFadeOut(_duree, _startTimer);
            }
        }

        public CLASS_EFT_FADE(CLASS_GPH _graph, int _duree, float _startTimer, int _alphaMax) : this(_graph)
        {
            SetFadeIn(_duree, _startTimer, _alphaMax);
        }

        public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
        {
            CLASS_EFT_FADE effect = new CLASS_EFT_FADE(_graph);
            effect.Clone(this, _graph);

            return effect;
        }

        protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
        {
            CLASS_EFT_FADE effect = (CLASS_EFT_FADE)_effect;
            m_fadeInc = effect.m_fadeInc;
            m_alphaCur = effect.m_alphaCur;
            m_alphaMax = effect.m_alphaMax;
            m_timerStart = effect.m_timerStart;

            base.Clone(_effect, _graph);
        }

        public void SetFadeIn(int _duree, float _startTimer)
        {
            if (_duree > 0)
            {
                // 255 over 30 frames gives 8.5 per frame; a _duree of 0 or less covers the whole
                // range in one frame.
                m_fadeInc = 255f / _duree;
            }
            else
            {
                m_fadeInc = 255f;
            }
            m_alphaMax = 255f;
            // The fade starts from the alpha the graphic has now. A graphic already at 255 goes to
            // 263.5 on its first active frame, is clamped back and ends.
            m_alphaCur = m_graph.m_gphRGBA.A;
            m_timerStart = _startTimer;
        }

        public void SetFadeIn(int _duree, float _startTimer, int _alphaMax)
        {
            if (_duree > 0)
            {
                // For example, 200 over 30 gives about 6.67 per frame.
                m_fadeInc = (float)_alphaMax / _duree;
            }
            else
            {
                m_fadeInc = _alphaMax;
            }
            m_alphaMax = _alphaMax;
            m_alphaCur = m_graph.m_gphRGBA.A;
            m_timerStart = _startTimer;
        }

        public void SetFadeOut(int _duree, float _startTimer)
        {
            if (_duree > 0)
            {
                m_fadeInc = -255f / _duree;
            }
            else
            {
                m_fadeInc = -255f;
            }
            // m_alphaMax is left unchanged because a fade-out only tests against zero.
            m_alphaCur = m_graph.m_gphRGBA.A;
            m_timerStart = _startTimer;
        }

        public override void Process(float _nbFrames)
        {
            if (m_effectOn == true)
            {
                // m_timerStart is a delay in frames. While it is above zero, only the delay counts
                // down, but the stored alpha is still written every frame.
                if (m_timerStart <= 0)
                {
                    m_alphaCur += m_fadeInc * _nbFrames;
                    // The sign of m_fadeInc gives the direction. It is set to zero when the fade
                    // ends, so turning the effect back on without a new Set leaves the alpha where
                    // it is.
                    if (m_fadeInc > 0 && m_alphaCur > m_alphaMax)
                    {
                        m_alphaCur = m_alphaMax;
                        m_fadeInc = 0;
                        m_effectOn = false;
                    }
                    else if (m_fadeInc < 0 && m_alphaCur < 0)
                    {
                        m_alphaCur = 0;
                        m_fadeInc = 0;
                        m_effectOn = false;
                    }
                }
                else
                {
                    m_timerStart -= _nbFrames;
                }

                // Only the alpha component changes; red, green and blue are copied from the
                // current color.
                m_graph.m_gphRGBA = new Color((int)m_graph.m_gphRGBA.R, (int)m_graph.m_gphRGBA.G, (int)m_graph.m_gphRGBA.B, (int)(byte)m_alphaCur);
            }
        }
    }
}
