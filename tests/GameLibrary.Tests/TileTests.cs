using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using GameLibrary.Camera;
using GameLibrary.LowLevel;
using Xunit;

namespace GameLibrary.Tests
{
	/// <summary>
	/// Tile maps (CLASS_TILES, CLASS_TILESBOOST, CLASS_TILES_BORDERS) on a map file and textures
	/// written by the test under Data/Tiles/ of the test output.
	/// </summary>
	public class TileTests
	{
		const string DIR = "Data/Tiles";

		static readonly Color BORDER = Color.Magenta;
		static readonly Color FILLER = new Color(128, 128, 128);
		static readonly Color[] BOOST = { Color.White, Color.Cyan, new Color(255, 128, 0), new Color(128, 0, 255) };
		static readonly Color[] BOOST_DIAG = { new Color(0, 128, 0), new Color(0, 0, 128), new Color(128, 128, 0), new Color(0, 128, 128) };

		/// <summary>
		/// A world that records what the tiles tell it.
		/// </summary>
		class World : ARKPOINTER
		{
			public List<string> m_calls = new List<string>();

			public override void UpdateTileMap(int _x, int _y, TriangleFacing _facing)
			{
				m_calls.Add(_x + "," + _y + "," + _facing);
			}
		}

		static string Folder()
		{
			string dir = Path.Combine(AppContext.BaseDirectory, DIR);
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// An uncompressed XNB holding a Color Texture2D, as the content pipeline writes it.
		/// </summary>
		static void WriteTexture(string _name, int _w, int _h, Func<int, int, Color> _pixel)
		{
			using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(Folder(), _name + ".xnb"))))
			{
				w.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'w', 5, 0 });
				w.Write(0);
				w.Write((byte)1);
				w.Write("Microsoft.Xna.Framework.Content.Texture2DReader");
				w.Write(0);
				w.Write((byte)0);
				w.Write((byte)1);
				w.Write((int)SurfaceFormat.Color);
				w.Write(_w);
				w.Write(_h);
				w.Write(1);
				w.Write(_w * _h * 4);
				for (int y = 0; y < _h; y++)
				{
					for (int x = 0; x < _w; x++)
					{
						Color c = _pixel(x, y);
						w.Write(new byte[] { c.R, c.G, c.B, c.A });
					}
				}
				w.Seek(6, SeekOrigin.Begin);
				w.Write((int)w.BaseStream.Length);
			}
		}

		static void WriteTextures()
		{
			Color[] solid = { Color.Red, Color.Lime, Color.Blue, FILLER, Color.Orange };
			for (int i = 0; i < solid.Length; i++)
			{
				Color c = solid[i];
				WriteTexture("tex" + i, 16, 16, (x, y) => c);
			}
			// Boost strips: four square frames side by side.
			WriteTexture("tex5", 32, 8, (x, y) => BOOST[x / 8]);
			WriteTexture("tex9", 32, 8, (x, y) => BOOST_DIAG[x / 8]);
			foreach (int i in new int[] { 6, 7, 8, 10, 11, 12 })
				WriteTexture("tex" + i, 8, 8, (x, y) => Color.DarkGray);
			WriteTexture("bord", 16, 64, (x, y) => BORDER);
		}

		/// <summary>
		/// 4 bytes per tile: description, type, life, attached world object.
		/// </summary>
		static void SetCell(byte[] _tiles, int _w, int _x, int _y, int _desc, int _type, int _life = 0, int _wo = 0)
		{
			int pos = (_y * _w + _x) * 4;
			_tiles[pos] = (byte)_desc;
			_tiles[pos + 1] = (byte)_type;
			_tiles[pos + 2] = (byte)_life;
			_tiles[pos + 3] = (byte)_wo;
		}

		/// <summary>
		/// Map file: 16 header ints (width at byte 20, height at 24), then the tile records.
		/// Returned name is relative to Content/, as CLASS_TILES opens it.
		/// </summary>
		static string WriteMap(string _folder, string _file, int _w, int _h, byte[] _tiles)
		{
			byte[] data = new byte[64 + _tiles.Length];
			BitConverter.GetBytes(_w).CopyTo(data, 20);
			BitConverter.GetBytes(_h).CopyTo(data, 24);
			_tiles.CopyTo(data, 64);
			Directory.CreateDirectory(_folder);
			File.WriteAllBytes(Path.Combine(_folder, _file), data);
			return _file;
		}

		static string WriteTitleMap(string _file, int _w, int _h, byte[] _tiles)
		{
			WriteMap(Folder(), _file, _w, _h, _tiles);
			return "../" + DIR + "/" + _file;
		}

		static ContentManager Content(TestGame _game)
		{
			WriteTextures();
			return new ContentManager(_game.Services, DIR);
		}

		/// <summary>
		/// What a game does after loading the map: the other texture slots, the GPU side, z and
		/// camera.
		/// </summary>
		static Camera2D Init(TestGame _game, CLASS_TILES _tiles, ContentManager _content, Vector2 _position)
		{
			foreach (int i in new int[] { 1, 2, 4, 5, 6, 7, 8, 9, 10, 11, 12 })
				_tiles.Ark_TilLoadTexture("tex" + i, _content, i);
			_tiles.Ark_TilLoadTextureBord("bord", _content);
			Camera2D camera = new Camera2D();
			camera.m_viewportWidth = 1280;
			camera.m_viewportHeight = 720;
			camera.Position = _position;
			CLASS_TILES.m_mapCamera = Matrix.Identity;
			_tiles.Ark_TilInit(_game.GraphicsDevice, camera, false);
			// Tiles and boost behind the borders (z 798): a larger z is drawn first.
			_tiles.Ark_TilSetZ(900f, 850f);
			_tiles.Ark_TilUpdateZoom(camera);
			CLASS_ZSORT.Ark_ZSortInit();
			return camera;
		}

		static Color[] Render(TestGame _game, CLASS_TILES _tiles, RenderTarget2D _target)
		{
			_tiles.Ark_TilDisplayToZSort();
			CLASS_ZSORT.Ark_ZSortDisplay(new GameTime(), _game.GraphicsDevice, _target);
			return TestGame.Pixels(_target);
		}

		static Color At(Color[] _pixels, int _x, int _y)
		{
			return _pixels[_y * 1280 + _x];
		}

		[Fact]
		public void MapFromTitleContainerDrawsTilesBoostAndBordersThroughZSort()
		{
			using (TestGame game = TestGame.Begin())
			{
				byte[] tiles = new byte[8 * 6 * 4];
				// Row 0 has no type, so no borders over it.
				SetCell(tiles, 8, 0, 0, 1, 0);
				SetCell(tiles, 8, 1, 0, 2, 0);
				SetCell(tiles, 8, 2, 0, 3, 0);
				SetCell(tiles, 8, 3, 0, 8, 0);			// boost, frames of slot 5
				SetCell(tiles, 8, 4, 0, 12, 0);			// boost, diagonal frames of slot 9
				SetCell(tiles, 8, 5, 0, 0x10 | 1, 0);	// bottom-left half
				SetCell(tiles, 8, 6, 0, 5, 0);
				SetCell(tiles, 8, 2, 3, 1, 1);			// alone: a border on its four sides
				ContentManager content = Content(game);
				CLASS_TILES map = new CLASS_TILES("tex0", "tex3", WriteTitleMap("title.map", 8, 6, tiles), content, new World());
				Assert.Equal(8, map.m_mapWidth);
				Assert.Equal(6, map.m_mapHeight);
				Assert.Equal(48, map.m_MapData.Length);
				Camera2D camera = Init(game, map, content, Vector2.Zero);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				CLASS_GPH.m_gphDspFlag &= ~FLG_GPH.DSP_TILES;

				Color[] pixels = Render(game, map, target);
				Assert.Equal(Color.Red, At(pixels, 32, 32));
				Assert.Equal(Color.Lime, At(pixels, 96, 32));
				Assert.Equal(Color.Blue, At(pixels, 160, 32));
				Assert.Equal(BOOST[0], At(pixels, 224, 32));
				Assert.Equal(BOOST_DIAG[0], At(pixels, 288, 32));
				Assert.Equal(Color.Red, At(pixels, 330, 54));
				Assert.Equal(Color.Black, At(pixels, 374, 10));
				Assert.Equal(Color.Orange, At(pixels, 416, 32));
				Assert.Equal(Color.Black, At(pixels, 480, 32));
				// Filler past the map's right and bottom edges.
				Assert.Equal(FILLER, At(pixels, 700, 32));
				Assert.Equal(FILLER, At(pixels, 32, 500));
				// Border pieces reach 32 pixels into the neighbours of tile (2, 3).
				Assert.Equal(BORDER, At(pixels, 160, 176));
				Assert.Equal(BORDER, At(pixels, 112, 224));
				Assert.Equal(Color.Black, At(pixels, 160, 140));
				Assert.Equal(Color.Black, At(pixels, 300, 224));
				Assert.True((CLASS_GPH.m_gphDspFlag & FLG_GPH.DSP_TILES) != 0);

				// The boost layers move on a frame every few displays.
				for (int i = 0; i < 6; i++)
					pixels = Render(game, map, target);
				Assert.Equal(BOOST[1], At(pixels, 224, 32));
				Assert.Equal(BOOST_DIAG[1], At(pixels, 288, 32));

				// Scrolled one tile to the right: column 1 comes to the left edge.
				camera.Position = new Vector2(-64f, 0f);
				map.Ark_TilUpdateZoom(camera);
				pixels = Render(game, map, target);
				Assert.Equal(Color.Lime, At(pixels, 32, 32));
				Assert.Equal(BORDER, At(pixels, 96, 176));

				// Centred in the view: the map's own rows and columns, and the filler around them.
				camera.Position = new Vector2(384f, 168f);
				map.Ark_TilUpdateZoom(camera);
				pixels = Render(game, map, target);
				Assert.Equal(Color.Red, At(pixels, 416, 200));
				Assert.Equal(BORDER, At(pixels, 544, 344));
				Assert.Equal(Color.Black, At(pixels, 864, 520));
				Assert.Equal(FILLER, At(pixels, 912, 200));
				Assert.Equal(FILLER, At(pixels, 416, 584));
				map.Dispose();
			}
		}

		[Fact]
		public void BordersOfAZoomedOutViewAndOfACloneAreDrawn()
		{
			using (TestGame game = TestGame.Begin())
			{
				// Types 1 and 2 in a checkerboard: four borders on every cell of the 41x24 cells that
				// a 1280x720 view shows at zoom 0.5.
				byte[] tiles = new byte[42 * 24 * 4];
				for (int i = 0; i < 42 * 24; i++)
					SetCell(tiles, 42, i % 42, i / 42, 1, 1 + (i % 42 + i / 42) % 2);
				ContentManager content = Content(game);
				CLASS_TILES map = new CLASS_TILES("tex0", "tex3", WriteTitleMap("zoom.map", 42, 24, tiles), content, new World());
				Init(game, map, content, Vector2.Zero);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				CLASS_TILES.m_mapCamera = Matrix.CreateScale(0.5f);
				Assert.Equal(BORDER, At(Render(game, map, target), 640, 360));
				CLASS_TILES.m_mapCamera = Matrix.Identity;

				// A clone of the borders draws on its own once the original is gone.
				CLASS_TILES_BORDERS clone = (CLASS_TILES_BORDERS)map.m_borders.Ark_GphClone();
				map.m_borders.Dispose();
				map.m_borders = clone;
				Assert.Equal(BORDER, At(Render(game, map, target), 640, 360));
				map.Dispose();
			}
		}

		[Fact]
		public void SpritesBehindAndInFrontOfTheMapKeepTheZOrder()
		{
			using (TestGame game = TestGame.Begin())
			{
				byte[] tiles = new byte[8 * 6 * 4];
				SetCell(tiles, 8, 0, 0, 1, 0);
				SetCell(tiles, 8, 2, 0, 3, 0);
				ContentManager content = Content(game);
				CLASS_TILES map = new CLASS_TILES("tex0", "tex3", WriteTitleMap("zorder.map", 8, 6, tiles), content, new World());
				Init(game, map, content, Vector2.Zero);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				CLASS_SPR[] quads = new CLASS_SPR[2];
				for (int i = 0; i < 2; i++)
				{
					quads[i] = new CLASS_SPR("QUADBLANC", game.Content, game.m_spriteBatch);
					quads[i].m_sprRGBAHexa = 0xFF00FFFF;
					quads[i].m_sprScaleX = 64f / quads[i].m_texWidth;
					quads[i].m_sprScaleY = 64f / quads[i].m_texHeight;
					quads[i].m_sprX = i * 128 + 32;
					quads[i].m_sprY = 32;
					quads[i].m_sprZ = i == 0 ? 950 : 100;
					quads[i].Ark_SprDisplayToZSort();
				}
				// a video the first in front of the map, in the same tint
				CLASS_VID vid = new CLASS_VID(VideoTextTests.MakeVideo("front", 64, 64, 3000), game.Content, game.m_spriteBatch);
				vid.Play();
				vid.m_vidShaderGlobalOn = true;
				vid.m_vidX = 288;
				vid.m_vidY = 32;
				vid.m_vidZ = 200;
				vid.m_vidRGBAHexa = 0xFF00FFFF;
				vid.Ark_VidDisplayToZSort();

				Color[] pixels = Render(game, map, target);
				Assert.Equal(Color.Red, At(pixels, 32, 32));
				Assert.Equal(Color.Magenta, At(pixels, 160, 32));
				Assert.Equal(Color.Magenta, At(pixels, 288, 32));
				vid.Dispose();
				map.Dispose();
			}
		}

		[Fact]
		public void MapFromStorageContainerAndFromSaveDataReadTheSameTiles()
		{
			using (TestGame game = TestGame.Begin())
			{
				byte[] tiles = new byte[4 * 3 * 4];
				for (int i = 0; i < 12; i++)
					SetCell(tiles, 4, i % 4, i / 4, 1, 1);
				SetCell(tiles, 4, 3, 2, 0x20 | 2, 1, 7, 0x12);
				ContentManager content = Content(game);
				string folder = Path.Combine(Folder(), "storage");
				string file = WriteMap(Path.Combine(folder, "Content"), "storage.map", 4, 3, tiles);

				CLASS_TILES fromStorage = new CLASS_TILES("tex0", "tex3", file, content, new World(), new StorageContainer(folder));
				STRUCT_TILE tile = fromStorage.GetTile(3, 2);
				Assert.Equal(0x22, tile.m_description);
				Assert.Equal(1, tile.TypeNew);
				Assert.Equal(7, tile.m_life);
				Assert.Equal(1, tile.GetWOType());
				Assert.Equal(2, tile.GetWOIdx());
				Assert.Equal(TriangleFacing.DOWN_RIGHT, tile.TriFacing);
				Assert.Equal(TileCollision.Impassable, tile.GetHardness());

				// The same records as save data: only the header comes from the map file.
				byte[] save = (byte[])tiles.Clone();
				SetCell(save, 4, 0, 0, 2, 0);
				CLASS_TILES fromSave = new CLASS_TILES("tex0", "tex3", file, content, new World(), save, new StorageContainer(folder));
				Assert.Equal(0x22, fromSave.GetTile(3, 2).m_description);
				Assert.Equal(7, fromSave.GetTile(3, 2).m_life);
				Assert.Equal(2, fromSave.GetTile(0, 0).m_description);
				Assert.Equal(TileType.AUCUN, fromSave.GetTile(0, 0).Type);
				// Tile (1, 0) borders the emptied (0, 0) on its left.
				Assert.Equal(0x1000u, fromSave.GetTile(1, 0).m_trg_border & 0xF000);

				Init(game, fromSave, content, Vector2.Zero);
				RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
				Color[] pixels = Render(game, fromSave, target);
				Assert.Equal(Color.Lime, At(pixels, 10, 10));
				Assert.Equal(Color.Red, At(pixels, 100, 150));

				// ReInitTiles reloads every tile and its borders.
				fromSave.ReInitTiles(tiles);
				Assert.Equal(1, fromSave.GetTile(0, 0).m_description);
				Assert.Equal(0u, fromSave.GetTile(1, 0).m_trg_border & 0xF000);
				pixels = Render(game, fromSave, target);
				Assert.Equal(Color.Red, At(pixels, 10, 10));
				fromSave.Dispose();
			}
		}

		[Fact]
		public void BordersFollowTheNeighboursAndUpdateAroundOneTile()
		{
			using (TestGame game = TestGame.Begin())
			{
				// A row of three tiles of type 1 at (1..3, 1) in a 5x3 map, and a slope alone.
				byte[] tiles = new byte[5 * 3 * 4];
				SetCell(tiles, 5, 1, 1, 1, 1);
				SetCell(tiles, 5, 2, 1, 1, 1);
				SetCell(tiles, 5, 3, 1, 1, 1);
				SetCell(tiles, 5, 4, 2, 0x10 | 1, 2);
				CLASS_TILES map = new CLASS_TILES("tex0", "tex3", WriteTitleMap("borders.map", 5, 3, tiles), Content(game), new World());

				// Nibbles top, right, bottom, left: adjacency 1..4 plus 8 when the far side is
				// open. The middle tile continues its neighbours' edges (3) on both sides.
				Assert.Equal(0x1C0Au, map.GetTile(1, 1).m_trg_border);
				Assert.Equal(0x0B0Bu, map.GetTile(2, 1).m_trg_border);
				Assert.Equal(0x0A1Cu, map.GetTile(3, 1).m_trg_border);
				Assert.Equal(0x1101u, map.GetTile(1, 1).m_trg_border_type);
				Assert.Equal(0u, map.GetTile(0, 1).m_trg_border);
				// The slope (facing 16) on the bottom-right corner: its diagonal, and its left edge
				// without depth since nothing lies right of it; style 2.
				Assert.Equal(0x91000u, map.GetTile(4, 2).m_trg_border);
				Assert.Equal(0x22000u, map.GetTile(4, 2).m_trg_border_type);

				// The row grows to the map's right edge.
				STRUCT_TILE tile = map.GetTile(4, 1);
				tile.m_description = 1;
				tile.Type = TileType.UNBRK;
				map.SetTile(tile, 4, 1);
				map.UpdateTileBorder(4, 1);
				Assert.Equal(0x0B0Bu, map.GetTile(3, 1).m_trg_border);
				Assert.Equal(0x0A0Cu, map.GetTile(4, 1).m_trg_border);
			}
		}

		[Fact]
		public void GetCollisionAndGetMovementAnswerPerCell()
		{
			using (TestGame game = TestGame.Begin())
			{
				byte[] tiles = new byte[4 * 2 * 4];
				SetCell(tiles, 4, 0, 0, 1, 1);
				SetCell(tiles, 4, 1, 0, 0x30 | 1, 1);
				SetCell(tiles, 4, 2, 0, 8 | 1, 1);			// hidden: the boost layer's
				SetCell(tiles, 4, 3, 0, 1, 0);				// no type
				SetCell(tiles, 4, 0, 1, 1, 1, 0, 0x23);		// world object 2, index 3
				SetCell(tiles, 4, 1, 1, 1, 1);
				CLASS_TILES map = new CLASS_TILES("tex0", "tex3", WriteTitleMap("collision.map", 4, 2, tiles), Content(game), new World());

				CLASS_COL col = map.GetCollision(0, 0);
				Assert.Equal(CollisionType.RECTANGLE, col.GetCollType());
				Assert.Equal(new Rectangle(0, 0, 64, 64), col.GetBoundingRectangle());
				col = map.GetCollision(1, 0);
				Assert.Equal(CollisionType.TRIANGLE, col.GetCollType());
				Assert.Equal(TriangleFacing.DOWN_LEFT, col.GetTriFacing());
				Assert.Equal(new Rectangle(64, 0, 64, 64), col.GetBoundingRectangle());
				Assert.Equal(CollisionType.NONE, map.GetCollision(2, 0).GetCollType());
				Assert.Equal(CollisionType.NONE, map.GetCollision(3, 0).GetCollType());

				// A tile set to AUCUN no longer collides.
				Assert.Equal(CollisionType.RECTANGLE, map.GetCollision(1, 1).GetCollType());
				STRUCT_TILE tile = map.GetTile(1, 1);
				tile.Type = TileType.AUCUN;
				map.SetTile(tile, 1, 1);
				Assert.Equal(CollisionType.NONE, map.GetCollision(1, 1).GetCollType());

				// An attached world object answers through the callbacks.
				CLASS_COL platform = new CLASS_COL(new Vector2(10f, 20f), 30f, 8f, Displacement.NONE);
				platform.SetCollType(CollisionType.RECTANGLE);
				string asked = null;
				map.m_customCollisionCb = (type, idx) => { asked = type + "/" + idx; return platform; };
				map.m_customMovementCb = (type, idx) => new Vector2(type, idx);
				Assert.Same(platform, map.GetCollision(0, 1));
				Assert.Equal("2/3", asked);
				Assert.Equal(new Vector2(2f, 3f), map.GetMovement(0, 1));
				Assert.Equal(Vector2.Zero, map.GetMovement(0, 0));
			}
		}

		[Fact]
		public void KillAndCreateTileNpcWearTilesDownAndGrowThem()
		{
			using (TestGame game = TestGame.Begin())
			{
				byte[] tiles = new byte[3 * 2 * 4];
				for (int x = 0; x < 3; x++)
					SetCell(tiles, 3, x, 0, 1, 1);
				World world = new World();
				CLASS_TILES map = new CLASS_TILES("tex0", "tex3", WriteTitleMap("npc.map", 3, 2, tiles), Content(game), world);
				List<string> killed = new List<string>();
				List<string> created = new List<string>();
				map.Ark_TileSetCb((x, y) => { killed.Add(x + "," + y); return 0; });
				map.Ark_TileSetCreateTileCb((x, y) => { created.Add(x + "," + y); return 0; });

				// Lives rise across the width: 1, 1, 2.
				Rectangle row = new Rectangle(0, 0, 3, 1);
				map.Ark_InitTileNpc(row, 1, 2);
				Assert.Equal(2, map.GetTile(2, 0).m_life);
				Assert.Equal(-1, map.Ark_KillTileNpc(row));
				Assert.Equal(new[] { "0,0", "1,0" }, killed);
				Assert.Equal(CollisionType.NONE, map.GetCollision(0, 0).GetCollType());
				Assert.Equal(TileCollision.Passable, map.GetTile(0, 0).GetHardness());
				Assert.Equal(CollisionType.RECTANGLE, map.GetCollision(2, 0).GetCollType());
				Assert.Equal(1, map.Ark_KillTileNpc(row));
				Assert.Equal(new[] { "0,0,NONE", "1,0,NONE", "2,0,NONE" }, world.m_calls);

				// From 253, 253, 254 (range above 253 across the width) up to 255.
				world.m_calls.Clear();
				map.Ark_InitTileNpc(row, 11, 253);
				Assert.Equal(-1, map.Ark_CreateTileNpc(row));
				Assert.Equal(new[] { "2,0" }, created);
				Assert.Equal(1, map.Ark_CreateTileNpc(row));
				Assert.Equal(new[] { "2,0", "0,0", "1,0" }, created);
				Assert.Equal(TileType.UNBRK, map.GetTile(0, 0).Type);
				Assert.Equal(CollisionType.RECTANGLE, map.GetCollision(0, 0).GetCollType());
				Assert.Equal(3, world.m_calls.Count);
				Assert.Equal(TriangleFacing.TOP_LEFT.ToString(), world.m_calls[0].Split(',')[2]);
			}
		}
	}
}
