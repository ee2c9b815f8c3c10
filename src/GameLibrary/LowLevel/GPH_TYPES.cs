using System;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Flags d'un gph (m_sprFlg, m_vidFlg, m_booFlg) et flags d'affichage partagés du zsort
	/// (CLASS_GPH.m_gphDspFlag). The file bits (1024 pong, 16384 DXT) are mapped by CLASS_SPR_LOAD,
	/// so the values below are free: distinct bits, chosen here.
	/// </summary>
	[Flags]
	public enum FLG_GPH : uint
	{
		VISIBLE		= 0x00000001,	// Affiché
		FLIPH		= 0x00000002,	// Miroir horizontal
		FLIPV		= 0x00000004,	// Miroir vertical
		ADDITIVE	= 0x00000008,	// Mode additif
		NP_ALPHA	= 0x00000010,	// Alpha non prémultiplié
		TEX_REPEAT	= 0x00000020,	// Texture répétée
		TEX_MIRROR	= 0x00000040,	// Texture en miroir
		AUTOPLAY	= 0x00000080,	// L'animation avance toute seule à l'affichage
		AUTOEFFECT	= 0x00000100,	// Les effets tournent tout seuls à l'affichage
		ANM_PONG	= 0x00000200,	// Animation en aller-retour
		DXT			= 0x00000400,	// Images compressées DXT
		DSP_FIRST	= 0x00010000,	// zsort : prochain affichage = premier de la passe (Begin à faire)
		DSP_TILES	= 0x00020000,	// zsort : des tiles ont été affichées
	}

	/// <summary>
	/// Liste du zsort où va un gph : NONE = liste 2 (par dessus, sans post process),
	/// POSTPROCESS = liste principale, DISTORTION = liste 3 (distortion map).
	/// </summary>
	public enum SHADER_TYPE
	{
		NONE,
		POSTPROCESS,
		DISTORTION,
	}

	/// <summary>
	/// Type d'un effet de gph ; sert de clé (int) dans la liste d'effets du gph.
	/// </summary>
	public enum EFFECT_TYPE
	{
		ALPHA,
		BLINK,
		BLINK_COLOR,
		BOUNCE,
		FADE,
		FLIP,
		MOVE,
		MOVESIN,
		ROTATION,
		SCALE,
		SWING,
	}

	/// <summary>
	/// Catégorie de temps d'un gph : CLASS_GPH.m_gphHoldAnmAutoplayCategory /
	/// m_gphHoldEftAutoplayCategory[cat] met en pause son animation / ses effets. CATNB = le nombre.
	/// </summary>
	public enum HOLD_CATEGORY : byte
	{
		CAT0,
		LIBRARY,
		TIMEHUD,
		CATNB,
	}

	/// <summary>
	/// Bits de la description d'une tile (boost) : textures 5..12 = descriptions 8..15, les
	/// diagonales (texture 9 et suivantes) = descriptions 12..15.
	/// </summary>
	public enum CST_TMAPING : uint
	{
		MAPPING_ALTERNATE	= 0x04,
		MAPPING_ON			= 0x08,
	}
}
