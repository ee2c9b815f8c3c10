using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Sprite animé. Ses images sont celles d'un CLASS_SPR_LOAD d'un big file (BIG_FILE_BRUT) chargé
	/// par nom dans le content manager : toutes les copies d'un même sprite partagent donc ses
	/// textures (CLASS_SPR_LOC), et le Dispose d'une copie ne les libère pas (c'est le content
	/// manager qui les libère à son Unload). Il s'affiche avec le sprite batch et le protocole
	/// Begin/End partagés des CLASS_GPH (voir CLASS_ZSORT).
	/// </summary>
	public class CLASS_SPR : CLASS_GPH
	{
		// Static
		//
		/// <summary>
		/// Buffer de décodage des images (CLASS_SPR_LOAD) : une image fait au plus 2048x2048 pixels.
		/// </summary>
		public static uint[] imageData = new uint[2048 * 2048];
		/// <summary>
		/// Cible de la passe distortion du zsort (null = pas de distortion map).
		/// </summary>
		public static RenderTarget2D m_distortionMap;
		/// <summary>
		/// Nombre de Begin du sprite batch depuis le début du dernier zsort.
		/// </summary>
		public static int nbBegin;
		public static BlendState BlendStateAlpha = BlendState.AlphaBlend;
		public static BlendState BlendStateAdditive = BlendState.Additive;

		// environment
		public ContentManager m_content;
		public string m_sprName;
		public CLASS_SPR_LOC m_sprLoc;

		// position
		public float m_sprX;
		public float m_sprY;
		public float m_sprZ;
		public float m_sprScaleX;
		public float m_sprScaleY;
		public float m_sprOriginX;
		public float m_sprOriginY;
		private float m_sprRotationDisplay;
		/// <summary>
		/// En degrés ; gardé en radians inversés, comme CLASS_VID.
		/// </summary>
		public float m_sprRotation
		{
			get { return -MathHelper.ToDegrees(m_sprRotationDisplay); }
			set { m_sprRotationDisplay = MathHelper.ToRadians(-value); }
		}

		// couleur
		private Color m_sprRGBAPriv;
		public Color m_sprRGBAPreMult;
		public Color m_sprRGBA
		{
			get { return m_sprRGBAPriv; }
			set
			{
				m_sprRGBAPriv = value;
				m_sprRGBAPreMult = m_sprRGBAPriv * (((float)m_sprRGBAPriv.A) / 255f);
			}
		}
		/// <summary>
		/// 0xRRGGBBAA, comme CLASS_VID.m_vidRGBAHexa.
		/// </summary>
		public uint m_sprRGBAHexa
		{
			get
			{
				return (uint)(m_sprRGBAPriv.PackedValue << 24 & 0xff000000) | (uint)(m_sprRGBAPriv.PackedValue >> 24 & 0xff) |
						(uint)(m_sprRGBAPriv.PackedValue >> 8 & 0xff00) | (uint)(m_sprRGBAPriv.PackedValue << 8 & 0xff0000);
			}
			set
			{
				Color c = new Color();
				c.PackedValue = (uint)(value << 24 & 0xff000000) | (uint)(value >> 24 & 0xff) | (uint)(value >> 8 & 0xff00) | (uint)(value << 8 & 0xff0000);
				m_sprRGBA = c;
			}
		}

		// flags et affichage
		public FLG_GPH m_sprFlg;
		public bool m_sprCameraOn;
		public SHADER_TYPE m_sprShaderType;
		public bool m_sprShaderGlobalOn
		{
			set { m_sprShaderType = value ? SHADER_TYPE.POSTPROCESS : SHADER_TYPE.NONE; }
		}

		// taille de l'image courante (pixels)
		public int m_texWidth;
		public int m_texHeight;

		// animation
		public short m_sprFrmCur;
		public short m_sprFrmNb;
		public short m_sprFrmStart;
		public short m_sprFrmStop;
		public short m_sprFrmLoop;
		public float m_sprAnmSpeed;
		public float m_sprAnmSpeedCur;
		public bool m_sprAnmOn;
		public bool m_sprAnmLoopOn;
		public bool m_sprAnmReverseOn;

		// mouvement (écrit par les boulettes)
		public float m_sprVectX;
		public float m_sprVectY;
		public float m_sprSpeed;

		public CLASS_SPR(string _fichierSpr, ContentManager _content, SpriteBatch _spriteBatch)
			: this(_fichierSpr, null, _content, _spriteBatch)
		{
		}

		/// <summary>
		/// _bigFile null : l'asset _fichierSpr est un big file, dont on prend le premier sprite.
		/// Sinon on prend dans le big file _bigFile le sprite nommé _fichierSpr.
		/// </summary>
		public CLASS_SPR(string _fichierSpr, string _bigFile, ContentManager _content, SpriteBatch _spriteBatch)
		{
			m_content = _content;
			m_sprName = _fichierSpr;
			m_gphSpriteBatch = _spriteBatch;

			BIG_FILE_BRUT bigFile = m_content.Load<BIG_FILE_BRUT>(_bigFile == null ? _fichierSpr : _bigFile);
			int idx = _bigFile == null ? 0 : bigFile.m_names.IndexOf(_fichierSpr);
			if (idx < 0)
				throw new ContentLoadException("Sprite " + _fichierSpr + " not found in " + _bigFile + ".");
			m_sprLoc = new CLASS_SPR_LOC(bigFile.m_sprites[idx]);

			STRUCT_SPR_INFO infos = m_sprLoc.m_sprite.m_infos;
			m_sprFlg = FLG_GPH.VISIBLE | FLG_GPH.AUTOPLAY | FLG_GPH.AUTOEFFECT | infos.m_sprFlg;
			m_sprFrmNb = infos.m_sprFrmNb;
			m_sprFrmStart = infos.m_sprFrmStart;
			m_sprFrmStop = infos.m_sprFrmStop;
			m_sprFrmLoop = infos.m_sprFrmLoop;
			m_sprFrmCur = m_sprFrmStart;
			m_sprAnmSpeed = infos.m_sprAnmSpeed;
			m_sprAnmSpeedCur = 0;
			m_sprAnmOn = infos.m_sprAnmOn;
			m_sprAnmLoopOn = infos.m_sprAnmLoopOn;
			m_sprAnmReverseOn = infos.m_sprAnmReverseOn;

			m_sprX = 0;
			m_sprY = 0;
			m_sprZ = 0;
			m_sprScaleX = 1;
			m_sprScaleY = 1;
			m_sprRotation = 0;
			m_sprRGBAHexa = 0xffffffff;
			m_sprCameraOn = true;
			m_sprShaderGlobalOn = true;

			// origine au centre de l'image
			Ark_SprSetTexSize();
			m_sprOriginX = m_texWidth / 2f;
			m_sprOriginY = m_texHeight / 2f;
		}

		/// <summary>
		/// Ne libère pas les textures : elles sont partagées par toutes les copies du sprite.
		/// </summary>
		public override void Dispose()
		{
			m_sprLoc.m_sprite = null;
			m_content = null;
			base.Dispose();
		}

		/// <summary>
		/// Taille de l'image courante.
		/// </summary>
		void Ark_SprSetTexSize()
		{
			STRUCT_SPRFRAME frame = m_sprLoc.m_sprite.m_framesInfos[m_sprFrmCur];
			m_texWidth = frame.m_frmGBBoxW;
			m_texHeight = frame.m_frmGBBoxH;
		}

		/// <summary>
		/// Avance l'animation de _nbFrames images de jeu (1 = 1/60 s) : m_sprAnmSpeed images du
		/// sprite par image de jeu, de start à stop, puis reprise à loop (ou arrêt sur stop sans
		/// loop) ; en pong, retour de stop à loop.
		/// </summary>
		public void Ark_SprProcessAnim(float _nbFrames)
		{
			if (m_sprAnmOn && m_sprFrmNb > 1)
			{
				m_sprAnmSpeedCur += m_sprAnmSpeed * _nbFrames;
				while (m_sprAnmSpeedCur >= 1.0f && m_sprAnmOn)
				{
					m_sprAnmSpeedCur -= 1.0f;
					if (!m_sprAnmReverseOn)
					{
						if (m_sprFrmCur < m_sprFrmStop)
							m_sprFrmCur++;
						else if ((m_sprFlg & FLG_GPH.ANM_PONG) != 0)
						{
							m_sprAnmReverseOn = true;
							if (m_sprFrmCur > m_sprFrmLoop) m_sprFrmCur--;
						}
						else if (m_sprAnmLoopOn)
							m_sprFrmCur = m_sprFrmLoop;
						else
							m_sprAnmOn = false;	// reste sur stop
					}
					else
					{
						if (m_sprFrmCur > m_sprFrmLoop)
							m_sprFrmCur--;
						else
						{
							m_sprAnmReverseOn = false;
							if (m_sprFrmCur < m_sprFrmStop) m_sprFrmCur++;
						}
					}
				}
			}
			Ark_SprSetTexSize();
		}

		/// <summary>
		/// Avance l'animation d'une image de jeu et remet à jour la taille de l'image courante.
		/// </summary>
		public void Ark_SprRecalcOneFrameAnim()
		{
			Ark_SprProcessAnim(1.0f);
		}

		public void Ark_SprSetAdditive(bool _additive)
		{
			if (_additive)
				m_sprFlg |= FLG_GPH.ADDITIVE;
			else
				m_sprFlg &= ~FLG_GPH.ADDITIVE;
		}

		/// <summary>
		/// Met le sprite dans la liste du zsort que nomme son shader type.
		/// </summary>
		public void Ark_SprDisplayToZSort()
		{
			switch (m_sprShaderType)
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
		}

		/// <summary>
		/// Ferme le sprite batch ouvert par le premier affichage d'une passe.
		/// </summary>
		public static void Ark_SprEndDisplay()
		{
			m_gphSpriteBatch.End();
		}

		/// <summary>
		/// Le premier affichage d'une passe (m_gphDspFirst) ouvre le sprite batch ; il est rouvert
		/// quand le mode additif change d'un objet au suivant, ou quand des tiles ont été affichées
		/// depuis (DSP_TILES) : elles ont changé l'état du device. Le batch affiche au fur et à
		/// mesure, pour que l'ordre du zsort tienne entre sprites et tiles.
		/// </summary>
		public static void Ark_SprBeginDisplay(bool _additive)
		{
			if (m_gphDspFirst)
				m_gphDspFirst = false;
			else if (_additive != m_gphDspLastAdditive || (m_gphDspFlag & FLG_GPH.DSP_TILES) != 0)
				m_gphSpriteBatch.End();
			else
				return;
			m_gphDspFlag &= ~FLG_GPH.DSP_TILES;
			m_gphSpriteBatch.Begin(SpriteSortMode.Immediate, _additive ? BlendStateAdditive : BlendStateAlpha, null, null, null, null, PC_GFX_PARAMS.GetMatrix(m_gphSpriteBatch));
			nbBegin++;
			m_gphDspLastAdditive = _additive;
		}

		/// <summary>
		/// Affiche l'image courante (voir Ark_SprBeginDisplay).
		/// </summary>
		public void Ark_SprDisplay(GameTime _gameTime)
		{
			// images de jeu à 60 fps
			float nbFrames = (float)Math.Round(_gameTime.ElapsedGameTime.TotalMilliseconds * 60f / 1000f);
			Vector2 position, vectOrigin, scale;
			SpriteEffects e = SpriteEffects.None;
			bool additive = (m_sprFlg & FLG_GPH.ADDITIVE) != 0;

			if ((m_sprFlg & FLG_GPH.AUTOEFFECT) != 0 && !m_gphHoldEftAutoplayCategory[(int)m_gphHoldCategory])
				Ark_GphProcessEffect(nbFrames);
			if ((m_sprFlg & FLG_GPH.AUTOPLAY) != 0 && !m_gphHoldAnmAutoplayCategory[(int)m_gphHoldCategory])
				Ark_SprProcessAnim(nbFrames);

			if ((m_sprFlg & FLG_GPH.VISIBLE) == 0)
				return;

			position.X = m_sprX + m_gphDecX;
			position.Y = m_sprY + m_gphDecY;
			scale.X = m_sprScaleX + m_gphDecScaleX;
			scale.Y = m_sprScaleY + m_gphDecScaleY;
			if (m_sprCameraOn)
			{
				position = Vector2.Transform(position, CLASS_TILES.m_mapCamera);
				scale *= CLASS_TILES.m_mapCamera.M11;
			}

			m_gphOldX = m_sprX;
			m_gphOldY = m_sprY;

			if (!m_gphEftGphOn)
				return;

			if ((m_sprFlg & FLG_GPH.FLIPH) != 0) e |= SpriteEffects.FlipHorizontally;
			if ((m_sprFlg & FLG_GPH.FLIPV) != 0) e |= SpriteEffects.FlipVertically;

			// l'image est placée dans le sprite à la position de sa boîte
			STRUCT_SPRFRAME frame = m_sprLoc.m_sprite.m_framesInfos[m_sprFrmCur];
			vectOrigin.X = m_sprOriginX - frame.m_frmGBBoxX;
			vectOrigin.Y = m_sprOriginY - frame.m_frmGBBoxY;

			Ark_SprBeginDisplay(additive);
			m_gphSpriteBatch.Draw(m_sprLoc.m_sprite.m_textures[m_sprFrmCur], position, null, m_sprRGBAPreMult,
								MathHelper.ToRadians(-(m_sprRotation + m_gphDecRotation)), vectOrigin, scale, e, 0);
		}

		// methods used only by CLASS_GPH
		//////////////////////////////////////////////////////////////////////////////////////////////////////////
		override public bool m_gphCameraOn { get { return m_sprCameraOn; } set { m_sprCameraOn = value; } }
		override public SHADER_TYPE m_gphShaderType { get { return m_sprShaderType; } set { m_sprShaderType = value; } }
		override public float m_gphX { get { return m_sprX; } set { m_sprX = value; } }
		override public float m_gphY { get { return m_sprY; } set { m_sprY = value; } }
		override public float m_gphZ { get { return m_sprZ; } set { m_sprZ = value; } }
		override public float m_gphScaleX { get { return m_sprScaleX; } set { m_sprScaleX = value; } }
		override public float m_gphScaleY { get { return m_sprScaleY; } set { m_sprScaleY = value; } }
		override public float m_gphRotation { get { return m_sprRotation; } set { m_sprRotation = value; } }
		override public FLG_GPH m_gphFlg { get { return m_sprFlg; } set { m_sprFlg = value; } }
		override public Color m_gphRGBA { get { return m_sprRGBA; } set { m_sprRGBA = value; } }
		override public uint m_gphRGBAHexa { get { return m_sprRGBAHexa; } set { m_sprRGBAHexa = value; } }
		override public float m_gphVectX { get { return m_sprVectX; } set { m_sprVectX = value; } }
		override public float m_gphVectY { get { return m_sprVectY; } set { m_sprVectY = value; } }
		override public float m_gphSpeed { get { return m_sprSpeed; } set { m_sprSpeed = value; } }
		override public short m_gphFrmCur { get { return m_sprFrmCur; } set { m_sprFrmCur = value; } }
		override public short m_gphFrmNb { get { return m_sprFrmNb; } set { m_sprFrmNb = value; } }

		/// <summary>
		/// Copie qui partage les textures ; ses effets sont clonés sur elle.
		/// </summary>
		override public CLASS_GPH Ark_GphClone()
		{
			CLASS_SPR clone = (CLASS_SPR)MemberwiseClone();
			clone.m_gphEffectsList = null;
			clone.Ark_GphCopyFrom(this);
			return clone;
		}
		override public void Ark_GphSetAdditive(bool _additive) { Ark_SprSetAdditive(_additive); }
		override public void Ark_GphDisplayToZSort() { Ark_SprDisplayToZSort(); }
		override public void Ark_GphDisplay(GameTime _gameTime) { Ark_SprDisplay(_gameTime); }
		//////////////////////////////////////////////////////////////////////////////////////////////////////////
	}
}
