using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameLibrary.Tests
{
	/// <summary>
	/// A real Game with its GraphicsDevice, as the library's host makes one (run under Xvfb).
	/// One for the whole run, made by the first test: a later Game of the same process can come
	/// up without its window, its back buffer left at 800x480. Each test takes it with Begin in a
	/// using block; the block's end unloads the test's content and sets the device back.
	/// </summary>
	public class TestGame : Game
	{
		static TestGame s_game;

		public GraphicsDeviceManager m_graphics;
		public SpriteBatch m_spriteBatch;

		public static TestGame Begin()
		{
			if (s_game == null)
			{
				s_game = new TestGame();
			}
			else
			{
				s_game.m_spriteBatch = new SpriteBatch(s_game.GraphicsDevice);
			}
			return s_game;
		}

		TestGame()
		{
			m_graphics = new GraphicsDeviceManager(this);
			m_graphics.PreferredBackBufferWidth = 1280;
			m_graphics.PreferredBackBufferHeight = 720;
			Content.RootDirectory = "Content";
			RunOneFrame();
			m_spriteBatch = new SpriteBatch(GraphicsDevice);
		}

		/// <summary>
		/// The end of a test: the Game stays, what the test loaded or set on the device goes.
		/// </summary>
		protected override void Dispose(bool _disposing)
		{
			Content.Unload();
			m_spriteBatch.Dispose();
			GraphicsDevice device = GraphicsDevice;
			device.SetRenderTarget(null);
			device.BlendState = BlendState.Opaque;
			device.DepthStencilState = DepthStencilState.Default;
			device.RasterizerState = RasterizerState.CullCounterClockwise;
			for (int i = 0; i < 2; i++)
			{
				device.Textures[i] = null;
				device.SamplerStates[i] = SamplerState.LinearWrap;
			}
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
