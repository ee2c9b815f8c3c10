// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Media.Video and VideoPlayer, which MonoGame
// DesktopGL lacks (its own throw NotImplementedException). It decodes no video: an asset only gives
// a frame size and a duration, the player's position runs with real time from Play to the end, and
// every frame is a blank (white) texture of the video's size. Only the members the library calls.
// Being in this assembly, these types win over MonoGame's ones of the same name (warning CS0436).
//
// Asset: an .xnb whose reader is "Microsoft.Xna.Framework.Media.VideoReader, GameLibrary" and whose
// object is three Int32: width, height, duration in milliseconds.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class Video
	{
		public int Width { get; internal set; }
		public int Height { get; internal set; }
		public TimeSpan Duration { get; internal set; }

		// device on which the player makes the frame
		internal GraphicsDevice m_graphicsDevice;
	}

	public sealed class VideoReader : ContentTypeReader<Video>
	{
		protected override Video Read(ContentReader _input, Video _existingInstance)
		{
			Video video = new Video();
			video.Width = _input.ReadInt32();
			video.Height = _input.ReadInt32();
			video.Duration = TimeSpan.FromMilliseconds(_input.ReadInt32());
			video.m_graphicsDevice = ((IGraphicsDeviceService)_input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
			return video;
		}
	}

	public sealed class VideoPlayer : IDisposable
	{
		private Video m_video;
		private Stopwatch m_clock = new Stopwatch();
		private Texture2D m_frame;

		/// <summary>
		/// Playing from Play until the duration has run out, then Stopped.
		/// </summary>
		public MediaState State
		{
			get
			{
				if (m_video == null || !m_clock.IsRunning || m_clock.Elapsed >= m_video.Duration)
					return MediaState.Stopped;
				return MediaState.Playing;
			}
		}

		/// <summary>
		/// Time since Play, held at the duration once the end is reached; zero after Stop.
		/// </summary>
		public TimeSpan PlayPosition
		{
			get
			{
				if (m_video == null || !m_clock.IsRunning)
					return TimeSpan.Zero;
				return m_clock.Elapsed < m_video.Duration ? m_clock.Elapsed : m_video.Duration;
			}
		}

		public void Play(Video _video)
		{
			if (_video != m_video && m_frame != null)
			{
				m_frame.Dispose();
				m_frame = null;
			}
			m_video = _video;
			m_clock.Restart();
		}

		public void Stop()
		{
			m_clock.Reset();
		}

		/// <summary>
		/// The current frame: a blank white texture of the video's size.
		/// </summary>
		public Texture2D GetTexture()
		{
			if (m_frame == null)
			{
				m_frame = new Texture2D(m_video.m_graphicsDevice, m_video.Width, m_video.Height);
				Color[] pixels = new Color[m_video.Width * m_video.Height];
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = Color.White;
				m_frame.SetData(pixels);
			}
			return m_frame;
		}

		public void Dispose()
		{
			if (m_frame != null)
			{
				m_frame.Dispose();
				m_frame = null;
			}
			m_video = null;
			m_clock.Reset();
		}
	}
}
