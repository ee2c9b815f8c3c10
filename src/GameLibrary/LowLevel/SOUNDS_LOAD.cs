using System.Collections.Generic;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Cue list of a bank, read by SoundsContentReader from "HY_Sounds": m_soundsSpacialized[i]
	/// belongs to m_strings[i].
	/// </summary>
	public struct SOUNDS_LOAD
	{
		public List<string> m_strings;
		public List<bool> m_soundsSpacialized;
	}
}
