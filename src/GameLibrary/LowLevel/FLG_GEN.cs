using System;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Etats d'un générateur de particules (CLASS_GEN.m_genFlg).
	/// The file gives the low 27 bits (read & 0x07FFFFFF); the runtime states ACTIVE, TOKILL,
	/// FIRSTUSE, HOLD and SEQSENS take the 5 top bits, which a file never sets. Bit 0x04000000 is
	/// tested raw by CLASS_BOUL (set: the wobble starts at phase 0) and is left unnamed here.
	/// m_boulFlg is a copy of this word, so FLG_BOUL's first constants and
	/// CLASS_GEN.genFlg2_NOANGLEVECT are bits of it. The editor's values are not known: the bits
	/// below are chosen, distinct.
	/// </summary>
	[Flags]
	public enum FLG_GEN : uint
	{
		// bits 0..7 : lus aussi par les boulettes (FLG_BOUL)
		HOMING		= 0x00000070,	// Masque du mode de poursuite (FLG_BOUL.HOMIN_MASK)
		HOMI_T		= 0x00000040,	// Poursuite : vise la cible au tir seulement

		// bits éditeur du générateur
		SEQPONG		= 0x00000100,	// Balayage d'angle en aller-retour
		NOCOUNT		= 0x00000200,	// Pas compté dans CLASS_PARTICULE.m_partGeneratorCount
		INVISIBLE	= 0x00000400,	// Boulettes non affichées
		ORIENTSTART	= 0x00000800,	// Rotation de départ = angle de tir
		ADDITIVE	= 0x00001000,	// Boulettes en mode additif
		RECONCE		= 0x00002000,	// Récursif de départ sur la première boulette du tir seulement
		HOLD_GEN	= 0x00004000,	// Générateur en pause
		HOLD_BOUL	= 0x00008000,	// Boulettes en pause
		GENREF		= 0x02000000,	// Générateur de référence (retiré sur le clone)

		// états runtime (hors des 27 bits du fichier)
		SEQSENS		= 0x08000000,	// Phase active (sinon pause)
		HOLD		= 0x10000000,	// En pause (catégorie ou hors écran)
		FIRSTUSE	= 0x20000000,	// Premier passage : GENSTART à envoyer
		TOKILL		= 0x40000000,	// Doit mourir quand ses boulettes sont mortes
		ACTIVE		= 0x80000000,	// Clone en cours
	}

	/// <summary>
	/// Etats spécifiques particule (CLASS_GEN.m_genFlg2), low 27 bits from the file.
	/// m_boulFlg2 is a copy of this word: FLG_BOUL.COLBBOX_MASK, SCREENCOL, TILECOORD and
	/// SCREENCOL_RELOSC are bits of it. The bits are chosen, distinct.
	/// </summary>
	[Flags]
	public enum FLG_GEN2 : uint
	{
		FLG2PART_NOCOLTILE		= 0x00000000,	// Champ COLBBOX (bits 0-1) à 0 : pas de collision tiles
		FLG2PART_SCROLLSCREEN	= 0x00000010,	// Limites écran suivent le scroll (FLG_BOUL.SCREENCOL_RELOSC)
		FLG2PART_CAMERA			= 0x00000020,	// Boulettes suivent la caméra
		FLG2PART_KILLGEN		= 0x00000040,	// Générateur en pause hors des limites écran
		FLG2PART_SHADERGLOBAL	= 0x00000080,	// Boulettes du shader post process global
		FLG2PART_SHADERDISTO	= 0x00000100,	// Boulettes du shader de distorsion
		MSK2PART_SHADER			= 0x00000180,	// Masque du type de shader
	}

	/// <summary>
	/// Bits of CLASS_BOUL.m_boulFlg (copy of FLG_GEN) and m_boulFlg2 (copy of FLG_GEN2), as uint
	/// constants: they are switched on and negated.
	/// </summary>
	public static class FLG_BOUL
	{
		// m_boulFlg (FLG_GEN)
		public const uint NOT_LOSE_LIFE		= 0x00000001;	// Boulette immortelle
		public const uint REBOUND			= 0x00000002;	// Rebond sur les limites écran (sinon DEAD_ZONE)
		public const uint ORIENT			= 0x00000004;	// Rotation = direction
		public const uint GENMASK			= 0x00000008;	// Orbite autour du générateur
		public const uint HOMIN_MASK		= (uint)FLG_GEN.HOMING;	// Masque du mode de poursuite
		public const uint HOM_STRICT		= 0x00000010;	// Collée à la cible
		public const uint HOM_SOFT			= 0x00000020;	// Poursuite douce
		public const uint HOM__BETA			= 0x00000030;	// Poursuite progressive
		public const uint IMPACTFOLLOWER	= 0x00000080;	// Meurt en touchant la cible

		// m_boulFlg2 (FLG_GEN2)
		public const uint COLBBOX_MASK		= 0x00000003;	// Collision tiles : 1 rebond, 2 mort
		public const uint SCREENCOL			= 0x00000004;	// Limites écran actives
		public const uint TILECOORD			= 0x00000008;	// Limites écran * m_partScale
		public const uint SCREENCOL_RELOSC	= (uint)FLG_GEN2.FLG2PART_SCROLLSCREEN;	// Limites écran + m_partScroll
	}

	/// <summary>Evénements envoyés au CLASS_GEN.TYPE_GEN_CALLBACK.</summary>
	public enum EVENT_CB_GEN
	{
		GENSTART,			// Premier passage du générateur
		GENACTIVE,			// Début d'une phase active
		GENREACTIVE,		// Fin d'une pause
		GENDEAD_TIME,		// Générateur mort (temps actif fini ou tué)
		GENSTOP,			// Ark_GenStop
		GENHOLD,			// Mise en pause
		GENRESTART,			// Reprise après pause hors écran
		GENCREATE_BOUL,		// Création de boulette(s)
		RECURSIF,			// Récursif sans nouveau clone
		COLLIDE,			// Collision demandée
		BOULCOL_TARGET,		// Boulette sur la cible
		DEAD_TIME,			// Boulette en fin de vie
		DEAD_ZONE,			// Boulette hors des limites écran
		REBOUND,			// Rebond sur les limites écran
		TILEREBOUND,		// Rebond sur un tile
		TILEDEAD,			// Mort sur un tile
	}

	/// <summary>
	/// Type d'un générateur (m_genType). Used as a bit mask by the collision and list queries,
	/// default 1 (GFX): single bits, chosen.
	/// </summary>
	public enum PARTICULE_TYPE : uint
	{
		GFX		= 0x01,
		FONT	= 0x02,
		ATTRAC	= 0x04,
		REPUL	= 0x08,
		WIND	= 0x10,
	}
}
