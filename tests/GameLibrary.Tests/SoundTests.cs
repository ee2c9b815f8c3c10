using System;
using System.IO;
using System.Reflection;
using System.Text;
using GameLibrary.LowLevel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace GameLibrary.Tests
{
	public class SoundTests
	{
		const string PATH = "SoundTests/";
		static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));
		// HY_Sounds: the cue names of both banks and their spatialized flags (index = list index).
		static readonly (string, bool)[] s_list =
		{
			("SFX_Shot", false), ("SFX_Spat", true), ("SFX_Global", false), ("Music_A", false), ("Music_B", false), ("Music_C", false),
			("SFX_Particules_0_Create", true), ("SFX_Particules_0_Start", false),
		};
		static bool s_written;

		/// <summary>
		/// Writes under the output's Content/SoundTests/ the engine HY_Sounds.xgs, the bank "Sfx" (a
		/// 2 s wave), the bank "Music" (a 6 s wave, plus a streaming bank) and the cue list HY_Sounds.xnb.
		/// </summary>
		static void WriteBanks()
		{
			if (s_written)
				return;
			string dir = Path.Combine(AppContext.BaseDirectory, "Content", "SoundTests");
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, "HY_Sounds.xgs"), XactFiles.Engine());
			File.WriteAllBytes(Path.Combine(dir, "Sfx_WaveBank.xwb"), XactFiles.WaveBank("Sfx", 2f));
			File.WriteAllBytes(Path.Combine(dir, "Sfx_SoundBank.xsb"), XactFiles.SoundBank(new[] { "Sfx" },
				("SFX_Shot", XactFiles.CAT_DEFAULT, XactFiles.CURVE_NONE), ("SFX_Spat", XactFiles.CAT_DEFAULT, XactFiles.CURVE_DISTANCE),
				("SFX_Global", XactFiles.CAT_DEFAULT, XactFiles.CURVE_GLOBAL),
				("SFX_Particules_0_Create", XactFiles.CAT_DEFAULT, XactFiles.CURVE_DISTANCE),
				("SFX_Particules_0_Start", XactFiles.CAT_DEFAULT, XactFiles.CURVE_NONE)));
			File.WriteAllBytes(Path.Combine(dir, "Music_WaveBank.xwb"), XactFiles.WaveBank("Music", 6f));
			File.WriteAllBytes(Path.Combine(dir, "Music_StreamBank.xwb"), XactFiles.WaveBank("MusicStream", 1f));
			File.WriteAllBytes(Path.Combine(dir, "Music_SoundBank.xsb"), XactFiles.SoundBank(new[] { "Music" },
				("Music_A", XactFiles.CAT_MUSIC, XactFiles.CURVE_FADE), ("Music_B", XactFiles.CAT_MUSIC, XactFiles.CURVE_FADE),
				("Music_C", XactFiles.CAT_MUSIC, XactFiles.CURVE_FADE)));
			File.WriteAllBytes(Path.Combine(dir, "HY_Sounds.xnb"), CueList(s_list));
			s_written = true;
		}

		// The .xnb read by SoundsContentReader: a count, then a name and a spatialized flag per cue.
		static byte[] CueList((string, bool)[] _cues)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("XNBd")); w.Write((byte)5); w.Write((byte)0); w.Write(0);
			w.Write7BitEncodedInt(1); w.Write("GameLibrary.LowLevel.SoundsContentReader, GameLibrary"); w.Write(0);
			w.Write7BitEncodedInt(0); w.Write7BitEncodedInt(1);
			w.Write(_cues.Length);
			foreach (var c in _cues)
			{
				w.Write(c.Item1); w.Write(c.Item2);
			}
			ms.Position = 6;
			w.Write((int)ms.Length);
			return ms.ToArray();
		}

		// A particle group of one sprite (the library's QUADNOIR) and one generator that runs forever
		// with one particle at most; big-endian fields, the rest zero.
		static byte[] ParticleFile()
		{
			byte[] file = new byte[32 + 64 + 396];
			Action<int, byte[]> put = (_at, _le) => { Array.Reverse(_le); _le.CopyTo(file, _at); };
			put(8, BitConverter.GetBytes(1));
			put(16, BitConverter.GetBytes(1));
			Encoding.ASCII.GetBytes("QUADNOIR").CopyTo(file, 32);
			int gen = 96;
			put(gen + 4, BitConverter.GetBytes(1));
			put(gen + 56, BitConverter.GetBytes((short)-1));
			put(gen + 70, BitConverter.GetBytes((short)1));
			put(gen + 108, BitConverter.GetBytes(1f));
			put(gen + 240, BitConverter.GetBytes(-1f));
			put(gen + 362, BitConverter.GetBytes((short)-1));
			put(gen + 364, BitConverter.GetBytes((short)-1));
			put(gen + 366, BitConverter.GetBytes((short)-1));
			put(gen + 388, BitConverter.GetBytes(1));
			return file;
		}

		static CLASS_SOUND Load(TestGame _game, string _bank, bool _streaming)
		{
			// MonoGame shuts OpenAL down when a Game is disposed and never opens it again in the
			// same process: open it again for this test's Game.
			typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.OpenALSoundController")
				.GetMethod("EnsureInitialized", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
			WriteBanks();
			return CLASS_SOUND_MANAGER.LoadBank(PATH, _bank, _game.Content, _streaming);
		}

		// Frames at 60 per second: the songs' fades when asked, then the manager updates the engines.
		static void Frames(int _n, bool _songs)
		{
			for (int i = 0; i < _n; i++)
			{
				if (_songs)
					CLASS_SOUND.Ark_SndUpdateSongs(Frame);
				CLASS_SOUND_MANAGER.SoundManager.Update(Frame);
			}
		}

		static object Field(Type _type, object _obj, string _name)
		{
			return _type.GetField(_name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(_obj);
		}

		// What MonoGame plays for a cue: its sound's SoundEffectInstance (volume and pan as sent to OpenAL).
		static SoundEffectInstance Wave(Cue _cue)
		{
			object sound = Field(typeof(Cue), _cue, "_curSound");
			return (SoundEffectInstance)Field(sound.GetType(), sound, "_wave");
		}

		static AudioEngine Engine(CLASS_SOUND _bank)
		{
			return (AudioEngine)Field(typeof(CLASS_SOUND), _bank, "m_audioEngine");
		}

		// The cue of the song slot (m_song1 or m_song2) that holds _name.
		static Cue SongCue(string _name)
		{
			foreach (string slot in new[] { "m_song1", "m_song2" })
			{
				Cue cue = ((SFX)Field(typeof(CLASS_SOUND), null, slot)).Cue;
				if (cue != null && cue.Name == _name)
					return cue;
			}
			return null;
		}

		// Job 1: banks on one engine path share it; DisposeBank disposes it with its last bank.
		[Fact]
		public void Job1_BanksShareAnEngineThatGoesWithTheLastBank()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SOUND_MANAGER.Initialize(game);
				CLASS_SOUND sfx = Load(game, "Sfx", false);
				CLASS_SOUND music = Load(game, "Music", true);
				AudioEngine engine = Engine(sfx);
				Assert.NotNull(engine);
				Assert.Same(engine, Engine(music));
				Assert.Equal(3, music.Ark_SndSoundExists("Music_A"));

				sfx.Dispose();
				Assert.False(engine.IsDisposed);
				SFX song = music.Ark_SndGetSFX("Music_A");
				song.PlayCue();
				Assert.True(song.Cue.IsPlaying);
				song.StopCue(AudioStopOptions.Immediate);

				music.Dispose();
				Assert.True(engine.IsDisposed);
				CLASS_SOUND again = Load(game, "Sfx", false);
				Assert.NotSame(engine, Engine(again));
				again.Dispose();
			}
		}

		// A missing engine file gives a bank whose calls do nothing, even its Dispose beside a live engine.
		[Fact]
		public void Job1_MissingEngineGivesABankThatDoesNothing()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SOUND_MANAGER.Initialize(game);
				CLASS_SOUND live = Load(game, "Sfx", false);
				CLASS_SOUND none = CLASS_SOUND_MANAGER.LoadBank("Nowhere/", "Sfx", game.Content, false);
				SFX sfx = none.Ark_SndGetSFX("SFX_Shot");
				Assert.Null(sfx.Cue);
				sfx.PlayCue();
				none.Ark_SndPlaySound("SFX_Shot");
				none.Ark_SndSetVolumeCategory("Default", 0.5f);
				Assert.Equal(-1, none.Ark_SndSoundExists("SFX_Shot"));
				none.Dispose();
				Assert.False(Engine(live).IsDisposed);
				live.Dispose();
			}
		}

		// Job 2: an SFX's cue plays, pauses, resumes and stops; playing again takes a fresh cue.
		[Fact]
		public void Job2_CuePlaysPausesResumesAndStops()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SOUND_MANAGER.Initialize(game);
				CLASS_SOUND bank = Load(game, "Sfx", false);
				SFX shot = bank.Ark_SndGetSFX("SFX_Shot");
				Assert.True(shot.Cue.IsPrepared);
				shot.PlayCue();
				Assert.True(shot.Cue.IsPlaying);
				shot.PauseCue();
				Assert.True(shot.Cue.IsPaused);
				shot.ResumeCue();
				Assert.False(shot.Cue.IsPaused);
				Assert.True(shot.Cue.IsPlaying);
				shot.StopCue(AudioStopOptions.Immediate);
				Assert.False(shot.Cue.IsPlaying);

				Cue first = shot.Cue;
				shot.PlayCue();
				Assert.NotSame(first, shot.Cue);
				Assert.True(shot.Cue.IsPlaying);
				bank.Dispose();
			}
		}

		// Job 3: placement against the listener, category volume / pause / resume / stop, global variables.
		[Fact]
		public void Job3_PlacementCategoriesAndGlobalVariables()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SOUND_MANAGER.Initialize(game);
				CLASS_SOUND bank = Load(game, "Sfx", false);
				CLASS_SOUND.Ark_SndInit(game, bank);
				CLASS_SOUND.m_playerPosition = new Vector2(300, 200);
				CLASS_SOUND.Ark_SetListenerPosition();
				int idx = bank.Ark_SndSoundExists("SFX_Spat");
				Assert.Equal(1, idx);
				Assert.Equal(-1, bank.Ark_SndSoundExists("SFX_Unknown"));

				// Straight under the listener (z 100), then 100 to its right: farther is quieter, panned right.
				SFX spat = bank.Ark_SndGetSFX("SFX_Spat", idx, new AudioEmitter());
				spat.PlayCue("SFX_Spat", new Vector2(300, 200));
				Assert.Equal(100f, spat.Cue.GetVariable("Distance"), 3);
				float near = Wave(spat.Cue).Volume;
				bank.Ark_SndSpatialize(spat, new Vector2(400, 200));
				Frames(1, false);
				Assert.Equal(141.42f, spat.Cue.GetVariable("Distance"), 1);
				Assert.True(Wave(spat.Cue).Volume < near * 0.7f);
				Assert.True(Wave(spat.Cue).Pan > 0.7f);

				SFX global = bank.Ark_SndGetSFX("SFX_Global");
				global.PlayCue();
				float full = Wave(global.Cue).Volume;
				bank.Ark_SndSetGlobalVariable("GlobalVolume", 50);
				Frames(1, false);
				Assert.True(Wave(global.Cue).Volume < full / 100);

				float before = Wave(spat.Cue).Volume;
				bank.Ark_SndSetVolumeCategory("Default", 0.5f);
				Assert.InRange(Wave(spat.Cue).Volume / before, 0.49f, 0.51f);
				bank.Ark_SndPauseCategory("Default");
				Assert.True(spat.Cue.IsPaused);
				Assert.True(global.Cue.IsPaused);
				bank.Ark_SndResumeCategory("Default");
				Assert.False(spat.Cue.IsPaused);
				Assert.True(spat.Cue.IsPlaying);
				bank.Ark_SndStopCategory("Default");
				Assert.False(spat.Cue.IsPlaying);
				Assert.False(global.Cue.IsPlaying);
				bank.Dispose();
			}
		}

		// Job 4: two songs cross-fade over 60 frames; FadeOutSong lowers the active one, FadeInSong restores it.
		[Fact]
		public void Job4_SongsCrossFadeOver60Frames()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SOUND_MANAGER.Initialize(game);
				CLASS_SOUND music = Load(game, "Music", false);
				CLASS_SOUND.Ark_SndInit(game, music);
				CLASS_SOUND.Ark_SndPlaySong("Music_A");
				Cue a = SongCue("Music_A");
				Assert.Equal(0f, a.GetVariable("FadeCue"));
				Frames(60, true);
				Assert.Equal(100f, a.GetVariable("FadeCue"), 1);
				Assert.Equal("Music_A", CLASS_SOUND.CurrentSong);

				CLASS_SOUND.Ark_SndPlaySong("Music_B");
				Cue b = SongCue("Music_B");
				Assert.Equal("Music_B", CLASS_SOUND.CurrentSong);
				Frames(30, true);
				Assert.Equal(50f, a.GetVariable("FadeCue"), 1);
				Assert.Equal(50f, b.GetVariable("FadeCue"), 1);
				Assert.Equal(Wave(a).Volume, Wave(b).Volume, 4);
				Assert.True(Wave(b).Volume < 0.01f);
				Frames(32, true);
				Assert.True(a.IsPaused);
				Assert.Equal(100f, b.GetVariable("FadeCue"), 1);
				Assert.True(Wave(b).Volume > 0.99f);

				CLASS_SOUND.Ark_SndFadeOutSong(5);
				Frames(60, true);
				Assert.Equal(50f, b.GetVariable("FadeCue"), 1);
				CLASS_SOUND.Ark_SndFadeInSong();
				Frames(60, true);
				Assert.Equal(100f, b.GetVariable("FadeCue"), 1);
				music.Dispose();
			}
		}

		// A song asked for during a fade waits for its end; a paused song resumes instead of restarting.
		[Fact]
		public void Job4_SongAskedDuringAFadeWaitsAndPausedSongResumes()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SOUND_MANAGER.Initialize(game);
				CLASS_SOUND music = Load(game, "Music", false);
				CLASS_SOUND.Ark_SndInit(game, music);
				CLASS_SOUND.Ark_SndPlaySong("Music_C");
				Frames(62, true);
				Cue c = SongCue("Music_C");
				CLASS_SOUND.Ark_SndPlaySong("Music_A");
				Cue a = SongCue("Music_A");
				Frames(10, true);
				CLASS_SOUND.Ark_SndPlaySong("Music_C");
				Frames(45, true);
				Assert.Equal("Music_A", CLASS_SOUND.CurrentSong);
				Frames(10, true);
				Assert.Equal("Music_C", CLASS_SOUND.CurrentSong);
				Assert.Same(c, SongCue("Music_C"));
				Assert.True(c.IsPlaying);
				Assert.False(c.IsPaused);
				Frames(62, true);
				Assert.True(a.IsPaused);
				Assert.Equal(100f, c.GetVariable("FadeCue"), 1);
				music.Dispose();
			}
		}

		// Job 5: a generator of a group loaded with a bank plays its SFX_Particules_0_* cues when it
		// starts, the spatialized one placed at the generator.
		[Fact]
		public void Job5_GeneratorPlaysItsParticleSounds()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_SOUND_MANAGER.Initialize(game);
				CLASS_SOUND bank = Load(game, "Sfx", false);
				CLASS_SOUND.Ark_SndInit(game, bank);
				CLASS_SOUND.m_playerPosition = new Vector2(640, 360);
				CLASS_SOUND.Ark_SetListenerPosition();
				CLASS_TOOLS.Ark_ToolsRandomInit();
				CLASS_PARTICULE.Ark_PartInit(4);
				File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "SoundTests_Part.bin"), ParticleFile());
				CLASS_PARTICULE group = new CLASS_PARTICULE("", "SoundTests_Part.bin", game.Content, game.m_spriteBatch, bank);
				try
				{
					CLASS_GEN gen = group.Ark_PartStartGenerator(0, 740, 360);
					CLASS_PARTICULE.Ark_PartProcessGeneratorAllGroups();
					Assert.True(gen.m_genSoundCreate.Cue.IsPlaying);
					Assert.Equal(141.42f, gen.m_genSoundCreate.Cue.GetVariable("Distance"), 1);
					Assert.True(gen.m_genSoundActive.Cue.IsPlaying);
				}
				finally
				{
					CLASS_PARTICULE.ClearAll();
					CLASS_PARTICULE.m_partGroups.Remove(group);
					bank.Dispose();
				}
			}
		}
	}

	/// <summary>
	/// Writes the smallest XACT files MonoGame reads: an engine (.xgs) with three categories, four
	/// variables and three volume curves, a wave bank (.xwb) of one PCM wave, and a sound bank (.xsb)
	/// of simple cues, each a sound on that wave with a category and a curve.
	/// </summary>
	static class XactFiles
	{
		public const int CAT_DEFAULT = 1, CAT_MUSIC = 2;
		public const int CURVE_NONE = -1, CURVE_FADE = 0, CURVE_DISTANCE = 1, CURVE_GLOBAL = 2;
		static readonly string[] s_categories = { "Global", "Default", "Music" };
		// name, flags (1 public, 4 cue), initial, min, max
		static readonly (string, byte, float, float, float)[] s_variables =
		{
			("Distance", 5, 0, 0, 100000), ("OrientationAngle", 5, 0, 0, 180), ("FadeCue", 5, 0, 0, 100), ("GlobalVolume", 1, 100, 0, 100),
		};
		// variable, then points (position, hundredths of dB)
		static readonly (int, float[])[] s_curves =
		{
			(2, new float[] { 0, -9600, 100, 0 }), (0, new float[] { 0, 0, 1000, -9600 }), (3, new float[] { 0, -9600, 100, 0 }),
		};
		static uint[] s_curveOffsets = new uint[s_curves.Length];

		public static byte[] Engine()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("XGSF"));
			w.Write((ushort)45); w.Write((ushort)42); w.Write((ushort)0); w.Write(0); w.Write(0); w.Write((byte)1);
			w.Write((ushort)s_categories.Length); w.Write((ushort)s_variables.Length); w.Write((ushort)0); w.Write((ushort)0);
			w.Write((ushort)s_curves.Length); w.Write((ushort)0); w.Write((ushort)0);
			long table = ms.Position;
			w.Write(new byte[11 * 4]);
			uint[] offsets = new uint[11];
			offsets[0] = (uint)ms.Position;
			foreach (string c in s_categories)
			{
				// max instances 255, no fades, no parent, volume byte 180 (0 dB), public
				w.Write((byte)255); w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)0); w.Write((ushort)0xFFFF); w.Write((byte)180); w.Write((byte)2);
			}
			offsets[6] = (uint)ms.Position;
			foreach (string c in s_categories)
			{
				w.Write(Encoding.ASCII.GetBytes(c + "\0"));
			}
			offsets[1] = (uint)ms.Position;
			foreach (var v in s_variables)
			{
				w.Write(v.Item2); w.Write(v.Item3); w.Write(v.Item4); w.Write(v.Item5);
			}
			offsets[7] = (uint)ms.Position;
			foreach (var v in s_variables)
			{
				w.Write(Encoding.ASCII.GetBytes(v.Item1 + "\0"));
			}
			offsets[8] = (uint)ms.Position;
			for (int i = 0; i < s_curves.Length; i++)
			{
				s_curveOffsets[i] = (uint)ms.Position;
				float[] p = s_curves[i].Item2;
				w.Write((ushort)s_curves[i].Item1); w.Write((byte)(p.Length / 2)); w.Write((ushort)0);
				for (int j = 0; j < p.Length; j += 2)
				{
					w.Write(p[j]); w.Write(p[j + 1]); w.Write((byte)0);
				}
			}
			ms.Position = table;
			foreach (uint o in offsets)
			{
				w.Write(o);
			}
			return ms.ToArray();
		}

		/// <summary>
		/// A wave bank named _name holding one 16-bit mono PCM wave of _seconds at 8 kHz.
		/// </summary>
		public static byte[] WaveBank(string _name, float _seconds)
		{
			const int RATE = 8000;
			byte[] wave = new byte[(int)(RATE * _seconds) * 2];
			for (int i = 0; i < wave.Length / 2; i++)
			{
				short s = (short)(8000 * Math.Sin(i * 0.2));
				wave[2 * i] = (byte)s; wave[2 * i + 1] = (byte)(s >> 8);
			}
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			// "WBND", version 46, header version 44, five segments: bank data, entries, seek tables, names, waves
			w.Write(Encoding.ASCII.GetBytes("WBND")); w.Write(46); w.Write(44);
			int[] seg = { 52, 96, 148, 24, 172, 0, 172, 0, 172, wave.Length };
			foreach (int s in seg)
			{
				w.Write(s);
			}
			w.Write(0); w.Write(1);
			byte[] name = new byte[64];
			Encoding.ASCII.GetBytes(_name).CopyTo(name, 0);
			w.Write(name); w.Write(24); w.Write(0); w.Write(4); w.Write(new byte[12]);
			// entry: flags/duration, format (PCM, 1 channel, rate, block align 2), offset, length, loop
			w.Write(0); w.Write((1 << 2) | (RATE << 5) | (2 << 23)); w.Write(0); w.Write(wave.Length); w.Write(0); w.Write(0);
			w.Write(wave);
			return ms.ToArray();
		}

		/// <summary>
		/// A sound bank on the wave banks named _waveBanks; each cue is (name, category, curve), a
		/// sound playing wave 0 of wave bank 0.
		/// </summary>
		public static byte[] SoundBank(string[] _waveBanks, params (string, int, int)[] _cues)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			byte[] names = Encoding.ASCII.GetBytes(string.Join("\0", Array.ConvertAll(_cues, c => c.Item1)) + "\0");
			w.Write(Encoding.ASCII.GetBytes("SDBK"));
			w.Write((ushort)46); w.Write((ushort)43); w.Write((ushort)0); w.Write(0); w.Write(0); w.Write((byte)1);
			w.Write((ushort)_cues.Length); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)_cues.Length);
			w.Write((byte)_waveBanks.Length); w.Write((ushort)_cues.Length); w.Write((ushort)names.Length); w.Write((ushort)0);
			long table = ms.Position;
			w.Write(new byte[10 * 4]);
			uint[] offsets = new uint[10];
			offsets[6] = (uint)ms.Position;
			foreach (string b in _waveBanks)
			{
				byte[] name = new byte[64];
				Encoding.ASCII.GetBytes(b).CopyTo(name, 0);
				w.Write(name);
			}
			offsets[2] = (uint)ms.Position;
			w.Write(names);
			offsets[0] = (uint)ms.Position;
			long sounds = ms.Position + 5 * _cues.Length;
			foreach (var c in _cues)
			{
				w.Write((byte)0); w.Write((uint)sounds);
				sounds += (c.Item3 == CURVE_NONE) ? 12 : 19;
			}
			foreach (var c in _cues)
			{
				// simple sound: flags (2 = has curves), category, volume 0 dB, pitch, priority, size, track 0 of bank 0
				w.Write((byte)(c.Item3 == CURVE_NONE ? 0 : 2)); w.Write((ushort)c.Item2); w.Write((byte)180); w.Write((short)0);
				w.Write((byte)0); w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)0);
				if (c.Item3 != CURVE_NONE)
				{
					w.Write((ushort)7); w.Write((byte)1); w.Write(s_curveOffsets[c.Item3]);
				}
			}
			ms.Position = table;
			foreach (uint o in offsets)
			{
				w.Write(o);
			}
			return ms.ToArray();
		}
	}
}
