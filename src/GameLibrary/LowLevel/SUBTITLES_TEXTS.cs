using System;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Identifiants des textes de sous-titres : une valeur par clé de HY_GameLibrary.TEXTS.SUBTITLES,
	/// dans l'ordre des clés. Un fichier de sous-titres les donne en Int16.
	/// </summary>
	public enum SUBTITLES_TEXTS_ENUM
	{
		CREDITS_01,
		INTRO_01,
		INTRO_02,
		INTRO_03,
		INTRO_04,
		INTRO_05,
		INTRO_06,
		INTRO_07,
		INTRO_08,
		INTRO_09,
		INTRO_10,
		INTRO_11,
		ISLAND_01,
		NONE,
		OUTRO_01,
		OUTRO_02,
	}

	public static class SUBTITLES_TEXTS_DICT
	{
		/// <summary>
		/// Texte de chaque SUBTITLES_TEXTS_ENUM (indexé par sa valeur), lu dans la culture courante
		/// de HY_GameLibrary.TEXTS.SUBTITLES.
		/// </summary>
		public static string[] m_subtitlesTexts
		{
			get
			{
				SUBTITLES_TEXTS_ENUM[] ids = (SUBTITLES_TEXTS_ENUM[])Enum.GetValues(typeof(SUBTITLES_TEXTS_ENUM));
				string[] texts = new string[ids.Length];
				for (int i = 0; i < ids.Length; i++)
					texts[(int)ids[i]] = HY_GameLibrary.TEXTS.SUBTITLES.ResourceManager.GetString(ids[i].ToString(), HY_GameLibrary.TEXTS.SUBTITLES.Culture);
				return texts;
			}
		}
	}
}
