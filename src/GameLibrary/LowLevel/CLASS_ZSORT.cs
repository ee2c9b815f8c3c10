//////////////////////////////////////////////////////////////////////// DEBUT DE CLASS_ZSORT

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Effects;
using System.Diagnostics;	// TIMER
#endregion

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Gestion du ZSort.
	/// </summary>
	public static class CLASS_ZSORT
	{
		public static Color ClearColor { get { return m_clearColor; } set { m_clearColor = value; } }

		#region private_attributes
		/// <summary>
		/// Taille du ZSort
		/// </summary>
		static int m_zSortZMax = 2048;
		/// <summary>
		/// Taille du buffer de gph
		/// </summary>
		static int m_zSortGphSize = 16384;
		/// <summary>
		/// tableau des gphs zSort
		/// </summary>
		static CLASS_GPH[] m_zSortGph;
		/// <summary>
		/// tableau des idx liés aux gphs zsort
		/// </summary>
		static short[] m_zSortGphIdx;
		/// <summary>
		/// index courant du zsortGph
		/// </summary>
		public static short m_zSortGphIdxCur;
		/// <summary>
		/// Taille du ZSort2
		/// </summary>
		static int m_zSortZ2Max = 2048;
		/// <summary>
		/// Taille du buffer de gph
		/// </summary>
		static int m_zSortGph2Size = 2048;
		/// <summary>
		/// tableau des gphs zSort2
		/// </summary>
		static CLASS_GPH[] m_zSortGph2;
		/// <summary>
		/// tableau des idx liés aux gphs zsort2
		/// </summary>
		static short[] m_zSortGph2Idx;
		/// <summary>
		/// index courant du zsortGph2
		/// </summary>
		public static short m_zSortGph2IdxCur;
		/// <summary>
		/// Taille du ZSort3
		/// </summary>
		static int m_zSortZ3Max = 256;
		/// <summary>
		/// Taille du buffer de gph
		/// </summary>
		static int m_zSortGph3Size = 256;
		/// <summary>
		/// tableau des gphs zSort3
		/// </summary>
		static CLASS_GPH[] m_zSortGph3;
		/// <summary>
		/// tableau des idx liés aux gphs zsort3
		/// </summary>
		static short[] m_zSortGph3Idx;
		/// <summary>
		/// index courant du zsortGph3
		/// </summary>
		public static short m_zSortGph3IdxCur;
		static short[] m_zSortZLast;	// gph dernier dans un zclass
		static short[] m_zSortZ2Last;	// gph dernier dans un zclass
		static short[] m_zSortZ3Last;	// gph dernier dans un zclass
		static System.Diagnostics.Stopwatch m_stopWatch = new System.Diagnostics.Stopwatch();	// TIMER
		#endregion

		static Color	m_clearColor = Color.Black;
		static PostProcessing	m_effect;
		static TimeSpan m_ts;
		/// <summary>
		/// There are three independent draw lists: main (Ark_ZSortAdd), lighting (Ark_ZSortAdd2)
		/// and distortion (Ark_ZSortAdd3). Each z bucket holds the index of its newest entry, and
		/// each entry's Idx slot links to the entry added before it in that bucket. A value of -1
		/// ends a list.
		/// </summary>
		public static void Ark_ZSortInit()
		{
			Ark_ZSortInit(null);
		}

		public static void Ark_ZSortInit(PostProcessing _effect)
		{
			// Capacities are per frame. Adding more than 16384, 2048 or 256 entries before
			// Ark_ZSortDisplay throws on the array index.
			m_zSortGph = new CLASS_GPH[m_zSortGphSize];
			m_zSortGphIdx = new short[m_zSortGphSize];
			m_zSortZLast = new short[m_zSortZMax];
			m_zSortGph2 = new CLASS_GPH[m_zSortGph2Size];
			m_zSortGph2Idx = new short[m_zSortGph2Size];
			m_zSortZ2Last = new short[m_zSortZ2Max];
			m_zSortGph3 = new CLASS_GPH[m_zSortGph3Size];
			m_zSortGph3Idx = new short[m_zSortGph3Size];
			m_zSortZ3Last = new short[m_zSortZ3Max];
			for (int i = 0; i < m_zSortZMax; i++) m_zSortZLast[i] = -1;
			for (int i = 0; i < m_zSortZ2Max; i++) m_zSortZ2Last[i] = -1;
			for (int i = 0; i < m_zSortZ3Max; i++) m_zSortZ3Last[i] = -1;
			for (int i = 0; i < m_zSortGphSize; i++)
			{
				m_zSortGph[i] = null;
				m_zSortGphIdx[i] = -1;
			}
			for (int i = 0; i < m_zSortGph2Size; i++)
			{
				m_zSortGph2[i] = null;
				m_zSortGph2Idx[i] = -1;
			}
			for (int i = 0; i < m_zSortGph3Size; i++)
			{
				m_zSortGph3[i] = null;
				m_zSortGph3Idx[i] = -1;
			}
			m_zSortGphIdxCur = 0;
			m_zSortGph2IdxCur = 0;
			m_zSortGph3IdxCur = 0;
			m_clearColor = Color.Black;
			m_effect = _effect;		
		}

		/// <summary>
		/// Positionne un gph z dans la liste d'affichage pour plus tard
		/// </summary>
		/// <param name="_gph">Gph à afficher plus tard</param>
		public static void Ark_ZSortAdd(CLASS_GPH _gph)
		{
			if (_gph == null) 			return;

			// The value is truncated, so z 1.5 gives bucket 3 and z 1.4 gives bucket 2. The bucket
			// must fall in 0..m_zSortZMax-1, so z must be below 1024 and no lower than -0.4, or
			// the index throws. The same applies to list 2, while list 3 stops below 128.
			int zSort = (int)(_gph.m_gphZ * 2);	// pour le mieux etaler le tableau

			m_zSortGph[(int)m_zSortGphIdxCur] = _gph;	// on place un gph dans le zsortgph
			// Entries are pushed at the head, so within one bucket the newest entry is drawn
			// first.
			m_zSortGphIdx[(int)m_zSortGphIdxCur] = m_zSortZLast[zSort];	// on ajoute la litiation du précédent gph
			m_zSortZLast[zSort] = m_zSortGphIdxCur;	// on sauve l'idx du spr courant pour ce z
			m_zSortGphIdxCur++;
		}

		/// <summary>
		/// Positionne un gph z dans la liste d'affichage pour plus tard
		/// </summary>
		/// <param name="_gph">Gph à afficher plus tard</param>
		public static void Ark_ZSortAdd2(CLASS_GPH _gph)
		{
			if (_gph == null) 			return;

			int zSort = (int)(_gph.m_gphZ * 2);	// pour le mieux etaler le tableau

			m_zSortGph2[(int)m_zSortGph2IdxCur] = _gph;	// on place un gph dans le zsortgph
			m_zSortGph2Idx[(int)m_zSortGph2IdxCur] = m_zSortZ2Last[zSort];	// on ajoute la litiation du précédent gph
			m_zSortZ2Last[zSort] = m_zSortGph2IdxCur;	// on sauve l'idx du spr courant pour ce z
			m_zSortGph2IdxCur++;
		}

		/// <summary>
		/// Positionne un gph z dans la liste d'affichage pour plus tard
		/// </summary>
		/// <param name="_gph">Gph à afficher plus tard</param>
		public static void Ark_ZSortAdd3(CLASS_GPH _gph)
		{
			if (_gph == null) 			return;

			int zSort = (int)(_gph.m_gphZ * 2);	// pour le mieux etaler le tableau

			m_zSortGph3[(int)m_zSortGph3IdxCur] = _gph;	// on place un gph dans le zsortgph
			m_zSortGph3Idx[(int)m_zSortGph3IdxCur] = m_zSortZ3Last[zSort];	// on ajoute la litiation du précédent gph
			m_zSortZ3Last[zSort] = m_zSortGph3IdxCur;	// on sauve l'idx du spr courant pour ce z
			m_zSortGph3IdxCur++;
		}

		/// <summary>
		/// Affiche les gphs en fonction de leur z pour gerer la transparence
		/// </summary>
		/// <returns>true si le zsort a eu lieu</returns>
		static public bool Ark_ZSortDisplay( GameTime _gameTime, GraphicsDevice _graphicsDevice, RenderTarget2D _resolve)
		{
			// Pass order matters. The distortion map is filled first so it is complete before
			// post-processing reads it. The main scene then goes to _resolve or the back buffer,
			// post-processing draws on the back buffer, and lighting is drawn last on top.
			CLASS_SPR.nbBegin = 0;

			//
			// Rendu DistortionMap
			// 
			if (CLASS_SPR.m_distortionMap != null)
				_graphicsDevice.SetRenderTarget(CLASS_SPR.m_distortionMap);	// on capture dans la distortionmap
			_graphicsDevice.Clear(new Color(255,255,255,0));	// clear a white color
			// Reset before each pass so every pass opens and closes its own sprite batch. If the
			// flag is cleared after the pass, a batch was begun and must be ended.
			CLASS_GPH.m_gphDspFirst = true;

			int zSort;
			// Buckets run from high to low, so a larger z is drawn first and ends up behind a
			// smaller z.
			for (int i = m_zSortZ3Max - 1; i >= 0; --i)
			{
				zSort = m_zSortZ3Last[i];	// dernier du tableau pour le z

				while (zSort != -1)
				{
					if (m_zSortGph3[zSort] != null)
						m_zSortGph3[zSort].Ark_GphDisplay(_gameTime);

					zSort = m_zSortGph3Idx[zSort];	// index suivant
				}

				// Emptying the head makes each list last only one frame. Old entries stay in the
				// arrays, but they are unreachable and get overwritten by the next adds.
				m_zSortZ3Last[i] = -1;
			}
			m_zSortGph3IdxCur = 0;
			if (!CLASS_GPH.m_gphDspFirst)	// si un affichage a eu lieu on ferme le sprite batch begin
				CLASS_SPR.Ark_SprEndDisplay();

			//
			// Rendu normal
			// 
			if (_resolve != null)
				_graphicsDevice.SetRenderTarget(_resolve);	// en cas de render dmg
			else
				_graphicsDevice.SetRenderTarget(null);		// mode normal

			_graphicsDevice.Clear(m_clearColor);
			CLASS_GPH.m_gphDspFirst = true;

			for (int i = m_zSortZMax - 1; i >= 0; --i)
			{
				zSort = m_zSortZLast[i];	// dernier du tableau pour le z

				while (zSort != -1)
				{
					if (m_zSortGph[zSort] != null)
						m_zSortGph[zSort].Ark_GphDisplay(_gameTime);

					zSort = m_zSortGphIdx[zSort];	// index suivant
				}

				m_zSortZLast[i] = -1;
			}
			m_zSortGphIdxCur = 0;
			if (!CLASS_GPH.m_gphDspFirst)	// si un affichage a eu lieu on ferme le sprite batch begin
				CLASS_SPR.Ark_SprEndDisplay();

			//
			// Distortion
			// 
			if (_resolve != null)
				_graphicsDevice.SetRenderTarget(null);	// si on etait sur une RenderTarget on revient sur null

			if (m_effect != null)
			{
				m_effect.Draw(CLASS_SPR.m_distortionMap);
			}

			//
			// Rendu Light
			// 
			CLASS_GPH.m_gphDspFirst = true;

			for (int i = m_zSortZ2Max - 1; i >= 0; --i)
			{
				zSort = m_zSortZ2Last[i];	// dernier du tableau pour le z

				while (zSort != -1)
				{
					if (m_zSortGph2[zSort] != null)
						m_zSortGph2[zSort].Ark_GphDisplay(_gameTime);

					zSort = m_zSortGph2Idx[zSort];	// index suivant
				}

				m_zSortZ2Last[i] = -1;
			}
			m_zSortGph2IdxCur = 0;
			if (!CLASS_GPH.m_gphDspFirst)	// si un affichage a eu lieu on ferme le sprite batch begin
				CLASS_SPR.Ark_SprEndDisplay();

			// Only the lighting pass is reported. The flag was reset before that pass, so drawing
			// only in the earlier passes still returns false.
			return !CLASS_GPH.m_gphDspFirst;
		}
	}

	//////////////////////////////////////////////////////////////////////// FIN DE CLASS_ZSORT
}
