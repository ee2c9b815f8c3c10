/*
 * Provides an overridable UpdateTileMap hook that takes a position and a triangle facing; the base
 * version does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameLibrary.LowLevel
{
	public class ARKPOINTER
	{
		public virtual void UpdateTileMap(int _x, int _y, TriangleFacing _facing)
		{
		}
	}
}
