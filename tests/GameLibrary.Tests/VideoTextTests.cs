using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using GameLibrary.LowLevel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GameLibrary.Tests
{
	/// <summary>
	/// Video (CLASS_VID over the video stand-in), its subtitles (CLASS_SUBTITLES) and the language of
	/// the text resources (ARKLocalization). The assets are written by the test into the game's
	/// Content/VideoText folder.
	/// </summary>
	public class VideoTextTests
	{
		const string FONT = "Fonts/Font";

		// .xnb: header, one reader, no shared resource, then the object (reader 1) and its payload
		static void WriteXnb(string _name, string _reader, byte[] _payload)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter w = new BinaryWriter(body);
			w.Write((byte)1);
			w.Write(_reader);
			w.Write(0);
			w.Write((byte)0);
			w.Write((byte)1);
			w.Write(_payload);
			byte[] bodyBytes = body.ToArray();

			MemoryStream file = new MemoryStream();
			BinaryWriter f = new BinaryWriter(file);
			f.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
			f.Write(10 + bodyBytes.Length);
			f.Write(bodyBytes);
			string path = Path.Combine(AppContext.BaseDirectory, "Content", "VideoText", _name + ".xnb");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, file.ToArray());
		}

		// video asset of the stand-in: width, height, duration in ms
		internal static string MakeVideo(string _name, int _width, int _height, int _ms)
		{
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write(_width);
			w.Write(_height);
			w.Write(_ms);
			WriteXnb(_name, "Microsoft.Xna.Framework.Media.VideoReader, GameLibrary", m.ToArray());
			return "VideoText/" + _name;
		}

		// subtitle asset: byte count, then the binary that STRUCT_SUBTITLES_LOAD parses; each line is
		// { text id, relX, relY, start, stop } at scale 1
		static string MakeSubtitles(string _name, float[][] _lines)
		{
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			byte[] font = Encoding.UTF8.GetBytes(FONT);
			w.Write(font.Length);
			w.Write(font);
			w.Write(0f);						// char space
			w.Write(0f); w.Write(0f); w.Write(0f);	// pos
			w.Write(1f); w.Write(1f);			// scale
			w.Write(_lines.Length);
			foreach (float[] l in _lines)
			{
				w.Write((short)l[0]);
				w.Write(l[1]); w.Write(l[2]);
				w.Write(1f); w.Write(1f);
				w.Write(l[3]); w.Write(l[4]);
			}
			byte[] raw = m.ToArray();
			MemoryStream p = new MemoryStream();
			BinaryWriter pw = new BinaryWriter(p);
			pw.Write(raw.Length);
			pw.Write(raw);
			WriteXnb(_name, "GameLibrary.LowLevel.SubtitlesContentReader, GameLibrary", p.ToArray());
			return "VideoText/" + _name;
		}

		static readonly GameTime s_frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

		// one frame as a game runs it: Process, queue, z-sort display into the target
		static bool Frame(TestGame _game, CLASS_VID _vid, RenderTarget2D _target)
		{
			_vid.Process(s_frame);
			_vid.Ark_VidDisplayToZSort();
			return CLASS_ZSORT.Ark_ZSortDisplay(s_frame, _game.GraphicsDevice, _target);
		}

		// runs Process every few ms until the video is at _seconds (or has ended), then draws a frame
		static Color[] RunTo(TestGame _game, CLASS_VID _vid, RenderTarget2D _target, double _seconds)
		{
			while (_vid.IsPlaying && _vid.m_vidVideoPlayer.PlayPosition.TotalSeconds < _seconds)
			{
				_vid.Process(s_frame);
				Thread.Sleep(5);
			}
			Frame(_game, _vid, _target);
			return TestGame.Pixels(_target);
		}

		static int Lit(Color[] _pixels, int _width, int _x0, int _y0, int _x1, int _y1)
		{
			int n = 0;
			for (int y = _y0; y < _y1; y++)
				for (int x = _x0; x < _x1; x++)
					if (_pixels[y * _width + x].R > 64) n++;
			return n;
		}

		[Fact]
		public void VideoPlaysAndDrawsPlacedScaledRotatedAndColoured()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_ZSORT.Ark_ZSortInit();
				CLASS_SPR.m_distortionMap = null;
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 400, 300);
				CLASS_VID vid = new CLASS_VID(MakeVideo("clip", 64, 32, 3000), game.Content, game.m_spriteBatch);
				Assert.Equal(64, vid.m_vidWidth);
				Assert.True(vid.IsStopped);

				vid.Play();
				Assert.True(vid.IsPlaying);
				vid.m_vidShaderGlobalOn = true;		// main list: drawn into the target
				vid.m_vidX = 200;
				vid.m_vidY = 150;
				vid.m_vidScaleX = 2;				// 128 x 32
				vid.m_vidRotation = 90;				// turned upright: 32 x 128
				vid.m_vidRGBAHexa = 0xFF000080;		// red at half alpha
				Assert.False(Frame(game, vid, target));
				Color[] pixels = TestGame.Pixels(target);

				Assert.Equal(new Color(128, 0, 0, 255), pixels[(150 + 55) * 400 + 200]);
				Assert.Equal(new Color(128, 0, 0, 255), pixels[(150 - 55) * 400 + 200 + 12]);
				Assert.Equal(Color.Black, pixels[150 * 400 + 200 + 30]);	// not drawn lying
				Assert.Equal(Color.Black, pixels[(150 + 70) * 400 + 200]);
				Assert.True(vid.m_vidVideoPlayer.PlayPosition > TimeSpan.Zero);

				// additive, first in the frame: added to a blue clear, which stays whole
				vid.Ark_VidSetAdditive(true);
				CLASS_ZSORT.ClearColor = Color.Blue;
				Frame(game, vid, target);
				Assert.Equal(255, TestGame.Pixels(target)[(150 + 55) * 400 + 200].B);
				CLASS_ZSORT.ClearColor = Color.Black;

				vid.Stop();
				Assert.True(vid.IsStopped);
				Assert.Equal(TimeSpan.Zero, vid.m_vidVideoPlayer.PlayPosition);
				vid.Dispose();
			}
		}

		[Fact]
		public void VideoJoinsTheListOfItsShaderType_AndKeepsItsLastFrameOnceStopped()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_ZSORT.Ark_ZSortInit();
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 200, 100);
				RenderTarget2D distortion = new RenderTarget2D(game.GraphicsDevice, 200, 100);
				CLASS_SPR.m_distortionMap = distortion;
				CLASS_VID vid = new CLASS_VID(MakeVideo("clip2", 64, 32, 3000), game.Content, game.m_spriteBatch);
				vid.m_vidX = 100;
				vid.m_vidY = 50;

				// a stopped video that never gave a frame draws nothing
				vid.m_vidShaderType = SHADER_TYPE.DISTORTION;
				Frame(game, vid, target);
				Assert.Equal(0, TestGame.Pixels(distortion)[50 * 200 + 100].A);

				// NONE: light list, drawn last on the back buffer, not into the target
				vid.Play();
				vid.m_vidShaderType = SHADER_TYPE.NONE;
				Assert.True(Frame(game, vid, target));
				Assert.Equal(Color.Black, TestGame.Pixels(target)[50 * 200 + 100]);

				// stopped: the last frame keeps being drawn (here a frame of two halves), flipped
				vid.Stop();
				Texture2D halves = new Texture2D(game.GraphicsDevice, 64, 32);
				Color[] data = new Color[64 * 32];
				for (int i = 0; i < data.Length; i++)
					data[i] = (i % 64) < 32 ? Color.Red : Color.Lime;
				halves.SetData(data);
				vid.m_vidTexture = halves;
				vid.m_vidFlg |= FLG_GPH.FLIPH;
				vid.m_vidShaderType = SHADER_TYPE.DISTORTION;	// distortion list: into the distortion map
				Assert.False(Frame(game, vid, target));
				Color[] pixels = TestGame.Pixels(distortion);
				Assert.Equal(Color.Lime, pixels[50 * 200 + 100 - 20]);
				Assert.Equal(Color.Red, pixels[50 * 200 + 100 + 20]);
				Assert.Equal(Color.Black, TestGame.Pixels(target)[50 * 200 + 100]);

				CLASS_SPR.m_distortionMap = null;
				vid.Dispose();
			}
		}

		[Fact]
		public void SubtitlesFollowThePositionOfThePlayingVideo()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_ZSORT.Ark_ZSortInit();
				CLASS_SPR.m_distortionMap = null;
				ARKLocalization.SetLibraryLanguage(CultureInfo.InvariantCulture);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 400, 300);
				// video 100 x 50 centred on (200, 50): its top-left corner is (150, 25)
				string sub = MakeSubtitles("clip3_sub", new float[][] {
					new float[] { (float)SUBTITLES_TEXTS_ENUM.NONE, 50, 150, 0.0f, 1.5f },	// at (200, 175)
					new float[] { (float)SUBTITLES_TEXTS_ENUM.NONE, 50, 250, 2.0f, 3.5f },	// at (200, 275)
				});
				CLASS_VID vid = new CLASS_VID(MakeVideo("clip3", 100, 50, 4000), sub, game.Content, game.m_spriteBatch);
				vid.m_vidShaderGlobalOn = true;
				vid.m_vidX = 200;
				vid.m_vidY = 50;
				vid.Play();

				Color[] pixels = RunTo(game, vid, target, 0.5);
				Assert.True(Lit(pixels, 400, 150, 160, 250, 190) > 0);
				Assert.Equal(0, Lit(pixels, 400, 150, 260, 250, 290));

				pixels = RunTo(game, vid, target, 2.5);
				Assert.Equal(0, Lit(pixels, 400, 150, 160, 250, 190));
				Assert.True(Lit(pixels, 400, 150, 260, 250, 290) > 0);

				pixels = RunTo(game, vid, target, 10);		// to the end: none after the last
				Assert.True(vid.IsStopped);
				Assert.Equal(0, Lit(pixels, 400, 150, 160, 250, 290));

				vid.m_vidSubtitles.ReInit();
				vid.Play();
				pixels = RunTo(game, vid, target, 0.5);
				Assert.True(Lit(pixels, 400, 150, 160, 250, 190) > 0);
				vid.Dispose();
			}
		}

		[Fact]
		public void SetLibraryLanguageGivesTheCultureToTheTextsAndTheFont()
		{
			try
			{
				CultureInfo ja = new CultureInfo("ja-JP");
				ARKLocalization.SetLibraryLanguage(ja);
				Assert.Same(ja, HY_GameLibrary.TEXTS.LOADING.Culture);
				Assert.Same(ja, HY_GameLibrary.TEXTS.TRC.Culture);
				Assert.Same(ja, HY_GameLibrary.TEXTS.UI.Culture);
				Assert.Same(ja, HY_GameLibrary.TEXTS.SUBTITLES.Culture);
				Assert.Same(ja, CLASS_FNT.m_fntCulture);
				Assert.Equal((int)CLASS_FNT_LCID.LCID_japanese, CLASS_FNT.m_fntCultureLCID);
				// no Japanese texts: the neutral (French) ones are read
				Assert.Equal("----------", SUBTITLES_TEXTS_DICT.m_subtitlesTexts[(int)SUBTITLES_TEXTS_ENUM.NONE]);
				Assert.Equal("[Tu as vu mon sac à dos?] Ils avaient du café instantané dedans(!)", HY_GameLibrary.TEXTS.SUBTITLES.INTRO_10);
				Assert.NotNull(HY_GameLibrary.TEXTS.UI.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false));

				CultureInfo fr = new CultureInfo("fr-FR");
				ARKLocalization.SetLibraryLanguage(fr);
				Assert.Same(fr, HY_GameLibrary.TEXTS.UI.Culture);
				Assert.Equal((int)CLASS_FNT_LCID.LCID_invariant, CLASS_FNT.m_fntCultureLCID);
			}
			finally
			{
				ARKLocalization.SetLibraryLanguage(CultureInfo.InvariantCulture);
			}
		}
	}
}
