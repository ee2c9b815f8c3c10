using System;
using System.Collections.Generic;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Contenu d'un "big file" (BigFileBrutContentReader) : les noms et les sprites décodés, dans
	/// le même ordre. Le content manager qui l'a chargé libère ses textures à son Unload.
	/// </summary>
	public class BIG_FILE_BRUT : IDisposable
	{
		public List<string> m_names;
		public List<CLASS_SPR_LOAD> m_sprites;

		/// <summary>
		/// Un big file vide, avec des listes neuves à chaque appel.
		/// </summary>
		public static BIG_FILE_BRUT Default
		{
			get
			{
				BIG_FILE_BRUT bigFile = new BIG_FILE_BRUT();
				bigFile.m_names = new List<string>();
				bigFile.m_sprites = new List<CLASS_SPR_LOAD>();
				return bigFile;
			}
		}

		public void Dispose()
		{
			foreach (CLASS_SPR_LOAD sprite in m_sprites)
				sprite.Dispose();
			m_sprites.Clear();
		}
	}
}
