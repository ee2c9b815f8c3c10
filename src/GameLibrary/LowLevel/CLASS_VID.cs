/*
 * Plays a video as a drawable object in the CLASS_GPH system. The constructor loads the video
 * through a ContentManager and can attach subtitles. Process keeps the subtitles on the video
 * clock. Ark_VidDisplayToZSort queues the object into a CLASS_ZSORT list chosen by shader type,
 * and Ark_VidDisplay draws the current frame through the shared SpriteBatch. When drawing, it
 * coordinates batch Begin/End and blend state with the other drawables through the m_gphDsp
 * fields. The override block maps the generic m_gph properties onto the m_vid fields so generic
 * code can move, tint and sort videos.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GameLibrary.LowLevel
{
    /// <summary>
    /// The player's frames are drawn as a single sprite covering the whole video size.
    /// </summary>
    public class CLASS_VID : CLASS_GPH
    {
        // environment container
        private ContentManager m_vidContent;

        // data
        public Microsoft.Xna.Framework.Media.Video m_vidVideo;
        public Microsoft.Xna.Framework.Media.VideoPlayer m_vidVideoPlayer;
        /// <summary>
        /// Keeps the last frame fetched from the player, so a paused or stopped video still draws
        /// its last image.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Texture2D m_vidTexture;
        public CLASS_SUBTITLES m_vidSubtitles;

        // position accessor
        public float m_vidX { get; set; }
        public float m_vidY { get; set; }
        private float m_vidZDisplay = 0;
        /// <summary>
        /// Stored internally divided by 1000. Example: setting 500 stores 0.5 and reads back 500.
        /// </summary>
        public float m_vidZ
        {
            get { return m_vidZDisplay * 1000; }
            set { this.m_vidZDisplay = value / 1000; }
	    }

        // size accessor
        public int m_vidWidth;
        public int m_vidHeight;

        // scale accessor
        public float m_vidScaleX { get; set; }
        public float m_vidScaleY { get; set; }

        // angle accessor
        private float m_vidRotationDisplay = 0;
        /// <summary>
        /// Stored as radians of the negated angle. Example: setting 90 stores -π/2 and reads back
        /// 90.
        /// </summary>
        public float m_vidRotation
        {
            get { return -MathHelper.ToDegrees(this.m_vidRotationDisplay); }
            set { this.m_vidRotationDisplay = MathHelper.ToRadians(-value); }
        }

        // transparency accessor
        public float m_vidOriginX;
        public float m_vidOriginY;
        private Color m_vidRGBAPriv;
        public Color m_vidRGBA
        {
            get
            {
                return m_vidRGBAPriv;
            }
            set
            {
                m_vidRGBAPriv = value;
                // Keeps a copy premultiplied by alpha for drawing. Example: alpha 128 scales every
                // channel by about 0.502.
                m_vidRGBAPreMult = m_vidRGBAPriv * (((float)m_vidRGBAPriv.A) / 255f);
            }
        }
        public Color m_vidRGBAPreMult;
        /// <summary>
        /// Exposes the color as 0xRRGGBBAA by moving bytes to and from PackedValue, which holds R
        /// in its low byte and A in its high byte. Example: 0xFF000080 is red at half alpha. The
        /// setter premultiplies using the low byte, which is alpha.
        /// </summary>
        public uint m_vidRGBAHexa
        {
            get
            {
                return (uint)(m_vidRGBA.PackedValue << 24 & 0xff000000) | (uint)(m_vidRGBA.PackedValue >> 24 & 0xff) |
                        (uint)(m_vidRGBA.PackedValue >> 8 & 0xff00) | (uint)(m_vidRGBA.PackedValue << 8 & 0xff0000);
            }
            set
            {
                m_vidRGBAPriv.PackedValue = (uint)(value << 24 & 0xff000000) | (uint)(value >> 24 & 0xff) | (uint)(value >> 8 & 0xff00) | (uint)(value << 8 & 0xff0000);
                m_vidRGBAPreMult = m_vidRGBAPriv * (((float)(value & 0xff)) / 255f);
            }
        }

        // data with no accessor
        public FLG_GPH m_vidFlg;
        private bool m_vidAdditive;

        // display shortcuts
        public bool m_vidCameraOn;
        public SHADER_TYPE m_vidShaderType;
        /// <summary>
        /// Write-only switch: true selects POSTPROCESS and false selects NONE.
        /// </summary>
        public bool m_vidShaderGlobalOn
        {
            set { m_vidShaderType = value ? SHADER_TYPE.POSTPROCESS : SHADER_TYPE.NONE; }
        }

        /// <summary>
        /// Static, so one camera matrix applies to every video that has m_vidCameraOn set.
        /// </summary>
        static public Matrix m_vidCamera = Matrix.Identity;

        /// <summary>
        /// Chains with no subtitle file, so m_vidSubtitles stays null.
        /// </summary>
        public CLASS_VID(string _fichierVid, ContentManager _content, SpriteBatch _spriteBatch)
            :this(_fichierVid, null, _content, _spriteBatch)
        {
        }

        public CLASS_VID(string _fichierVid, string _fichierSub, ContentManager _content, SpriteBatch _spriteBatch)
        {
            m_vidContent = _content;

            // Assigned before the subtitles are built, because CLASS_SUBTITLES receives this
            // batch.
            m_gphSpriteBatch = _spriteBatch;

            m_vidVideo = m_vidContent.Load<Microsoft.Xna.Framework.Media.Video>(_fichierVid);
            m_vidVideoPlayer = new Microsoft.Xna.Framework.Media.VideoPlayer();
            m_vidTexture = null;

            if(_fichierSub != null)
                m_vidSubtitles = new CLASS_SUBTITLES(_fichierSub, this, m_vidContent, m_gphSpriteBatch);
            else
                m_vidSubtitles = null;

            m_vidX = 0;
            m_vidY = 0;
            m_vidZ = 0;
            m_vidWidth = m_vidVideo.Width;
            m_vidHeight = m_vidVideo.Height;
            m_vidScaleX = 1;
            m_vidScaleY = 1;
            m_vidRotation = 0;
            m_vidRGBAHexa = 0xffffffff;
            m_vidRGBAPreMult = Color.White;
            m_vidFlg = FLG_GPH.VISIBLE;
            m_vidAdditive = false;
            // Rotation and scaling pivot on the center of the video.
            m_vidOriginX = m_vidVideo.Width / 2f;
            m_vidOriginY = m_vidVideo.Height / 2f;
            m_vidCameraOn = false;
            m_vidShaderGlobalOn = false;
        }

        // destroy the CLASS_VID instance
        public override void Dispose()
        {
            m_vidContent = null;
            m_vidVideo = null;
            // Disposes the player and subtitles. The video and texture references are only
            // dropped. Any later call that uses the player throws, because it is null.
            m_vidVideoPlayer.Dispose ();
            m_vidVideoPlayer = null;
            m_vidTexture = null;

            if (m_vidSubtitles != null)
            {
                m_vidSubtitles.Dispose ();
                m_vidSubtitles = null;
            }

            base.Dispose ();
        }

        // methods using directly the CLASS_VID properties
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        public void Ark_VidSetAdditive(bool _additive)
        {
            m_vidAdditive = _additive;
        }

        public void Ark_VidResetFlg(FLG_GPH _flg)
        {
            // Only the bits of _flg are cleared; the others are left unchanged.
            if((m_vidFlg & _flg) != 0)
                m_vidFlg &= ~_flg;
        }

        public bool IsPlaying
        {
            get { return m_vidVideoPlayer.State == MediaState.Playing; }
        }
        public bool IsStopped
        {
            get { return m_vidVideoPlayer.State == MediaState.Stopped; }
        }
        public void Play()
        {
            m_vidVideoPlayer.Play(m_vidVideo);
        }
        public void Stop()
        {
            m_vidVideoPlayer.Stop();
        }
        /// <summary>
        /// Sets the subtitle clock from the player's position before processing, so subtitles
        /// follow the video even if playback and game time drift apart.
        /// </summary>
        public void Process(GameTime _gameTime)
        {
            if (m_vidSubtitles != null)
            {
                m_vidSubtitles.m_subElapsed = (float)m_vidVideoPlayer.PlayPosition.TotalSeconds;
                m_vidSubtitles.Process(_gameTime);
            }
        }
        /// <summary>
        /// The shader type picks the z-sort list. A value outside NONE, POSTPROCESS and DISTORTION
        /// is not queued. Subtitles are displayed on every call, whatever the visibility flag.
        /// </summary>
        public void Ark_VidDisplayToZSort()
        {
            switch (m_vidShaderType)
            {
                case SHADER_TYPE.NONE:
                    CLASS_ZSORT.Ark_ZSortAdd2(this);
                    break;
                case SHADER_TYPE.POSTPROCESS:
                    CLASS_ZSORT.Ark_ZSortAdd(this);
                    break;
                case SHADER_TYPE.DISTORTION:
                    CLASS_ZSORT.Ark_ZSortAdd3(this);
                    break;
            }

            if (m_vidSubtitles != null)
            {
                m_vidSubtitles.Display();
            }
        }

        public void Ark_VidDisplay(GameTime _gameTime)
        {
            // Converts elapsed time into 60 Hz frames for the effects. Example: 16.7 ms gives 1
            // and 33.3 ms gives 2.
            float nbFrames = (float)Math.Round(_gameTime.ElapsedGameTime.TotalMilliseconds * 60f / 1000f);
            Vector2 position = Vector2.Zero, vectOrigin = Vector2.Zero, scale = Vector2.Zero;
            Rectangle rect = Rectangle.Empty;
            Rectangle? sourceRect = Rectangle.Empty;
            SpriteEffects e = SpriteEffects.None;
            bool ResetSpriteBatch = false;

            // Effects advance before the visibility test, so they keep running while the object is
            // hidden, unless its hold category pauses autoplay.
            if ((m_vidFlg & FLG_GPH.AUTOEFFECT) != 0 && !m_gphHoldEftAutoplayCategory[(int)m_gphHoldCategory])
                Ark_GphProcessEffect(nbFrames);

            // On vérifie si l'objet est visible
            if ((m_vidFlg & FLG_GPH.VISIBLE) == 0)
                return;

            // A stopped video that has never produced a frame has nothing to draw.
            if (m_vidVideoPlayer.State == MediaState.Stopped && m_vidTexture == null)
                return;

			position.X = m_vidX + m_gphDecX;
            position.Y = m_vidY + m_gphDecY;

            // The camera transforms the position, which includes the effect offsets m_gphDecX and
            // m_gphDecY.
            if (m_vidCameraOn)
                position = Vector2.Transform(position, m_vidCamera);

            scale.X = m_vidScaleX + m_gphDecScaleX;
            scale.Y = m_vidScaleY + m_gphDecScaleY;

            // Only the M11 term of the camera scales the sprite, so the camera's scale is applied
            // uniformly.
            if (m_vidCameraOn)
                scale *= m_vidCamera.M11;

			// The previous position is stored without the effect offsets.
			m_gphOldX = m_vidX;
			m_gphOldY = m_vidY;

            // With graphics effects off, the position bookkeeping above still runs but nothing is
            // drawn.
            if (!m_gphEftGphOn)
                return;

            if ((m_vidFlg & FLG_GPH.FLIPH) != 0) e |= SpriteEffects.FlipHorizontally;
            if ((m_vidFlg & FLG_GPH.FLIPV) != 0) e |= SpriteEffects.FlipVertically;

            // Set up the region in the spritesheet to use
            rect.X = 0;
            rect.Y = 0;
            rect.Width = m_vidWidth;
            rect.Height = m_vidHeight;
			sourceRect = rect;

            vectOrigin.X = m_vidOriginX;
            vectOrigin.Y = m_vidOriginY;
            
            // reset the SpriteBatch if the object had not the same additive than the previous or if this is the first object
            if (m_gphDspFirst)
            {
                // The first object opens the batch. After that, the batch is restarted only when
                // additive mode differs from the previously drawn object, or when tiles were drawn
                // since (DSP_TILES), as in CLASS_SPR. Immediate, so the blend state set below
                // holds: a deferred batch would set its own again at End.
                m_gphSpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, PC_GFX_PARAMS.GetMatrix(m_gphSpriteBatch));
                m_gphDspFirst = false;
                ResetSpriteBatch = true;
            }
            else if (m_vidAdditive != m_gphDspLastAdditive || (m_gphDspFlag & FLG_GPH.DSP_TILES) != 0)
            {
                m_gphDspFlag &= ~FLG_GPH.DSP_TILES;
                m_gphSpriteBatch.End();
                m_gphSpriteBatch.Begin(SpriteSortMode.Immediate, CLASS_SPR.BlendStateAlpha, null, null, null, null, PC_GFX_PARAMS.GetMatrix(m_gphSpriteBatch));
                ResetSpriteBatch = true;
            }

            // The blend state is set on the device after Begin, and the Immediate sort mode keeps
            // it. m_gphDspLastAdditive records the mode so the next object can tell whether a
            // restart is needed.
            if(ResetSpriteBatch)
            {
                if (m_vidAdditive)
                {
                    m_gphDspLastAdditive = true;
                    m_gphSpriteBatch.GraphicsDevice.BlendState = CLASS_SPR.BlendStateAdditive;
                }
                else
                {
                    m_gphDspLastAdditive = false;
                    m_gphSpriteBatch.GraphicsDevice.BlendState = CLASS_SPR.BlendStateAlpha;
                }
            }

            // A new frame is fetched only while playing.
            if (m_vidVideoPlayer.State == MediaState.Playing)
                this.m_vidTexture = m_vidVideoPlayer.GetTexture();

            // display the object
            m_vidRotation += m_gphDecRotation;
            // The effect rotation is added in degrees through the property, used as
            // m_vidRotationDisplay for the draw, then removed, so m_vidRotation keeps its base
            // value.
            m_gphSpriteBatch.Draw(m_vidTexture, position, sourceRect, m_vidRGBAPreMult, m_vidRotationDisplay,
								vectOrigin, scale, e, 0);
            m_vidRotation -= m_gphDecRotation;
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////////////

        // methods used only by CLASS_GPH (not usable if an object is a CLASS_VID instance)
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        override public bool m_gphCameraOn { get { return m_vidCameraOn; } set { m_vidCameraOn = value; } }
        /// <summary>
        /// Each override forwards to the matching m_vid member, so generic CLASS_GPH code reads and
        /// writes the video's own state.
        /// </summary>
        override public SHADER_TYPE m_gphShaderType { get { return m_vidShaderType; } set { m_vidShaderType = value; } }
        override public float m_gphX {get { return m_vidX; } set { m_vidX = value; }}
        override public float m_gphY { get { return m_vidY; } set { m_vidY = value; } }
        override public float m_gphZ { get { return m_vidZ; } set { m_vidZ = value; } }
        override public float m_gphScaleX { get { return m_vidScaleX; } set { m_vidScaleX = value; } }
        override public float m_gphScaleY { get { return m_vidScaleY; } set { m_vidScaleY = value; } }
        override public float m_gphRotation { get { return m_vidRotation; } set { m_vidRotation = value; } }
        override public FLG_GPH m_gphFlg { get { return m_vidFlg; } set { m_vidFlg = value; } }
        override public Color m_gphRGBA { get { return m_vidRGBA; } set { m_vidRGBA = value; } }
        override public uint m_gphRGBAHexa { get { return m_vidRGBAHexa; } set { m_vidRGBAHexa = value; } }
        /// <summary>
        /// A video has no velocity: these three read as zero and ignore writes.
        /// </summary>
        override public float m_gphVectX { get { return 0; } set { } }
        override public float m_gphVectY { get { return 0; } set { } }
        override public float m_gphSpeed { get { return 0; } set { } }

        /// <summary>
        /// Ark_GphClone gives no copy for a video, and Ark_GphCopyFrom leaves the object unchanged.
        /// </summary>
        override public CLASS_GPH Ark_GphClone() { return null; }
        override public void Ark_GphCopyFrom(CLASS_GPH _graphSrc) { }
        override public void Ark_GphSetAdditive(bool _additive) { this.Ark_VidSetAdditive(_additive);  }
        override public void Ark_GphDisplayToZSort() { this.Ark_VidDisplayToZSort(); }
        override public void Ark_GphDisplay(GameTime _gameTime) { this.Ark_VidDisplay(_gameTime); }
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
    }
}
