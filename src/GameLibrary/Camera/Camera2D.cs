namespace GameLibrary.Camera
{
	/// <summary>
	/// Caméra 2D d'une map : taille de la vue à l'écran, en pixels.
	/// </summary>
	public class Camera2D
	{
		public int m_viewportWidth;
		public int m_viewportHeight;
		/// <summary>
		/// Scroll of the map (CLASS_TILES.Ark_TilUpdateZoom); positive puts the view left of / above it.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 Position;
	}
}
