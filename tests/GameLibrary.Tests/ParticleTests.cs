using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GameLibrary.LowLevel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using static GameLibrary.Tests.SpriteTests;

namespace GameLibrary.Tests
{
	/// <summary>
	/// CLASS_PARTICULE / CLASS_GEN / CLASS_BOUL on a particle file and a sprite big file written here.
	/// </summary>
	public class ParticleTests
	{
		const string PATH = "ParticleTests/";
		// sprite "spark": 4 frames of 8x8, red, green, blue, white
		static readonly uint[] FRAMES = { 0xFFFF0000, 0xFF00FF00, 0xFF0000FF, 0xFFFFFFFF };

		#region builders
		/// <summary>
		/// Content/ParticleTests/spark.xnb: a big file (graphics.md §5) holding one sprite of solid
		/// 8x8 frames.
		/// </summary>
		static void WriteSprite()
		{
			uint[][] frames = new uint[FRAMES.Length][];
			for (int f = 0; f < FRAMES.Length; f++)
			{
				frames[f] = new uint[64];
				Array.Fill(frames[f], FRAMES[f]);
			}
			WriteBigFile(Path.Combine(AppContext.BaseDirectory, "Content", "ParticleTests"), "spark", ("spark", SpriteBlob(frames, 0, -1, 0, 0)));
		}

		static string WriteContent(string _root, string _file, byte[] _bytes)
		{
			string dir = Path.Combine(_root, "Content", "ParticleTests");
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, _file), _bytes);
			return dir;
		}

		/// <summary>
		/// One 396-byte generator record (particles.md §5), big-endian.
		/// </summary>
		class Gen
		{
			public const int X = 16, Y = 20, ANG_START = 28, ANG_STOP = 32, ANG_INC = 36, IT_NB = 48, FREQ = 50,
				TIME_ACTIF = 56, TIME_PAUSE = 58, NB_MAX = 70, ZFAR = 76, RADIUS = 84, FLG = 88, FLG2 = 92,
				GLOB_SPEED = 108, LIM_LEFT = 128, LIM_RIGHT = 132, LIM_UP = 136, LIM_DOWN = 140,
				GRAV_X = 144, GRAV_Y = 148, GRAV_FORCE = 156, LIFE = 166, ROT_AXE = 172, SPEED_MIN = 180, SPEED_MAX = 184,
				SPEED_INC = 188, SCALE_XMIN = 192, SCALE_YMIN = 196, SCALE_XMAX = 200, SCALE_YMAX = 204,
				SCALE_IN = 208, SCALE_OUT = 212, ALPHA_MIN = 216, ALPHA_MAX = 220, FADE_IN = 224, FADE_OUT = 228,
				FRM_START = 232, FRM_STOP = 234, FRM_LOOP = 236, FRM_CUR = 238, ANM_SPEED = 240,
				REC_INTER_FREQ = 334, REC_INTER_NB = 336, REC_START_MASK = 356, REC_END_MASK = 358,
				REC_INTER_MASK = 360, REC_START = 362, REC_END = 364, REC_INTER = 366, REBOND = 380, TYPE = 388;

			public readonly byte[] m_rec = new byte[396];

			public Gen F(int _o, float _v) { byte[] b = BitConverter.GetBytes(_v); Array.Reverse(b); b.CopyTo(m_rec, _o); return this; }
			public Gen S(int _o, int _v) { BE16(m_rec, _o, _v); return this; }
			public Gen U(int _o, uint _v) { BE32(m_rec, _o, _v); return this; }

			/// <summary>
			/// Sprite 1, one boulette every 10 frames at 640,360, speed 2 at angle 0, life 100, no
			/// animation, no child.
			/// </summary>
			public Gen()
			{
				U(4, 1).F(X, 640).F(Y, 360).S(IT_NB, 1).S(FREQ, 10).S(TIME_ACTIF, -1).S(TIME_PAUSE, -1);
				S(NB_MAX, 20).F(ZFAR, 10).F(RADIUS, 4).F(GLOB_SPEED, 1);
				F(LIM_RIGHT, 1280).F(LIM_DOWN, 720).S(LIFE, 100).F(SPEED_MIN, 2).F(SPEED_MAX, 2);
				F(SCALE_XMIN, 1).F(SCALE_YMIN, 1).F(SCALE_XMAX, 1).F(SCALE_YMAX, 1).F(ALPHA_MIN, 1).F(ALPHA_MAX, 1);
				S(FRM_STOP, -1).F(ANM_SPEED, -1).S(REC_START, -1).S(REC_END, -1).S(REC_INTER, -1);
				F(REBOND, 1).U(TYPE, 1);
			}
		}

		/// <summary>
		/// Header, the sprite name "spark.wiispr", the generators.
		/// </summary>
		static byte[] PartFile(params Gen[] _gens)
		{
			byte[] file = new byte[32 + 64 + _gens.Length * 396];
			BE32(file, 8, (uint)_gens.Length);
			BE32(file, 16, 1);
			Encoding.UTF8.GetBytes("spark.wiispr").CopyTo(file, 32);
			for (int i = 0; i < _gens.Length; i++)
				_gens[i].m_rec.CopyTo(file, 96 + i * 396);
			return file;
		}

		/// <summary>
		/// What a game sets up before particles, then a group loaded from the title container.
		/// </summary>
		static CLASS_PARTICULE Load(TestGame _game, params Gen[] _gens)
		{
			CLASS_TOOLS.Ark_ToolsRandomInit();
			CLASS_GPH.m_gphSpriteBatch = _game.m_spriteBatch;
			PC_GFX_PARAMS.m_matrixFull = Matrix.Identity;
			CLASS_ZSORT.Ark_ZSortInit();
			CLASS_PARTICULE.m_partGroups.Clear();
			CLASS_PARTICULE.Ark_PartInit(32);
			WriteSprite();
			WriteContent(AppContext.BaseDirectory, "parts.bin", PartFile(_gens));
			return new CLASS_PARTICULE(PATH, "parts.bin", _game.Content, _game.m_spriteBatch, null);
		}

		static void Frames(int _n)
		{
			for (int i = 0; i < _n; i++)
			{
				CLASS_PARTICULE.Ark_PartProcessGeneratorAllGroups();
				CLASS_PARTICULE.Ark_PartProcessBouletteAllGroups();
			}
		}

		static CLASS_GPH Boul(CLASS_PARTICULE _part, int _gen, int _idx)
		{
			return _part.m_partGenerator[_gen].m_genBoul[_idx].m_boulGph;
		}

		/// <summary>
		/// A callback that records the events and answers _ret.
		/// </summary>
		static CLASS_GEN.TYPE_GEN_CALLBACK Recorder(List<EVENT_CB_GEN> _events, short _ret)
		{
			return (g, b, ig, ib, e, p) => { _events.Add(e); return _ret; };
		}
		#endregion

		[Fact]
		public void LoadsGroupFromTitleAndStorageContainer()
		{
			using (TestGame game = TestGame.Begin())
			{
				int maxGen = CLASS_PARTICULE.m_MaxGenerator, maxBoul = CLASS_PARTICULE.m_MaxBoulette;
				CLASS_PARTICULE part = Load(game, new Gen(),
					new Gen().F(Gen.X, 100).S(Gen.FREQ, 7).S(Gen.NB_MAX, 500).U(Gen.FLG, 0xFFFFFFFF).U(Gen.TYPE, 4));

				Assert.Same(part, CLASS_PARTICULE.m_partGroups[0]);
				Assert.Equal(2, part.m_partGeneratorNb);
				CLASS_GEN g1 = part.m_partGenerator[1];
				Assert.Equal(100f, g1.m_genCoordX);
				Assert.Equal(7, g1.m_genFreq);
				Assert.Equal((uint)PARTICULE_TYPE.ATTRAC, g1.m_genType);
				Assert.Equal((FLG_GEN)0x07FFFFFF, g1.m_genFlg);		// file flags keep 27 bits
				Assert.Equal(200, g1.m_genBoul.Length);				// 500 capped
				Assert.Equal(20, part.m_partGenerator[0].m_genBoul.Length);
				Assert.Equal(maxGen + 2, CLASS_PARTICULE.m_MaxGenerator);
				Assert.Equal(maxBoul + 220, CLASS_PARTICULE.m_MaxBoulette);
				// each boulette owns a copy of the sprite
				CLASS_SPR spr = (CLASS_SPR)Boul(part, 1, 199);
				Assert.Equal("ParticleTests/spark", spr.m_sprName);
				Assert.Equal(4, spr.m_gphFrmNb);
				Assert.NotSame(spr, Boul(part, 1, 198));

				// the same file from a storage container
				string root = Path.Combine(Path.GetTempPath(), "particle_storage");
				WriteContent(root, "parts2.bin", PartFile(new Gen().F(Gen.Y, 50)));
				CLASS_PARTICULE part2 = new CLASS_PARTICULE(PATH, "parts2.bin", game.Content, game.m_spriteBatch, null, new StorageContainer(root));
				Assert.Equal(2, CLASS_PARTICULE.m_partGroups.Count);
				Assert.Equal(50f, part2.m_partGenerator[0].m_genCoordY);

				CLASS_PARTICULE.Ark_PartInit(4);
				Assert.Equal(0, CLASS_PARTICULE.m_partGeneratorCloneNb);
				Assert.Equal(1f, CLASS_PARTICULE.m_partScaleX);
				Assert.Equal(0f, CLASS_PARTICULE.m_partScrollX);
			}
		}

		[Fact]
		public void StartedGeneratorShootsOnItsFrequencyAndSweep()
		{
			using (TestGame game = TestGame.Begin())
			{
				// one shot every 10 frames, the angle steps by 90 from 0 and wraps past 180
				CLASS_PARTICULE part = Load(game, new Gen().F(Gen.ANG_STOP, 180).F(Gen.ANG_INC, 90), new Gen());
				Assert.Null(part.Ark_PartStartGenerator(2));

				CLASS_GEN gen = part.Ark_PartStartGenerator(0, 100, 200);
				Assert.Equal(FLG_GEN.ACTIVE | FLG_GEN.SEQSENS | FLG_GEN.FIRSTUSE, gen.m_genFlg);
				Assert.Same(part.m_partGenerator[0], gen.m_genRef);

				Frames(1);			// first shot at 90 (up), moved once by speed 2
				Assert.Equal(1, part.m_partGenerator[0].m_genBoulCount);
				Assert.Equal(new Vector2(100, 198), Pos(Boul(part, 0, 0)));

				gen.Ark_GenSetCoordXY(300, 300);
				Frames(10);			// second shot at 180 (left), from the new place
				Assert.Equal(2, part.m_partGenerator[0].m_genBoulCount);
				Assert.Equal(new Vector2(100, 178), Pos(Boul(part, 0, 0)));
				Assert.Equal(new Vector2(298, 300), Pos(Boul(part, 0, 1)));

				Frames(10);			// third shot wrapped to 0 (right)
				Assert.Equal(new Vector2(302, 300), Pos(Boul(part, 0, 2)));

				// by copy: a second emitter of template 1, run ahead 3 frames
				CLASS_GEN gen2 = part.Ark_PartStartGenerator(part.m_partGenerator[1]);
				Assert.NotSame(gen, gen2);
				gen2.Ark_GenPreProcess(3);
				Assert.Equal(new Vector2(646, 360), Pos(Boul(part, 1, 0)));

				// a full pool gives no emitter, at a place as well
				CLASS_PARTICULE.Ark_PartInit(1);
				part.Ark_PartStartGenerator(0);
				Assert.Null(part.Ark_PartStartGenerator(1, 10, 10));
			}
		}

		[Fact]
		public void TimedGeneratorAlternatesActiveAndPausePhases()
		{
			using (TestGame game = TestGame.Begin())
			{
				// active 5 frames (from its first shot), pause 10, a shot every 2 frames; the
				// second one has no pause: it dies when its time runs out
				CLASS_PARTICULE part = Load(game, new Gen().S(Gen.FREQ, 2).S(Gen.TIME_ACTIF, 5).S(Gen.TIME_PAUSE, 10),
					new Gen().S(Gen.TIME_ACTIF, 3).S(Gen.LIFE, 2));
				List<string> events = new List<string>();
				int frame = 0;
				CLASS_GEN gen = part.Ark_PartStartGenerator(0);
				gen.m_genCallback = (g, b, ig, ib, e, p) => { if (b == null) events.Add(frame + ":" + e); return 0; };
				CLASS_GEN mortal = part.Ark_PartStartGenerator(1);
				for (frame = 1; frame <= 22; frame++)
					Frames(1);

				Assert.Equal(new[] { "1:GENSTART", "1:GENCREATE_BOUL", "2:GENACTIVE", "3:GENCREATE_BOUL", "5:GENCREATE_BOUL",
					"16:GENREACTIVE", "17:GENACTIVE", "17:GENCREATE_BOUL", "19:GENCREATE_BOUL", "21:GENCREATE_BOUL" }, events);
				Assert.Equal((FLG_GEN)0, mortal.m_genFlg & (FLG_GEN.ACTIVE | FLG_GEN.TOKILL));
			}
		}

		[Fact]
		public void BouletteFollowsGravitySpeedScaleAlphaAndAnimation()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_PARTICULE part = Load(game,
					new Gen().F(Gen.SPEED_MIN, 1).F(Gen.SPEED_MAX, 1).F(Gen.GRAV_Y, 0.5f).F(Gen.GRAV_FORCE, 1),
					new Gen().F(Gen.SPEED_MIN, 1).F(Gen.SPEED_MAX, 3).F(Gen.SPEED_INC, 0.5f),
					new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).S(Gen.LIFE, 20)
						.F(Gen.SCALE_XMAX, 2).F(Gen.SCALE_YMAX, 2).F(Gen.SCALE_IN, 0.25f).F(Gen.SCALE_OUT, 0.25f)
						.F(Gen.ALPHA_MIN, 0).F(Gen.FADE_IN, 0.25f).F(Gen.FADE_OUT, 0.25f),
					new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).F(Gen.ANM_SPEED, 1).S(Gen.FRM_LOOP, 1),
					new Gen().U(Gen.FLG, FLG_BOUL.GENMASK).F(Gen.ROT_AXE, 90));
				for (int i = 0; i < 5; i++)
					part.Ark_PartStartGenerator(i, 0, 0);
				List<short> frames = new List<short>();
				for (int i = 0; i < 8; i++)
				{
					Frames(1);
					frames.Add(Boul(part, 3, 0).m_gphFrmCur);
					if (i == 1)		// orbit: radius 2 then 4, angle 0 then 90
						Assert.Equal(new Vector2(0, -4), Pos(Boul(part, 4, 0)));
					if (i == 2)
					{
						Assert.Equal(2f, Boul(part, 2, 0).m_gphScaleX);		// 1.25 at birth, +0.25 a frame
						Assert.Equal(255, Boul(part, 2, 0).m_gphRGBA.A);	// 0.25 at birth, +0.25 a frame
					}
				}
				// gravity bends the vector: y = 0.5 * (1+2+...+8)
				Assert.Equal(new Vector2(8, 18), Pos(Boul(part, 0, 0)));
				// speed 1, 1.5, ... up to 3
				Assert.Equal(new Vector2(1 + 1.5f + 2 + 2.5f + 3 + 3 + 3 + 3, 0), Pos(Boul(part, 1, 0)));
				Assert.Equal(3f, Boul(part, 1, 0).m_gphSpeed);
				// a frame every 2, wrapping to the loop frame after the last one
				Assert.Equal(new short[] { 0, 1, 1, 2, 2, 3, 3, 1 }, frames.ToArray());

				Frames(10);		// life 2 left: fading out and shrinking
				Assert.Equal(1.5f, Boul(part, 2, 0).m_gphScaleX);
				Assert.Equal(63, Boul(part, 2, 0).m_gphRGBA.A);
				Frames(2);
				Assert.True(part.m_partGenerator[2].m_genBoul[0].Ark_BoulIsFree());
			}
		}

		[Fact]
		public void BouletteHomesReboundsAndDiesOnTimeOrZone()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_PARTICULE part = Load(game,
					new Gen().U(Gen.FLG, FLG_BOUL.HOM_STRICT),
					new Gen().U(Gen.FLG, FLG_BOUL.HOM_SOFT | FLG_BOUL.IMPACTFOLLOWER),
					new Gen().U(Gen.FLG, (uint)FLG_GEN.HOMI_T),
					new Gen().U(Gen.FLG, FLG_BOUL.REBOUND).U(Gen.FLG2, FLG_BOUL.SCREENCOL).F(Gen.ANG_START, 180).F(Gen.SPEED_MIN, 4),
					new Gen().U(Gen.FLG2, FLG_BOUL.SCREENCOL).F(Gen.ANG_START, 180).F(Gen.SPEED_MIN, 4),
					new Gen().S(Gen.LIFE, 3),
					new Gen().U(Gen.FLG, FLG_BOUL.REBOUND).U(Gen.FLG2, FLG_BOUL.SCREENCOL | FLG_BOUL.SCREENCOL_RELOSC).F(Gen.ANG_START, 180).F(Gen.SPEED_MIN, 4));
				CLASS_SPR target = new CLASS_SPR(PATH + "spark", game.Content, game.m_spriteBatch);
				target.m_gphX = 660;
				target.m_gphY = 360;
				List<EVENT_CB_GEN> events = new List<EVENT_CB_GEN>();
				for (int i = 0; i < 6; i++)
				{
					CLASS_GEN gen = part.Ark_PartStartGenerator(i, i == 3 || i == 4 ? 5 : 640, 360);
					gen.m_genGphTarget = i < 3 ? target : null;
					gen.m_genCallback = Recorder(events, 0);
				}

				Frames(1);
				Assert.Equal(new Vector2(660, 360), Pos(Boul(part, 0, 0)));		// stuck on the target
				Assert.Equal(new Vector2(642, 360), Pos(Boul(part, 2, 0)));		// aimed at it when shot
				Frames(1);
				Assert.Equal(1, events.FindAll(e => e == EVENT_CB_GEN.REBOUND).Count);
				Assert.Equal(new Vector2(2, 360), Pos(Boul(part, 3, 0)));		// back inside, heading right
				Assert.Equal(1, events.FindAll(e => e == EVENT_CB_GEN.DEAD_ZONE).Count);
				Assert.True(part.m_partGenerator[4].m_genBoul[0].Ark_BoulIsFree());
				Frames(1);
				Assert.Equal(new Vector2(6, 360), Pos(Boul(part, 3, 0)));
				Assert.Equal(1, events.FindAll(e => e == EVENT_CB_GEN.DEAD_TIME).Count);
				Assert.True(part.m_partGenerator[5].m_genBoul[0].Ark_BoulIsFree());

				// the soft homing one reaches the target and dies on it
				Frames(6);
				Assert.Equal(1, events.FindAll(e => e == EVENT_CB_GEN.BOULCOL_TARGET).Count);
				Assert.True(part.m_partGenerator[1].m_genBoul[0].Ark_BoulIsFree());

				// limits that follow the scroll turn it back at the scrolled edge
				CLASS_PARTICULE.m_partScrollX = 500;
				part.Ark_PartStartGenerator(6, 505, 360);
				Frames(2);
				CLASS_PARTICULE.m_partScrollX = 0;
				Assert.Equal(new Vector2(502, 360), Pos(Boul(part, 6, 0)));
			}
		}

		[Fact]
		public void BouletteStartsChildGeneratorsAtStartIntervalAndEnd()
		{
			using (TestGame game = TestGame.Begin())
			{
				// mask 3: start a new emitter at the boulette's place
				Gen child = new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).S(Gen.FREQ, 100);
				CLASS_PARTICULE part = Load(game,
					new Gen().S(Gen.FREQ, 100).S(Gen.LIFE, 12)
						.S(Gen.REC_START, 1).S(Gen.REC_START_MASK, 3).S(Gen.REC_END, 2).S(Gen.REC_END_MASK, 3)
						.S(Gen.REC_INTER, 3).S(Gen.REC_INTER_MASK, 3).S(Gen.REC_INTER_NB, 2).S(Gen.REC_INTER_FREQ, 5),
					child, child, child,
					new Gen().S(Gen.LIFE, 2).S(Gen.REC_END, 9).S(Gen.REC_END_MASK, 3));	// past the file: no child
				Assert.Same(part.m_partGenerator[2], part.m_partGenerator[0].m_genRecEnd);
				Assert.Null(part.m_partGenerator[4].m_genRecEnd);
				part.Ark_PartStartGenerator(0);
				part.Ark_PartStartGenerator(4);

				Frames(13);
				Assert.Equal(new Vector2(640, 360), Pos(Boul(part, 1, 0)));		// at its birth
				Assert.Equal(new Vector2(642, 360), Pos(Boul(part, 3, 0)));		// frames 1 and 6 of its life
				Assert.Equal(new Vector2(652, 360), Pos(Boul(part, 3, 1)));
				Assert.Equal(2, part.m_partGenerator[3].m_genBoulCount);
				Assert.Equal(new Vector2(664, 360), Pos(Boul(part, 2, 0)));		// at its death
				Assert.True(part.m_partGenerator[4].m_genBoul[0].Ark_BoulIsFree());

				// the first generator as the interval child
				part = Load(game, child, new Gen().S(Gen.FREQ, 100).S(Gen.LIFE, 12)
					.S(Gen.REC_INTER, 0).S(Gen.REC_INTER_MASK, 3).S(Gen.REC_INTER_NB, 2).S(Gen.REC_INTER_FREQ, 5));
				part.Ark_PartStartGenerator(1);
				Frames(13);
				Assert.Equal(new Vector2(652, 360), Pos(Boul(part, 0, 1)));
			}
		}

		[Fact]
		public void DisplayQueuesLiveBoulettesForTheZSort()
		{
			using (TestGame game = TestGame.Begin())
			{
				// still boulettes on frame 2 (blue); the second generator is INVISIBLE
				CLASS_PARTICULE part = Load(game,
					new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).S(Gen.FRM_CUR, 2),
					new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).U(Gen.FLG, (uint)FLG_GEN.INVISIBLE));
				part.Ark_PartStartGenerator(0, 20, 32);
				part.Ark_PartStartGenerator(1, 44, 32);
				Frames(1);

				// boulettes without shader go to the z-sort's light list, drawn on the back buffer
				CLASS_PARTICULE.ArkPartDisplayAllGroups();
				Assert.Equal(1, CLASS_ZSORT.m_zSortGph2IdxCur);
				Color[] px = Display(game);
				Assert.Equal(Color.Blue, px[32 * 1280 + 20]);
				Assert.Equal(Color.Black, px[32 * 1280 + 44]);
				Assert.Equal(Color.Black, px[32 * 1280 + 26]);		// 8 pixels wide around 20

				// the shader-global pass shows only SHADERGLOBAL generators
				part.m_partDisplayShaderGlobal = true;
				CLASS_PARTICULE.ArkPartDisplayAllGroups();
				Assert.Equal(Color.Black, Display(game)[32 * 1280 + 20]);
			}
		}

		[Fact]
		public void CollisionQueriesCallBackAndKillUnlessMinusOne()
		{
			using (TestGame game = TestGame.Begin())
			{
				// still boulettes: GFX (radius 8) at 100,100, ATTRAC at 106,100, WIND at 300,300
				CLASS_PARTICULE part = Load(game, new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).F(Gen.RADIUS, 8),
					new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).U(Gen.TYPE, 4),
					new Gen().F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).U(Gen.TYPE, 16));
				part.Ark_PartStartGenerator(0, 100, 100);
				CLASS_GEN attrac = part.Ark_PartStartGenerator(1, 106, 100);
				part.Ark_PartStartGenerator(2, 300, 300);
				Frames(1);
				CLASS_BOUL gfx = part.m_partGenerator[0].m_genBoul[0], wind = part.m_partGenerator[2].m_genBoul[0];
				List<EVENT_CB_GEN> events = new List<EVENT_CB_GEN>();
				int param = 0;
				CLASS_GEN.TYPE_GEN_CALLBACK keep = (g, b, ig, ib, e, p) => { events.Add(e); param = p; return -1; };

				// point in circle: called, kept alive by -1; the type mask filters generators
				CLASS_PARTICULE.Ark_PartColGenPointToCircleAllGroups(keep, new Circle(new Vector2(95, 100), 6), 1, 7);
				Assert.Equal(new[] { EVENT_CB_GEN.COLLIDE }, events);
				Assert.Equal(7, param);
				CLASS_PARTICULE.Ark_PartColGenPointToCircleAllGroups(keep, new Circle(new Vector2(95, 100), 6), 4, 0);
				part.Ark_PartColGenPointToRect(keep, new Rectangle(0, 0, 99, 99), 1, 0);		// point outside
				part.Ark_PartColGenRadToCircle(keep, new Circle(new Vector2(85, 100), 8), 1, 0);	// radius 8 + 8
				Assert.Equal(2, events.Count);
				Assert.True(gfx.m_boulLife > 1);

				// circle against rectangle: the last result that is not -1 comes back, the boulette dies
				Assert.Equal(-1, CLASS_PARTICULE.Ark_PartColGenRadToRectAllGroups(keep, new Rectangle(280, 280, 15, 15), 16, 0));
				Assert.Equal(5, CLASS_PARTICULE.Ark_PartColGenRadToRectAllGroups((g, b, ig, ib, e, p) => 5, new Rectangle(280, 280, 18, 18), 16, 0));
				Assert.Equal(1f, wind.m_boulLife);

				// generator against generator: GFX points in the ATTRAC boulettes' circles
				part.Ark_PartColGenPointToGenCircle((g, b, ig, ib, e, p) => 2, attrac, 1, 0);
				Assert.Equal(1f, gfx.m_boulLife);
				Frames(1);
				Assert.True(gfx.Ark_BoulIsFree());
				Assert.True(wind.Ark_BoulIsFree());
			}
		}

		[Fact]
		public void GeneratorsHoldByCategoryStopDieAndListByType()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_PARTICULE part = Load(game, new Gen(), new Gen().U(Gen.TYPE, 4));
				Assert.Equal(new[] { part.m_partGenerator[1] }, part.Ark_PartGetGenListByType(4));
				Assert.Equal(2, part.Ark_PartGetGenListByType(5).Count);

				List<EVENT_CB_GEN> events = new List<EVENT_CB_GEN>();
				CLASS_GEN gen = part.Ark_PartStartGenerator(0, 100, 100);
				gen.m_genCallback = Recorder(events, 0);
				Frames(1);
				CLASS_BOUL boul = part.m_partGenerator[0].m_genBoul[0];

				// the generator's category holds both its shots and its boulettes
				int cat = (int)gen.m_genHoldCategory;
				part.m_partHoldGen[cat] = part.m_partHoldBoul[cat] = true;
				Frames(20);
				Assert.Equal(102f, boul.m_boulGph.m_gphX);
				Assert.True(part.m_partGenerator[0].m_genBoul[1].Ark_BoulIsFree());
				Assert.Equal(1, events.FindAll(e => e == EVENT_CB_GEN.GENHOLD).Count);
				part.m_partHoldGen[cat] = part.m_partHoldBoul[cat] = false;
				Frames(10);
				Assert.Equal(122f, boul.m_boulGph.m_gphX);
				Assert.False(part.m_partGenerator[0].m_genBoul[1].Ark_BoulIsFree());

				// stopped: no more shots, its boulettes go on
				gen.Ark_GenStop();
				Assert.Contains(EVENT_CB_GEN.GENSTOP, events);
				Frames(10);
				Assert.True(part.m_partGenerator[0].m_genBoul[2].Ark_BoulIsFree());
				Assert.Equal(142f, boul.m_boulGph.m_gphX);

				// killed: it stays active until its boulettes are dead
				CLASS_GEN gen2 = part.Ark_PartStartGenerator(1);
				gen2.m_genCallback = Recorder(events, 0);
				Frames(1);
				gen2.Ark_GenKill();
				Frames(1);
				Assert.NotEqual((FLG_GEN)0, gen2.m_genFlg & FLG_GEN.ACTIVE);
				CLASS_PARTICULE.Ark_PartKillAllBouletteAllGroups();
				Assert.True(boul.Ark_BoulIsFree());
				Frames(2);		// its count of live boulettes is the one of the frame before
				Assert.Equal((FLG_GEN)0, gen2.m_genFlg & FLG_GEN.ACTIVE);
				Assert.Equal(EVENT_CB_GEN.GENDEAD_TIME, events[events.Count - 1]);
				Assert.Equal(0, CLASS_PARTICULE.m_partGeneratorCloneNb);
			}
		}

		[Fact]
		public void KillRangeFadeOutClearAndDispose()
		{
			using (TestGame game = TestGame.Begin())
			{
				CLASS_PARTICULE part = Load(game, new Gen(), new Gen());
				CLASS_GEN gen = part.Ark_PartStartGenerator(0);
				part.Ark_PartStartGenerator(0);
				CLASS_GEN gen1 = part.Ark_PartStartGenerator(1);
				Frames(1);

				// boulettes of generators 0 and up: 3 emitters running, 2 generators
				part.Ark_PartKillRangeBoulettes(0);
				Assert.True(part.m_partGenerator[0].m_genBoul[0].Ark_BoulIsFree());
				Assert.True(part.m_partGenerator[1].m_genBoul[0].Ark_BoulIsFree());

				// emitters of generators 1 and up get killed
				part.Ark_PartKillRangeGenerator(1);
				Assert.NotEqual((FLG_GEN)0, gen1.m_genFlg & FLG_GEN.TOKILL);
				Assert.Equal((FLG_GEN)0, gen.m_genFlg & FLG_GEN.TOKILL);

				// fade out: alpha falls to 0 as the 5 frames of life left run out
				Frames(10);
				CLASS_BOUL boul = part.m_partGenerator[0].m_genBoul[0];
				gen.Ark_GenFadeOutAllBouletteRef(5, 0.25f);
				Frames(2);
				Assert.Equal(127, boul.m_boulGph.m_gphRGBA.A);
				Frames(3);
				Assert.True(boul.Ark_BoulIsFree());

				part.Clear();
				Assert.Equal(0, part.m_partGenerator[0].m_genBoulCurMax);
				CLASS_PARTICULE.ClearAll();
				Assert.Equal(0, CLASS_PARTICULE.m_partGeneratorCloneNb);
				Assert.Null(gen.m_genRef);
				CLASS_PARTICULE.Ark_PartKillAllGeneratorAllGoups();

				// the pool is shared: another group's emitter of generator 1 is not this group's
				CLASS_GEN other = new CLASS_PARTICULE(PATH, "parts.bin", game.Content, game.m_spriteBatch, null).Ark_PartStartGenerator(1);
				part.Ark_PartKillRangeGenerator(1);
				Assert.Equal((FLG_GEN)0, other.m_genFlg & FLG_GEN.TOKILL);

				part.Ark_PartStartGenerator(0);
				part.Dispose();
				Assert.Null(part.m_partGenerator);
				Assert.Null(boul.m_boulGph);
				Frames(1);		// a disposed group has left the list, and its emitters the pool
			}
		}

		class World : ARKPOINTER
		{
			public List<Point> m_updated = new List<Point>();
			public override void UpdateTileMap(int _x, int _y, TriangleFacing _facing) { m_updated.Add(new Point(_x, _y)); }
		}

		/// <summary>
		/// A 6x6 map: solid tiles at (2,2) and (3,2) of texture 1 (destructible), at (2,1) of
		/// texture 0 (not), and its 1x1 texture.
		/// </summary>
		static CLASS_TILES Map(TestGame _game, World _world)
		{
			MemoryStream tex = new MemoryStream();
			BinaryWriter w = new BinaryWriter(tex);
			w.Write(Encoding.ASCII.GetBytes("XNBw"));
			w.Write((byte)5); w.Write((byte)0); w.Write(0);
			w.Write7BitEncodedInt(1);
			w.Write("Microsoft.Xna.Framework.Content.Texture2DReader");
			w.Write(0);
			w.Write7BitEncodedInt(0); w.Write7BitEncodedInt(1);
			w.Write((int)SurfaceFormat.Color); w.Write(1); w.Write(1); w.Write(1); w.Write(4); w.Write(-1);
			byte[] bytes = tex.ToArray();
			LE32(bytes, 6, bytes.Length);
			WriteContent(AppContext.BaseDirectory, "tex.xnb", bytes);

			byte[] map = new byte[64 + 36 * 4];
			LE32(map, 20, 6);
			LE32(map, 24, 6);
			foreach (int[] cell in new[] { new[] { 2, 2, 1 }, new[] { 3, 2, 1 }, new[] { 2, 1, 0 } })
			{
				map[64 + (cell[1] * 6 + cell[0]) * 4] = (byte)cell[2];
				map[64 + (cell[1] * 6 + cell[0]) * 4 + 1] = 1;
			}
			WriteContent(AppContext.BaseDirectory, "drill.map", map);
			return new CLASS_TILES(PATH + "tex", PATH + "tex", PATH + "drill.map", _game.Content, _world);
		}

		[Fact]
		public void BoulettesDrillDestructibleTilesAndStartGenerator46()
		{
			using (TestGame game = TestGame.Begin())
			{
				// generator 0 drills with radius 40; 46 is the debris the library starts on a broken tile
				Gen[] gens = new Gen[47];
				for (int i = 0; i < 47; i++)
					gens[i] = new Gen().S(Gen.NB_MAX, 2).F(Gen.SPEED_MIN, 0).F(Gen.SPEED_MAX, 0).U(Gen.TYPE, 8);
				gens[0].F(Gen.RADIUS, 40).U(Gen.TYPE, 1);
				CLASS_PARTICULE part = Load(game, gens);
				World world = new World();
				CLASS_TILES map = Map(game, world);
				CLASS_PARTICULE.m_partTiles = map;
				part.Ark_PartStartGenerator(0, 160, 160);
				Frames(1);

				// a prerequisite above the drill's keeps the tile
				STRUCT_TILE tile = map.GetTile(2, 2);
				tile.Prerequisite = (TileDrillPrerequisite)1;
				map.SetTile(tile, 2, 2);
				part.Ark_PartColGenTileKillWithExceptions(1, world, 0, -1, -1, TileDrillPrerequisite.NONE);
				Assert.Empty(world.m_updated);

				// only the tile within reach (centre 160,160) breaks; (3,2) is 64 away, (2,1) is not destructible
				CLASS_PARTICULE.Ark_PartColGenTileKillAllGroups(1, world);
				Assert.Equal(new[] { new Point(2, 2) }, world.m_updated);
				tile = map.GetTile(2, 2);
				Assert.Equal(TileCollision.Passable, tile.GetHardness());
				Assert.Equal(TileType.AUCUN, tile.Type);
				Assert.Equal(CollisionType.NONE, map.GetCollision(2, 2).GetCollType());
				Assert.NotEqual(TileCollision.Passable, map.GetTile(3, 2).GetHardness());
				Assert.NotEqual(TileCollision.Passable, map.GetTile(2, 1).GetHardness());

				Frames(1);
				Assert.Equal(new Vector2(160, 160), Pos(Boul(part, 46, 0)));

				// by the map's last row and column both scans stop at its edge
				part.Ark_PartStartGenerator(0, 352, 352);
				Frames(1);
				part.Ark_PartColGenTileKillWithExceptions(1, world, 0, -1, -1, TileDrillPrerequisite.NONE);
				CLASS_PARTICULE.Ark_PartColGenTileKillAllGroups(1, world);
				Assert.Single(world.m_updated);
				CLASS_PARTICULE.ClearAll();
				Assert.Null(CLASS_PARTICULE.m_partTiles);
			}
		}

		[Fact]
		public void BouletteReboundsOnTheEdgeOfATileObject()
		{
			using (TestGame game = TestGame.Begin())
			{
				// radius 8 heading left at 4 a frame onto tile (3,2), whose object is its own square
				CLASS_PARTICULE part = Load(game, new Gen().F(Gen.ANG_START, 180).F(Gen.SPEED_MIN, 4).F(Gen.SPEED_MAX, 4)
					.F(Gen.RADIUS, 8).U(Gen.FLG2, 1).S(Gen.FREQ, 100));
				CLASS_TILES map = Map(game, new World());
				STRUCT_TILE tile = map.GetTile(3, 2);
				tile.m_attachedWO = 0x11;
				map.SetTile(tile, 3, 2);
				CLASS_COL box = new CLASS_COL(new Vector2(224, 160), 64, 64, Displacement.NONE);
				box.SetCollType(CollisionType.RECTANGLE);
				map.m_customCollisionCb = (type, idx) => box;
				CLASS_PARTICULE.m_partTiles = map;
				part.Ark_PartStartGenerator(0, 290, 160);

				Frames(7);		// 262 is past the edge grown by the radius, 264: back there
				Assert.Equal(new Vector2(264.1f, 160), Pos(Boul(part, 0, 0)));

				// in the map's last row and column the scan stops at its edge
				part.Ark_PartStartGenerator(0, 360, 352);
				Frames(2);
				CLASS_PARTICULE.ClearAll();
			}
		}

		static Color[] Display(TestGame _game)
		{
			CLASS_ZSORT.Ark_ZSortDisplay(new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667)), _game.GraphicsDevice, null);
			Color[] px = new Color[1280 * 720];
			_game.GraphicsDevice.GetBackBufferData(px);
			return px;
		}

		static Vector2 Pos(CLASS_GPH _gph)
		{
			return new Vector2((float)Math.Round(_gph.m_gphX, 3), (float)Math.Round(_gph.m_gphY, 3));
		}
	}
}
