/*
 * Applies one culture to the four generated text resource classes and to the culture and LCID
 * fields that CLASS_FNT shares.
 */
namespace GameLibrary.LowLevel
{
	public static class ARKLocalization
	{
		//------------------------------------------------------------------------------
		// Interface: SetLibraryLanguage()
		//
		//------------------------------------------------------------------------------
		public static void SetLibraryLanguage(System.Globalization.CultureInfo cultureInfo)
		{
			HY_GameLibrary.TEXTS.LOADING.Culture    = cultureInfo;
			HY_GameLibrary.TEXTS.TRC.Culture = cultureInfo;
			HY_GameLibrary.TEXTS.UI.Culture        = cultureInfo;
			HY_GameLibrary.TEXTS.SUBTITLES.Culture = cultureInfo;

			CLASS_FNT.m_fntCulture = cultureInfo;
			// Only Japanese gets its own font LCID; every other language falls back to the
			// invariant value.
			if (cultureInfo.TwoLetterISOLanguageName == "ja")
				CLASS_FNT.m_fntCultureLCID = (int)CLASS_FNT_LCID.LCID_japanese;
			else
				CLASS_FNT.m_fntCultureLCID = (int)CLASS_FNT_LCID.LCID_invariant;
		}

	}
}
