using System;
using System.Reflection;
using GameLibrary.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GameLibrary.Tests
{
	public class PostProcessingTests
	{
		static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

		static BloomSettings Preset(SETTINGS _s)
		{
			return BloomSettings.PresetSettings[(int)_s];
		}

		static void Step(PostProcessing _pp, int _frames)
		{
			for (int i = 0; i < _frames; i++)
				_pp.Update(Frame);
		}

		static void AssertSettings(BloomSettings _expected, BloomSettings _actual)
		{
			Assert.Equal(_expected.BloomThreshold, _actual.BloomThreshold);
			Assert.Equal(_expected.BlurAmount, _actual.BlurAmount);
			Assert.Equal(_expected.BloomIntensity, _actual.BloomIntensity);
			Assert.Equal(_expected.BaseIntensity, _actual.BaseIntensity);
			Assert.Equal(_expected.BloomSaturation, _actual.BloomSaturation);
			Assert.Equal(_expected.BaseSaturation, _actual.BaseSaturation);
		}

		// A fresh component, its settings made by a first Update (they start at preset 0, MINI).
		static PostProcessing NewPostProcessing(Game _game)
		{
			PostProcessing.CurPostProcess = POST_PROCESS.GAUSSIAN;
			PostProcessing pp = new PostProcessing(_game, null);
			pp.Update(Frame);
			return pp;
		}

		// Job 1: transitions ON, OFF and BOUNCE step the settings frame by frame and snap to their end.
		[Fact]
		public void Transitions_StepSettingsOverFramesAndSnapToTheirEnd()
		{
			using (TestGame game = TestGame.Begin())
			{
				PostProcessing pp = NewPostProcessing(game);
				BloomSettings mini = Preset(SETTINGS.MINI);
				BloomSettings mort = Preset(SETTINGS.MORT);
				AssertSettings(mini, pp.BloomSettings);

				// ON by preset: MINI to MORT over 20 frames, GAUSSIAN look.
				pp.SetTransition(PostProcessing.PresetTrans[6]);
				Assert.True(pp.TransitionRunning());
				Assert.Equal(6, pp.GetIdxTransition());
				Step(pp, 10);
				Assert.Equal((mini.BloomThreshold + mort.BloomThreshold) / 2, pp.BloomSettings.BloomThreshold, 4);
				Assert.Equal((mini.BaseSaturation + mort.BaseSaturation) / 2, pp.BloomSettings.BaseSaturation, 4);
				Step(pp, 10);
				Assert.False(pp.TransitionRunning());
				AssertSettings(mort, pp.BloomSettings);
				Assert.Equal(POST_PROCESS.GAUSSIAN, PostProcessing.CurPostProcess);

				// OFF by preset: back from MORT to MINI; one frame before the end it is one step away.
				pp.SetTransition(PostProcessing.PresetTrans[7]);
				Step(pp, 19);
				Assert.True(pp.TransitionRunning());
				Assert.Equal(mini.BlurAmount + (mort.BlurAmount - mini.BlurAmount) / 20, pp.BloomSettings.BlurAmount, 4);
				Step(pp, 1);
				Assert.False(pp.TransitionRunning());
				AssertSettings(mini, pp.BloomSettings);

				// BOUNCE by values: out to LUCIFER and back in 10 frames, on the red filter look,
				// which holds until the end and then falls back to GAUSSIAN.
				BloomSettings lucifer = Preset(SETTINGS.LUCIFER);
				pp.SetTransition(10, TransitionType.BOUNCE, mini, lucifer, POST_PROCESS.REDFILTER, 42);
				Assert.Equal(POST_PROCESS.REDFILTER, PostProcessing.CurPostProcess);
				Step(pp, 4);
				Assert.Equal(mini.BloomIntensity + (lucifer.BloomIntensity - mini.BloomIntensity) * 0.8f, pp.BloomSettings.BloomIntensity, 4);
				Assert.Equal(POST_PROCESS.REDFILTER, PostProcessing.CurPostProcess);
				Step(pp, 6);
				Assert.False(pp.TransitionRunning());
				AssertSettings(mini, pp.BloomSettings);
				Assert.Equal(POST_PROCESS.GAUSSIAN, PostProcessing.CurPostProcess);
				Assert.Equal(42, pp.GetIdxTransition());
			}
		}

		// A request made while a transition runs is dropped; an ON transition keeps its look at the end.
		[Fact]
		public void SetTransition_WhileRunning_IsDropped_AndOnKeepsItsLook()
		{
			using (TestGame game = TestGame.Begin())
			{
				PostProcessing pp = NewPostProcessing(game);
				pp.SetTransition(PostProcessing.PresetTrans[1]);	// DEATH, ON, 90 frames
				Step(pp, 5);
				pp.SetTransition(PostProcessing.PresetTrans[3]);	// RADIAL: dropped
				Assert.Equal(POST_PROCESS.DEATH, PostProcessing.CurPostProcess);
				Assert.Equal(1, pp.GetIdxTransition());
				Step(pp, 85);
				Assert.False(pp.TransitionRunning());
				Assert.Equal(POST_PROCESS.DEATH, PostProcessing.CurPostProcess);
				AssertSettings(Preset(SETTINGS.MORT), pp.BloomSettings);
			}
		}

		// Reinit cancels a running transition and goes back to preset 0 and GAUSSIAN; the settings
		// are copies, so stepping them never alters the presets. Before the first Update there are
		// no settings and both calls do nothing.
		[Fact]
		public void Reinit_And_ResetSettings_CopyPresetValues()
		{
			using (TestGame game = TestGame.Begin())
			{
				PostProcessing.CurPostProcess = POST_PROCESS.SOBEL;
				PostProcessing fresh = new PostProcessing(game, null);
				fresh.Reinit();
				fresh.ResetSettings(Preset(SETTINGS.MORT));
				Assert.Null(fresh.BloomSettings);
				Assert.Equal(POST_PROCESS.SOBEL, PostProcessing.CurPostProcess);

				PostProcessing pp = NewPostProcessing(game);
				float miniThreshold = Preset(SETTINGS.MINI).BloomThreshold;
				pp.SetTransition(PostProcessing.PresetTrans[13]);	// REDFILTER, ON to MORT2
				Step(pp, 12);
				Assert.NotEqual(miniThreshold, pp.BloomSettings.BloomThreshold);
				Assert.Equal(miniThreshold, Preset(SETTINGS.MINI).BloomThreshold);
				pp.Reinit();
				Assert.False(pp.TransitionRunning());
				Assert.Equal(POST_PROCESS.GAUSSIAN, PostProcessing.CurPostProcess);
				AssertSettings(Preset(SETTINGS.MINI), pp.BloomSettings);

				BloomSettings mine = new BloomSettings();
				mine.BloomThreshold = 0.1f;
				mine.BlurAmount = 3f;
				pp.ResetSettings(mine);
				mine.BloomThreshold = 0.9f;
				Assert.Equal(0.1f, pp.BloomSettings.BloomThreshold);
				Assert.Equal(3f, pp.BloomSettings.BlurAmount);
				Assert.Equal(0f, pp.BloomSettings.BaseIntensity);
			}
		}

		// The explosion centre is the position in 0 to 1 coordinates over the Screen rectangle.
		// It only reaches the Explosion shader, so it is read back from its private field.
		[Fact]
		public void SetExplosionCenter_MapsPositionOverScreen()
		{
			PostProcessing.Screen = new Rectangle(100, 50, 800, 400);
			PostProcessing.SetExplosionCenter(new Vector2(500, 150));
			FieldInfo field = typeof(PostProcessing).GetField("ExplosionCenter", BindingFlags.NonPublic | BindingFlags.Static);
			Assert.Equal(new Vector2(0.5f, 0.25f), (Vector2)field.GetValue(null));
			PostProcessing.SetExplosionCenter(new Vector2(1300, 50));
			Assert.Equal(new Vector2(1.5f, 0f), (Vector2)field.GetValue(null));
		}

		// Job 2, the one path that needs no shader: when not Visible, Draw copies the resolve
		// target as it is. The shaders are not built on these machines, so LoadContent stops at
		// the first one (ContentLoadException), after it made its sprite batch.
		[Fact]
		public void Draw_NotVisible_CopiesResolveTarget()
		{
			using (TestGame game = TestGame.Begin())
			{
				RenderTarget2D resolve = new RenderTarget2D(game.GraphicsDevice, 64, 32);
				game.GraphicsDevice.SetRenderTarget(resolve);
				game.GraphicsDevice.Clear(Color.CornflowerBlue);
				game.GraphicsDevice.SetRenderTarget(null);

				PostProcessing.CurPostProcess = POST_PROCESS.GAUSSIAN;
				PostProcessing withTarget = new PostProcessing(game, resolve);
				try
				{
					withTarget.LoadContent();
				}
				catch (ContentLoadException)
				{
				}
				withTarget.Update(Frame);
				withTarget.Visible = false;

				RenderTarget2D screen = new RenderTarget2D(game.GraphicsDevice, 64, 32);
				game.GraphicsDevice.SetRenderTarget(screen);
				game.GraphicsDevice.Clear(Color.Black);
				withTarget.Draw(null);
				game.GraphicsDevice.SetRenderTarget(null);

				Color[] pixels = TestGame.Pixels(screen);
				Assert.Equal(Color.CornflowerBlue, pixels[0]);
				Assert.Equal(Color.CornflowerBlue, pixels[pixels.Length - 1]);
			}
		}
	}
}
