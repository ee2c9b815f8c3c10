using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Two shared instances, black and white. The static start methods and properties act on
	/// whichever one m_fadeCurrent points to. Alpha 255 means the screen is fully covered and 0
	/// means fully revealed, so fading in lowers alpha and fading out raises it.
	/// </summary>
	public class CLASS_MOD_FADE : DrawableGameComponent
	{
		public static CLASS_MOD_FADE m_fadeCurrent;
		public static CLASS_MOD_FADE m_fadeBlack;
		public static CLASS_MOD_FADE m_fadeWhite;

		/// <summary>
		/// BasicEffect instance to draw the simple triangle.
		/// </summary>
		private BasicEffect m_basicEffect;

		/// <summary>
		/// Triangle's vertices.
		/// </summary>
		VertexPositionColor[] m_vertices;

		/// <summary>
		/// Vertex declaration, which defines per-vertex data.
		/// </summary>
		VertexDeclaration m_vertexDeclaration;

		/// <summary>
		/// Sprite gérant l'animation.
		/// </summary>
		private CLASS_SPR m_sprFade;
		public static int m_viewportWidth;
		public static int m_viewportHeight;
		/// <summary>
		/// Alpha en cours
		/// </summary>
		public float	m_fadeAlpha = 255;
		/// <summary>
		/// Valeur d'incrément pour le fade
		/// </summary>
		float	m_fadeInc = 0;
		/// <summary>
		/// Fondu en cours
		/// </summary>
		public static bool	m_fadeIsFading
		{
			// The static properties dereference m_fadeCurrent, so Mod_FadeInit must run before any
			// of them.
			get
			{
				return m_fadeCurrent.m_fadeInc != 0;
			}
		}

		public static bool m_fadeIsFadingIn
		{
			get
			{
				return m_fadeCurrent.m_fadeInc < 0;
			}
		}

		public static bool m_fadeIsFadingOut
		{
			get
			{
				return m_fadeCurrent.m_fadeInc > 0;
			}
		}

		/// <summary>
		/// Fondu terminé
		/// </summary>
		public static bool m_fadeHasFadedIn
		{
			get
			{
				return m_fadeCurrent.m_fadeInc == 0 && m_fadeCurrent.m_fadeAlpha == 0;
			}
		}

		public static bool m_fadeHasFadedOut
		{
			get
			{
				return m_fadeCurrent.m_fadeInc == 0 && m_fadeCurrent.m_fadeAlpha == 255;
			}
		}

		private CLASS_MOD_FADE( Game game, string _sprite, ContentManager _content, SpriteBatch _spriteBatch)
			: base(game)
		{
			m_vertices = new VertexPositionColor[4];
			m_sprFade = new CLASS_SPR( _sprite, _content, _spriteBatch);
			m_sprFade.m_sprCameraOn = false;
			m_sprFade.m_sprShaderType = SHADER_TYPE.NONE;
		}

		public static void Mod_FadeInit(Game _game, ContentManager _content, SpriteBatch _spriteBatch, int viewportWidth, int viewPortHeight)
		{
			// Set before the Initialize calls below, because the projection reads these sizes.
			m_viewportWidth = viewportWidth;
			m_viewportHeight = viewPortHeight;
			m_fadeBlack = new CLASS_MOD_FADE(_game, "QuadNoir", _content, _spriteBatch);
			m_fadeWhite = new CLASS_MOD_FADE(_game, "QuadBlanc", _content, _spriteBatch);

			m_fadeBlack.Initialize();	// Appel volontaire ... a quoi ca sert d'ajouter un static en C# ?!!
			// White starts transparent while black keeps its default of 255, so the screen starts
			// covered in black. This must come before Initialize, which copies alpha into the
			// vertices and the sprite.
			m_fadeWhite.m_fadeAlpha = 0;
			m_fadeWhite.Initialize();	// Appel volontaire ... a quoi ca sert d'ajouter un static en C# ?!!

			// Black becomes the active fade by default, so the status properties start out
			// reporting a finished fade-out.
			m_fadeCurrent = m_fadeBlack;
		}

		public override void Initialize()
		{
			base.Initialize();
			// Create an instance of BasicEffect.
			m_basicEffect = new BasicEffect(GraphicsDevice);
			m_basicEffect.VertexColorEnabled = true;

			// Create a projection, which is necessary to see the triangle.
			m_basicEffect.Projection = Matrix.CreateOrthographicOffCenter(
				0,								//The X coordinate of the left edge of the view volume
				m_viewportWidth,				//The X coordinate of the right edge of the view volume
				m_viewportHeight,				//The Y coordinate of the bottom edge of the view volume
				0,								//The Y coordinate of the top edge of the view volume.
				0,								//The Z coordinate of the near plane of the view volume.
				1);								// The Z coordinate of the far plane.

			// Create the verteices the triangle will use.
			m_vertices[0] = new VertexPositionColor();
			m_vertices[0].Position = new Vector3(0, 800, 0);
			m_vertices[0].Color.PackedValue = (uint)((int)m_fadeAlpha << 24);
			m_vertices[1] = new VertexPositionColor();
			m_vertices[1].Position = new Vector3(0, 0, 0);
			m_vertices[1].Color.PackedValue = (uint)((int)m_fadeAlpha << 24);
			m_vertices[2] = new VertexPositionColor();
			m_vertices[2].Position = new Vector3(480, 800, 0);
			m_vertices[2].Color.PackedValue = (uint)((int)m_fadeAlpha << 24);
			m_vertices[3] = new VertexPositionColor();
			m_vertices[3].Position = new Vector3(480, 0, 0);
			m_vertices[3].Color.PackedValue = (uint)((int)m_fadeAlpha << 24);

			m_sprFade.m_sprX = 640;
			m_sprFade.m_sprY = 360;
			m_sprFade.m_sprZ = 4;
			m_sprFade.m_sprScaleX = 80;
			m_sprFade.m_sprScaleY = 45;
			m_sprFade.m_sprRGBA = new Color(m_sprFade.m_sprRGBA.R, m_sprFade.m_sprRGBA.G, m_sprFade.m_sprRGBA.B, (byte)m_fadeAlpha);
		}

		public static void Mod_FadeStartFadeInBlack(int _duree)
		{
			m_fadeCurrent = m_fadeBlack;
			Mod_FadeStartFadeIn(_duree);
		}

		public static void Mod_FadeStartFadeOutBlack(int _duree)
		{
			m_fadeCurrent = m_fadeBlack;
			Mod_FadeStartFadeOut(_duree);
		}

		public static void Mod_FadeStartFadeInWhite(int _duree)
		{
			m_fadeCurrent = m_fadeWhite;
			Mod_FadeStartFadeIn(_duree);
		}

		public static void Mod_FadeStartFadeOutWhite(int _duree)
		{
			m_fadeCurrent = m_fadeWhite;
			Mod_FadeStartFadeOut(_duree);
		}

		/// <summary>
		/// Lance un fade in en quelques centièmes de seconde
		/// </summary>
		/// <param name="_duree">Durée en centièmes de secondes</param>
		public static void Mod_FadeStartFadeIn(int _duree)
		{
			if (_duree != 0)
			{
				// Alpha moves by m_fadeInc on each Update call, so _duree counts calls. For
				// example, 50 gives -5.1 per call and ends after 50 calls. Alpha is not reset, so
				// a new fade carries on from the current value.
				m_fadeCurrent.m_fadeInc = (float)-255 / _duree;
			}
			else
			{
				// Zero duration uses a full 255 step, which finishes in a single Update call.
				m_fadeCurrent.m_fadeInc = -255;
			}
		}

		/// <summary>
		/// Lance un fade out en quelques centièmes de seconde
		/// </summary>
		/// <param name="_duree">Durée en centièmes de secondes</param>
		public static void Mod_FadeStartFadeOut(int _duree)
		{
			if (_duree != 0)
			{
				m_fadeCurrent.m_fadeInc = (float)255 / _duree;
			}
			else
			{
				m_fadeCurrent.m_fadeInc = 255;
			}
		}

		/// <summary>
		/// Update l'état du fade en cours
		/// </summary>
		/// <param name="gameTime">instance of GameTime measuring elapsed game time</param>
		public override void Update(GameTime gameTime)
		{
			// The start methods only change the active instance, so switching m_fadeCurrent leaves
			// the other instance's alpha and step as they were.
			if (m_fadeInc < 0)
			{
				m_fadeAlpha += m_fadeInc;

				// Clamping ends the fade by zeroing the step, which is what m_fadeIsFading and
				// m_fadeHasFadedIn test. If alpha lands exactly on 0, the step stays set for one
				// more call, which then clamps.
				if (m_fadeAlpha < 0)
				{
					m_fadeAlpha = 0;
					m_fadeInc = 0;
				}

				m_vertices[0].Color.A = (byte)m_fadeAlpha;
				m_vertices[1].Color.A = (byte)m_fadeAlpha;
				m_vertices[2].Color.A = (byte)m_fadeAlpha;
				m_vertices[3].Color.A = (byte)m_fadeAlpha;
				// Color is a struct, so it is rebuilt here with the sprite's own RGB and the new
				// alpha.
				m_sprFade.m_sprRGBA = new Color(m_sprFade.m_sprRGBA.R, m_sprFade.m_sprRGBA.G, m_sprFade.m_sprRGBA.B, (byte)m_fadeAlpha);
			}
			else if (m_fadeInc > 0)
			{
				m_fadeAlpha += m_fadeInc;

				if (m_fadeAlpha > 255)
				{
					m_fadeAlpha = 255;
					m_fadeInc = 0;
				}

				m_vertices[0].Color.A = (byte)m_fadeAlpha;
				m_vertices[1].Color.A = (byte)m_fadeAlpha;
				m_vertices[2].Color.A = (byte)m_fadeAlpha;
				m_vertices[3].Color.A = (byte)m_fadeAlpha;
				m_sprFade.m_sprRGBA = new Color(m_sprFade.m_sprRGBA.R, m_sprFade.m_sprRGBA.G, m_sprFade.m_sprRGBA.B, (byte)m_fadeAlpha);
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Affiche le fade
		/// </summary>
		/// <param name="gameTime">instance of GameTime measuring elapsed game time</param>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
		}

		public void Display()
		{
			m_sprFade.Ark_SprDisplayToZSort();
		}
	}
}
