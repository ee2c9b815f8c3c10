namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Contenu d'un fichier de sous-titres, lu par SubtitlesContentReader.
	/// </summary>
	public class SUBTITLES_CONTENT
	{
		public STRUCT_SUBTITLES_LOAD m_subtitles;
	}
}
