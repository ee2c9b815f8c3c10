/*
 * Builds sprite files in memory, packs them into .xnb big files under the output's Data/Sprite
 * folder, loads them as CLASS_SPR through a ContentManager rooted there, draws them through the
 * z-sort into 64x64 render targets and checks single pixels; the last test covers CLASS_TOOLS
 * conversions on its own. The order matters: Content writes the files and initialises the z-sort
 * before any sprite is made, Sprite places a sprite at z 10, and Draw queues each sprite, displays
 * one frame and reads the target back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GameLibrary.LowLevel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GameLibrary.Tests
{
	/// <summary>
	/// CLASS_SPR from a big file written here, the graph effects, the z-sort, CLASS_TOOLS.
	/// </summary>
	public class SpriteTests
	{
		/// <summary>
		/// Colours are 0xAARRGGBB, the pixel layout SpriteBlob writes.
		/// </summary>
		const uint RED = 0xFFFF0000, GREEN = 0xFF00FF00, BLUE = 0xFF0000FF, WHITE = 0xFFFFFFFF;
		/// <summary>
		/// 166667 ticks is about 1/60 s, the frame time handed to Ark_ZSortDisplay.
		/// </summary>
		static readonly GameTime s_frame = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));

		#region builders
		/// <summary>
		/// BE16 stores the low 16 bits of _v high byte first, so 0x0102 becomes bytes 01 02; BE32
		/// stores the high half, then the low half, with BE16. LE32 uses BitConverter, so it
		/// follows the machine's byte order.
		/// </summary>
		internal static void BE16(byte[] _b, int _o, int _v) { _b[_o] = (byte)(_v >> 8); _b[_o + 1] = (byte)_v; }
		internal static void BE32(byte[] _b, int _o, uint _v) { BE16(_b, _o, (int)(_v >> 16)); BE16(_b, _o + 2, (int)_v); }
		internal static void LE32(byte[] _b, int _o, int _v) { BitConverter.GetBytes(_v).CopyTo(_b, _o); }

		/// <summary>
		/// 8x8 frames: left half in the frame's colour, right half white.
		/// </summary>
		static uint[][] HalfFrames(params uint[] _colors)
		{
			// One 64-pixel array per colour given, in row-major order.
			uint[][] frames = new uint[_colors.Length][];
			for (int f = 0; f < _colors.Length; f++)
			{
				frames[f] = new uint[64];
				// i % 8 is the column: columns 0 to 3 take the frame's colour and columns 4 to 7
				// are white.
				for (int i = 0; i < 64; i++) frames[f][i] = (i % 8) < 4 ? _colors[f] : WHITE;
			}
			return frames;
		}

		/// <summary>
		/// A sprite in CLASS_SPR_LOAD's layout (big-endian header, 88-byte frame headers, then per
		/// frame a 164-byte block, RLE control bytes with minimum 0 and 0xAARRGGBB pixels).
		/// </summary>
		internal static byte[] SpriteBlob(uint[][] _frames, int _speed, short _stop, short _loop, uint _flags)
		{
			MemoryStream ms = new MemoryStream();
			// The sprite header is 196 bytes plus 88 per frame; the offsets used below are the
			// only fields set, and all the others stay zero.
			byte[] head = new byte[196 + _frames.Length * 88];
			BE32(head, 72, _flags);
			// Speed is the one header field written little-endian; everything else in the header
			// is big-endian.
			LE32(head, 76, _speed);
			BE16(head, 84, _frames.Length);
			BE16(head, 90, _stop);
			BE16(head, 92, _loop);
			// Both fields take 8, the size of every frame built here, at 180 and 182 and again at
			// +40 and +42 of each frame header.
			BE16(head, 180, 8);
			BE16(head, 182, 8);
			for (int f = 0; f < _frames.Length; f++)
			{
				BE16(head, 196 + f * 88 + 40, 8);
				BE16(head, 196 + f * 88 + 42, 8);
			}
			ms.Write(head);
			foreach (uint[] pixels in _frames)
			{
				List<byte> ctrl = new List<byte>();
				List<uint> data = new List<uint>();
				// Each step emits one control byte and one pixel. For a HalfFrames frame each row
				// is 4 coloured then 4 white, so there are 16 runs of 4: 16 control bytes of 3, 16
				// pixels, and a block of 164 + 16 + 64 = 244 bytes.
				for (int p = 0; p < pixels.Length; )
				{
					int run = 1;
					while (p + run < pixels.Length && pixels[p + run] == pixels[p] && run < 256) run++;
					ctrl.Add((byte)(run - 1));	// 0 = one literal pixel, n = n+1 copies
					data.Add(pixels[p]);
					p += run;
				}
				byte[] block = new byte[164 + ctrl.Count + data.Count * 4];
				// The block holds its own total length at offset 12 and the control byte count at
				// 28; control bytes start at 164 and the pixels follow them.
				LE32(block, 12, block.Length);
				LE32(block, 28, ctrl.Count);
				ctrl.CopyTo(block, 164);
				// The cast to int keeps the uint's bit pattern, so 0xFFFF0000 is written as the
				// same four bytes.
				for (int i = 0; i < data.Count; i++) LE32(block, 164 + ctrl.Count + i * 4, (int)data[i]);
				ms.Write(block);
			}
			return ms.ToArray();
		}

		/// <summary>
		/// Writes _dir/_asset.xnb (by default under Data/Sprite): a BIG_FILE_BRUT read by
		/// BigFileBrutContentReader.
		/// </summary>
		static void WriteBigFile(string _asset, params (string name, byte[] blob)[] _sprites)
		{
			// The default folder is the one the ContentManager from Content is rooted at.
			WriteBigFile(Path.Combine(AppContext.BaseDirectory, "Data", "Sprite"), _asset, _sprites);
		}

		internal static void WriteBigFile(string _dir, string _asset, params (string name, byte[] blob)[] _sprites)
		{
			MemoryStream payload = new MemoryStream();
			BinaryWriter w = new BinaryWriter(payload);
			// Five ints, with the sprite count as the third.
			w.Write(0); w.Write(0); w.Write(_sprites.Length); w.Write(0); w.Write(0);
			foreach (var s in _sprites)
			{
				// Each entry is the blob size, the value 8 and a 256-byte zero-padded UTF-8 name;
				// a name longer than 256 bytes makes CopyTo throw. The blobs then follow, in the
				// same order as the entries.
				w.Write(s.blob.Length);
				w.Write(8);
				byte[] name = new byte[256];
				Encoding.UTF8.GetBytes(s.name).CopyTo(name, 0);
				w.Write(name);
			}
			foreach (var s in _sprites) w.Write(s.blob);

			MemoryStream xnb = new MemoryStream();
			BinaryWriter x = new BinaryWriter(xnb);
			// XNB header: magic and platform letter, format version 5, flags 0 (not compressed),
			// then the file size at offset 6.
			x.Write(Encoding.ASCII.GetBytes("XNBw"));
			x.Write((byte)5); x.Write((byte)0);
			x.Write(0);	// taille, écrite à la fin
			// One type reader, named with its assembly, version 0; then no shared resources and
			// reader index 1 for the root object.
			x.Write7BitEncodedInt(1);
			x.Write("GameLibrary.LowLevel.BigFileBrutContentReader, GameLibrary");
			x.Write(0);
			x.Write7BitEncodedInt(0);
			x.Write7BitEncodedInt(1);
			x.Write(payload.ToArray());
			byte[] bytes = xnb.ToArray();
			// The size patched in covers the whole file, header included.
			LE32(bytes, 6, bytes.Length);
			Directory.CreateDirectory(_dir);
			File.WriteAllBytes(Path.Combine(_dir, _asset + ".xnb"), bytes);
		}

		static ContentManager Content(TestGame _game)
		{
			// Both big files are rewritten on every call, so each test loads the same data. PONG
			// differs from RGB only by flags 0x400, which gives the back-and-forth order the
			// animation test expects; ONCE has half the speed and stop and loop at 2.
			WriteBigFile("RGB", ("RGB", SpriteBlob(HalfFrames(RED, GREEN, BLUE), 100000, -1, 0, 0)));
			WriteBigFile("PACK", ("HALF", SpriteBlob(HalfFrames(RED), 100000, -1, 0, 0)),
							("PONG", SpriteBlob(HalfFrames(RED, GREEN, BLUE), 100000, -1, 0, 0x400)),
							("ONCE", SpriteBlob(HalfFrames(RED, GREEN, BLUE), 50000, 2, 2, 0)));
			CLASS_ZSORT.Ark_ZSortInit();
			return new ContentManager(_game.Services, "Data/Sprite");
		}

		static CLASS_SPR Sprite(TestGame _game, ContentManager _content, string _name, float _x, float _y)
		{
			// "RGB" is a big file holding one sprite of the same name; every other name is looked
			// up inside "PACK".
			CLASS_SPR spr = _name == "RGB" ? new CLASS_SPR("RGB", _content, _game.m_spriteBatch)
											: new CLASS_SPR(_name, "PACK", _content, _game.m_spriteBatch);
			spr.m_sprX = _x;
			spr.m_sprY = _y;
			spr.m_sprZ = 10;
			return spr;
		}

		/// <summary>
		/// One z-sorted frame of the given sprites into a 64x64 target, read back.
		/// </summary>
		static Color[] Draw(TestGame _game, RenderTarget2D _target, params CLASS_SPR[] _sprites)
		{
			// Queueing happens before the display, which draws whatever has been queued.
			foreach (CLASS_SPR spr in _sprites) spr.Ark_SprDisplayToZSort();
			CLASS_ZSORT.Ark_ZSortDisplay(s_frame, _game.GraphicsDevice, _target);
			return TestGame.Pixels(_target);
		}

		static void AssertColor(Color _expected, Color[] _pixels, int _x, int _y)
		{
			// Row-major index into the 64-wide target; each channel may be off by 2, and alpha is
			// not checked.
			Color c = _pixels[_y * 64 + _x];
			Assert.True(Math.Abs(c.R - _expected.R) <= 2 && Math.Abs(c.G - _expected.G) <= 2 && Math.Abs(c.B - _expected.B) <= 2,
				"pixel " + _x + "," + _y + " is " + c + ", expected " + _expected);
		}
		#endregion

		[Fact]
		public void SpriteFromBigFileDrawsTransformedAndAnimates()
		{
			using (TestGame game = TestGame.Begin())
			{
				ContentManager content = Content(game);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 64, 64);
				CLASS_SPR spr = Sprite(game, content, "RGB", 32, 32);
				// The width comes from the 8 written into the header.
				Assert.Equal(8, spr.m_texWidth);

				// 8x8 centred on 32,32: left half 28..31 in the frame's colour; one frame per display
				AssertColor(Color.Lime, Draw(game, target, spr), 29, 32);
				AssertColor(Color.Blue, Draw(game, target, spr), 29, 32);
				Color[] px = Draw(game, target, spr);
				AssertColor(Color.Red, px, 29, 32);
				AssertColor(Color.White, px, 34, 32);
				// Left of the sprite the target keeps its black clear.
				AssertColor(Color.Black, px, 26, 32);

				// Autoplay off holds frame 0 (red) for the transform checks. At scale 2 the sprite
				// spans 24 to 39: red at 25, white at 38.
				spr.m_sprFlg &= ~FLG_GPH.AUTOPLAY;
				spr.m_sprScaleX = spr.m_sprScaleY = 2;
				px = Draw(game, target, spr);
				AssertColor(Color.Red, px, 25, 32);
				AssertColor(Color.White, px, 38, 32);

				spr.m_sprScaleX = spr.m_sprScaleY = 1;
				spr.m_gphRotation = 90;		// the left half turns to the bottom
				px = Draw(game, target, spr);
				AssertColor(Color.Red, px, 31, 34);
				AssertColor(Color.White, px, 31, 29);

				spr.m_gphRotation = 0;
				// The tint multiplies: the red half turns black and the white half turns lime.
				spr.m_sprRGBAHexa = 0x00FF00FF;	// tinted green
				px = Draw(game, target, spr);
				AssertColor(Color.Black, px, 29, 32);
				AssertColor(Color.Lime, px, 34, 32);

				spr.m_sprRGBAHexa = 0xFFFFFFFF;
				// Mirrored, the red half moves to 32 to 35.
				spr.m_sprFlg |= FLG_GPH.FLIPH;
				px = Draw(game, target, spr);
				AssertColor(Color.White, px, 29, 32);
				AssertColor(Color.Red, px, 34, 32);
			}
		}

		/// <summary>
		/// Each row gives an effect name, a pixel and the colour expected there after one display
		/// once the effect is started; the name must match an EFFECT_TYPE member for Enum.Parse.
		/// </summary>
		[Theory]
		[InlineData("ALPHA", 29, 32, 128, 0, 0)]
		[InlineData("BLINK", 29, 32, 0, 0, 0)]
		[InlineData("BLINK_COLOR", 34, 32, 0, 0, 255)]
		[InlineData("BOUNCE", 25, 32, 255, 0, 0)]
		[InlineData("FADE", 29, 32, 127, 0, 0)]
		[InlineData("FLIP", 29, 32, 0, 0, 0)]
		[InlineData("MOVE", 45, 32, 255, 0, 0)]
		[InlineData("MOVESIN", 45, 32, 255, 0, 0)]
		[InlineData("ROTATION", 33, 34, 255, 0, 0)]
		[InlineData("SCALE", 25, 32, 255, 0, 0)]
		[InlineData("SWING", 33, 34, 255, 0, 0)]
		public void GraphEffectsChangeWhatIsDrawn(string _type, int _x, int _y, int _r, int _g, int _b)
		{
			using (TestGame game = TestGame.Begin())
			{
				ContentManager content = Content(game);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 64, 64);
				CLASS_SPR spr = Sprite(game, content, "HALF", 32, 32);
				CLASS_EFFECT effect = null;
				switch (_type)
				{
					case "ALPHA": effect = new CLASS_EFT_ALPHA(spr, 0, 128, 2); break;
					case "BLINK": effect = new CLASS_EFT_BLINK(spr, 1, 1, -1); break;
					case "BLINK_COLOR": effect = new CLASS_EFT_BLINK_COLOR(spr, 1, 1, -1, Color.White, Color.Blue); break;
					case "BOUNCE": effect = new CLASS_EFT_BOUNCE(spr, 4, 1, 1, -1); break;
					case "FADE": effect = new CLASS_EFT_FADE(spr, 2, 0, false); break;
					case "FLIP": effect = new CLASS_EFT_FLIP(spr, 2, 0, 1, 1, 1, false); break;
					// A move needs SetMovement and MoveIn before it runs; over 1 frame it shifts
					// 16 px, putting red at 44 to 47.
					case "MOVE": CLASS_EFT_MOVE move = new CLASS_EFT_MOVE(spr); move.SetMovement(1, 16, 0); move.MoveIn(); effect = move; break;
					case "MOVESIN": effect = new CLASS_EFT_MOVESIN(spr, 4, 16, 0); break;
					case "ROTATION": effect = new CLASS_EFT_ROTATION(spr, 90); break;
					case "SCALE": effect = new CLASS_EFT_SCALE(spr, 1, 2f); break;
					case "SWING": effect = new CLASS_EFT_SWING(spr, 4, 90); break;
				}
				spr.AddEffect(effect);
				Color expected = new Color(_r, _g, _b);

				// added but not started: nothing changes
				Color c = Draw(game, target, spr)[_y * 64 + _x];
				// Only RGB is compared; every expected colour differs from what the sprite alone
				// shows at that pixel.
				Assert.NotEqual(expected, new Color(c.R, c.G, c.B));

				spr.StartEffect(Enum.Parse<EFFECT_TYPE>(_type));
				AssertColor(expected, Draw(game, target, spr), _x, _y);
			}
		}

		[Fact]
		public void BlinkSetThroughTheGraphAndFlipEndingAtItsScale()
		{
			using (TestGame game = TestGame.Begin())
			{
				ContentManager content = Content(game);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 64, 64);
				CLASS_SPR spr = Sprite(game, content, "HALF", 32, 32);

				// on 1, off 1: hidden on the first frame
				spr.Ark_GphSetEffectBlink(1, -1);
				// Setting blink through the sprite both adds and starts it.
				Assert.True(spr.GetEffect(EFFECT_TYPE.BLINK).EffectOn);
				AssertColor(Color.Black, Draw(game, target, spr), 29, 32);
				// set again, on 2, off 1: shown, then hidden
				spr.Ark_GphSetEffectBlink(2, 1, -1);
				AssertColor(Color.Red, Draw(game, target, spr), 29, 32);
				AssertColor(Color.Black, Draw(game, target, spr), 29, 32);
				spr.Ark_GphResetEffectBlink();
				Assert.Null(spr.GetEffect(EFFECT_TYPE.BLINK));
				AssertColor(Color.Red, Draw(game, target, spr), 29, 32);

				// over 10 frames, scale X 1 to 0 and back
				CLASS_EFT_FLIP flip = new CLASS_EFT_FLIP(spr, 10, 0, 1, 1, 1, false);
				// Process is called until the effect ends, so the loop stops only because the flip
				// ends itself; its scale is back at 1.
				flip.Start();
				while (flip.EffectOn)
					flip.Process(1);
				Assert.Equal(1f, spr.m_sprScaleX, 4);
			}
		}

		[Fact]
		public void FadeMoveAndSineMoveReachTheirEnd()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SPR spr = Sprite(game, Content(game), "HALF", 32, 32);

				// fade in from 0 to alpha 10 over 20 frames: 0.5 a frame
				spr.m_gphRGBA = new Color(255, 255, 255, 0);
				CLASS_EFT_FADE fade = new CLASS_EFT_FADE(spr, 20, 0, 10);
				fade.Start();
				// 20 steps plus one call that finds the end; the alpha must land exactly on 10.
				for (int i = 0; i < 21; i++)
					fade.Process(1);
				Assert.False(fade.EffectOn);
				Assert.Equal(10, spr.m_gphRGBA.A);

				// a move over 0 frames is there at once
				CLASS_EFT_MOVE move = new CLASS_EFT_MOVE(spr);
				move.SetMovement(0, 16, 0);
				move.MoveIn();
				move.Start();
				move.Process(1);
				Assert.False(move.EffectOn);
				Assert.Equal(16f, spr.m_gphDecX);

				// X frozen, Y at 4 frames a cycle, for 8 frames
				CLASS_EFT_MOVESIN sin = new CLASS_EFT_MOVESIN(spr, 0, 4, 16, 16, 8);
				sin.Start();
				for (int i = 0; i < 8; i++)
					sin.Process(1);
				Assert.False(sin.EffectOn);
				// 8 frames are two full 4-frame Y cycles, so the offset is back at 0.
				Assert.Equal(0f, spr.m_gphDecY);
			}
		}

		[Fact]
		public void ZSortDrawsTheThreeListsInZOrder()
		{
			using (TestGame game = TestGame.Begin())
			{
				ContentManager content = Content(game);
				RenderTarget2D resolve = new RenderTarget2D(game.GraphicsDevice, 64, 64);
				CLASS_SPR.m_distortionMap = new RenderTarget2D(game.GraphicsDevice, 64, 64);
				try
				{
					// Positions are chosen so the two HALF sprites overlap on x 30 to 35.
					CLASS_SPR far = Sprite(game, content, "HALF", 32, 32);	// red 28..31, white 32..35
					far.m_sprZ = 20;
					CLASS_SPR near = Sprite(game, content, "HALF", 34, 32);	// flipped: white 30..33, red 34..37
					near.m_sprZ = 5;
					near.m_sprFlg |= FLG_GPH.FLIPH;
					CLASS_SPR distortion = Sprite(game, content, "HALF", 10, 10);
					distortion.m_sprShaderType = SHADER_TYPE.DISTORTION;
					CLASS_SPR light = Sprite(game, content, "HALF", 50, 50);
					// The four sprites go to three places: the resolve target, the distortion map
					// and, for the sprite with the global shader off, the back buffer.
					light.m_sprShaderGlobalOn = false;

					foreach (CLASS_SPR spr in new[] { near, far, distortion, light }) spr.Ark_SprDisplayToZSort();
					Assert.True(CLASS_ZSORT.Ark_ZSortDisplay(s_frame, game.GraphicsDevice, resolve));

					Color[] px = TestGame.Pixels(resolve);
					AssertColor(Color.Red, px, 29, 32);		// far only
					// The lower z (5) is drawn over the higher z (20).
					AssertColor(Color.White, px, 31, 32);	// near over far's red
					AssertColor(Color.Red, px, 35, 32);		// near over far's white
					AssertColor(Color.Black, px, 47, 50);	// the light list is not here
					AssertColor(Color.Black, px, 7, 10);

					px = TestGame.Pixels(CLASS_SPR.m_distortionMap);
					AssertColor(Color.Red, px, 7, 10);
					// The distortion map is cleared to transparent white where nothing is drawn.
					Assert.Equal(new Color(255, 255, 255, 0), px[0]);

					Color[] back = new Color[1];
					game.GraphicsDevice.GetBackBufferData(new Rectangle(47, 50, 1, 1), back, 0, 1);
					Assert.Equal(Color.Red, back[0]);
				}
				finally
				{
					// m_distortionMap is static, so it is cleared here for the tests that follow.
					CLASS_SPR.m_distortionMap = null;
				}
			}
		}

		[Fact]
		public void CopiesShareTexturesAndKeepThemWhenDisposed()
		{
			using (TestGame game = TestGame.Begin())
			{
				ContentManager content = Content(game);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 64, 64);
				CLASS_SPR spr = Sprite(game, content, "HALF", 32, 32);
				CLASS_EFT_MOVE move = new CLASS_EFT_MOVE(spr);
				// 16 px over 2 frames is 8 px a frame.
				move.SetMovement(2, 16, 0);
				move.MoveIn();
				spr.AddEffect(move);
				spr.StartEffect(EFFECT_TYPE.MOVE);
				CLASS_SPR copy = Sprite(game, content, "HALF", 32, 32);
				// The clone is taken after the move starts, so it carries a running move of its
				// own.
				CLASS_SPR clone = (CLASS_SPR)spr.Ark_GphClone();
				Texture2D texture = copy.m_sprLoc.m_sprite.m_textures[0];
				Assert.Same(texture, spr.m_sprLoc.m_sprite.m_textures[0]);
				Assert.Same(texture, clone.m_sprLoc.m_sprite.m_textures[0]);

				spr.Dispose();
				copy.Dispose();
				// Disposing sprites leaves the shared texture alive; only the ContentManager that
				// loaded it disposes it.
				Assert.False(texture.IsDisposed);
				// the clone keeps its own running move: 8 px per frame
				AssertColor(Color.Red, Draw(game, target, clone), 37, 32);

				content.Unload();
				Assert.True(texture.IsDisposed);
			}
		}

		[Fact]
		public void AnimationFollowsPongLoopSpeedAndHold()
		{
			using (TestGame game = TestGame.Begin())
			{
				ContentManager content = Content(game);
				CLASS_SPR pong = Sprite(game, content, "PONG", 32, 32);
				CLASS_SPR once = Sprite(game, content, "ONCE", 32, 32);	// half speed, stop = loop = 2
				List<short> pongFrames = new List<short>(), onceFrames = new List<short>();
				for (int i = 0; i < 6; i++)
				{
					pong.Ark_SprRecalcOneFrameAnim();
					once.Ark_SprRecalcOneFrameAnim();
					pongFrames.Add(pong.m_gphFrmCur);
					onceFrames.Add(once.m_gphFrmCur);
				}
				// PONG goes up and back down; ONCE advances every second recalc and holds at frame
				// 2.
				Assert.Equal(new short[] { 1, 2, 1, 0, 1, 2 }, pongFrames);
				Assert.Equal(new short[] { 0, 1, 1, 2, 2, 2 }, onceFrames);

				// a held category stops the display from playing the animation and the effects
				CLASS_GPH.m_gphHoldAnmAutoplayCategory[(int)HOLD_CATEGORY.LIBRARY] = true;
				CLASS_GPH.m_gphHoldEftAutoplayCategory[(int)HOLD_CATEGORY.LIBRARY] = true;
				try
				{
					pong.m_gphHoldCategory = HOLD_CATEGORY.LIBRARY;
					pong.AddEffect(new CLASS_EFT_ROTATION(pong, 10));
					pong.StartEffect(EFFECT_TYPE.ROTATION);
					Draw(game, new RenderTarget2D(game.GraphicsDevice, 64, 64), pong);
					// The frame and the rotation stay where they were before the display.
					Assert.Equal(2, pong.m_gphFrmCur);
					Assert.Equal(0, pong.m_gphDecRotation);
				}
				finally
				{
					CLASS_GPH.m_gphHoldAnmAutoplayCategory[(int)HOLD_CATEGORY.LIBRARY] = false;
					CLASS_GPH.m_gphHoldEftAutoplayCategory[(int)HOLD_CATEGORY.LIBRARY] = false;
				}
			}
		}

		[Fact]
		public void TruncatedSpriteFailsToLoad()
		{
			using (TestGame game = TestGame.Begin())
			{
				ContentManager content = Content(game);
				byte[] blob = SpriteBlob(HalfFrames(RED, GREEN), 100000, -1, 0, 0);
				// Cutting 40 bytes leaves the last frame's block short.
				WriteBigFile("CUT", ("CUT", blob.AsSpan(0, blob.Length - 40).ToArray()));
				Exception e = Assert.ThrowsAny<Exception>(() => new CLASS_SPR("CUT", content, game.m_spriteBatch));
				while (!(e is InvalidDataException) && e.InnerException != null) e = e.InnerException;
				Assert.IsType<InvalidDataException>(e);
			}
		}

		[Fact]
		public void ToolsConvertBytesNumbersAndTexts()
		{
			byte[] raw = new byte[16];
			// Layout: int16 at 0, int32 at 2, float at 6, bool at 10, then 5 UTF-8 bytes for "été"
			// at 11.
			BitConverter.GetBytes((short)-2).CopyTo(raw, 0);
			BitConverter.GetBytes(123456).CopyTo(raw, 2);
			BitConverter.GetBytes(1.5f).CopyTo(raw, 6);
			raw[10] = 1;
			Encoding.UTF8.GetBytes("été").CopyTo(raw, 11);
			int idx = 0;
			Assert.Equal(-2, CLASS_TOOLS.Ark_ToolsBytesToInt16(raw, ref idx));
			Assert.Equal(123456, CLASS_TOOLS.Ark_ToolsBytesToInt32(raw, ref idx));
			Assert.Equal(1.5f, CLASS_TOOLS.Ark_ToolsBytesToFloat(raw, ref idx));
			Assert.True(CLASS_TOOLS.Ark_ToolsBytesToBool(raw, ref idx));
			Assert.Equal("été", CLASS_TOOLS.Ark_ToolsBytesToString(raw, ref idx, 5));
			// Each read moves idx by its size: 2 + 4 + 4 + 1 + 5 = 16.
			Assert.Equal(16, idx);

			Assert.Equal(0x78563412, CLASS_TOOLS.Ark_ToolsConvertEndianInt32(0x12345678));
			Assert.Equal(0x3412, CLASS_TOOLS.Ark_ToolsConvertEndianInt16(0x1234));
			// Swapping twice must give back the same float.
			Assert.Equal(1.5f, CLASS_TOOLS.Ark_ToolsConvertEndianFloat32(CLASS_TOOLS.Ark_ToolsConvertEndianFloat32(1.5f)));

			// texts written in place, NUL-ended, into a reused buffer
			char[] buf = "xxxxxxxxxx".ToCharArray();
			// Reads up to the first NUL; without one IndexOf gives -1 and the string constructor
			// throws.
			Func<char[], string> text = b => new string(b, 0, Array.IndexOf(b, '\0'));
			Assert.Equal("42", text(CLASS_TOOLS.Ark_ToolsToCharArray(42, buf)));
			Assert.Equal("007", text(CLASS_TOOLS.Ark_ToolsToCharArray(7, buf, 3)));
			Assert.Equal("$  5", text(CLASS_TOOLS.Ark_ToolsToCharArray(5, buf, 0, 2, IntToCharType.MONEY)));
			Assert.Equal("#007", text(CLASS_TOOLS.Ark_ToolsToCharArray(7, buf, 3, 0, IntToCharType.RANK)));
			// A longer text is written first, so the following "5%" shows that the shorter text
			// ends at its own NUL and no leftovers show.
			CLASS_TOOLS.Ark_ToolsToCharArray(100, buf, 0, 0, IntToCharType.PERCENTAGE);
			Assert.Equal("5%", text(CLASS_TOOLS.Ark_ToolsToCharArray(5, buf, 0, 0, IntToCharType.PERCENTAGE)));

			StringBuilder timer = new StringBuilder("old");
			// The builder's old content is replaced, not appended to.
			CLASS_TOOLS.Ark_ToolsFloatToStrTimer(7.25f, timer);
			Assert.Equal("07:25", timer.ToString());

			// The values must come back in this order.
			Assert.Equal(new[] { IntToCharType.DEFAULT, IntToCharType.MONEY, IntToCharType.RANK, IntToCharType.PERCENTAGE },
				CLASS_TOOLS.GetValues<IntToCharType>());
			// Randomness is initialised before a random position is drawn.
			CLASS_TOOLS.Ark_ToolsRandomInit();
			Vector2 pos = CLASS_TOOLS.Ark_ToolsRandomPosition(new Vector2(10, 10), 5, 12, 100, new Vector2(1, -1));
			Assert.InRange(pos.X, 10, 11);
			Assert.InRange(pos.Y, 5, 9);
		}
	}
}
