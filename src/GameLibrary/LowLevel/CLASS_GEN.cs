using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace GameLibrary.LowLevel
{
	/** Class interne CLASS_GEN **/
    public class CLASS_GEN : IDisposable
    {
		
		/** Constantes de la classe **/
		// Bits de m_genRndMaskOnce : valeur aléatoire tirée une fois par tir (CLASS_BOUL.m_boulRnd*Cur).
		// Valeurs de l'éditeur inconnues : choisies dans l'ordre des champs Rnd du fichier.
		public const ushort                 genRndMask_LIFE                 = 0x0001;
		public const ushort                 genRndMask_COORDX               = 0x0002;
		public const ushort                 genRndMask_COORDY               = 0x0004;
		public const ushort                 genRndMask_ALPHA                = 0x0008;
		public const ushort                 genRndMask_SCALE                = 0x0010;
		public const ushort                 genRndMask_ANGLE                = 0x0020;
		public const ushort                 genRndMask_SPEED                = 0x0040;
		public const ushort                 genRndMask_ROTATE               = 0x0080;
		public const ushort                 genRndMask_FRAME                = 0x0100;
		// Bit de m_boulFlg (FLG_GEN) : pas de vecteur tiré de l'angle, VectX = rayon et VectY = angle,
		// la forme que lit le mode orbite FLG_BOUL.GENMASK : c'est donc le même bit.
		public const uint                   genFlg2_NOANGLEVECT             = FLG_BOUL.GENMASK;

		/** Variables de la classe **/
		public CLASS_PARTICULE              m_genPartParent;                // CLASS_PARTICULE ou appelle genere
		/// <summary>
		/// A generator is either a ref, which owns the boulette pool, or a clone set up by
		/// Ark_GenClone. A clone copies the ref's settings and creates its boulettes in the ref's
		/// pool.
		/// </summary>
		public CLASS_GEN                    m_genRef;                       // Ptr sur generateur ref (Clone sinon)
		public int                          m_genHandler;					// Id Actif du generateur
		public int                          m_genSprHandler;				// Sprite anim Handler(ex:debris)
		public int                          m_genIndexTabGen;				// Index du fichier info dans tableau
		public int                          m_genCloneIdx;					// Index du clone ref	
		public HOLD_CATEGORY                m_genHoldCategory;				// Catégorie de temps, pour hold du spécifique
		public CLASS_GPH                    m_genGphToCopy;					// Graphique d'origine des boulettes
		public bool                         m_genGphChange;					// Hs1400 Force un passage au process graph init
		public bool                         m_genCameraOn;					// Flag caméra en 2d ou 3d Off/On
		public SHADER_TYPE					m_genShaderType;				// type de shaders utilisés pour la collection de tiles
		public float                        m_genCoordX;					// Position X en coordonnées 2D
		public float                        m_genCoordY;					// Position Y en coordonnées 2D
		public float                        m_genCoordZ;					// Position Z en coordonnées 3D
		public float                        m_genAngStart;                  // Angle de départ En Degrés
		public float                        m_genAngStop;                   // Angle de fin En Degrés
		public float                        m_genAngInc;                    // Incrément de l'angle depart/fin
		public float                        m_genAngCur;                    // Angle Courant au sein d'un cycle de tir
		public float                        m_genAngEcart;					// Evolution de l'angle d'un tir a l'autre
		public float                        m_genAngDelta;					// Angle delta reference du jet dynamique
		public short                        m_genBoulItNb;                  // Boulettes par tir => itérations origines
		public short                        m_genFreq;                      // Frequence de tir en Ticks
		public float                        m_genFreqCur;					// Freq courant de tir
		/// <summary>
		/// -1 selects the untimed branch, which shoots on the frequency timer forever.
		/// </summary>
		public short                        m_genTimeActif;                 // Temps actif du générateur (-1 = infini)
		public short                        m_genTimePause;                 // Temps inactif du générateur
		public float                        m_genTimeCur;					// Decompte actuel de temps actif ou pause du gen
		public short                        m_genIterStart;                 // Itération de départ du générateur
		public short                        m_genBoulCount;					// Count boulettes actives
		public short                        m_genBoulCountMax;				// Count Max de boulettes actives
		public uint                         m_genType;                      // Type de Generateur
		public short                        m_genBoulNbMax;					// Nb Max de Boulettes 
		/// <summary>
		/// These two cursors bound the free-slot search and every per-boulette loop. See
		/// Ark_GenCreateBoul.
		/// </summary>
		public short                        m_genBoulCurMin;				// Count pour première boulette libre
		public short                        m_genBoulCurMax;				// Count pour derniere boulette active
		public float                        m_genZFar;						// Z far pour tri génération display
		public float                        m_genZNear;                     // Z near pour tri génération display
		public float                        m_genRadius;					// Radius pour collision
		public FLG_GEN                      m_genFlg;                       // Flag des états du générateur
		public FLG_GEN2                     m_genFlg2;                      // Flag des états spécifique particule
		public CLASS_BOUL[]                 m_genBoul;						// Boulettes actives
		public uint							m_genGlobalFlag;				// Flag global Hs1400
		public float                        m_genGlobSpeed;                 // Vitesse Global des fx
		public float                        m_genGlobScaleX;				// Scale global sur les x selon la taille de l'écran dans le trio multi résolution.
		public float                        m_genGlobScaleY;				// Scale global sur les y selon la taille de l'écran dans le trio multi résolution.
		public short                        m_genGlobVariFreqV;				// Variation de fréquence verticale.
		public short                        m_genGlobVariFreqH;				// Variation de fréquence horizontale.
		public float                        m_genGlobVariAmpV;				// Variation d’amplitude verticale.
		public float                        m_genGlobVariAmpH;				// Variation d’amplitude horizontale.
		public float                        m_genGlobVariAmpProg;			// Variation d’amplitude progressive.
		public float                        m_genScrLimitLeft;				// Limite écran gauche life pas de boul a tuer.
		public float                        m_genScrLimitRight;				// Limite écran droit life pas de boul a tuer.
		public float                        m_genScrLimitUp;				// Limite écran sup life pas de boul a tuer.
		public float                        m_genScrLimitDown;				// Limite écran inf life pas de boul a tuer.
		public Vector2						m_genGravVect;					// Vecteur Gravitation.
		public float                        m_genGravAngle;					// Angle Gravitation.
		public float                        m_genGravForce;					// force Gravitation.
		public float                        m_genRebondFactor;				// Facteur de rebond
		public CLASS_GPH                    m_genGphTarget;                 // Graphique de la target pour asservissement
		public short                        m_genBoulLife;                  // Duree de vie des boulettes en Ticks
		public float                        m_genBoulRotate;                // Vitesse de rotation des boulettes.
		public float                        m_genRotAxe;                    // Axe a mesurer.
		public float                        m_genVectAxe;                   // Axe ou on vise.
		public float                        m_genSpeedMin;                  // Vitesse Min des boulettes
		public float                        m_genSpeedMax;                  // Vitesse Max des boulettes
		public float                        m_genSpeedInc;                  // Vitesse Increment sinus des boulettes
		public float                        m_genScaleXMin;					// scale des boulettes au仠ceation Min
		public float                        m_genScaleYMin;					// scale des boulettes au仠ceation Min
		public float                        m_genScaleXMax;					// scale des boulettes au仠ceation Max
		public float                        m_genScaleYMax;					// scale des boulettes au仠ceation Max
		public float                        m_genScaleIn;					// scale des boulettes en phase Fade In
		public float                        m_genScaleOut;					// scale des boulettes en phase Fade Out
		public float                        m_genAlphaMin;                  // Alpha des boulettes au仠ceation Min
		public float                        m_genAlphaMax;                  // Alpha des boulettes au仠ceation Max
		public float                        m_genFadeIn;					// Temporisation des boulettes en Fade In
		public float                        m_genFadeOut;					// Temporisation des boulettes en Fade Out
		public short                        m_genFrmStart;					// Frame dⳢart de la boulette.
		public short                        m_genFrmStop;					// Frame d'arret de la boulette.
		public short                        m_genFrmLoop;					// Frame de boucle de la boulette.
		public short                        m_genFrmCur;					// Frame actuel
		public float                        m_genAnmSpeed;					// Vitesse dⳢvolution de l⳯nimation.
		public float                        m_genAnmSpeedCur;				// Vitesse dⳢvolution courante de l⳯nimation.
		public short                        m_genCycFreq;					// Rappel Event Cb
		public short                        m_genCycNb;						// Rappel Event NB
		public ushort                       m_genCycMask;					// Rappel Event Masque
		public short                        m_genForce;						// Poids du générateur
		public Int32                        m_genVar32;						// Variable Indetermininé dépendant du Handler
		public Int32                        m_genVar32Rec;                  // Variable recursif Indetermininé dépendant du Handler
		public Vector2						m_genVarVector;					// Variable Indetermininé dépendant du Handler
		public string                       m_genSoundNameCreate;			// Nom du SFX début de génération;
		public int                          m_genSoundIdxCreate;			// Index dans le ListCue
		/// <summary>
		/// Five shared slots. Clones bind their sounds to one of these, picked modulo 5.
		/// </summary>
		public AudioEmitter[]               m_genEmitters = new AudioEmitter[5];	// Emetteur Son du SFX début de génération
		public SFX                          m_genSoundCreate;				// SFX début de génération
		public string                       m_genSoundNameActive;			// Nom du SFX Active du génération;
		public int                          m_genSoundIdxActive;			// Index dans le ListCue
		public SFX                          m_genSoundActive;				// SFX Active de génération
		public string                       m_genSoundNameActiveDeadTime;	// Nom du SFX Active du génération avec deadtime;
		public int                          m_genSoundIdxActiveDeadTime;	// Index dans le ListCue
		public SFX                          m_genSoundActiveDeadTime;		// SFX Active de génération avec deadtime
		public string                       m_genSoundNameLoop;				// Nom du SFX loop du génération;
		public int                          m_genSoundIdxLoop;				// Index dans le ListCue
		public SFX                          m_genSoundLoop;					// SFX loop de génération
		public string                       m_genSoundNameRebound;			// Nom du SFX rebond du génération;
		public int                          m_genSoundIdxRebound;			// Index dans le ListCue
		public SFX                          m_genSoundRebound;				// SFX rebond de génération
		public string                       m_genSoundNameCreateBoul;		// Nom du SFX création boulettes rndvolume
		public int                          m_genSoundIdxCreateBoul;		// Index dans le ListCue
		public SFX                          m_genSoundCreateBoul;			// SFX création boulettes
		public int                          m_genCurEmitterIdx;				// dernier émetteur utilisé
		public float						m_genRndDelay;					// Delay aléatoire du générateur

		/* random */
		public short                        m_genRndFreq;					// Fréquence Aléatoire du générateur.
		public short                        m_genRndBoulLife;				// Duree de vie des boulettes Aléatoire en Ticks.
		public float                        m_genRndCoordX;					// Position Aléatoire des boulettes en X
		public float                        m_genRndCoordY;					// Position Aléatoire des boulettes en Y
		public float						m_genRndAlpha;					// Alpha transparence Aléatoire
		public float                        m_genRndScale;					// scale des boulettes × la cŕtion Aléatoire.
		public float                        m_genRndAngle;					// ordination Aléatoire de l⳩ngle.
		public float                        m_genRndSpeed;					// Vitesse Aléatoire des boulettes
		public float						m_genRndRotate;					// Action Aléatoire de rotation.
		public float						m_genRndRebondVector;			// Amplitude Aléatoire du rebond
		public float                        m_genRndRebondFactor;			// Ràne Aléatoire du rebond
		public short                        m_genRndFrame;					// Initialisation Aléatoire de la Frame
		public short                        m_genRndCountPart;				// Nombre Aléatoire de Particule par cycle
		public ushort                       m_genRndMaskOnce;				// Masque à appliquer sur paramètres aléatoire.
		 
		/* recursivité */
		public short                        m_genRecInterFreq;				// Frequence de tir en Ticks pour les generateurs intermèdiaires
		public short						m_genRecInterNb;				// Nb Max de générateurs 
		public short						m_genRecInterNbCur;				// Nb Courant de Generateur intéressés par la récursivité d'arrêt
		public CLASS_GEN                    m_genRecStart;					// Pointeur sur Generateur enfant pour start en récursif
		public CLASS_GEN                    m_genRecEnd;					// Pointeur sur Generateur enfant pour end en récursif
		public CLASS_GEN                    m_genRecInter;					// Pointeur sur Generateur enfant pour arrêt intermédiaire¨ récursif
		public uint							m_genRecMaskBoulOrGen;			// Masque CLASS_PARTICULE pour récursivité auto du start et auto du end
		public ushort                       m_genRecStartMask;             // Masque d'envoi au genRecStart
		public ushort                       m_genRecEndMask;               // Masque d'envoi au genRecEnd
		public ushort                       m_genRecInterMask;             // Masque d'envoi au genRecInter
		public short                        m_genRecStartIdx;				// Index Generateur enfant pour start en récursif
		public short                        m_genRecEndIdx;					// Index Generateur enfant pour end en récursif
		public short                        m_genRecInterIdx;				// Index Generateur enfant pour arrêt intermédiaire en récursif
		public char[]						m_genText;						// Données du générateur

		/* Pointeur sur la fonction de rappel */
		public delegate short				TYPE_GEN_CALLBACK			(CLASS_GEN             _gen,           /* Handler actif du gen */
																		 CLASS_BOUL            _boul,			/* Handler actif du boul */
																		 Int32                 _idxGen,        /* Idx actif du gen */
																		 Int32                 _idxBoul,		/* Idx actif du boul */
																		 EVENT_CB_GEN          _event,			/* CallBack genre event */
																		 Int32                 _param			/* Parametre spécifique */);

		/* Pointeur sur la fonction de rappel */
		public TYPE_GEN_CALLBACK            m_genCallback;					        // Pointeur sur fonction de callback
        
		/** Constructeur/Destructeur de la classe **/
		public CLASS_GEN                    (CLASS_PARTICULE                _partParent, 
											 CLASS_GPH                      _graph, 
											 short                          _boulNbMax                         )
		{
			m_genPartParent                 = _partParent;                      // CLASS_PARTICULE pere
			// A new generator is its own ref, with clone index -1. Boulette creation, collision
			// and kill go through m_genRef, so only a ref's m_genBoul pool is used by them.
			m_genRef                        = this;								// Clone ref à soit même
			m_genHandler                    = -1;								// Pas encore Actif
			m_genSprHandler                 = -1;								// SpriteAnim Pas encore Active
			m_genIndexTabGen				= 0;								// Index fichier info dans tableau
			m_genCloneIdx                   = -1;                               // Clone idx -1 = c'est la ref, sinon pas ref.
			m_genHoldCategory				= HOLD_CATEGORY.TIMEHUD;				// Catégorie de temps, pour hold du spécifique
			m_genCoordX                     = 1000;                             // Position X en coordonnées 2D
			m_genCoordY                     = 200;                              // Position Y en coordonnées 2D
			m_genCoordZ                     = 0;                                // Position Z en coordonnées 3D
			m_genAngStart                   = 10;                               // Angle de départ En Degrés
			m_genAngStop                    = 0;                                // Angle de fin En Degrés
			m_genAngInc                     = 0;                                // Incrément de l'angle depart/fin
			m_genAngCur                     = 10;                               // Angle Courant au sein d'un cycle de tir
			m_genAngEcart					= 0;								// Evolution de l'angle d'un tir a l'autre
			m_genBoulItNb                   = 1;                                // Boulettes par tir => itérations origines
			m_genFreq                       = 20;                               // Frequence de tir en Ticks
			m_genFreqCur					= 0;								// Freq courant de tir
			m_genTimeActif                  = -1;                               // Temps actif du générateur (-1 = infini)
			m_genTimePause                  = -1;                               // Temps inactif du générateur
			m_genTimeCur					= 0;								// Decompte actuel de temps actif ou pause du gen
			m_genIterStart                  = 0;                                // Itération de départ du générateur
			m_genBoulCount					= 0;								// Count boulettes actives
			m_genType						= 1;					            // Type de Générateur
			m_genBoulNbMax					= 2000;                             // Nb Max de Boulettes 
			m_genBoulCurMin					= 0;				                // Count pour première boulette libre
			m_genBoulCurMax					= 0;					            // Count pour derniere boulette active
			m_genZFar						= 0;								// Z far pour tri génération display
			m_genZNear						= 0;                                // Z near pour tri génération display
			m_genRadius                     = 1.0f;                             // Radius pour collision
			m_genFlg						= 0;								// Flag des états du générateur
			m_genFlg2						= FLG_GEN2.FLG2PART_NOCOLTILE;		// Flag des états spécifique particule
			m_genGlobalFlag					= 0;								// Flag global Hs1400
			m_genGlobSpeed                  = 1.0f;                             // Vitesse Global des fx	
			m_genGlobVariFreqV              = 0;                                // Variation de fréquence verticale.
			m_genGlobVariFreqH              = 0;                                // Variation de fréquence horizontale.
			m_genGlobVariAmpV               = 0;                                // Variation d’amplitude verticale.
			m_genGlobVariAmpH               = 0;                                // Variation d’amplitude horizontale.
			m_genGlobVariAmpProg            = 0;                                // Variation d’amplitude progressive.
			m_genGlobScaleX                 = 1.0f;								// Scale global sur les x selon la taille de l'écran dans le trio multi résolution.
			m_genGlobScaleY                 = 1.0f;								// Scale global sur les y selon la taille de l'écran dans le trio multi résolution.
			m_genScrLimitLeft				= 0;								// Limite écran gauche life pas de boul a tuer.
			// These limits are in unscaled units; they are multiplied by the particle scale before
			// use.
			m_genScrLimitRight				= 1280;								// Limite écran droit life pas de boul a tuer.
			m_genScrLimitUp					= 0;								// Limite écran sup life pas de boul a tuer.
			m_genScrLimitDown				= 768;								// Limite écran inf life pas de boul a tuer.
			m_genGravVect.X					= 0.0f;								// Vecteur Gravitation.
			m_genGravVect.Y					= 0.0f;
			m_genGravAngle					= 0;								// Angle Gravitation.
			m_genGravForce					= 0;								// force Gravitation.
			m_genRebondFactor               = 1;                                // Facteur de rebond
			m_genAngDelta					= 0;								// Angle delta reference du jet dynamique
			m_genGphTarget                  = null;                             // Target pour fonction asservie
			m_genBoulLife					= 600;								// Durée de vie des boulettes en Ticks
			m_genBoulRotate					= 0;								// Vitesse de rotation des boulettes.
			m_genRotAxe                     = 0;                                // Axe mesumré
			m_genVectAxe                    = 0;                                // Axe visé
			m_genSpeedMin					= 1.0f;                             // Vitesse Min des boulettes
			m_genSpeedMax					= 1.0f;                             // Vitesse Max des boulettes
			m_genSpeedInc					= 0;                                // Vitesse Increment sinus des boulettes
			m_genScaleXMin                  = 1.0f;                             // scale des boulettes au仠ceation Min en X
			m_genScaleXMax                  = 1.0f;                             // scale des boulettes au仠ceation Max en X
			m_genScaleYMin                  = 1.0f;                             // scale des boulettes au仠ceation Min en Y
			m_genScaleYMax                  = 1.0f;                             // scale des boulettes au仠ceation Max en Y
			m_genScaleIn					= 0;                                // scale des boulettes en phase Fade In
			m_genScaleOut					= 0;                                // scale des boulettes en phase Fade Out
			m_genAlphaMin					= 1.0f;                             // Alpha des boulettes au仠ceation Min
			m_genAlphaMax					= 1.0f;								// Alpha des boulettes au仠ceation Max
			m_genFadeIn						= 0;                                // Temporisation des boulettes en Fade In
			m_genFadeOut					= 0;                                // Temporisation des boulettes en Fade Out
			m_genFrmStart					= 0;                                // Frame début de l'animation.
			// -1 makes the frame span fall back to the full frame count of the graphic.
			m_genFrmStop					= -1;                               // Frame fin de l'animation, si -1 alors sa vise le max possible par rapport à fmStart.
			m_genFrmLoop					= 0;                                // Frame boucle de l'animation.
			m_genFrmCur						= 0;								// Frame actuel
			m_genAnmSpeed					= 5.0f;                             // Vitesse dⳢvolution de l⳯nimation.
			m_genAnmSpeedCur				= 0;				                // Vitesse dⳢvolution Courante de l⳯nimation.
			m_genCycFreq					= 0;                                // Rappel Event Cb
			m_genCycNb						= -1;                               // Rappel Event NB
			m_genCycMask					= 0;								// Rappel Event Masque
			m_genVar32						= 0;								// Variable Indetermininé dépendant du Handler
			m_genVar32Rec                   = 0;                                // Variable recursif Indetermininé dépendant du Handler
			m_genRndDelay					= 0;								// Delay aléatoire du générateur
			m_genRndFreq                    = 0;                                // Fréquence Aléatoire du générateur.
			m_genRndBoulLife				= 0;                                // Duree de vie des boulettes Aléatoire en Ticks.
			m_genRndCoordX                  = 0;                                // Position Aléatoire des boulettes en X
			m_genRndCoordY                  = 0;                                // Position Aléatoire des boulettes en Y
			m_genRndAlpha					= 0;								// Alpha transparence Aléatoire
			m_genRndScale					= 0;                                // scale des boulettes × la cŕtion Aléatoire.
			m_genRndAngle					= 0;                                // ordination Aléatoire de l⳩ngle.
			m_genRndSpeed					= 0;								// Vitesse Aléatoire des boulettes
			m_genRndRebondVector			= 0;								// Amplitude Aléatoire du rebond
			m_genRndRebondFactor            = 0;                                // Ràne Aléatoire du rebond
			m_genRndRotate					= 0;                                // Action Aléatoire de rotation.
			m_genRndFrame					= 0;                                // Initialisation Aléatoire de la Frame
			m_genRndCountPart				= 0;                                // Nombre Aléatoire de Particule par cycle
			m_genRndMaskOnce				= 0;								// Masque à appliquer sur paramètres aléatoire.
			m_genRecInterFreq               = 0;                                // Frequence de tir en Ticks pour les generateurs intermèdiaires
			m_genRecInterNb					= 0;		                        // Nb Max de générateurs 
			m_genRecInterNbCur              = 0;                                // Nb Courant de Generateur intéressés par la récursivité d'arrêt
			m_genRecStart					= null;                             // Pointeur sur Generateur enfant pour start en récursif
			m_genRecEnd						= null;                             // Pointeur sur Generateur enfant pour end en récursif
			m_genRecInter					= null;                             // Pointeur sur Generateur enfant pour arrêt intermédiaire récursif
			m_genRecStartMask               = 0;                                // Masque d'envoi au genRecStart
			m_genRecEndMask					= 0;                                // Masque d'envoi au genRecEnd
			m_genRecInterMask				= 0;                                // Masque d'envoi au genRecInter
			m_genRecStartIdx				= 0;                                // Index Generateur enfant pour start en récursif
			m_genRecEndIdx					= 0;                                // Index Generateur enfant pour end en récursif
			m_genRecInterIdx				= 0;                                // Index Generateur enfant pour arrêt intermédiaire en récursif
			m_genText						= null;								// Données du générateur
			m_genCallback					= null;								// Pas de CallBack par défaut
			m_genGphChange					= false;							// Force un passage au process graph init
			m_genGphToCopy					= _graph;			                // Graphique d'origine des boulettes
			m_genCameraOn					= true;                             // Flag caméra en 2d ou 3d Off/On
			m_genShaderType					= SHADER_TYPE.POSTPROCESS;			// type de shaders utilisés pour la collection de tiles

			/* Init des boulettes */
			if (_boulNbMax != -1)
            {
                // With -1 as the size, no pool is built here and m_genBoulNbMax keeps its default
                // of 2000. Ark_GenInitBoul must then build the pool before any boulette is
                // created.
                m_genBoulNbMax              = _boulNbMax;                       // Nb MAX de boulettes par generateur
                m_genBoul                   = new CLASS_BOUL[m_genBoulNbMax];   // Alloc boul
                for (int i=0; i<m_genBoulNbMax; i++)
                {
					m_genBoul[i]            = new CLASS_BOUL(this, _graph, 0);  // Alloc Boul instant
                }
			}
		}
		
		/** Destructeur de classe **/
		public void Dispose()
		{
			int i;
			
			/* raz */
			m_genPartParent           = null;
			// The constructor and Ark_GenInitBoul fill every pool slot, so each boulette is
			// disposed before the array is dropped.
			m_genRef                  = null;
			m_genGphToCopy            = null;
			
			/* Delete de ses instances boulettes ptr */
			if (m_genBoul != null)
				for (i=0; i<m_genBoul.Length; i++)
					m_genBoul[i].Dispose();
			m_genBoul                 = null;
			
			/* Libère Pointeurs d'états */
			m_genGphTarget            = null;
			
			/* Libération SFX */
			m_genSoundNameCreate = null;
			m_genSoundCreate.Dispose();
			m_genSoundNameActive = null;
			m_genSoundActive.Dispose();
			m_genSoundNameActiveDeadTime = null;
			m_genSoundActiveDeadTime.Dispose();
			m_genSoundNameLoop = null;
			m_genSoundLoop.Dispose();
			m_genSoundNameRebound = null;
			m_genSoundRebound.Dispose();
			m_genSoundNameCreateBoul = null;
			m_genSoundCreateBoul.Dispose();
			if (m_genEmitters != null)
			{
				for (i = 0; i < m_genEmitters.Length; i++)
				{
					m_genEmitters[i] = null;
				}
				m_genEmitters = null;
			}

			/* Libère anciens pointeurs en récursif */
			m_genRecStart             = null;
			m_genRecEnd               = null;
			m_genRecInter             = null;
			
			/* Données */
			m_genText                 = null;
		}

		/** Clear Libère Pointeurs d'états **/
		public void Clear()
		{
			// A clone drops its borrowed references, including the pool, and resets its flags to
			// the constructor defaults. The ref keeps everything and only rewinds its cursors. Its
			// loops then cover no slot until the next creation raises m_genBoulCurMax.
			if (m_genRef != this)
			{
				/* Anciens pointeurs en récursif */
				m_genRef             = null;
				m_genRecStart        = null;
				m_genRecEnd          = null;
				m_genRecInter        = null;
				
				/* Serial voidptr */
				m_genPartParent      = null;
				m_genBoul            = null;
				m_genGphTarget       = null;
				m_genGphToCopy       = null;
				m_genText            = null;
				
				/* Raz flag */
				m_genFlg             = 0;
				m_genFlg2            = FLG_GEN2.FLG2PART_NOCOLTILE;
				return;
			}
			
			/* Raz Boul min et max creation */
			m_genBoulCurMax      = 0;
			m_genBoulCurMin      = 0;
		}
		


		/*****************************SFX**********************************/
		/** Function Callback Class Gen Recursif appellée pour chaque evenement generateur **/
		public static short                 GenActiveCb                 (CLASS_GEN             _gen, 
																		 CLASS_BOUL            _boul,
																		 int                   _idxGen, 
																		 int                   _idxBoul,
																		 EVENT_CB_GEN          _event, 
																		 int                   _param)
		{
			/* Bruit de generateur */
			if (_gen.m_genSoundNameCreate != null && _event == EVENT_CB_GEN.GENSTART)
			{
				// The create sound is cut and restarted on each GENSTART, so repeated starts never
				// stack.
				if (_gen.m_genSoundCreate.Cue != null && _gen.m_genSoundCreate.Cue.IsPlaying)
					_gen.m_genSoundCreate.StopCue(AudioStopOptions.Immediate);
				_gen.m_genSoundCreate.PlayCue(_gen.m_genSoundCreate.Name, new Vector2(_gen.m_genCoordX, _gen.m_genCoordY));
			}
			
			/* Bruit de generateur actif ou reste actif */
			if (_gen.m_genSoundNameActive != null)
			{
				if (_event == EVENT_CB_GEN.GENSTART || _event == EVENT_CB_GEN.GENREACTIVE)
				{
					float dist = Vector2.DistanceSquared(new Vector2(CLASS_PARTICULE.m_partScrollX + 1280 / 2, CLASS_PARTICULE.m_partScrollY + 720 / 2),
						new Vector2(_gen.m_genCoordX, _gen.m_genCoordY));
					// The squared distance is compared with 1200 squared to avoid a square root.
					// The reference point is the scroll origin plus (640, 360). A generator 1000
					// right and 700 below it gives 1,490,000, above 1,440,000, so no sound plays.
					if (dist < 1200 * 1200)
					{
						if (_gen.m_genSoundActive.Cue != null && _gen.m_genSoundActive.Cue.IsPlaying)
							_gen.m_genSoundActive.StopCue(AudioStopOptions.Immediate);
						_gen.m_genSoundActive.PlayCue(_gen.m_genSoundActive.Name, new Vector2(_gen.m_genCoordX, _gen.m_genCoordY));
					}
				}
			}


			/* Bruit de generateur actif mais deadtime */
			if (_gen.m_genSoundNameActiveDeadTime != null)
			{
				/* start alors existe alors active deadtime qui viendra s'arreter */
				if (_event == EVENT_CB_GEN.GENSTART)
				{
					// The dead-time sound starts only if it is not already playing. It runs until
					// GENDEAD_TIME stops it.
					if (_gen.m_genSoundActiveDeadTime.Cue == null || !_gen.m_genSoundActiveDeadTime.Cue.IsPlaying)
						_gen.m_genSoundActiveDeadTime.PlayCue(_gen.m_genSoundActiveDeadTime.Name, new Vector2(_gen.m_genCoordX, _gen.m_genCoordY));
				}

				/* deadtime c'est fini alors stop actif deadtime */
				if (_event == EVENT_CB_GEN.GENDEAD_TIME && _gen.m_genSoundActiveDeadTime.Cue != null && _gen.m_genSoundActiveDeadTime.Cue.IsPlaying)
					_gen.m_genSoundActiveDeadTime.StopCue(AudioStopOptions.Immediate);
			}
		

			/* Bruit de generateur actif en permanence (celui des mineurs) ou aléatoire */
			if (_gen.m_genSoundNameLoop != null)
			{
				if (_event == EVENT_CB_GEN.GENCREATE_BOUL || _event == EVENT_CB_GEN.GENACTIVE)
				{
					if (_gen.m_genSoundLoop.Cue == null || !_gen.m_genSoundLoop.Cue.IsPlaying)
					{
						// Next(5) yields 0 to 4, and only 3 and 4 pass. So a boulette creation
						// starts the loop sound two times in five, while GENACTIVE always starts
						// it. Nothing starts while the cue is already playing.
						if (_event == EVENT_CB_GEN.GENACTIVE || CLASS_TOOLS.m_random.Next(5) > 2)	// Random 3/5
							_gen.m_genSoundLoop.PlayCue(_gen.m_genSoundLoop.Name, new Vector2(_gen.m_genCoordX, _gen.m_genCoordY));
					}
				}
			}

			
			/* Bruit du générateur sur la collision d'un tile a partir d'un boulette */
			if (_gen.m_genSoundNameRebound != null && _event == EVENT_CB_GEN.TILEREBOUND)
			{
				if (_boul.m_boulSound.Cue != null && _boul.m_boulSound.Cue.IsPlaying)
					_boul.m_boulSound.StopCue(AudioStopOptions.Immediate);
				// The boulette gets a new SFX from the parent's sound bank, on the rebound sound's
				// emitter. It is played at the boulette's position, not the generator's.
				_boul.m_boulSound = _gen.m_genPartParent.m_partSoundBank.Ark_SndGetSFX(_gen.m_genSoundNameRebound, _gen.m_genSoundIdxRebound, _gen.m_genSoundRebound.Emitter);
				_boul.m_boulSound.PlayCue(_boul.m_boulSound.Name, new Vector2(_boul.m_boulGph.m_gphX, _boul.m_boulGph.m_gphY));			
			}


			/* Bruit de création des boulettes */
			if (_gen.m_genSoundNameCreateBoul != null)
			{
				if (_event == EVENT_CB_GEN.GENCREATE_BOUL)
					_gen.m_genSoundCreateBoul.PlayCue(_gen.m_genSoundCreateBoul.Name, new Vector2(_gen.m_genCoordX, _gen.m_genCoordY));

				// si deadtime alors stop de la derniere boulette
				if (_event == EVENT_CB_GEN.GENDEAD_TIME)
					if (_gen.m_genSoundCreateBoul.Cue != null && _gen.m_genSoundCreateBoul.Cue.IsPlaying)
						_gen.m_genSoundCreateBoul.StopCue(AudioStopOptions.Immediate);
			}

			// The result is always 1 whatever the event.
			return 1;
		}








		/** Initialisation du pool de boulettes. **/
		public void                         Ark_GenInitBoul             (CLASS_GPH                      _graph                                              )
		{
			m_genGphToCopy            = _graph;
			// The static total grows by the pool size on every call. A second call on the same
			// generator counts it twice and replaces the pool.
			CLASS_PARTICULE.m_MaxBoulette += m_genBoulNbMax;
			m_genBoul                         = new CLASS_BOUL[m_genBoulNbMax];   // Alloc boul
			for (int i = 0; i < m_genBoulNbMax; i++)
			{
				m_genBoul[i]                  = new CLASS_BOUL(this, _graph, 0);  // Alloc Boul instant
			}
		}


		/** Initialisation de CLASS_GEN de Clone **/
		public void                         Ark_GenClone                (CLASS_GEN                      _genRef, int _cloneIdx              )
		{
			m_genPartParent               = _genRef.m_genPartParent;
			m_genRef                      = _genRef;
			m_genHandler                  = _genRef.m_genHandler;
			m_genCloneIdx                 = _cloneIdx;
			m_genHoldCategory			  = _genRef.m_genHoldCategory;
			m_genGphToCopy                = _genRef.m_genGphToCopy;
			m_genGphChange				  = _genRef.m_genGphChange;
			m_genCameraOn				  = _genRef.m_genCameraOn;
			m_genShaderType				  = _genRef.m_genShaderType;

			
			m_genCoordX                   = _genRef.m_genCoordX;
			m_genCoordY                   = _genRef.m_genCoordY;
			m_genCoordZ                   = _genRef.m_genCoordZ;
			m_genAngStart                 = _genRef.m_genAngStart;
			m_genAngStop                  = _genRef.m_genAngStop;
			m_genAngInc                   = _genRef.m_genAngInc;
			m_genAngCur                   = _genRef.m_genAngCur;
			m_genAngEcart                 = _genRef.m_genAngEcart;
			m_genAngDelta                 = _genRef.m_genAngDelta;
			m_genRebondFactor             = _genRef.m_genRebondFactor;
			m_genBoulItNb                 = _genRef.m_genBoulItNb;
			m_genFreq                     = _genRef.m_genFreq;
			m_genFreqCur                  = _genRef.m_genFreqCur;
			m_genTimeActif                = _genRef.m_genTimeActif;
			m_genTimePause                = _genRef.m_genTimePause;
			m_genTimeCur                  = _genRef.m_genTimeCur;
			m_genIterStart                = _genRef.m_genIterStart;
			m_genBoulCount                = _genRef.m_genBoulCount;
			m_genType                     = _genRef.m_genType;
			m_genBoulNbMax                = _genRef.m_genBoulNbMax;
			m_genBoulCurMin               = _genRef.m_genBoulCurMin;
			m_genBoulCurMax               = _genRef.m_genBoulCurMax;
			m_genZFar                     = _genRef.m_genZFar;
			m_genZNear                    = _genRef.m_genZNear;
			m_genRadius                   = _genRef.m_genRadius;
			m_genFlg                      = _genRef.m_genFlg;
			m_genFlg2					  = _genRef.m_genFlg2;
			m_genGlobalFlag               = _genRef.m_genGlobalFlag;
			m_genGlobSpeed                = _genRef.m_genGlobSpeed;
			m_genGlobVariFreqV            = _genRef.m_genGlobVariFreqV;
			m_genGlobVariFreqH            = _genRef.m_genGlobVariFreqH;
			m_genGlobVariAmpV             = _genRef.m_genGlobVariAmpV;
			m_genGlobVariAmpH             = _genRef.m_genGlobVariAmpH;
			m_genGlobVariAmpProg          = _genRef.m_genGlobVariAmpProg;
			m_genGlobScaleX               = _genRef.m_genGlobScaleX;
			m_genGlobScaleY               = _genRef.m_genGlobScaleY;
			m_genScrLimitLeft             = _genRef.m_genScrLimitLeft;
			m_genScrLimitRight            = _genRef.m_genScrLimitRight;
			m_genScrLimitUp               = _genRef.m_genScrLimitUp;
			m_genScrLimitDown             = _genRef.m_genScrLimitDown;
			m_genGravVect                 = _genRef.m_genGravVect;
			m_genGravAngle                = _genRef.m_genGravAngle;
			m_genGravForce                = _genRef.m_genGravForce;
			m_genGphTarget                = _genRef.m_genGphTarget;
			m_genBoulLife                 = _genRef.m_genBoulLife;
			m_genBoulRotate               = _genRef.m_genBoulRotate;
			m_genRotAxe                   = _genRef.m_genRotAxe;
			m_genVectAxe                  = _genRef.m_genVectAxe;
			m_genSpeedMin                 = _genRef.m_genSpeedMin;
			m_genSpeedMax                 = _genRef.m_genSpeedMax;
			m_genSpeedInc                 = _genRef.m_genSpeedInc;
			m_genScaleXMin                = _genRef.m_genScaleXMin;
			m_genScaleXMax                = _genRef.m_genScaleXMax;
			m_genScaleYMin                = _genRef.m_genScaleYMin;
			m_genScaleYMax                = _genRef.m_genScaleYMax;
			m_genScaleIn                  = _genRef.m_genScaleIn;
			m_genScaleOut                 = _genRef.m_genScaleOut;
			m_genAlphaMin                 = _genRef.m_genAlphaMin;
			m_genAlphaMax                 = _genRef.m_genAlphaMax;
			m_genFadeIn                   = _genRef.m_genFadeIn;
			m_genFadeOut                  = _genRef.m_genFadeOut;
			m_genFrmStart                 = _genRef.m_genFrmStart;
			m_genFrmStop                  = _genRef.m_genFrmStop;
			m_genFrmLoop                  = _genRef.m_genFrmLoop;
			m_genFrmCur                   = _genRef.m_genFrmCur;
			m_genAnmSpeed                 = _genRef.m_genAnmSpeed;
			m_genAnmSpeedCur              = _genRef.m_genAnmSpeedCur;
			m_genCycFreq                  = _genRef.m_genCycFreq;
			m_genCycNb                    = _genRef.m_genCycNb;
			m_genCycMask                  = _genRef.m_genCycMask;
			m_genForce                    = _genRef.m_genForce;
			m_genVar32                    = _genRef.m_genVar32;
			m_genVar32Rec                 = _genRef.m_genVar32Rec;
			m_genRndDelay				  = _genRef.m_genRndDelay;
			m_genRndFreq                  = _genRef.m_genRndFreq;
			m_genRndBoulLife              = _genRef.m_genRndBoulLife;
			m_genRndCoordX                = _genRef.m_genRndCoordX;
			m_genRndCoordY                = _genRef.m_genRndCoordY;
			m_genRndAlpha				  = _genRef.m_genRndAlpha;
			m_genRndScale                 = _genRef.m_genRndScale;
			m_genRndAngle                 = _genRef.m_genRndAngle;
			m_genRndSpeed                 = _genRef.m_genRndSpeed;
			m_genRndRotate                = _genRef.m_genRndRotate;
			m_genRndRebondVector		  = _genRef.m_genRndRebondVector;
			m_genRndRebondFactor		  = _genRef.m_genRndRebondFactor;
			m_genRndFrame                 = _genRef.m_genRndFrame;
			m_genRndCountPart             = _genRef.m_genRndCountPart;
			m_genRndMaskOnce              = _genRef.m_genRndMaskOnce;
			m_genRecStartIdx			  = _genRef.m_genRecStartIdx;
			m_genRecStart				  = _genRef.m_genRecStart;
			m_genRecStartMask			  = _genRef.m_genRecStartMask;
			m_genRecEndIdx				  = _genRef.m_genRecEndIdx;
			m_genRecEnd					  = _genRef.m_genRecEnd;
			m_genRecEndMask				  = _genRef.m_genRecEndMask;
			m_genRecInterIdx			  = _genRef.m_genRecInterIdx;
			m_genRecInter				  = _genRef.m_genRecInter;
			m_genRecInterMask			  = _genRef.m_genRecInterMask;
			m_genRecInterFreq             = _genRef.m_genRecInterFreq;
			m_genRecInterNb               = _genRef.m_genRecInterNb;
			m_genRecInterNbCur            = _genRef.m_genRecInterNbCur;
			
			m_genSoundCreate			  = _genRef.m_genSoundCreate;
			m_genSoundNameCreate		  = _genRef.m_genSoundNameCreate;
			m_genSoundIdxCreate			  = _genRef.m_genSoundIdxCreate;
			// The emitter slot comes from this object's own m_genCurEmitterIdx, modulo the ref's
			// five emitters. The index is not taken from the ref and goes up after each clone
			// call, so repeated calls on this object rotate through the slots. An index of 7 uses
			// slot 2.
			m_genSoundCreate.SetEmitter(_genRef.m_genEmitters[m_genCurEmitterIdx % 5]);
			m_genSoundActive			  = _genRef.m_genSoundActive;
			m_genSoundNameActive		  = _genRef.m_genSoundNameActive;
			m_genSoundIdxActive			  = _genRef.m_genSoundIdxActive;
			m_genSoundActive.SetEmitter(_genRef.m_genEmitters[m_genCurEmitterIdx % 5]);
			m_genSoundActiveDeadTime	  = _genRef.m_genSoundActiveDeadTime;
			m_genSoundNameActiveDeadTime  = _genRef.m_genSoundNameActiveDeadTime;
			m_genSoundIdxActiveDeadTime	  = _genRef.m_genSoundIdxActiveDeadTime;
			m_genSoundActiveDeadTime.SetEmitter(_genRef.m_genEmitters[m_genCurEmitterIdx % 5]);
			m_genSoundLoop				  = _genRef.m_genSoundLoop;
			m_genSoundNameLoop  		  = _genRef.m_genSoundNameLoop;
			m_genSoundIdxLoop			  = _genRef.m_genSoundIdxLoop;
			m_genSoundLoop.SetEmitter(_genRef.m_genEmitters[m_genCurEmitterIdx % 5]);
			m_genSoundRebound			  = _genRef.m_genSoundRebound;
			m_genSoundNameRebound		  = _genRef.m_genSoundNameRebound;
			m_genSoundIdxRebound		  = _genRef.m_genSoundIdxRebound;
			m_genSoundRebound.SetEmitter(_genRef.m_genEmitters[m_genCurEmitterIdx % 5]);
			m_genSoundCreateBoul		  = _genRef.m_genSoundCreateBoul;
			m_genSoundNameCreateBoul	  = _genRef.m_genSoundNameCreateBoul;
			m_genSoundIdxCreateBoul		  = _genRef.m_genSoundIdxCreateBoul;
			m_genSoundCreateBoul.SetEmitter(_genRef.m_genEmitters[m_genCurEmitterIdx % 5]);
			m_genCurEmitterIdx++;
			
			// m_genText is an array, so the clone holds the very same array as the ref, not a
			// copy. Changes to its contents show up in both.
			m_genText                     = _genRef.m_genText;
			m_genCallback                 = _genRef.m_genCallback;
		}

		/** Init la récursivité **/
		public void                      Ark_GenInitRecursif             (CLASS_GEN[]             _genTab)
		{
			/* récursivité si besoin */
			if (m_genRecStartIdx > -1 && m_genRecStartIdx < m_genPartParent.m_partGeneratorNb)
				m_genRecStart = _genTab[m_genRecStartIdx];
			else
				m_genRecStart = null;
			// Each link is set only for an index from 0 to m_partGeneratorNb - 1; a negative or
			// too-large index leaves it null. The constructor default of 0 therefore links to the
			// first table entry unless the index was changed.
			if (m_genRecEndIdx > -1 && m_genRecEndIdx < m_genPartParent.m_partGeneratorNb)
				m_genRecEnd = _genTab[m_genRecEndIdx];
			else
				m_genRecEnd = null;
			if (m_genRecInterIdx > -1 && m_genRecInterIdx < m_genPartParent.m_partGeneratorNb)
				m_genRecInter = _genTab[m_genRecInterIdx];
			else
				m_genRecInter = null;
		}


		/** Pré-process un générateur durant N ticks **/
		public void                        Ark_GenPreProcess            (Int32                      _nbFrm                              )
		{
			// Each frame runs this generator's timers, then the ref's boulettes, in the same order
			// as a normal tick. A count of zero or less does nothing.
			for (int i = 0; i < _nbFrm; i++)
			{
				/* Process generateurs si actif et pas hold */
				Ark_GenProcessGenerator();
				/* Process boulettes de ce generateur si actif et pas hold */
				m_genRef.Ark_GenProcessBoulette();
			}
		}
		

		/** Crée une/plusieurs boulette (s) à partir d'une demande. On puise dans le tableau déjà alloué a l'initialisation et on donne un pointeur
			sur une boulette libre où on peut venir affecté des valeurs de création selon parametres du générateur.
			m_genBoulCurMin contient l'indice d'une boulette libre qui ne peut pas etre inférieur a l'indice précédent.
			m_genBoulCurMax contient l'indice la plus élevé des boulettes actuellement active */
		public Int16							Ark_GenCreateBoul			(short          _boulCreateNb                                           )
		{
			return Ark_GenCreateBoul(_boulCreateNb, m_genCoordX, m_genCoordY);
		}
		
		public Int16							Ark_GenCreateBoul			(short          _boulCreateNb, float _x, float _y						)
		{
			short            boulIterat;
			short            boulCreated = 0;
			
			/* Creation de boulettes */
			/* tirs de la boulette potentiellement aléatoirement */
			// Each random offset is drawn once per call, not once per boulette. It is kept in a
			// CLASS_BOUL static, so the statics hold the same values for every
			// boulette created in this call. The draws are made, and the statics overwritten, even
			// when the call then returns -1.
			CLASS_BOUL.m_boulRndBoulLifeCur    = (short)(m_genRndBoulLife * CLASS_TOOLS.m_random.NextDouble());
			CLASS_BOUL.m_boulRndAlphaCur       = (float)(m_genRndAlpha * CLASS_TOOLS.m_random.NextDouble());
			// Next(-128, 128) yields -128 to 127, so the offset spans -0.5 to about 0.496 times
			// the amplitude. An amplitude of 100 gives -50 to 49.6.
			CLASS_BOUL.m_boulRndCoordXCur      = m_genRndCoordX * CLASS_TOOLS.m_random.Next(-128, 128) / 256.0f;
			CLASS_BOUL.m_boulRndCoordYCur      = m_genRndCoordY * CLASS_TOOLS.m_random.Next(-128, 128) / 256.0f;
			CLASS_BOUL.m_boulRndSpeedCur       = (float)(m_genRndSpeed * CLASS_TOOLS.m_random.NextDouble());
			CLASS_BOUL.m_boulRndScaleCur		= (float)(m_genRndScale * CLASS_TOOLS.m_random.NextDouble());
			CLASS_BOUL.m_boulRndAngleCur        = (float)(m_genRndAngle * CLASS_TOOLS.m_random.NextDouble());
			CLASS_BOUL.m_boulRndRotateCur       = (float)(m_genRndRotate * CLASS_TOOLS.m_random.NextDouble());
			// Truncating (n + 1) times [0,1) gives an integer from 0 to n inclusive. A setting of
			// 3 yields 0, 1, 2 or 3.
			CLASS_BOUL.m_boulRndFrameCur        = (short)((m_genRndFrame + 1) * CLASS_TOOLS.m_random.NextDouble());
			short nbIncFrame;

			// This is the frame span of the animation. A negative span, as with the default stop
			// of -1, falls back to the frame count of the first boulette graphic in the ref pool.
			// So the pool must hold at least one boulette before any creation.
			nbIncFrame = (short)(m_genFrmStop - m_genFrmStart);

			if (nbIncFrame < 0)
				nbIncFrame = m_genRef.m_genBoul[0].m_boulGph.m_gphFrmNb;

			if (m_genAnmSpeed > -1)
			{
				CLASS_BOUL.m_boulRndFrameCur        *= nbIncFrame;

				// The random start frame is scaled by the span and capped so that a full span
				// still fits in the frame count. Example: 8 frames, start 2, stop 6 gives a span
				// of 4, so a draw of 0 or 1 becomes 0 or 4, capped at 8 - 4 = 4. When the span
				// falls back to the frame count, the cap is 0 and the start frame is always 0.
				// With m_genAnmSpeed at -1 or below, the raw draw is kept.
				if (CLASS_BOUL.m_boulRndFrameCur > m_genRef.m_genBoul[0].m_boulGph.m_gphFrmNb - nbIncFrame)
					CLASS_BOUL.m_boulRndFrameCur = (short)(m_genRef.m_genBoul[0].m_boulGph.m_gphFrmNb - nbIncFrame);
			}

			// Each boulette in one call gets the current cycle angle plus m_genAngEcart times its
			// rank. With angle 10 and gap 15, three boulettes leave at 10, 25 and 40.
			float boulCurAngle           = m_genAngCur;

			/* Boulettes creations en fonction du groupe ou d'une */
			_boulCreateNb += (short)((m_genRndCountPart + 1) * CLASS_TOOLS.m_random.NextDouble());
			if (_boulCreateNb == 0)
				return -1;
			

			// The search for free slots always begins at the ref's m_genBoulCurMin and moves
			// upward. Slots below that cursor are not reused until Clear rewinds it, even if their
			// boulettes have died. All creation goes into the ref's pool, so clones share one set
			// of slots.
			for(boulIterat = m_genRef.m_genBoulCurMin; boulIterat < m_genRef.m_genBoulNbMax; boulIterat++)
            {
				if (m_genRef.m_genBoul[boulIterat].Ark_BoulIsFree())
				{
					m_genRef.m_genBoul[boulIterat].Ark_BoulCreate(this, _x, _y, boulCurAngle, 
						boulIterat, 
						boulCreated);

					/* A la création de la boulette informe en callback si besoin l'appellant */
					if (m_genCallback != null && boulCreated == 0)
					{
						// The creation event fires once per call, on the first boulette only. The
						// clone index is passed as the generator index.
						m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENCREATE_BOUL, 0);
					}
					boulCreated++;
					
					/* Mise en place de la nouvelle boulette suivante. On place le curseur libre sur la boulette suivante */
					if (boulCreated == _boulCreateNb)		//	sort if put _boulCreateNb particules	
                    {
						// After a full batch, the free cursor sits just past the last slot used.
						// m_genBoulCurMax only grows, so the process, display and collision loops
						// cover every slot handed out so far.
						m_genRef.m_genBoulCurMin = (short)(boulIterat + 1);
						if (m_genRef.m_genBoulCurMin > m_genRef.m_genBoulCurMax)
							m_genRef.m_genBoulCurMax = m_genRef.m_genBoulCurMin;			//	la nouvelle particules est au dela de la derniere!
						
						return boulIterat;
					}

					/* Ecart angle boulettes */
					boulCurAngle += m_genAngEcart;
				}
			}
			/* Plus de place, on réalloue tous les curseurs pour l'ensemble du pool. */
			m_genRef.m_genBoulCurMin = m_genRef.m_genBoulNbMax;
			m_genRef.m_genBoulCurMax = m_genRef.m_genBoulCurMin;
			
			/* inutile ms n'arrive pas pour minimbomb */
			return m_genRef.m_genBoulNbMax;
		}
		
		
		/** Force le tueur du generateur **/
		public void                         Ark_GenKill                 (                                                                   )
		{
			/* Met Flag2 Generator MustDied */
			m_genFlg          |= FLG_GEN.TOKILL;
		}


		/** Si le gen est actif, le passe en inactif et informe l'appellant en event GENSTOP **/
		public void                         Ark_GenStop         		(                                                                   )
		{
			if ((m_genFlg & FLG_GEN.ACTIVE) != 0)
			{
				// ACTIVE is removed by subtraction, which is only correct while the bit is set,
				// hence the test. The same pattern guards every other flag subtraction in this
				// class.
				m_genFlg	-=	FLG_GEN.ACTIVE;

				/* CallBack ?*/
				if (m_genCallback != null)
					m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENSTOP, 0);
			}		
		}

		/** Force le tueur des boulettes. 
		with extern callbacks */
		public void                         Ark_GenKillBoulette         (                                                                   )
		{
			CLASS_GEN genRef;
			
			/* Si clone, alors call de la ref */
			if (m_genCloneIdx == -1)
			{
				genRef = this;
			}
			else
			{
				genRef = m_genRef;
			}

			/* Mise à mort de boulettes */
			if (genRef.m_genBoulNbMax > 0)
            {
                for (int i=0; i<genRef.m_genBoulCurMax; i++)
                {
                    if (genRef.m_genBoul[i] != null)
                    {
                        // A ref kills every boulette up to its cursor. A clone kills only those
                        // whose owning generator has its own clone index.
                        if (m_genCloneIdx == -1 || genRef.m_genBoul[i].m_boulGen.m_genCloneIdx == m_genCloneIdx)
                        {
                            genRef.m_genBoul[i].Ark_BoulEnd();
                        }
                    }
                }
			}
		}

		public void							Ark_GenKillAllBouletteRef	(																	)
		{
			/* Mise à mort des boulettes cloné uniquement */
			if (m_genRef.m_genBoulNbMax > 0)
			{
				// Every boulette of the ref pool is ended, whichever clone created it.
				for (int i = 0; i < m_genRef.m_genBoulCurMax; i++)
				{
					if (m_genRef.m_genBoul[i] != null)
					{
						m_genRef.m_genBoul[i].Ark_BoulEnd();
					}
				}
			}
		}

		public void							Ark_GenFadeOutAllBouletteRef(float _BoulTimer, float _BoulFade							)
		{

			/* Mise à mort des boulettes cloné uniquement */
			if (m_genRef.m_genBoulNbMax > 0)
			{
				for (int i = 0; i < m_genRef.m_genBoulCurMax; i++)
				{
					if (m_genRef.m_genBoul[i] != null)
					{
						m_genRef.m_genBoul[i].Ark_BoulFadeOut(_BoulTimer, _BoulFade);
					}
				}
			}

		}


		public void							Ark_GenSetCoordXY			(float _coordX, float _coordY										)
		{
			m_genCoordX               = _coordX;
			m_genCoordY               = _coordY;
		}

		/** Set New AngStart more reset des variables reference **/
		public void							Ark_GenSetAngStart			(float _ang															)
		{
			// The current angle is reset too, so the next shot starts from the new angle plus one
			// step.
			m_genAngStart             = _ang;
			m_genAngCur               = _ang;
		}


		/** Change les flags utilisateurs du generateur en RAZ ou/et Set, return nc les flags appropriés. 
			On peut agir diectement sur le gen ou sur ses récursivités identiquement (meme _flg pour la récursivité) **/
		public void							Ark_GenSetFlg				(FLG_GEN        _flg,  bool         _toRecurs				            )
		{
			m_genFlg                  |=	_flg;

			
			if (_toRecurs)
			{
				// The same flags are pushed down the start, inter and end links in turn. The links
				// must not form a loop, or this recursion never ends.
				if (m_genRecStart != null)
					m_genRecStart.Ark_GenSetFlg(_flg, true);
				if (m_genRecInter != null)
					m_genRecInter.Ark_GenSetFlg(_flg, true);
				if (m_genRecEnd != null)
					m_genRecEnd.Ark_GenSetFlg(_flg, true);
			}
		}

		public void							Ark_GenSetFlg2				(FLG_GEN2       _flg,  bool         _toRecurs					        )
		{
			m_genFlg2                 |=	_flg;

			
			if (_toRecurs)
			{
				if (m_genRecStart != null)
					m_genRecStart.Ark_GenSetFlg2(_flg, true);
				if (m_genRecInter != null)
					m_genRecInter.Ark_GenSetFlg2(_flg, true);
				if (m_genRecEnd != null)
					m_genRecEnd.Ark_GenSetFlg2(_flg, true);
			}
		}


		/** Change les flags utilisateurs du generateur en RAZ ou/et Set, return nc les flags appropriés. 
			On peut agir diectement sur le gen ou sur ses récursivités identiquement (meme _flg pour la récursivité) **/
		public void							Ark_GenResetFlg				(FLG_GEN        _flg,  bool         _toRecurs				            )
		{
			if ((m_genFlg & _flg) != 0)
				m_genFlg              -=    _flg;

			if (_toRecurs)
			{
				if (m_genRecStart != null)
					m_genRecStart.Ark_GenResetFlg(_flg, true);
				if (m_genRecInter != null)
					m_genRecInter.Ark_GenResetFlg(_flg, true);
				if (m_genRecEnd != null)
					m_genRecEnd.Ark_GenResetFlg(_flg, true);
			}
		}


		public void							Ark_GenResetFlgBoulettes	(FLG_GEN		_flg												)
		{
			CLASS_GEN genRef;

			if (m_genCloneIdx == -1)
				genRef = this;
			else
				genRef = m_genRef;

			if (genRef.m_genBoulNbMax > 0)
            {
                for (int i=0; i<genRef.m_genBoulCurMax; i++)
                {
                    if (genRef.m_genBoul[i] != null)
                    {
                        if (m_genCloneIdx == -1 || genRef.m_genBoul[i].m_boulGen.m_genCloneIdx == m_genCloneIdx)
                        {
							if ((genRef.m_genBoul[i].m_boulFlg & (uint)_flg) != 0)
								genRef.m_genBoul[i].m_boulFlg -= (uint)_flg;
						}
					}
                }
			}
		}


		/** Fonction de process du générateur (cycle etc.. ), on process pas ses boulettes **/
		public void                         Ark_GenProcessGenerator     (                                                                   )
		{
			long        msPartOn		= 0;
			float       leftScr, rightScr, upScr, downScr;
			
			/* STEP 0 : Bail out ! Sauf Flag ACTIVE**/
			if ((m_genFlg & FLG_GEN.ACTIVE) == 0)
				return;
			
			/* Un générateur actif s'ajoute dans le counter general */
			if ((m_genFlg & FLG_GEN.NOCOUNT) == 0)
				CLASS_PARTICULE.m_partGeneratorCount++;
			

			/* First Use on informe le generateur qu'il Commence */
			if ((m_genFlg & FLG_GEN.FIRSTUSE) != 0)
			{
				// FIRSTUSE is cleared before the callback, so GENSTART is sent only once, even if
				// the generator is then held.
				m_genFlg -= FLG_GEN.FIRSTUSE;
				
				/* Sortie CallBack First Use uniquement */
				if (m_genCallback != null)            
					m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENSTART, 0);
			}
			
			/* STEP 1 : Bail out ! le Générateur est Pausé ?**/
			if (m_genPartParent.m_partHoldGen[(int)m_genRef.m_genHoldCategory])
			{
				// A category hold sets HOLD and sends GENHOLD only on the first held tick. Later
				// held ticks return quietly. The generator was already counted above.
				if ((m_genFlg & FLG_GEN.HOLD) == 0)
				{
					m_genFlg |= FLG_GEN.HOLD;
					
					/* Sortie CallBack */
					if (m_genCallback != null)            
						m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENHOLD, 0);
				}

				return;
			}


			/* STEP 1' : Process speciaux event flags */
			if ((m_genFlg2 & FLG_GEN2.FLG2PART_KILLGEN) != 0)
			{
				// The off-screen limits are scaled by the global particle scale, then shifted by
				// the scroll when SCROLLSCREEN is set. A right limit of 1280 with scale 0.75 and
				// scroll 500 gives 960 + 500 = 1460.
				downScr = m_genScrLimitDown * CLASS_PARTICULE.m_partScaleY;
				upScr = m_genScrLimitUp * CLASS_PARTICULE.m_partScaleY;
				leftScr = m_genScrLimitLeft * CLASS_PARTICULE.m_partScaleX;
				rightScr = m_genScrLimitRight * CLASS_PARTICULE.m_partScaleX;

				if ((m_genFlg2 & FLG_GEN2.FLG2PART_SCROLLSCREEN) != 0)
				{
					downScr			+= CLASS_PARTICULE.m_partScrollY;
					upScr			+= CLASS_PARTICULE.m_partScrollY;
					leftScr			+= CLASS_PARTICULE.m_partScrollX;
					rightScr		+= CLASS_PARTICULE.m_partScrollX;
				}

				/* check scr gen limit */
				if (m_genCoordY > downScr		|| 
					m_genCoordY < upScr			||
					m_genCoordX < leftScr		||
					m_genCoordX > rightScr)
				{
					/* Gen is out screen */
					if ((m_genFlg & FLG_GEN.HOLD) == 0)
					{
						m_genFlg |= FLG_GEN.HOLD;

						/* Sortie CallBack */
						if (m_genCallback != null)
							m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENHOLD, 0);
					}

					// msPartOn stops only the shooting; timers and the angle sweep still advance.
					// For a ref, the HOLD just set makes the ref-hold check below return right
					// away, so this path only changes the outcome for a clone whose ref is not
					// held.
					msPartOn = 1;
				}
				else
				{
					/* Gen is in screen */
					if ((m_genFlg & FLG_GEN.HOLD) != 0)
					{
						m_genFlg -= FLG_GEN.HOLD;

						/* Sortie CallBack */
						if (m_genCallback != null)
							m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENRESTART, 0);
					}				
				}
			}

			/* STEP 2 : Bail out ! le clone du Générateur est Pausé, le clone serait mal géré sinon, warning grave !**/
			if ((m_genRef.m_genFlg & FLG_GEN.HOLD) != 0)
    			return;
			

			/* STEP 3 : Bail out ! le Générateur est Pausé ?**/
			if ((m_genFlg & FLG_GEN.HOLD_GEN) != 0)
    			return;

			/* STEP 4 : Bail out ! le Générateur doit mourrir, plus de boulettes de ce générateur**/
			if ((m_genFlg & FLG_GEN.TOKILL) != 0)
			{
				// A killed generator stays ACTIVE and returns here every tick until its boulette
				// count reads zero. That count is rebuilt each pass by Ark_GenProcessBoulette.
				// Only then are ACTIVE and TOKILL cleared and GENDEAD_TIME sent, once.
				if (m_genBoulCount == 0)  /* count boulette de cette generator */
				{
					if ((m_genFlg & FLG_GEN.ACTIVE) != 0)
						m_genFlg     -= FLG_GEN.ACTIVE;

					if ((m_genFlg & FLG_GEN.TOKILL) != 0)
						m_genFlg     -= FLG_GEN.TOKILL;
					
					/* CallBack ?*/
					if (m_genCallback != null)            
						m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENDEAD_TIME, 0);	
				}
				
				return;
			}

			
			/* STEP 6 : Time Cycle actif */
			if (m_genTimeActif != -1)
			{			
				/* Actif Time */
				if ((m_genFlg & FLG_GEN.SEQSENS) != 0)
				{
					/* first processing time, informe message */
					if (m_genTimeCur == m_genTimeActif)
					{
						// GENACTIVE fires on the first tick of an active phase. That is the only
						// tick where m_genTimeCur still equals m_genTimeActif, before it is
						// decremented below; it was assigned by the shot that started the count or
						// by the end of a pause.
						if (m_genCallback != null)            
							m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENACTIVE, 0);				
					}

					/* Dead Time ? */
					if (m_genTimeCur != -1)
					{
						m_genTimeCur -= m_genGlobSpeed;
						// The active count drops by m_genGlobSpeed per tick. A time of 60 at speed
						// 1.5 runs out on the 40th tick. With no pause time, the generator reports
						// GENDEAD_TIME and asks to be killed instead of pausing.
						if (m_genTimeCur <= 0)
						{
							/* Time Pause ? */
							if (m_genTimePause < 0)
							{
								/* No Time Pause */
								if (m_genCallback != null)            
									m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENDEAD_TIME, 0);
								Ark_GenKill();
								return;
							}
							
							// Clearing SEQSENS switches to the pause branch on the next tick, with
							// the pause length as the new count.
							m_genFlg -= FLG_GEN.SEQSENS;
							m_genTimeCur = m_genTimePause;
						}
					}


					/* Freq Cycle */
					if ((m_genGlobalFlag & 4096) != 0)
                    {
						// When bit 4096 of m_genGlobalFlag is set, the shot timer follows the
						// global speed. Otherwise it drops by exactly one per tick. The untimed
						// branch always uses the global speed.
						m_genFreqCur -= m_genGlobSpeed;
                    }
					else
						m_genFreqCur -= 1;

					if (m_genFreqCur <= 0)
					{
						/* Nb boulettes a crée */					
						if (m_genTimeCur == -1)
						{
							// A count of -1 means the active time has not started. It begins with
							// the first shot, so GENACTIVE comes on the tick after that shot.
							m_genTimeCur = m_genTimeActif;			// Le compte est a rebours
						}
						
						/* Incrément de l'angle cycle */
						if (m_genAngStop < 0)
						{
							// A negative stop angle turns off all bounds. The angle just keeps
							// adding m_genAngInc and is never wrapped or clamped.
							m_genAngCur += m_genAngInc;
						}
						else
						{
							m_genAngCur += m_genAngInc;
							
							if ((m_genFlg & FLG_GEN.SEQPONG) != 0)
							{
								if (m_genAngInc > 0)
								{
									// Ping-pong sweep: past one bound the angle is clamped to that
									// bound and the step changes sign, so each bound is fired
									// twice in a row. With start 0, stop 90, step 30 and current
									// 0, the shots go 30, 60, 90, 90, 60, 30, 0, 0, 30.
									if (m_genAngCur > m_genAngStop)
									{
										m_genAngCur = m_genAngStop;
										m_genAngInc = -m_genAngInc;
									}
								}
								else
									if (m_genAngInc < 0)
									{
										if (m_genAngCur < m_genAngStart)
										{
											m_genAngCur = m_genAngStart;
											m_genAngInc = -m_genAngInc;
										}
									}
							}
							else
								if (m_genAngInc > 0)
								{
									// Wrap sweep: past the far bound the angle jumps back to the
									// near one, and the overshoot is dropped. With start 0, stop
									// 90, step 40 the shots go 40, 80, 0, 40. When start is above
									// stop, the roles swap: past start it jumps to stop.
									if (m_genAngStart < m_genAngStop)
									{
										if (m_genAngCur > m_genAngStop)
											m_genAngCur = m_genAngStart;
									}
									else
									{
										if (m_genAngCur > m_genAngStart)
											m_genAngCur = m_genAngStop;
									}
								}
								else
									if (m_genAngInc < 0)
									{
										if (m_genAngStart < m_genAngStop)
										{
											if (m_genAngCur < m_genAngStart)
												m_genAngCur = m_genAngStop;
										}
										else
										{
											if (m_genAngCur < m_genAngStop)
												m_genAngCur = m_genAngStart;
										}
									}
						}
						
						// The timer is reloaded, not carried over, so any overshoot below zero is
						// lost. Freq 20 with random 10 gives 20 up to just under 30; a draw of
						// 25.3 with a step of 1 fires after 26 ticks. At speed 1.5 and freq 20,
						// shots come every 14 ticks.
						m_genFreqCur		= (float)(m_genFreq + m_genRndFreq * CLASS_TOOLS.m_random.NextDouble());		        // Dernier passage pour une creation si besoin

						if (msPartOn == 0)
							Ark_GenCreateBoul(m_genBoulItNb);									//on retire les particules hors ecran
						
					}
				}
				else	/* Active on!*/
				{
					m_genTimeCur -= m_genGlobSpeed;
					// When the pause runs out, GENREACTIVE fires and the active phase restarts
					// with a full count. That also makes GENACTIVE fire on the next tick.
					if (m_genTimeCur <= 0)		/* Redemarrage ?*/
					{
						/* CallBack ?*/
						if (m_genCallback != null)            
							m_genCallback(this, null, m_genCloneIdx, -1, EVENT_CB_GEN.GENREACTIVE, 0);

						m_genFlg			|= FLG_GEN.SEQSENS;		      // Pause could2started
						m_genTimeCur		 = m_genTimeActif;
					}
				}
			}
			else	/* sans time active donc frequence en permanence */
			{
				/* Freq Cycle */
				m_genFreqCur              -= m_genGlobSpeed;
				// Untimed generators shoot forever on the frequency timer, with no active or pause
				// phases and no GENACTIVE event.
				if (m_genFreqCur <= 0)
				{				
					/* Incrément de l'angle cycle */
					if (m_genAngStop < 0)
					{
						m_genAngCur += m_genAngInc;
					}
					else
					{
						m_genAngCur += m_genAngInc;
						
						if ((m_genFlg & FLG_GEN.SEQPONG) != 0)
						{
							if (m_genAngInc > 0)
							{
								if (m_genAngCur > m_genAngStop)
								{
									m_genAngCur = m_genAngStop;
									m_genAngInc = -m_genAngInc;
								}
							}
							else
								if (m_genAngInc < 0)
								{
									if (m_genAngCur < m_genAngStart)
									{
										m_genAngCur = m_genAngStart;
										m_genAngInc = -m_genAngInc;
									}
								}
						}
						else
							if (m_genAngInc > 0)
							{
								if (m_genAngStart < m_genAngStop)
								{
									if (m_genAngCur > m_genAngStop)
										m_genAngCur = m_genAngStart;
								}
								else
								{
									if (m_genAngCur > m_genAngStart)
										m_genAngCur = m_genAngStop;
								}
							}
							else
								if (m_genAngInc < 0)
								{
									if (m_genAngStart < m_genAngStop)
									{
										if (m_genAngCur < m_genAngStart)
											m_genAngCur = m_genAngStop;
									}
									else
									{
										if (m_genAngCur < m_genAngStop)
											m_genAngCur = m_genAngStart;
									}
								}
					}
					
					m_genFreqCur		= (float)(m_genFreq + m_genRndFreq * CLASS_TOOLS.m_random.NextDouble());		        // Dernier passage pour une creation si besoin

					if (msPartOn == 0)
						Ark_GenCreateBoul(m_genBoulItNb);
				}
			}

			/* STEP 8 : SFX gestion du mixage 3d */
			Ark_GenProcessGeneratorSFX();
		}

		public void							Ark_GenProcessGeneratorSFX	(																	)
		{
			// Only cues that are playing and spatialized get their 3D mix updated. This runs only
			// on ticks that reach the end of generator processing, so a held or dying generator
			// does not update its sounds.
			if (m_genSoundCreate.Cue != null && m_genSoundCreate.Cue.IsPlaying && m_genSoundCreate.Spacialized)
			{
				m_genSoundCreate.SoundBank.Ark_SndSpatialize(m_genSoundCreate);
			}

			if (m_genSoundActive.Cue != null && m_genSoundActive.Cue.IsPlaying && m_genSoundActive.Spacialized)
			{
				m_genSoundActive.SoundBank.Ark_SndSpatialize(m_genSoundActive);
			}
			
			if (m_genSoundActiveDeadTime.Cue != null && m_genSoundActiveDeadTime.Cue.IsPlaying && m_genSoundActiveDeadTime.Spacialized)
			{
				m_genSoundActiveDeadTime.SoundBank.Ark_SndSpatialize(m_genSoundActiveDeadTime);
			}
			
			if (m_genSoundLoop.Cue != null && m_genSoundLoop.Cue.IsPlaying && m_genSoundLoop.Spacialized)
			{
				m_genSoundLoop.SoundBank.Ark_SndSpatialize(m_genSoundLoop);
			}

			if (m_genSoundRebound.Cue != null && m_genSoundRebound.Cue.IsPlaying && m_genSoundRebound.Spacialized)
			{
				m_genSoundRebound.SoundBank.Ark_SndSpatialize(m_genSoundRebound);
			}
			
			if (m_genSoundCreateBoul.Cue != null && m_genSoundCreateBoul.Cue.IsPlaying && m_genSoundCreateBoul.Spacialized)
			{
				m_genSoundCreateBoul.SoundBank.Ark_SndSpatialize(m_genSoundCreateBoul);
			}
		}

		
		/** Fonction de process des boulettes **/
		public void                         Ark_GenProcessBoulette      (                                                                   )
		{
			/* STEP 1 : Bail out ! le Générateur est Pausé boulette ou categorie pause ?**/
			if ((m_genFlg & FLG_GEN.HOLD_BOUL) != 0 || m_genPartParent.m_partHoldBoul[(int)this.m_genRef.m_genHoldCategory])
				return;
			
			/* STEP 2 : Process Boulettes si actif */
			m_genBoulCount            = 0;											// Count memory des boulettes les plus actives
			// Slots up to the cursor are processed whether or not they are alive. The count is
			// zeroed first so that processing can rebuild it; the peak is then kept in
			// m_genBoulCountMax.
			if (m_genBoulNbMax > 0)
            {
                for (Int16 boulIterat = 0; boulIterat < m_genBoulCurMax; boulIterat++)
                {
                    /* Process boulette */
                    m_genBoul[boulIterat].Ark_BoulProcess();
                }
			}
			
			/* STEP 3 : Define boulette max courante */
			if (m_genBoulCount > m_genBoulCountMax)
				m_genBoulCountMax = m_genBoulCount;
		}

		
		/** Fonction de Display pour le shader en GLOBALPOST des Scintillements, pour les boulettes */
		public void							Ark_GenDisplayShaderGlobal	(																	)
		{
			/* Pas displayable off */
			if ((m_genFlg & FLG_GEN.INVISIBLE) != 0)
				return;
			
			/* Pas display si pas attaché au post process global */
			if ((m_genFlg2 & FLG_GEN2.FLG2PART_SHADERGLOBAL) == 0)
				return;

			// This pass runs only for generators tied to the global post shader.
			for (int ridx=0; ridx < m_genBoulCurMax; ridx++)
            {
                // Only slots with life left are queued for z-sorted display.
                if (m_genBoul[ridx].m_boulLife > 0)
                {
					m_genBoul[ridx].m_boulGph.Ark_GphDisplayToZSort();
                }
			}
		}


        /** Fonction de Display des boulettes **/
		public void                         Ark_GenDisplay              (                                                                   )
		{
			/* Pas displayable off */
			if ((m_genFlg & FLG_GEN.INVISIBLE) != 0)
				return;
			
			for (int ridx=0; ridx < m_genBoulCurMax; ridx++)
            {
                if (m_genBoul[ridx].m_boulLife > 0)
                {
					m_genBoul[ridx].m_boulGph.Ark_GphDisplayToZSort();
                }
			}
		}

        /** Fonction de collision secondaire.
        Collision entre deux Generateurs dont on fait l'intersection points a radius**/
		public void							Ark_GenColGenPointToGenCircle	(TYPE_GEN_CALLBACK	_CB,  CLASS_GEN _gen, Int32		_param			)
		{		
			if (m_genRef.m_genBoulCount > 0)
            {
                for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
                    if (_gen.m_genRef.m_genBoulCount > 0)
                    {
                        /* si boulette to boulette */
                        for (int b2=0; b2<_gen.m_genRef.m_genBoulCurMax; b2++)
                        {
                            // Every boulette of this ref is tested against every boulette of the
                            // other ref, so the cost is the product of both cursors. The radius
                            // grows with each boulette's X scale.
                            int retCol = _gen.m_genRef.m_genBoul[b2].Ark_BoulColPointToCircle(_CB,
                                m_genRef.m_genBoul[b1].m_boulGph.m_gphX, m_genRef.m_genBoul[b1].m_boulGph.m_gphY,
                                m_genRadius * m_genRef.m_genBoul[b1].m_boulGph.m_gphScaleX, _param);
							
                            if (retCol != -1)
                            {
                                /* Mort de la boulettes gen principal */
								m_genRef.m_genBoul[b1].Ark_BoulKill();	/* don't use Ark_BoulKillRoot here because callback take care of kill */
                            }
                        }
                    }
                }
			}
		}
		
		public void							Ark_GenColBoulToCircle	(TYPE_GEN_CALLBACK	_CB,  Circle _circle, int _param						)
		{			
			if (m_genRef.m_genBoulCount > 0)
            {
                for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					m_genRef.m_genBoul[b1].Ark_BoulColPointToCircle(_CB,
						_circle.Center.X, _circle.Center.Y,
						_circle.Radius, _param);
                }
            }
		}
		
		public void							Ark_GenColBoulToCircle	(TYPE_GEN_CALLBACK	_CB,  Circle _circle, 
																		UInt32	_Type, int _param										)
		{
			// Boulettes are tested only when m_genType shares a bit with _Type. With the default
			// type 1, a mask of 3 passes and a mask of 2 skips.
			if ((m_genType & _Type) == 0)
				return;
			
			if (m_genRef.m_genBoulCount > 0)
            {
                for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					m_genRef.m_genBoul[b1].Ark_BoulColPointToCircle(_CB,
						_circle.Center.X, _circle.Center.Y,
						_circle.Radius, _param);
                }
            }			
		}

		public void							Ark_GenColBoulRadToCircle(TYPE_GEN_CALLBACK	_CB, Circle _circle, int _param						)
		{
			if (m_genRef.m_genBoulCount > 0)
            {
				// Widening the circle by m_genRadius turns a point test into a
				// circle-against-circle test. A radius of 20 with m_genRadius 5 tests against 25.
				// Unlike the other radius tests, this one ignores boulette scale.
				_circle.Radius = _circle.Radius + m_genRadius;
                
				for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					m_genRef.m_genBoul[b1].Ark_BoulColPointToCircle(_CB,
						_circle.Center.X, _circle.Center.Y,
						_circle.Radius, _param);
                }
            }			
		}
		
		public void							Ark_GenColBoulTileKill	                (ARKPOINTER _world                                                  )
		{
			if (m_genRef.m_genBoulCount > 0)
            {
				// The tile test uses m_genRadius as is, without boulette scale.
				for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
					m_genRef.m_genBoul[b1].Ark_BoulColTileKill(m_genRadius, _world);
			}
			
		}

		public void							Ark_GenColBoulTileKillWithExceptions		(ARKPOINTER _world, int _exception, TileDrillPrerequisite _req)
		{
			if (m_genRef.m_genBoulCount > 0)
			{
				for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
					m_genRef.m_genBoul[b1].Ark_BoulColTileKillReq(m_genRadius, _world, _req);
			}	
		}

		public void							Ark_GenColBoulRadToCircle	(TYPE_GEN_CALLBACK	_CB, Circle _circle, 
																		 UInt32	_Type, int _param									)
		{
			if ((m_genType & _Type) == 0)
				return;

			if (m_genRef.m_genBoulCount > 0)
            {
				_circle.Radius = _circle.Radius + m_genRadius;
                
				for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					m_genRef.m_genBoul[b1].Ark_BoulColPointToCircle(_CB,
						_circle.Center.X, _circle.Center.Y,
						_circle.Radius, _param);
                }
            }			
		}
		
		public void							Ark_GenColBoulToRect	(TYPE_GEN_CALLBACK	_CB, Rectangle _rect, int _param						)
		{			
			if (m_genRef.m_genBoulCount > 0)
            {
                for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					// Only the boulette's centre point is tested against the rectangle.
					m_genRef.m_genBoul[b1].Ark_BoulColPointToRect(_CB,
						m_genRef.m_genBoul[b1].m_boulGph.m_gphX, m_genRef.m_genBoul[b1].m_boulGph.m_gphY,
						_rect.Left, _rect.Top, _rect.Right, _rect.Bottom, _param);
                }
            }
		}
		
		public void							Ark_GenColBoulToRect	(TYPE_GEN_CALLBACK	_CB, Rectangle _rect,
																		UInt32	_Type, int _param										)
		{
			if ((m_genType & _Type) == 0)
				return;
			
			if (m_genRef.m_genBoulCount > 0)
            {
                for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					m_genRef.m_genBoul[b1].Ark_BoulColPointToRect(_CB,
						m_genRef.m_genBoul[b1].m_boulGph.m_gphX, 
						m_genRef.m_genBoul[b1].m_boulGph.m_gphY,
						_rect.Left, _rect.Top, _rect.Right, _rect.Bottom, 
						_param);
                }
            }			
		}

		public void							Ark_GenColBoulRadToRect	(TYPE_GEN_CALLBACK	_CB, Rectangle _rect, int _param						)
		{			
			if (m_genRef.m_genBoulCount > 0)
            {
                for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					m_genRef.m_genBoul[b1].Ark_BoulColRadToRect(_CB,
						m_genRef.m_genBoul[b1].m_boulGph.m_gphX, 
						m_genRef.m_genBoul[b1].m_boulGph.m_gphY,
						m_genRadius,
						_rect.Left, _rect.Top, _rect.Right, _rect.Bottom, 
						_param);
                }
            }
		}
		
		/** rect attraction de gravité, si boulette dedans kill **/
		public void							Ark_GenColBoulRadToRectBoulKill	(TYPE_GEN_CALLBACK	_CB, Rectangle _rect, int _param			)
		{			
			if (m_genRef.m_genBoulCount > 0)
            {
                for (int b1 = 0; b1 < m_genRef.m_genBoulCurMax; b1++)
                {
					// The boulette and callback decide the kill inside the rectangle; this loop
					// only passes the unscaled generator radius.
					m_genRef.m_genBoul[b1].Ark_BoulColRadToRectBoulKill(_CB,
						m_genRef.m_genBoul[b1].m_boulGph.m_gphX, 
						m_genRef.m_genBoul[b1].m_boulGph.m_gphY,
						m_genRadius,
						_rect.Left, _rect.Top, _rect.Right, _rect.Bottom, 
						_param);
                }
            }
		}

		public int							Ark_GenColBoulRadToRect	(TYPE_GEN_CALLBACK	_CB, Rectangle _rect, 
																		 UInt32	_Type, Int32 _param									)
		{
			int return_Int;
			int shieldOut;

			return_Int = -1;
			shieldOut = -1;
			
            /* si il y a des boulettes */
            if (m_genRef.m_genBoulCount > 0)
            {
                /* si rayon boulette suivant scale */
                if (m_genRadius > 0)
                {
                    // The radius is scaled by each boulette's X scale. The method returns the last
                    // non -1 result in slot order, or -1 when nothing was hit.
                    for (int p = 0; p < m_genRef.m_genBoulCurMax; p++)
                    {
                        shieldOut = m_genRef.m_genBoul[p].Ark_BoulColRadToRect(_CB,
                            m_genRef.m_genBoul[p].m_boulGph.m_gphX,
                            m_genRef.m_genBoul[p].m_boulGph.m_gphY,
                            m_genRadius * m_genRef.m_genBoul[p].m_boulGph.m_gphScaleX,
                            _rect.Left, _rect.Top, _rect.Right, _rect.Bottom,
                            _param);

                        /* opération bouclier intérié */
                        if (shieldOut != -1)
                        {
                            return_Int = shieldOut;
                        }
                    }
                }
                else
                {
                    /* si rayon boulette nul on teste si existant */
                    for (int p = 0; p < m_genRef.m_genBoulCurMax; p++)
                    {
                        // With no radius, a plain point-in-rectangle test is done with inclusive
                        // edges. Only boulettes with life above 1 count, so one on its last tick
                        // is skipped. A hit reports COLLIDE with generator index -1, and the
                        // boulette is killed when the callback returns anything other than -1.
                        if (m_genRef.m_genBoul[p].m_boulLife > 1 &&
                            m_genRef.m_genBoul[p].m_boulGph.m_gphX >= _rect.Left && m_genRef.m_genBoul[p].m_boulGph.m_gphX <= _rect.Right &&
                            m_genRef.m_genBoul[p].m_boulGph.m_gphY >= _rect.Top && m_genRef.m_genBoul[p].m_boulGph.m_gphY <= _rect.Bottom)
                        {
                            shieldOut = _CB(this, m_genRef.m_genBoul[p], -1, m_genRef.m_genBoul[p].m_boulIdx,
                                EVENT_CB_GEN.COLLIDE, _param);

                            /* si retour alors boulettes mort */
                            if (shieldOut != -1)
                            {
                                m_genRef.m_genBoul[p].Ark_BoulKill();
                                return_Int = shieldOut;
                            }
                        }
                    }
                }
			}
			
			return return_Int;
		}
		
	}
}
