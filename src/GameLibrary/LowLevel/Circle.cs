/*
 * Value type pairing a center point with a radius; the constructor copies both arguments
 * unchecked, so zero or negative radii pass through.
 */
using Microsoft.Xna.Framework;

namespace GameLibrary.LowLevel
{
	/// <summary>Cercle de collision des particules.</summary>
	public struct Circle
	{
		public Vector2 Center;
		public float Radius;

		public Circle(Vector2 _center, float _radius)
		{
			Center = _center;
			Radius = _radius;
		}
	}
}
