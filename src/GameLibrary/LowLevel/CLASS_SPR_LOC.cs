/*
 * Wraps one CLASS_SPR_LOAD reference in a struct; copies of the struct share the same sprite
 * object rather than duplicating its textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameLibrary.LowLevel;

namespace GameLibrary.LowLevel
{
    public struct CLASS_SPR_LOC
    {
        public CLASS_SPR_LOAD m_sprite;

        public CLASS_SPR_LOC(CLASS_SPR_LOAD _sprite)
        {
            m_sprite = _sprite;
        }
    }
}
