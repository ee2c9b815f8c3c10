/*
 * Runs a chain of full-screen shader passes over an already rendered scene texture, ending on the
 * back buffer. The chain is chosen by the static CurPostProcess mode. Most modes share one
 * pipeline: a bright pass into a quarter-size target, then a separable Gaussian blur that
 * ping-pongs between two quarter-size targets, then a bloom combine with the scene bound to
 * sampler slot 1, and sometimes a final distortion, grid, Sobel or explosion pass. Update must run
 * before Draw because it creates the bloom settings on first use, and every draw path reads them.
 * SetTransition starts a timed ramp of the six bloom values and may switch the mode.
 * UpdateSettings then moves those values one step per Update until the ramp snaps to its end
 * state.
 */
using System;
using GameLibrary.LowLevel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Effects
{
	/// <summary>
	/// Game component that owns the intermediate render targets and the loaded effects. LoadContent
	/// must be called before Draw, and UnloadContent releases the targets, including the resolve
	/// target handed in. Update advances the shader clock and any running bloom transition.
	/// Draw(distortionMap) renders the selected mode to the back buffer.
	/// </summary>
	public class PostProcessing : GameComponent
	{
        /// <summary>
        /// One centre tap plus seven symmetric pairs. SetBlurEffectParameters writes pair i to
        /// indices 2i+1 and 2i+2, so an even value would make the last pair write one past the end
        /// of the two arrays.
        /// </summary>
        const int SAMPLE_COUNT = 15;

        /// <summary>
        /// Static and shared by all instances. In GAUSSIAN mode the fire-haze branch of
        /// DrawGaussian(RenderTarget2D) runs only when this equals 1; every other value takes the
        /// plain bloom-plus-distortion branch.
        /// </summary>
        public static int PlayerCurrentLayer = 0;

        /// <summary>
        /// Rectangle used by SetExplosionCenter to turn a position into 0..1 screen-relative
        /// coordinates. It must have a non-zero width and height before that call.
        /// </summary>
        public static Rectangle Screen;
        public static float CameraScale;
        /// <summary>
        /// Uploaded as the grid effect's WorldViewProjection, but only in GRID mode through
        /// DrawPerPixLight.
        /// </summary>
        public static Matrix m_viewMatrix;
        /// <summary>
        /// Sent as the distortion effect's "rect" parameter in GAUSSIAN (non-fire branch),
        /// REDFILTER, RADIAL and DEATH modes. It starts at all zeros until someone assigns it.
        /// </summary>
        public static Vector4 m_blackScreenCoord = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);

        /// <summary>
        /// Selects the draw path in Draw. SetTransition overwrites it right away. When a BOUNCE or
        /// OFF transition ends, UpdateSettings sets it back to GAUSSIAN, while an ON transition
        /// leaves it as set. Because it is static, all instances share it.
        /// </summary>
        public static POST_PROCESS CurPostProcess = POST_PROCESS.GAUSSIAN;
        /// <summary>
        /// Stored in 0..1 screen-relative units by SetExplosionCenter and read only by
        /// DrawExplosion as the shader's "center".
        /// </summary>
        private static Vector2 ExplosionCenter = Vector2.Zero;

        private Game m_game;

        /// <summary>
        /// When false, Draw skips every effect and copies the resolve target straight to the back
        /// buffer.
        /// </summary>
        private bool m_isVisible = true;
        public bool Visible{ 
			get{ return m_isVisible; } 
			set{ m_isVisible = value; } 
		}

        SpriteBatch m_spriteBatch;
        /// <summary>
        /// The scene image every mode starts from. It is also bound to sampler slot 1 as the base
        /// image for most bloom combines. This component disposes it in UnloadContent and when
        /// ChangeResolveTarget replaces it.
        /// </summary>
        RenderTarget2D m_resolveTarget;
        /// <summary>
        /// Quarter-resolution targets. The bright pass and the two blur passes ping-pong between
        /// them, so their contents only mean anything within a single draw call.
        /// </summary>
        RenderTarget2D m_renderTarget1;
        RenderTarget2D m_renderTarget2;
        /// <summary>
        /// LoadContent creates this one at full size and m_renderTarget2Mort at half size. DEATH
        /// and REDFILTER modes use m_renderTarget1Mort to hold a full-size intermediate.
        /// </summary>
        RenderTarget2D m_renderTarget1Mort;
        RenderTarget2D m_renderTarget2Mort;
        /// <summary>
        /// Full-size scratch target. Several modes write their combined or tinted image here before
        /// a final full-screen pass reads it back.
        /// </summary>
        RenderTarget2D m_renderTarget3;
        /// <summary>
        /// Loaded from content in LoadContent. Each draw mode sets the parameters it needs right
        /// before the pass that uses them, so values from a previous mode stay in place until they
        /// are overwritten.
        /// </summary>
        Effect m_bloomExtractEffect;
        Effect m_bloomCombineEffect;
        Effect m_gaussianBlurEffect;
        Effect m_radialBlurEffect;
        Effect m_sobelEffect;
        Effect m_vagueEffect;
        Effect m_vagueFeuEffect;
        Effect m_colorEffect;
        Effect m_explosionEffect;
        Effect m_rippleEffect;
        Effect m_redFilterEffect;
        Effect m_gridEffect;
        Effect m_distortionEffect;
        Effect m_lightEffect;
        
        /// <summary>
        /// Reused buffers. SetBlurEffectParameters refills them and uploads them to the
        /// GaussianBlur effect before every blur pass, because horizontal and vertical passes need
        /// different offsets.
        /// </summary>
        float[] m_sampleWeights = new float[SAMPLE_COUNT];
        Vector2[] m_sampleOffsets = new Vector2[SAMPLE_COUNT];

        /// <summary>
        /// True while a transition is in progress. SetTransition ignores new requests while it is
        /// set, and UpdateSettings clears it on the final tick.
        /// </summary>
        bool m_settingsTransition = false;
        public PostProcessTransition Transition { get { return m_transition; } }
        /// <summary>
        /// Current or most recent transition. DrawDeath and DrawRedFilter read its TypeTransition
        /// and TransitionTimer every frame, even after the transition has finished.
        /// </summary>
        PostProcessTransition m_transition;

        /// <summary>
        /// Per-tick changes for the six bloom values, computed in SetTransition as (end - start) /
        /// ticks. They are doubled for BOUNCE.
        /// </summary>
        float m_bloomThresholdInc;
        float m_blurAmountInc;
        float m_bloomIntensityInc;
        float m_baseIntensityInc;
        float m_bloomSaturationInc;
        float m_baseSaturationInc;
        /// <summary>
        /// m_maxCurTimer is the transition length in Update ticks. m_curTimer is a separate shader
        /// animation clock that Update advances by elapsed time and SetTransition resets to zero.
        /// </summary>
        int m_maxCurTimer;
        float m_curTimer;

        /// <summary>
        /// Ready-made transitions, passed to SetTransition(PostProcessTransition). Each entry's
        /// last argument equals its position in the array (0 to 16), so GetIdxTransition after
        /// SetTransition(PresetTrans[k]) returns k. The first argument is the length in Update
        /// ticks. Every entry starts from the MINI preset.
        /// </summary>
        public static PostProcessTransition[] PresetTrans = {
            new PostProcessTransition(90,   TransitionType.BOUNCE, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.LUCIFER], POST_PROCESS.GAUSSIAN, 0),
            new PostProcessTransition(90,   TransitionType.ON, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT], POST_PROCESS.DEATH,       1),
            new PostProcessTransition(60,   TransitionType.OFF, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT], POST_PROCESS.DEATH,       2),
            new PostProcessTransition(10,   TransitionType.ON, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MINI], POST_PROCESS.RADIAL,      3),
            new PostProcessTransition(10,   TransitionType.OFF, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MINI], POST_PROCESS.GAUSSIAN,    4),
            new PostProcessTransition(50,   TransitionType.BOUNCE, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MINI], POST_PROCESS.REDFILTER,   5),
            new PostProcessTransition(20,   TransitionType.ON, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT], POST_PROCESS.GAUSSIAN,    6),
            new PostProcessTransition(20,   TransitionType.OFF, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT], POST_PROCESS.GAUSSIAN,    7),
            new PostProcessTransition(20,   TransitionType.ON, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MINI], POST_PROCESS.VAGUE,       8),
            new PostProcessTransition(20,   TransitionType.OFF, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MINI], POST_PROCESS.VAGUE,       9),
            new PostProcessTransition(30,   TransitionType.BOUNCE, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT], POST_PROCESS.MOTION,       10),
            new PostProcessTransition(20,   TransitionType.BOUNCE, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MINI], POST_PROCESS.EXPLOSION,       11),
            new PostProcessTransition(20,   TransitionType.ON, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT], POST_PROCESS.GRID,       12),
            new PostProcessTransition(30,   TransitionType.ON, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT2], POST_PROCESS.REDFILTER,       13),
            new PostProcessTransition(30,   TransitionType.OFF, BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT2], POST_PROCESS.REDFILTER,       14),
            new PostProcessTransition(20,   TransitionType.ON,  BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT3], POST_PROCESS.GAUSSIAN,       15),
            new PostProcessTransition(20,   TransitionType.OFF,  BloomSettings.PresetSettings[(int)SETTINGS.MINI],
            BloomSettings.PresetSettings[(int)SETTINGS.MORT3], POST_PROCESS.GAUSSIAN,       16)
        };

        /// <summary>
        /// Stays null until the first Update, and Reinit and ResetSettings do nothing before then.
        /// The draw paths and ComputeGaussian read it through BloomSettings, so Update has to run
        /// before the first Draw.
        /// </summary>
        BloomSettings m_settings;
        public BloomSettings BloomSettings { get { return m_settings; } set { m_settings = value; } }

        /// <summary>
        /// Defaults to FinalResult. DrawFullscreenQuad applies an effect only when this is at or
        /// beyond the stage passed for that draw. Otherwise the pass becomes a plain copy, which
        /// lets a viewer stop the pipeline at an earlier stage.
        /// </summary>
        private IntermediateBuffer m_showBuffer = IntermediateBuffer.FinalResult;
        public IntermediateBuffer ShowBuffer { get { return m_showBuffer; } set { m_showBuffer = value; } }
        /// <summary>
        /// Looked up again on every SetBlurEffectParameters call, so they always belong to the
        /// current m_gaussianBlurEffect.
        /// </summary>
        EffectParameter m_weightsParameter, m_offsetsParameter;

        /// <summary>
        /// Only stores references. LoadContent later reads the resolve target's size, so the target
        /// must be non-null by then.
        /// </summary>
        public PostProcessing( Game _game, RenderTarget2D _resolveTarget ) : base(_game)
		{
            // The exception names "game" rather than the parameter name _game.
            if (_game == null)
                throw new ArgumentNullException("game");

            m_game = _game;
            m_resolveTarget = _resolveTarget;
        }

        /// <summary>
        /// Replaces the resolve target and disposes the old one. The intermediate targets keep the
        /// sizes LoadContent derived from the earlier target.
        /// </summary>
        public void ChangeResolveTarget(RenderTarget2D newResolveTarget)
        {
            // When no target is currently held, this method assigns nothing.
            if (m_resolveTarget != null)
            {
                // Passing the same target again does nothing, so the target in use is not
                // disposed.
                if (m_resolveTarget != newResolveTarget)
                {
                    m_resolveTarget.Dispose();
                    m_resolveTarget = newResolveTarget;
                }
            }
        }
        /// <summary>
        /// Returns to preset 0, GAUSSIAN mode and no running transition. It does nothing before the
        /// first Update has created the settings.
        /// </summary>
        public void Reinit()
        {
            if (m_settings != null)
            {
                ResetSettings(BloomSettings.PresetSettings[0]);
                CurPostProcess = POST_PROCESS.GAUSSIAN;
                m_settingsTransition = false;
            }
        }

        /// <summary>
        /// Copies the six values into the existing settings object instead of replacing it, so
        /// later transition steps keep working on the same instance. It does nothing while
        /// m_settings is null.
        /// </summary>
        public void ResetSettings(BloomSettings _settings)
        {
            if (m_settings != null)
            {
                m_settings.BaseIntensity = _settings.BaseIntensity;
                m_settings.BaseSaturation = _settings.BaseSaturation;
                m_settings.BloomIntensity = _settings.BloomIntensity;
                m_settings.BloomSaturation = _settings.BloomSaturation;
                m_settings.BloomThreshold = _settings.BloomThreshold;
                m_settings.BlurAmount = _settings.BlurAmount;
            }
        }

        /// <summary>
        /// Loads the effects and creates the intermediate targets sized from the resolve target,
        /// which must already be set. For a 1280x720 resolve target this gives m_renderTarget3 and
        /// m_renderTarget1Mort at 1280x720, m_renderTarget2Mort at 640x360, and m_renderTarget1 and
        /// m_renderTarget2 at 320x180.
        /// </summary>
        public void LoadContent()
        {
            // Create a sprite batch to draw the fullscreen quad used to draw our post-processing effects.
            m_spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            // Asset names are resolved by the game's content manager. A missing asset throws at
            // this point rather than on the first draw.
            m_bloomExtractEffect = Game.Content.Load<Effect>("Shaders/BloomExtract");
            m_bloomCombineEffect = Game.Content.Load<Effect>("Shaders/BloomCombine");
            m_gaussianBlurEffect = Game.Content.Load<Effect>("Shaders/GaussianBlur");
            m_sobelEffect = Game.Content.Load<Effect>("Shaders/Sobel");
            m_radialBlurEffect = Game.Content.Load<Effect>("Shaders/RadialBlur");
            m_vagueEffect = Game.Content.Load<Effect>("Shaders/VaguePoison");
            m_vagueFeuEffect = Game.Content.Load<Effect>("Shaders/VagueFeu");
            m_colorEffect = Game.Content.Load<Effect>("Shaders/ColorEffects");
            m_explosionEffect = Game.Content.Load<Effect>("Shaders/Explosion");
            m_rippleEffect = Game.Content.Load<Effect>("Shaders/Ripple");
            m_redFilterEffect = Game.Content.Load<Effect>("Shaders/RedFilter");
            m_distortionEffect = Game.Content.Load<Effect>("Shaders/Distortion");
            m_lightEffect = Game.Content.Load<Effect>("Shaders/Lightning");
            m_gridEffect = Game.Content.Load<Effect>("Shaders/Grid");

            int width = m_resolveTarget.Width;
            int height = m_resolveTarget.Height;
            m_renderTarget3 = new RenderTarget2D(Game.GraphicsDevice, width, height);
            m_renderTarget1Mort = new RenderTarget2D(Game.GraphicsDevice, width, height);
            // Integer division: an odd width such as 1281 gives 640.
            m_renderTarget2Mort = new RenderTarget2D(Game.GraphicsDevice, width / 2, height / 2);

            // The bloom and blur targets are a quarter of the size in each axis, so each blur tap
            // covers more screen area for the same sample count.
            width /= 4;
            height /= 4;

            m_renderTarget1 = new RenderTarget2D(Game.GraphicsDevice, width, height);
            m_renderTarget2 = new RenderTarget2D(Game.GraphicsDevice, width, height);
        }

        /// <summary>
        /// Releases the sprite batch and every render target, including the resolve target passed
        /// to the constructor. Effects loaded through Game.Content are left to the content manager.
        /// </summary>
        public void UnloadContent()
        {
            m_resolveTarget.Dispose();
            m_spriteBatch.Dispose();

            m_renderTarget1.Dispose();
            m_renderTarget2.Dispose();
            m_renderTarget3.Dispose();
            m_renderTarget1Mort.Dispose();
            m_renderTarget2Mort.Dispose();
        }

        /// <summary>
        /// Maps a position into 0..1 relative to Screen. With Screen = (100, 50, 800, 600),
        /// position (500, 350) gives ((500-100)/800, (350-50)/600) = (0.5, 0.5).
        /// </summary>
        public static void SetExplosionCenter(Vector2 position)
        {
            ExplosionCenter.X = (position.X - Screen.X) / Screen.Width;
            ExplosionCenter.Y = ((position.Y - Screen.Y) / Screen.Height);
        }

        /// <summary>
        /// Builds a 15-tap one-dimensional Gaussian kernel and uploads it. (dx, dy) is one texel
        /// along the blur axis: for example (1/320, 0) for a horizontal pass on a 320-wide target,
        /// or (0, 1/180) for a vertical pass.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            m_weightsParameter = m_gaussianBlurEffect.Parameters["SampleWeights"];
            m_offsetsParameter = m_gaussianBlurEffect.Parameters["SampleOffsets"];

            // The first sample always has a zero offset.
            m_sampleWeights[0] = ComputeGaussian(0);
            // Index 0 holds the centre sample, and the pairs fill indices 1 to 14.
            m_sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = m_sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < SAMPLE_COUNT / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                // Odd indices hold the positive tap and even indices the matching negative tap,
                // both with the same weight.
                m_sampleWeights[i * 2 + 1] = weight;
                m_sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                // With dx = 1/320, the seven pairs sit at plus and minus 1.5, 3.5, 5.5 and so on
                // up to 13.5 texels, or 13.5/320 in texture coordinates for the outermost pair.
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                m_sampleOffsets[i * 2 + 1] = delta;
                m_sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < m_sampleWeights.Length; i++)
            {
                // Dividing by the total makes the weights sum to one whatever BlurAmount is, so
                // the blur neither brightens nor darkens the image. It also cancels the constant
                // factor in ComputeGaussian.
                m_sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            m_weightsParameter.SetValue(m_sampleWeights);
            m_offsetsParameter.SetValue(m_sampleOffsets);
        }
        /// <summary>
        /// Advances the shader clock, creates the bloom settings on the first call, then steps any
        /// running transition.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // TimeSpan.Milliseconds is the millisecond part of the elapsed time, so the clock
            // gains 2 units per second. A 16 ms frame adds 0.032.
            m_curTimer += gameTime.ElapsedGameTime.Milliseconds / 500.0f;
            // First call only: a new settings object is filled from preset 0, which the draw paths
            // require.
            if (m_settings == null)
            {
                m_settings = new BloomSettings();
                ResetSettings(BloomSettings.PresetSettings[0]);    
            }
            // Transitions advance once per Update call, not by elapsed time, so their length is
            // measured in ticks.
            UpdateSettings(gameTime);
        }
        /// <summary>
        /// Steps the bloom values toward the transition target each tick and snaps them to a final
        /// state when the tick count is reached.
        /// </summary>
        void UpdateSettings(GameTime _gameTime)
        {
            if (m_settingsTransition)
            {
                // Incremented before the check, so increments apply on ticks 1 to max-1, and the
                // tick that reaches max does the final reset instead.
                ++m_transition.TransitionTimer;
                if (m_transition.TransitionTimer < m_maxCurTimer)
                    switch (m_transition.TypeTransition)
                    {
                        case TransitionType.BOUNCE:
                            // BOUNCE rises during the first half and falls during the second. With
                            // max = 90, ticks 1 to 44 add (44 steps) and ticks 45 to 89 subtract
                            // (45 steps), so the final ResetSettings is what puts the values back
                            // exactly at StartSettings.
                            if (m_transition.TransitionTimer < (m_maxCurTimer / 2))
                            {
                                m_settings.BaseIntensity += m_baseIntensityInc;
                                m_settings.BaseSaturation += m_baseSaturationInc;
                                m_settings.BloomIntensity += m_bloomIntensityInc;
                                m_settings.BloomSaturation += m_bloomSaturationInc;
                                m_settings.BloomThreshold += m_bloomThresholdInc;
                                m_settings.BlurAmount += m_blurAmountInc;
                            }
                            else
                            {
                                m_settings.BaseIntensity -= m_baseIntensityInc;
                                m_settings.BaseSaturation -= m_baseSaturationInc;
                                m_settings.BloomIntensity -= m_bloomIntensityInc;
                                m_settings.BloomSaturation -= m_bloomSaturationInc;
                                m_settings.BloomThreshold -= m_bloomThresholdInc;
                                m_settings.BlurAmount -= m_blurAmountInc;
                            }
                            break;
                        case TransitionType.ON:
                            m_settings.BaseIntensity += m_baseIntensityInc;
                            m_settings.BaseSaturation += m_baseSaturationInc;
                            m_settings.BloomIntensity += m_bloomIntensityInc;
                            m_settings.BloomSaturation += m_bloomSaturationInc;
                            m_settings.BloomThreshold += m_bloomThresholdInc;
                            m_settings.BlurAmount += m_blurAmountInc;
                            break;
                        case TransitionType.OFF:
                            m_settings.BaseIntensity -= m_baseIntensityInc;
                            m_settings.BaseSaturation -= m_baseSaturationInc;
                            m_settings.BloomIntensity -= m_bloomIntensityInc;
                            m_settings.BloomSaturation -= m_bloomSaturationInc;
                            m_settings.BloomThreshold -= m_bloomThresholdInc;
                            m_settings.BlurAmount -= m_blurAmountInc;
                            break;
                    }
                else
                {
                    // The final tick discards any accumulated float drift by copying a preset
                    // outright.
                    switch(m_transition.TypeTransition)
                    {
                        case TransitionType.BOUNCE:
                            ResetSettings(m_transition.StartSettings);
                            // BOUNCE and OFF both end back in GAUSSIAN mode at the start values,
                            // while ON keeps its mode and ends at the end values.
                            CurPostProcess = POST_PROCESS.GAUSSIAN;
                            break;
                        case TransitionType.OFF:
                            ResetSettings(m_transition.StartSettings);
                            CurPostProcess = POST_PROCESS.GAUSSIAN;
                            break;
                        case TransitionType.ON:
                            ResetSettings(m_transition.EndSettings);
                            break;
                    }
                    // Clearing the flag is what allows the next SetTransition call to be accepted.
                    m_settingsTransition = false;
                }
            }
        }
        /// <summary>
        /// Gaussian weight for a tap n texels from the centre, using BlurAmount as the spread. The
        /// leading factor is the same for every n, so only the exponential part matters after
        /// normalization.
        /// </summary>
        float ComputeGaussian(float n)
        {
            float theta = this.BloomSettings.BlurAmount;

            // With BlurAmount = 2: n=0 gives 1/sqrt(4π) ≈ 0.282, and n=1 gives 0.282 × e^(-1/8) ≈
            // 0.249. A larger BlurAmount flattens the curve and widens the blur.
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) * Math.Exp(-(n * n) / (2 * theta * theta)));
        }
        /// <summary>
        /// Starts a transition unless one is already running, in which case the call is ignored
        /// entirely, mode switch included. _timer is the length in Update ticks.
        /// </summary>
        public void SetTransition(int _timer, TransitionType _type, BloomSettings _start, BloomSettings _end, POST_PROCESS _blur, int _idx)
        {
            if (m_settingsTransition == false)
            {
                m_settingsTransition = true;
                // Restarting the tick count at zero also resets the progress that DrawRedFilter
                // and DrawDeath compute from it.
                m_transition.TransitionTimer = 0;
                m_transition.TypeTransition = _type;
                m_transition.StartSettings = _start;
                m_transition.EndSettings = _end;
                m_transition.Idx = _idx;
                // The draw mode changes right away, before any bloom value has moved.
                CurPostProcess = _blur;
                m_maxCurTimer = _timer;
                // Restarts the shader animation clock so time-driven effects begin from zero.
                m_curTimer = 0.0f;
                // Linear step per tick. For example, a BloomThreshold going from 0.25 to 0.75 over
                // 20 ticks changes by 0.5 / 20 = 0.025 each tick.
                m_bloomThresholdInc = (_end.BloomThreshold - _start.BloomThreshold) / _timer;
                m_blurAmountInc = (_end.BlurAmount - _start.BlurAmount) / _timer;
                m_bloomIntensityInc = (_end.BloomIntensity - _start.BloomIntensity) / _timer;
                m_baseIntensityInc = (_end.BaseIntensity - _start.BaseIntensity) / _timer;
                m_bloomSaturationInc = (_end.BloomSaturation - _start.BloomSaturation) / _timer;
                m_baseSaturationInc = (_end.BaseSaturation - _start.BaseSaturation) / _timer;
                // BOUNCE covers the full distance in half the ticks and then returns, so each step
                // is doubled: over 90 ticks, a change of 3 becomes 3/90 × 2 ≈ 0.067 per tick.
                if (_type == TransitionType.BOUNCE)
                {
                    m_bloomThresholdInc *= 2;
                    m_blurAmountInc *= 2;
                    m_bloomIntensityInc *= 2;
                    m_baseIntensityInc *= 2;
                    m_bloomSaturationInc *= 2;
                    m_baseSaturationInc *= 2;
                }
            }
        }
        /// <summary>
        /// Returns the Idx of the current transition, or of the last one after it has finished.
        /// </summary>
        public int GetIdxTransition()
        {
            return m_transition.Idx;
        }
        /// <summary>
        /// Unpacks a preset such as an entry of PresetTrans. The same running-transition guard
        /// applies.
        /// </summary>
        public void SetTransition(PostProcessTransition _trans)
        {
            SetTransition(_trans.TransitionTimer, _trans.TypeTransition, _trans.StartSettings, _trans.EndSettings, _trans.Blur, _trans.Idx);
        }
        /// <summary>
        /// True from an accepted SetTransition until the tick where UpdateSettings snaps the
        /// values.
        /// </summary>
        public bool TransitionRunning()
        {
            return m_settingsTransition;
        }
        /// <summary>
        /// GRID mode: bright pass, a horizontal-only blur, a bloom combine into the quarter-size
        /// m_renderTarget1, then the grid effect stretches that to full screen using m_viewMatrix.
        /// </summary>
        void DrawPerPixLight()
        {
            m_gridEffect.Parameters["WorldViewProjection"].SetValue(m_viewMatrix);

            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);

            // Only the horizontal pass runs here, so the bloom is smeared sideways only.
            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            // Each DrawFullscreenQuad with a target already unbinds it at the end, so this leaves
            // the back buffer bound as well.
            Game.GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            // Slot 1 carries the original scene for the combine. Slot 0 is taken by the texture
            // that SpriteBatch draws.
            Game.GraphicsDevice.Textures[1] = m_resolveTarget;

            // The combine result goes to the quarter-size m_renderTarget1 rather than to the
            // screen, so the grid pass reads a low-resolution image.
            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
            // Final pass straight to the back buffer at full resolve-target size.
            DrawFullscreenQuad(
                m_renderTarget1,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_gridEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// Same chain as DrawPerPixLight, except that the grid effect receives the animation clock
        /// as fTimer instead of the view matrix.
        /// </summary>
        void DrawGrid()
        {
            m_gridEffect.Parameters["fTimer"].SetValue(m_curTimer);
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);

            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            Game.GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            Game.GraphicsDevice.Textures[1] = m_resolveTarget;

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
            DrawFullscreenQuad(
                m_renderTarget1,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_gridEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// MOTION mode: bright pass, one horizontal blur, then the combine drawn directly to the
        /// screen with the scene in slot 1.
        /// </summary>
        void DrawMotion()
        {
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);

            // No vertical pass follows, so the blur stays horizontal.
            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            Game.GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            Game.GraphicsDevice.Textures[1] = m_resolveTarget;

            // The quarter-size blurred image is stretched to full size by the draw rectangle.
            DrawFullscreenQuad(
                m_renderTarget2,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// Standard bloom: bright pass, horizontal then vertical blur, and combine into the
        /// quarter-size m_renderTarget2, which is returned for DrawRadial to process further.
        /// </summary>
        Texture2D DrawGaussian(bool isLastOperation)
        {
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);

            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);

            // The vertical pass uses the height for its texel size. The result lands back in
            // m_renderTarget1.
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            // The combine reads the blurred bloom from slot 0 and the original scene from slot 1.
            Game.GraphicsDevice.Textures[1] = m_resolveTarget;

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);

            // The combined image is only 1/4 of the resolve size in each axis, so the caller
            // scales it up when drawing.
            return m_renderTarget2;
        }

        /// <summary>
        /// GAUSSIAN mode. When PlayerCurrentLayer is 1, a haze shader is applied first and the
        /// image is bloomed. Otherwise it runs plain bloom followed by the distortion pass with
        /// _distortionMap.
        /// </summary>
        void DrawGaussian(RenderTarget2D _distortionMap)
        {
            EffectParameterCollection parameters;
            if (PlayerCurrentLayer == 1)
            {
                m_vagueFeuEffect.Parameters["minX"].SetValue(0f);
                // The haze region in 0..1 coordinates covers the full width and the lower part of
                // the screen from y = 0.55 down.
                m_vagueFeuEffect.Parameters["minY"].SetValue(0.55f);
                m_vagueFeuEffect.Parameters["maxX"].SetValue(1f);
                m_vagueFeuEffect.Parameters["maxY"].SetValue(1f);
                m_vagueFeuEffect.Parameters["fTimer"].SetValue(m_curTimer);
                // The same haze pass runs twice: once at full size into m_renderTarget3 to serve
                // as the base image, and once at quarter size into m_renderTarget1 to feed the
                // bloom chain.
                DrawFullscreenQuad(
                    m_resolveTarget, m_renderTarget3,
                    m_vagueFeuEffect,
                    IntermediateBuffer.FinalResult);
                DrawFullscreenQuad(
                    m_resolveTarget, m_renderTarget1,
                    m_vagueFeuEffect,
                    IntermediateBuffer.FinalResult);

                // Nothing rebinds slot 1 before the final combine, so that combine uses this hazed
                // full-size image as its base instead of the raw scene. DrawFullscreenQuad
                // restores slot 1 after each Apply.
                Game.GraphicsDevice.Textures[1] = m_renderTarget3; 
                m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                    this.BloomSettings.BloomThreshold);

                DrawFullscreenQuad(
                    m_renderTarget1, m_renderTarget2,
                    m_bloomExtractEffect,
                    IntermediateBuffer.PreBloom);
                // m_renderTarget2 has the same size as m_renderTarget1, so the texel step matches
                // the other modes.
                SetBlurEffectParameters(1.0f / (float)m_renderTarget2.Width, 0);

                DrawFullscreenQuad(
                    m_renderTarget2, m_renderTarget1,
                    m_gaussianBlurEffect,
                    IntermediateBuffer.BlurredHorizontally);

                SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

                DrawFullscreenQuad(
                    m_renderTarget1, m_renderTarget2,
                    m_gaussianBlurEffect,
                    IntermediateBuffer.BlurredBothWays);
                Game.GraphicsDevice.SetRenderTarget(null);

                // Combine the original image with the blurred version.
                parameters = m_bloomCombineEffect.Parameters;

                parameters["BloomIntensity"].SetValue(
                    this.BloomSettings.BloomIntensity);
                parameters["BaseIntensity"].SetValue(
                    this.BloomSettings.BaseIntensity);
                parameters["BloomSaturation"].SetValue(
                    this.BloomSettings.BloomSaturation);
                parameters["BaseSaturation"].SetValue(
                    this.BloomSettings.BaseSaturation);

                // This branch ends on the combine drawn straight to the screen, and _distortionMap
                // is not used.
                DrawFullscreenQuad(
                    m_renderTarget2,
                    m_resolveTarget.Width, m_resolveTarget.Height,
                    m_bloomCombineEffect,
                    IntermediateBuffer.FinalResult);
            }
            else
            {
                // Plain branch: the usual bright pass and two-way blur, then the combine is
                // written full-size into m_renderTarget3 for the distortion pass.
                m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                    this.BloomSettings.BloomThreshold);

                DrawFullscreenQuad(
                    m_resolveTarget, m_renderTarget1,
                    m_bloomExtractEffect,
                    IntermediateBuffer.PreBloom);
                SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

                DrawFullscreenQuad(
                    m_renderTarget1, m_renderTarget2,
                    m_gaussianBlurEffect,
                    IntermediateBuffer.BlurredHorizontally);
                SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

                DrawFullscreenQuad(
                    m_renderTarget2, m_renderTarget1,
                    m_gaussianBlurEffect,
                    IntermediateBuffer.BlurredBothWays);
                Game.GraphicsDevice.SetRenderTarget(null);

                // Combine the original image with the blurred version.
                parameters = m_bloomCombineEffect.Parameters;

                parameters["BloomIntensity"].SetValue(
                    this.BloomSettings.BloomIntensity);
                parameters["BaseIntensity"].SetValue(
                    this.BloomSettings.BaseIntensity);
                parameters["BloomSaturation"].SetValue(
                    this.BloomSettings.BloomSaturation);
                parameters["BaseSaturation"].SetValue(
                    this.BloomSettings.BaseSaturation);

                Game.GraphicsDevice.Textures[1] = m_resolveTarget;
                // The quarter-size blur is scaled up into full-size m_renderTarget3 during the
                // combine.
                DrawFullscreenQuad(
                    m_renderTarget1, m_renderTarget3,
                    m_bloomCombineEffect,
                    IntermediateBuffer.FinalResult);
                // The distortion map replaces the scene in slot 1, so the distortion effect reads
                // it as its second input.
                Game.GraphicsDevice.Textures[1] = _distortionMap;
                m_distortionEffect.Parameters["rect"].SetValue(m_blackScreenCoord);
                DrawFullscreenQuad(
                    m_renderTarget3,
                    m_resolveTarget.Width, m_resolveTarget.Height,
                    m_distortionEffect,
                    IntermediateBuffer.FinalResult);
            }
        }

        /// <summary>
        /// Same bloom chain as the plain GAUSSIAN branch, but the final full-screen pass uses the
        /// lightning effect with _distortionMap in slot 1 and sets no "rect" parameter.
        /// </summary>
        void DrawBlackScreen(RenderTarget2D _distortionMap)
        {
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);
            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            // Combine the original image with the blurred version.
            var parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            Game.GraphicsDevice.Textures[1] = m_resolveTarget;
            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget3,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
            Game.GraphicsDevice.Textures[1] = _distortionMap;
            DrawFullscreenQuad(
                m_renderTarget3,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_lightEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// REDFILTER mode: the red filter's strength follows the current transition's progress,
        /// then the filtered image is bloomed and passed through the distortion effect.
        /// </summary>
        void DrawRedFilter(RenderTarget2D _distortionMap)
        {
            if (m_transition.TypeTransition == TransitionType.BOUNCE)
            {
                // BOUNCE gives a triangle from 0 up to about 1 and back. With max 50, tick 10
                // gives 10/50×2 = 0.4, tick 25 gives (50-25)/50×2 = 1.0, and tick 40 gives
                // (50-40)/50×2 = 0.4.
                if (m_transition.TransitionTimer < (m_maxCurTimer/2))
                {
                    float fTimer = (float)m_transition.TransitionTimer / (float)m_maxCurTimer;
                    m_redFilterEffect.Parameters["fTimer"].SetValue(fTimer * 2);
                }
                else
                {
                    float fTimer = ((float)m_maxCurTimer - (float)m_transition.TransitionTimer) / (float)m_maxCurTimer;
                    m_redFilterEffect.Parameters["fTimer"].SetValue(fTimer * 2);
                }
            }
            else if (m_transition.TypeTransition == TransitionType.ON)
            {
                // ON ramps linearly from 0 toward 1. Over 30 ticks, tick 15 gives 0.5.
                float fTimer = (float)m_transition.TransitionTimer / (float)m_maxCurTimer;
                m_redFilterEffect.Parameters["fTimer"].SetValue(fTimer);
            }
            else if (m_transition.TypeTransition == TransitionType.OFF)
            {
                // OFF runs the same ramp backward, from 1 toward 0.
                float fTimer = ((float)m_maxCurTimer - (float)m_transition.TransitionTimer) / (float)m_maxCurTimer;
                m_redFilterEffect.Parameters["fTimer"].SetValue(fTimer);
            }
            // The filtered image goes to full-size m_renderTarget3, which serves as the combine's
            // base through slot 1, and to quarter-size m_renderTarget1, which feeds the bloom
            // chain.
            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget3,
                m_redFilterEffect,
                IntermediateBuffer.FinalResult);
            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_redFilterEffect,
                IntermediateBuffer.FinalResult);

            // Slot 1 keeps this filtered image through the blur passes and into the combine,
            // because DrawFullscreenQuad restores it after each Apply.
            Game.GraphicsDevice.Textures[1] = m_renderTarget3; 
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);
            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            // Combine the original image with the blurred version.
            var parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            // The combine writes into full-size m_renderTarget1Mort, because m_renderTarget3 is
            // still bound as the base image in slot 1.
            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1Mort,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
            // Only after the combine is slot 1 switched to the distortion map for the final pass.
            Game.GraphicsDevice.Textures[1] = _distortionMap;
            m_distortionEffect.Parameters["rect"].SetValue(m_blackScreenCoord);
            DrawFullscreenQuad(
                m_renderTarget1Mort,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_distortionEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// RADIAL mode: bloom at quarter size, radial blur while scaling up into m_renderTarget3,
        /// then distortion to the screen.
        /// </summary>
        void DrawRadial(RenderTarget2D _distortionMap)
        {
            // DrawGaussian(false) runs first as the argument and returns the quarter-size combine.
            // The radial pass then enlarges it to full size.
            DrawFullscreenQuad(
                DrawGaussian(false), m_renderTarget3,
                m_radialBlurEffect,
                IntermediateBuffer.BlurredBothWays);

            // Slot 1 is changed only after the bloom chain, so the combine inside DrawGaussian
            // still saw the scene there.
            Game.GraphicsDevice.Textures[1] = _distortionMap;

            m_distortionEffect.Parameters["rect"].SetValue(m_blackScreenCoord);
            DrawFullscreenQuad(
                m_renderTarget3,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_distortionEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// SOBEL mode: standard bloom combined into quarter-size m_renderTarget2, then the Sobel
        /// effect draws it full-screen at a brightness of 1.
        /// </summary>
        void DrawSobel()
        {
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);

            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            Game.GraphicsDevice.Textures[1] = m_resolveTarget;

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
            m_sobelEffect.Parameters["Brightness"].SetValue(1f);
            // This pass is tagged PreBloom, so the Sobel effect is applied for any ShowBuffer
            // setting, from PreBloom onward.
            DrawFullscreenQuad(
                m_renderTarget2,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_sobelEffect,
                IntermediateBuffer.PreBloom);
        }
        /// <summary>
        /// EXPLOSION mode: standard bloom into m_renderTarget2, then the explosion shader draws to
        /// the screen, centred where SetExplosionCenter last pointed and animated by the shader
        /// clock.
        /// </summary>
        void DrawExplosion()
        {
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);
            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            // Combine the original image with the blurred version.
            var parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            Game.GraphicsDevice.Textures[1] = m_resolveTarget;
            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
            m_explosionEffect.Parameters["center"].SetValue(ExplosionCenter);
            // m_curTimer restarts at 0 when SetTransition starts the explosion preset, so the
            // effect animates from its beginning.
            m_explosionEffect.Parameters["time"].SetValue(m_curTimer);
            // The identity matrix leaves the quad's positions untransformed for this shader.
            m_explosionEffect.Parameters["matWorldViewProj"].SetValue(Matrix.Identity);
            DrawFullscreenQuad(
                m_renderTarget2,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_explosionEffect,
                IntermediateBuffer.BlurredBothWays);
        }
        /// <summary>
        /// RIPPLE mode: a single pass that ripples the scene straight onto the screen without
        /// bloom.
        /// </summary>
        void DrawRipple()
        {
            // The wave parameter is 4π/3 ≈ 4.19.
            m_rippleEffect.Parameters["wave"].SetValue(4.0f * MathHelper.Pi / 3.0f);
            m_rippleEffect.Parameters["distortion"].SetValue(1);

            // (0.5, 0.5) is the centre of the texture, so the ripple spreads from the middle of
            // the screen.
            m_rippleEffect.Parameters["centerCoord"].SetValue(new Vector2(0.5f, 0.5f));
            DrawFullscreenQuad(
                m_resolveTarget,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_rippleEffect,
                IntermediateBuffer.BlurredBothWays);
        }
        /// <summary>
        /// VAGUE mode: the animated poison haze is applied over the whole image, then the result is
        /// bloomed and combined with the hazed full-size image as its base.
        /// </summary>
        void DrawVague()
        {
            // The haze animates with the shader clock, which SetTransition reset to 0.
            m_vagueEffect.Parameters["fTimer"].SetValue(m_curTimer);
            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget3,
                m_vagueEffect,
                IntermediateBuffer.FinalResult);
            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_vagueEffect,
                IntermediateBuffer.FinalResult);

            // Slot 1 holds the hazed full-size image until the final combine, which sets no other
            // base texture.
            Game.GraphicsDevice.Textures[1] = m_renderTarget3; 
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);
            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            // Combine the original image with the blurred version.
            var parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);
            DrawFullscreenQuad(
                m_renderTarget2,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// COLOR mode: the color shader with curEffect 0 runs into the quarter-size target first,
        /// then goes through bloom, and the combine uses the original scene as its base.
        /// </summary>
        void DrawColor()
        {
            m_colorEffect.Parameters["curEffect"].SetValue(0.0f);
            m_colorEffect.Parameters["fTimer"].SetValue(m_curTimer);
            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1,
                m_colorEffect,
                IntermediateBuffer.BlurredBothWays);
            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);
            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            // m_renderTarget3 is full size, so this horizontal pass enlarges the quarter-size
            // image, and the vertical pass after it shrinks it back into m_renderTarget1.
            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget3,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget3, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            // Combine the original image with the blurred version.
            var parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);

            // The base in slot 1 is the raw scene, so the color effect reaches the screen only
            // through the bloom layer.
            Game.GraphicsDevice.Textures[1] = m_resolveTarget;
            DrawFullscreenQuad(
                m_renderTarget1,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// DEATH mode: a color pass whose progress follows the transition timer, then bloom, a
        /// combine with the colored image as base, and the distortion pass.
        /// </summary>
        void DrawDeath(RenderTarget2D _distortionMap)
        {
            m_colorEffect.Parameters["curEffect"].SetValue(0.0f);
            if (m_transition.TypeTransition == TransitionType.ON)
            {
                // ON sends the raw tick count and the length, for example fTimer 45 of fMaxTimer
                // 90. OFF sends the remaining ticks instead, so it runs backward.
                m_colorEffect.Parameters["fMaxTimer"].SetValue(m_maxCurTimer);
                m_colorEffect.Parameters["fTimer"].SetValue(m_transition.TransitionTimer);
            }
            else if (m_transition.TypeTransition == TransitionType.OFF)
            {
                m_colorEffect.Parameters["fMaxTimer"].SetValue(m_maxCurTimer);
                m_colorEffect.Parameters["fTimer"].SetValue(m_maxCurTimer - m_transition.TransitionTimer);
            }
            else if (m_transition.TypeTransition == TransitionType.BOUNCE)
            {
                // BOUNCE uses half the length as the maximum. With 90 ticks, fMaxTimer is 45, tick
                // 30 sends 30, and tick 60 sends 90-60 = 30, so the effect peaks in the middle.
                m_colorEffect.Parameters["fMaxTimer"].SetValue(m_maxCurTimer / 2);
                if (m_transition.TransitionTimer < (m_maxCurTimer / 2))
                {
                    m_colorEffect.Parameters["fTimer"].SetValue(m_transition.TransitionTimer);
                }
                else
                {
                    m_colorEffect.Parameters["fTimer"].SetValue(m_maxCurTimer - m_transition.TransitionTimer);
                }
            }
            // The colored image is kept at full size in m_renderTarget1Mort. It feeds the bright
            // pass and is later the combine's base.
            DrawFullscreenQuad(
                m_resolveTarget, m_renderTarget1Mort,
                m_colorEffect,
                IntermediateBuffer.PreBloom);

            m_bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                this.BloomSettings.BloomThreshold);

            // Drawing into the quarter-size m_renderTarget2 downsamples the colored image for the
            // blur.
            DrawFullscreenQuad(
                m_renderTarget1Mort, m_renderTarget2,
                m_bloomExtractEffect,
                IntermediateBuffer.PreBloom);

            SetBlurEffectParameters(1.0f / (float)m_renderTarget1.Width, 0);

            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget1,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredHorizontally);
            SetBlurEffectParameters(0, 1.0f / (float)m_renderTarget1.Height);

            DrawFullscreenQuad(
                m_renderTarget1, m_renderTarget2,
                m_gaussianBlurEffect,
                IntermediateBuffer.BlurredBothWays);
            Game.GraphicsDevice.SetRenderTarget(null);

            // Combine the original image with the blurred version.
            var parameters = m_bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(
                this.BloomSettings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(
                this.BloomSettings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(
                this.BloomSettings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(
                this.BloomSettings.BaseSaturation);
            // The colored full-size image, not the raw scene, is the base for the combine.
            Game.GraphicsDevice.Textures[1] = m_renderTarget1Mort;
            DrawFullscreenQuad(
                m_renderTarget2, m_renderTarget3,
                m_bloomCombineEffect,
                IntermediateBuffer.FinalResult);
            // Slot 1 switches to the distortion map only for the last pass.
            Game.GraphicsDevice.Textures[1] = _distortionMap;
            m_distortionEffect.Parameters["rect"].SetValue(m_blackScreenCoord);
            DrawFullscreenQuad(
                m_renderTarget3,
                m_resolveTarget.Width, m_resolveTarget.Height,
                m_distortionEffect,
                IntermediateBuffer.FinalResult);
        }
        /// <summary>
        /// Renders the current mode to the back buffer. _distortionMap is used by GAUSSIAN
        /// (non-fire branch), RADIAL, REDFILTER and DEATH. A mode value with no matching case draws
        /// nothing this frame.
        /// </summary>
        public void Draw(RenderTarget2D _distortionMap)
		{
            if (Visible)
            {
                switch (CurPostProcess)
                {
                    case POST_PROCESS.GAUSSIAN:
                        {
                            DrawGaussian(_distortionMap);
                            break;
                        }
                    case POST_PROCESS.RADIAL:
                        {
                            DrawRadial(_distortionMap);
                            break;
                        }
                    case POST_PROCESS.RIPPLE:
                        {
                            DrawRipple();
                            break;
                        }
                    case POST_PROCESS.SOBEL:
                        {
                            DrawSobel();
                            break;
                        }
                    case POST_PROCESS.VAGUE:
                        {
                            DrawVague();
                            break;
                        }
                    case POST_PROCESS.DEATH:
                        {
                            DrawDeath(_distortionMap);
                            break;
                        }
                    case POST_PROCESS.COLOR:
                        {
                            DrawColor();
                            break;
                        }
                    case POST_PROCESS.REDFILTER:
                        {
                            DrawRedFilter(_distortionMap);
                            break;
                        }
                    case POST_PROCESS.EXPLOSION:
                        {
                            DrawExplosion();
                            break;
                        }
                    case POST_PROCESS.MOTION:
                        {
                            DrawMotion();
                            break;
                        }
                    case POST_PROCESS.GRID:
                        {
                            DrawPerPixLight();
                            break;
                        }
                }
            }
            else
            {
                // With Visible false, a null effect turns this into a straight copy of the scene
                // at full size.
                DrawFullscreenQuad(
                    m_resolveTarget,
                    m_resolveTarget.Width, m_resolveTarget.Height,
                    null,
                    IntermediateBuffer.FinalResult);
            }
		}
        /// <summary>
        /// Binds the target, draws the texture at that target's size, then unbinds it, so the back
        /// buffer is current again after every call.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                    Effect effect, IntermediateBuffer currentBuffer)
        {
            // Setting the target before drawing makes the quad's size, and so the scaling, follow
            // the target's dimensions.
            Game.GraphicsDevice.SetRenderTarget(renderTarget);
            
            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height,
                               effect, currentBuffer);
            Game.GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Workhorse method for drawing an instance of the standard fullscreen quad
        /// with a custom shader. This supports an optional current buffer indicator,
        /// so that when the user is cycling through the intermediate buffers to see
        /// how each stage of the pipeline looks, it only invokes the custom effect
        /// shaders on the buffer which is actually selected for display.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            // Begin the custom effect, if it is currently selected.
            if (Game.GraphicsDevice.GetRenderTargets().Length == 0) {
                // An empty render-target list means the back buffer is bound. Only those draws are
                // transformed by the translation matrix from PC_GFX_PARAMS, while off-screen
                // passes keep the default transform. BlendState.Opaque overwrites the destination
                // instead of blending.
                m_spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, null, PC_GFX_PARAMS.m_matrixTranslation);
            } else {
                m_spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            }
            // In Immediate mode SpriteBatch sets its own shader at Begin, so the effect pass must
            // be applied after Begin to replace it for this draw. A null effect makes the draw a
            // plain copy. Apply binds every sampler from the effect's own texture parameters, so
            // the second texture that the caller put in slot 1 is put back after it.
            if (m_showBuffer >= currentBuffer && effect != null)
            {
                // Slot 0 is left to SpriteBatch, which binds the drawn texture there during Draw.
                Texture texture1 = Game.GraphicsDevice.Textures[1];
                effect.CurrentTechnique.Passes[0].Apply();
                Game.GraphicsDevice.Textures[1] = texture1;
            }

            // Draw the quad.
            m_spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            // In Immediate mode the quad is submitted as it is drawn, and End closes the batch
            // before the next pass changes targets or parameters.
            m_spriteBatch.End();
        }
    }
}
