using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameLibrary.Tests
{
	/// <summary>
	/// A real Game with its GraphicsDevice, as the library's host makes one (run under Xvfb).
	/// One at a time, on the test's own thread: make it in a using block.
	/// </summary>
	public class TestGame : Game
	{
		public GraphicsDeviceManager m_graphics;
		public SpriteBatch m_spriteBatch;

		public TestGame()
		{
			m_graphics = new GraphicsDeviceManager(this);
			m_graphics.PreferredBackBufferWidth = 1280;
			m_graphics.PreferredBackBufferHeight = 720;
			Content.RootDirectory = "Content";
			RunOneFrame();
			m_spriteBatch = new SpriteBatch(GraphicsDevice);
		}

		/// <summary>
		/// The pixels of a render target, read back.
		/// </summary>
		public static Color[] Pixels(RenderTarget2D _target)
		{
			Color[] data = new Color[_target.Width * _target.Height];
			_target.GetData(data);
			return data;
		}
	}
}
