/*
 * Shared screen sizes and transform matrices for drawing, with a fixed 1280x720 physical game
 * size; the buffer sizes and matrices are public statics that start as zero and identity until
 * set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameLibrary.LowLevel
{
	public struct PC_GFX_PARAMS
	{
		public const int m_physGameWidth = 1280;
		public const int m_physGameHeight = 720;

		static public int m_gameBufferWidth;
		static public int m_gameBufferHeight;

		static public int m_screenBufferWidth;
		static public int m_screenBufferHeight;
		static public int m_screenBufferY;

		static public Matrix m_matrixFull = Matrix.Identity;
		static public Matrix m_matrixScale = Matrix.Identity;
		static public Matrix m_matrixTranslation = Matrix.Identity;

		/// <summary>
		/// Returns m_matrixFull when no render target is bound, that is when drawing to the back
		/// buffer, and m_matrixScale while drawing into a render target.
		/// </summary>
		public static Matrix GetMatrix(SpriteBatch _sprBatch)
		{
			if (_sprBatch.GraphicsDevice.GetRenderTargets().Length == 0)
				return m_matrixFull;
			else
				return m_matrixScale;
		}
	}
}
