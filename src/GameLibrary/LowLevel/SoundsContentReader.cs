/*
 * Reads a count followed by that many entries, each a string and a boolean, into two index-aligned
 * lists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.LowLevel
{
    public class SoundsContentReader : ContentTypeReader<SOUNDS_LOAD>
    {
        protected override SOUNDS_LOAD Read(ContentReader _input, SOUNDS_LOAD _existingInstance)
        {
            SOUNDS_LOAD sounds;
            int n_strings_to_read = _input.ReadInt32();
            sounds.m_strings = new List<string>(n_strings_to_read);
            sounds.m_soundsSpacialized = new List<bool>(n_strings_to_read);

            // Each entry stores its name before its flag, so index i of both lists describes the
            // same sound.
            for (int i = 0; i < n_strings_to_read; i++)
            {
                sounds.m_strings.Add(_input.ReadString());
                sounds.m_soundsSpacialized.Add(_input.ReadBoolean());
            }

            return sounds;
        }
    }
}
