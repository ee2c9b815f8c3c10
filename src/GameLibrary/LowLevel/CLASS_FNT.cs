using System;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Font LCIDs set by ARKLocalization (Windows LCID values).
	/// </summary>
	public enum CLASS_FNT_LCID
	{
		LCID_invariant = 127,
		LCID_japanese = 1041,
	}

	/// <summary>
	/// Horizontal alignment of a text around m_fntX.
	/// </summary>
	public enum FNT_ALIGNMENT
	{
		H_LEFT,
		H_CENTER,
		H_RIGHT,
	}

	/// <summary>
	/// Text drawn with an XNA SpriteFont loaded by name through the content manager.
	/// m_fntX/m_fntY is the anchor: by default the centre of the text. It draws with the same
	/// sprite batch and Begin/End protocol as the other CLASS_GPH objects.
	/// </summary>
	public class CLASS_FNT : CLASS_GPH
	{
		// Langue courante
		public static CultureInfo m_fntCulture = CultureInfo.InvariantCulture;
		public static int m_fntCultureLCID = (int)CLASS_FNT_LCID.LCID_invariant;

		// environment
		public ContentManager m_content;
		public SpriteFont m_fntFont;
		public string m_fntName;

		// texte
		private StringBuilder m_fntText = new StringBuilder(64);
		private float m_fntCharSpace;
		private FNT_ALIGNMENT m_fntAlignmentHoriz = FNT_ALIGNMENT.H_CENTER;
		// taille du texte sans échelle (mise à jour par Ark_FntUpdateSize)
		private Vector2 m_fntSize;

		// position
		public float m_fntX;
		public float m_fntY;
		public float m_fntZ;
		public float m_fntScaleX = 1;
		public float m_fntScaleY = 1;
		public float m_fntScaleFactorX = 1;
		public float m_fntRotation;		// degrés

		// couleur
		private Color m_fntRGBAPriv = Color.White;
		public Color m_fntRGBAPreMult = Color.White;
		public Color m_fntRGBA
		{
			get { return m_fntRGBAPriv; }
			set { m_fntRGBAPriv = value; m_fntRGBAPreMult = m_fntRGBAPriv * (((float)m_fntRGBAPriv.A) / 255f); }
		}
		/// <summary>
		/// 0xRRGGBBAA, as m_vidRGBAHexa.
		/// </summary>
		public uint m_fntRGBAHexa
		{
			get { return (uint)m_fntRGBAPriv.R << 24 | (uint)m_fntRGBAPriv.G << 16 | (uint)m_fntRGBAPriv.B << 8 | m_fntRGBAPriv.A; }
			set { m_fntRGBA = new Color((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value); }
		}

		public FLG_GPH m_fntFlg = FLG_GPH.VISIBLE;
		private bool m_fntAdditive;
		public bool m_fntForbidShiftYPC;
		public bool m_hasPadChangedPC;

		// display shortcuts
		public bool m_fntCameraOn;
		public SHADER_TYPE m_fntShaderType;
		public bool m_fntShaderGlobalOn
		{
			set { m_fntShaderType = value ? SHADER_TYPE.POSTPROCESS : SHADER_TYPE.NONE; }
		}

		/// <summary>
		/// A null name loads no font (template filled in later).
		/// </summary>
		public CLASS_FNT(string _fichierFnt, ContentManager _content, SpriteBatch _spriteBatch)
		{
			m_content = _content;
			m_gphSpriteBatch = _spriteBatch;
			m_fntName = _fichierFnt;
			if (_fichierFnt != null)
				m_fntFont = m_content.Load<SpriteFont>(_fichierFnt);
		}

		/// <summary>
		/// Copy: shares the font, copies text, place, colour and flags.
		/// </summary>
		public CLASS_FNT(CLASS_FNT _fnt)
			: base(_fnt)
		{
			m_content = _fnt.m_content;
			m_fntFont = _fnt.m_fntFont;
			m_fntName = _fnt.m_fntName;
			m_fntText.Append(_fnt.m_fntText);
			m_fntCharSpace = _fnt.m_fntCharSpace;
			m_fntAlignmentHoriz = _fnt.m_fntAlignmentHoriz;
			m_fntSize = _fnt.m_fntSize;
			m_fntX = _fnt.m_fntX;
			m_fntY = _fnt.m_fntY;
			m_fntZ = _fnt.m_fntZ;
			m_fntScaleX = _fnt.m_fntScaleX;
			m_fntScaleY = _fnt.m_fntScaleY;
			m_fntScaleFactorX = _fnt.m_fntScaleFactorX;
			m_fntRotation = _fnt.m_fntRotation;
			m_fntRGBA = _fnt.m_fntRGBA;
			m_fntFlg = _fnt.m_fntFlg;
			m_fntAdditive = _fnt.m_fntAdditive;
			m_fntForbidShiftYPC = _fnt.m_fntForbidShiftYPC;
			m_fntCameraOn = _fnt.m_fntCameraOn;
			m_fntShaderType = _fnt.m_fntShaderType;
		}

		public override void Dispose()
		{
			// La police appartient au content manager : elle n'est pas déchargée ici.
			m_fntFont = null;
			m_content = null;
			base.Dispose();
		}

		public void Ark_FntSetText(string _text)
		{
			m_fntText.Clear();
			if (_text != null)
				m_fntText.Append(_text);
			Ark_FntUpdateSize();
		}

		/// <summary>
		/// Texte terminé par un caractère NUL (ou la fin du tableau).
		/// </summary>
		public void Ark_FntSetText(char[] _text)
		{
			m_fntText.Clear();
			for (int i = 0; i < _text.Length && _text[i] != '\0'; i++)
				m_fntText.Append(_text[i]);
			Ark_FntUpdateSize();
		}

		/// <summary>
		/// Pixels added between two characters, before scaling.
		/// </summary>
		public void Ark_FntSetCharSpace(float _charSpace)
		{
			m_fntCharSpace = _charSpace;
			Ark_FntUpdateSize();
		}

		public void Ark_FntSetAlignmentHoriz(FNT_ALIGNMENT _alignment)
		{
			m_fntAlignmentHoriz = _alignment;
		}

		/// <summary>
		/// Measures the text again (unscaled).
		/// </summary>
		public void Ark_FntUpdateSize()
		{
			if (m_fntFont == null)
			{
				m_fntSize = Vector2.Zero;
				return;
			}
			// The SpriteFont is shared by every text using it, so the spacing is set for each use.
			float spacing = m_fntFont.Spacing;
			m_fntFont.Spacing = m_fntCharSpace;
			m_fntSize = m_fntFont.MeasureString(m_fntText);
			m_fntFont.Spacing = spacing;
		}

		private float Ark_FntAlignFactor()
		{
			switch (m_fntAlignmentHoriz)
			{
				case FNT_ALIGNMENT.H_LEFT: return 0f;
				case FNT_ALIGNMENT.H_RIGHT: return 1f;
				default: return 0.5f;
			}
		}

		/// <summary>
		/// The box the text covers at its position, scale and alignment.
		/// </summary>
		public Rectangle GetRectangle()
		{
			float w = m_fntSize.X * m_fntScaleX * m_fntScaleFactorX;
			float h = m_fntSize.Y * m_fntScaleY;
			float x = m_fntX - w * Ark_FntAlignFactor();
			float y = m_fntY - h / 2f;
			return new Rectangle((int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(w), (int)Math.Round(h));
		}

		public void Ark_FntSetAdditive(bool _additive)
		{
			m_fntAdditive = _additive;
		}

		public void Ark_FntDisplayToZSort()
		{
			switch (m_fntShaderType)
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

		public void Ark_FntDisplay(GameTime _gameTime)
		{
			float nbFrames = (float)Math.Round(_gameTime.ElapsedGameTime.TotalMilliseconds * 60f / 1000f);
			Vector2 position, scale, origin;

			if ((m_fntFlg & FLG_GPH.AUTOEFFECT) != 0 && !m_gphHoldEftAutoplayCategory[(int)m_gphHoldCategory])
				Ark_GphProcessEffect(nbFrames);

			// On vérifie si l'objet est visible
			if ((m_fntFlg & FLG_GPH.VISIBLE) == 0 || m_fntFont == null || m_fntText.Length == 0)
				return;

			position.X = m_fntX + m_gphDecX;
			position.Y = m_fntY + m_gphDecY;
			scale.X = (m_fntScaleX + m_gphDecScaleX) * m_fntScaleFactorX;
			scale.Y = m_fntScaleY + m_gphDecScaleY;

			if (m_fntCameraOn)
			{
				position = Vector2.Transform(position, CLASS_TILES.m_mapCamera);
				scale *= CLASS_TILES.m_mapCamera.M11;
			}

			m_gphOldX = m_fntX;
			m_gphOldY = m_fntY;

			if (!m_gphEftGphOn)
				return;

			origin.X = m_fntSize.X * Ark_FntAlignFactor();
			origin.Y = m_fntSize.Y / 2f;

			CLASS_SPR.Ark_SprBeginDisplay(m_fntAdditive);

			SpriteEffects e = SpriteEffects.None;
			if ((m_fntFlg & FLG_GPH.FLIPH) != 0) e |= SpriteEffects.FlipHorizontally;
			if ((m_fntFlg & FLG_GPH.FLIPV) != 0) e |= SpriteEffects.FlipVertically;

			float spacing = m_fntFont.Spacing;
			m_fntFont.Spacing = m_fntCharSpace;
			m_gphSpriteBatch.DrawString(m_fntFont, m_fntText, position, m_fntRGBAPreMult,
				MathHelper.ToRadians(-(m_fntRotation + m_gphDecRotation)), origin, scale, e, 0);
			m_fntFont.Spacing = spacing;
		}

		// methods used only by CLASS_GPH
		override public bool m_gphCameraOn { get { return m_fntCameraOn; } set { m_fntCameraOn = value; } }
		override public SHADER_TYPE m_gphShaderType { get { return m_fntShaderType; } set { m_fntShaderType = value; } }
		override public float m_gphX { get { return m_fntX; } set { m_fntX = value; } }
		override public float m_gphY { get { return m_fntY; } set { m_fntY = value; } }
		override public float m_gphZ { get { return m_fntZ; } set { m_fntZ = value; } }
		override public float m_gphScaleX { get { return m_fntScaleX; } set { m_fntScaleX = value; } }
		override public float m_gphScaleY { get { return m_fntScaleY; } set { m_fntScaleY = value; } }
		override public float m_gphRotation { get { return m_fntRotation; } set { m_fntRotation = value; } }
		override public FLG_GPH m_gphFlg { get { return m_fntFlg; } set { m_fntFlg = value; } }
		override public Color m_gphRGBA { get { return m_fntRGBA; } set { m_fntRGBA = value; } }
		override public uint m_gphRGBAHexa { get { return m_fntRGBAHexa; } set { m_fntRGBAHexa = value; } }
		override public float m_gphVectX { get { return 0; } set { } }
		override public float m_gphVectY { get { return 0; } set { } }
		override public float m_gphSpeed { get { return 0; } set { } }

		override public CLASS_GPH Ark_GphClone() { return new CLASS_FNT(this); }
		override public void Ark_GphSetAdditive(bool _additive) { Ark_FntSetAdditive(_additive); }
		override public void Ark_GphDisplayToZSort() { Ark_FntDisplayToZSort(); }
		override public void Ark_GphDisplay(GameTime _gameTime) { Ark_FntDisplay(_gameTime); }
	}
}
