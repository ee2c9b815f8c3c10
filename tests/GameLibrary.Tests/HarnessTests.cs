using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GameLibrary.Tests
{
	public class HarnessTests
	{
		[Fact]
		public void DeviceClearsRenderTarget()
		{
			using (TestGame game = new TestGame())
			{
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 8, 8);
				game.GraphicsDevice.SetRenderTarget(target);
				game.GraphicsDevice.Clear(Color.Red);
				game.GraphicsDevice.SetRenderTarget(null);
				Assert.Equal(Color.Red, TestGame.Pixels(target)[0]);
			}
		}
	}
}
