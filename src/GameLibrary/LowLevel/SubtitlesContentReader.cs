using Microsoft.Xna.Framework.Content;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Reads a subtitle .xnb: an Int32 byte count, then the subtitle binary that
	/// STRUCT_SUBTITLES_LOAD parses.
	/// </summary>
	public class SubtitlesContentReader : ContentTypeReader<SUBTITLES_CONTENT>
	{
		protected override SUBTITLES_CONTENT Read(ContentReader _input, SUBTITLES_CONTENT _existingInstance)
		{
			SUBTITLES_CONTENT content = new SUBTITLES_CONTENT();
			byte[] raw = _input.ReadBytes(_input.ReadInt32());
			int idx = 0;
			content.m_subtitles = new STRUCT_SUBTITLES_LOAD(raw, ref idx);
			return content;
		}
	}
}
