/*
 * Holds a tile map loaded from a level file or a save buffer, works out edge and corner border
 * codes for every cell, answers per-cell collision and movement queries, changes tile life for
 * scripted destruction and creation, and draws the visible part of the map each frame. The
 * constructors load textures and tile data and run PrecalcAllBorders. Ark_TilInit must follow
 * before any drawing, since it creates the effect, the vertex buffer and the boost layer, and
 * reads texture slots 5 and 9. Each frame, Ark_TilUpdateZoom copies the camera position into
 * m_scrollX and m_scrollY. Ark_TilDisplay then fills m_vertexData with one four-vertex slot per
 * visible or filler tile, puts a texture and shape code for each in m_TexType, and draws the slots
 * in order. The border codes in m_MapData are handed with this object to CLASS_TILES_BORDERS, and
 * UpdateTileBorder keeps them current after a single cell changes.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

using GameLibrary.Camera;

using System.IO;


namespace GameLibrary.LowLevel
{
    /// <summary>
    /// Tile map layer of the CLASS_GPH display system: the _GPH overrides map the generic
    /// properties onto the m_til* members, and the Z-sort entry point queues the map together with
    /// its boost and border layers.
    /// </summary>
    public class CLASS_TILES : CLASS_GPH
    {
        /// <summary>
        /// Size of one cell in map units: cell (x, y) covers x*64 to x*64+64 horizontally, and the
        /// display code uses the literal 64 in the same role.
        /// </summary>
        public const int iWIDTH = 64;
        public const int iHEIGHT = 64;
        public const float fWIDTH = 64f;
        public const float fHEIGHT = 64f;
        /// <summary>
        /// One collision object shared by every instance. GetCollision reshapes and returns it, so
        /// a returned shape is only valid until the next GetCollision call on any tile map.
        /// </summary>
        static CLASS_COL m_collision = new CLASS_COL(Vector2.Zero, fWIDTH, fHEIGHT, Displacement.NONE);


        /// <summary>
        /// Callbacks for cells whose m_attachedWO is nonzero. GetCollision and GetMovement pass the
        /// cell's GetWOType() and GetWOIdx() to them, so they must be set before such a cell is
        /// queried.
        /// </summary>
        public delegate CLASS_COL TYPE_CB_CUSTOM_WO_COLLISION(int _woType, int _idx);
        public TYPE_CB_CUSTOM_WO_COLLISION m_customCollisionCb = null;
        public delegate Vector2 TYPE_CB_CUSTOM_WO_MOVEMENT(int _woType, int _idx);
        public TYPE_CB_CUSTOM_WO_MOVEMENT m_customMovementCb = null;
        /// <summary>
        /// Called when a tile's life reaches 0 in Ark_KillTileNpc or 255 in Ark_CreateTileNpc, with
        /// the cell coordinates. The returned int is not read, and both callbacks may be null.
        /// </summary>
        public delegate int TYPE_CB_CUSTOM_KILL_TILE(int _tileX, int _tileY);
        public TYPE_CB_CUSTOM_KILL_TILE m_killTileCb = null;
        public delegate int TYPE_CB_CUSTOM_CREATE_TILE(int _tileX, int _tileY);
        public TYPE_CB_CUSTOM_CREATE_TILE m_createTileCb = null;

        /// <summary>
        /// Shared by all instances. Ark_TilDisplay reads M11 of m_mapCamera as the zoom factor, and
        /// Ark_TilInit uses m_tilCamera as the effect's World matrix.
        /// </summary>
        public static Matrix m_mapCamera = Matrix.Identity;
        public static Matrix m_tilCamera = Matrix.Identity;
        /// <summary>
        /// Eye position for the effect's View matrix, 3 units along Z looking at the origin. With
        /// the orthographic projection, only X and Y decide where a tile lands.
        /// </summary>
        Vector3 camPos3 = new Vector3(0f, 0f, 3f);

        public GraphicsDevice m_TilGraphicsDevice;
        public VertexBuffer vertexBuffer;
        public BasicEffect m_basicEffect;
        /// <summary>
        /// CPU-side vertices, four per quad, for at most 2500 quads. Ark_TilDisplay writes slots
        /// from 0 upward and uploads the whole array each frame, so the visible map plus filler
        /// tiles must fit in 2500 quads.
        /// </summary>
        public VertexPositionTexture[] m_vertexData = new VertexPositionTexture[2500 * 4];
        /// <summary>
        /// One code per quad, in vertex-slot order. The low nibble is the texture number, bits 4 to
        /// 6 are the triangle shape, and filler quads hold 4.
        /// </summary>
        public byte[] m_TexType = new byte[2500];
        /// <summary>
        /// Texture slots. The constructors fill 0 and 3, and Ark_TilLoadTexture fills the rest.
        /// Drawing binds slot n-1 for texture number n, states are set through slots 0 to 4, and
        /// Ark_TilInit reads slots 5 and 9 for frame counts.
        /// </summary>
        public Texture2D[] m_texture = new Texture2D[13];

        ContentManager m_content;

        /// <summary>
        /// Static and rebuilt by every constructor, so all instances use the states of the most
        /// recent one. Wrapping UVs let texture coordinates run past 1, and the blend state mixes
        /// by source alpha over inverse source alpha.
        /// </summary>
        public static SamplerState m_SamplerStateWrap;
        public static BlendState m_BlendStateNPAlpha;
        /// <summary>
        /// Vertical texture offset for tiles with texture number 3. Ark_TilDisplay lowers it by
        /// 1/1024 per call and keeps it in [0, 1).
        /// </summary>
        public static float m_TilScrollUV;

        public Camera2D m_camera;
        public int m_mapWidth;
        public int m_mapHeight;
        public float m_mapScale;
        /// <summary>
        /// Row-major cells at index y * m_mapWidth + x. GetTile, SetTile and every loop in this
        /// class use that layout.
        /// </summary>
        public STRUCT_TILE[] m_MapData;
        public Texture2D m_textureBord = null;
        public CLASS_TILES_BORDERS m_borders;

        CLASS_TILESBOOST m_tilBoost = null;
        /// <summary>
        /// Boost strip data set in Ark_TilInit: m_NbFrameBoost frames sit side by side in texture
        /// slot 5, and each is m_boostU wide in U.
        /// </summary>
        public float m_boostU;
        public int m_NbFrameBoost;
        public int m_CurFrameBoost;
        public float m_CurFrameTimerBoost = 0f;
        /// <summary>
        /// UV Mapping de la boost de back en diag
        /// </summary>
        public float m_boostUDiag;
        public int m_NbFrameBoostDiag;
        public int m_CurFrameBoostDiag;
        public float m_CurFrameTimerBoostDiag = 0f;

        /// <summary>
        /// shine : Shine Flag
        /// </summary>
        public FLG_GPH m_tilFlg = 0;
        /// <summary>
        /// New Pre Multiplication Color !
        /// </summary>
        public Color m_tilRGBAPreMult;

        /// <summary>
        /// shine : Shine Color
        /// </summary>
        Color m_tilRGBAPriv;
        /// <summary>
        /// shine : Shine Frame
        /// </summary>
        public short m_tilFrmNb = 0;
        public short m_tilFrmCur = 0;
        /// <summary>
        /// Mouvement auto de la TILE (en mm)
        /// </summary>
        public float m_tilVectX = 0f;
        public float m_tilVectY = 0f;
        public float m_tilSpeed = 0f;

        public bool m_tilCameraOn;
        public SHADER_TYPE m_tilShaderType;

        float m_tilZDisplay;
        float m_tilRotationDisplay;
        ARKPOINTER m_tilWorld;
        /// <summary>
        /// Scroll copied from the camera position by Ark_TilUpdateZoom. A positive value puts the
        /// view left of or above the map, and Ark_TilDisplay then draws filler tiles in that gap.
        /// </summary>
        public float m_scrollX, m_scrollY;

        #region _GPH Overides

        /// <summary>
        /// Each override forwards to the matching m_til* member, so generic CLASS_GPH code reads
        /// and writes the tile map's own values, including the Z and rotation conversions of the
        /// properties below.
        /// </summary>
        public override bool m_gphCameraOn { get { return m_tilCameraOn; } set { m_tilCameraOn = value; } }
        public override SHADER_TYPE m_gphShaderType { get { return m_tilShaderType; } set { m_tilShaderType = value; } }
        public override float m_gphX { get { return m_tilX; } set { m_tilX = value; } }
        public override float m_gphY { get { return m_tilY; } set { m_tilY = value; } }
        public override float m_gphZ { get { return m_tilZ; } set { m_tilZ = value; } }
        public override float m_gphScaleX { get { return m_tilScaleX; } set { m_tilScaleX = value; } }
        public override float m_gphScaleY { get { return m_tilScaleY; } set { m_tilScaleY = value; } }
        public override float m_gphRotation { get { return m_tilRotation; } set { m_tilRotation = value; } }
        public override FLG_GPH m_gphFlg { get { return m_tilFlg; } set { m_tilFlg = value; } }
        public override Color m_gphRGBA { get { return m_tilRGBA; } set { m_tilRGBA = value; } }
        public override uint m_gphRGBAHexa { get { return m_tilRGBAHexa; } set { m_tilRGBAHexa = value; } }
        public override short m_gphFrmCur { get { return m_tilFrmCur; } set { m_tilFrmCur = value; } }
        public override short m_gphFrmNb { get { return m_tilFrmNb; } set { m_tilFrmNb = value; } }
        public override float m_gphVectX { get { return m_tilVectX; } set { m_tilVectX = value; } }
        public override float m_gphVectY { get { return m_tilVectY; } set { m_tilVectY = value; } }
        public override float m_gphSpeed { get { return m_tilSpeed; } set { m_tilSpeed = value; } }

        public override CLASS_GPH Ark_GphClone() { return new CLASS_TILES(this); }

        /// <summary>
        /// Hands the source to the CLASS_GPH copy constructor. The fields declared in this class
        /// keep their initial values, so the new object has no map data or loaded textures of its
        /// own.
        /// </summary>
        public CLASS_TILES(CLASS_TILES _tiles)
            : base(_tiles)
        {
        }

        public override void Ark_GphCopyFrom(CLASS_GPH _graphSrc)
        {
        }
        public override void Ark_GphSetAdditive(bool _additive)
        {
        }

        /// <summary>
        /// Called by the generic display path. It routes to Ark_TilDisplayToZSort so the boost and
        /// border layers are queued together with the map.
        /// </summary>
        public override void Ark_GphDisplayToZSort()
        {
            Ark_TilDisplayToZSort();
        }

        public override void Ark_GphDisplay(GameTime _gameTime)
        {
            Ark_TilDisplay(_gameTime);
        }


        #endregion

        #region Property

        public float m_tilX { get; set; }
        public float m_tilY { get; set; }
        /// <summary>
        /// The public Z is 1000 times the stored value: setting 250 stores 0.25, and reading gives
        /// 250 again.
        /// </summary>
        public float m_tilZ
        {
            get { return m_tilZDisplay * 1000f; }
            set { m_tilZDisplay = value / 1000f; }
        }
        public float m_tilScaleX { get; set; }
        public float m_tilScaleY { get; set; }
        /// <summary>
        /// Stored as negated radians: setting 90 stores about -1.571, and the getter negates and
        /// converts back to 90.
        /// </summary>
        public float m_tilRotation
        {
            get { return -MathHelper.ToDegrees(m_tilRotationDisplay); }
            set { m_tilRotationDisplay = MathHelper.ToRadians(-value); }
        }
        /// <summary>
        /// convert -> UINT RGBA
        /// </summary>
        public uint m_tilRGBAHexa { get; set; }
        public Color m_tilRGBA
        {
            get { return m_tilRGBAPriv; }
            set
            {
                m_tilRGBAPriv = value;
                // Keeps a premultiplied copy. The Color multiply scales all four channels by
                // A/255, so (200, 100, 50, 128) becomes about (100, 50, 25, 64).
                m_tilRGBAPreMult = m_tilRGBAPriv * ((float)m_tilRGBAPriv.A / 255f);
            }
        }

        /// <summary>
        /// Write-only switch: true selects SHADER_TYPE.POSTPROCESS and false selects
        /// SHADER_TYPE.NONE.
        /// </summary>
        public bool m_tilShaderGlobalOn
        {
            set
            {
                m_tilShaderType = value ? SHADER_TYPE.POSTPROCESS : SHADER_TYPE.NONE;
            }
        }

        #endregion

        #region Constructeur Destructeur

        /// <summary>
        /// Passes a null storage container, so the level file comes from the title container. The
        /// tiles are built from _datasave, and the file supplies only the header and, through its
        /// length, the tile count.
        /// </summary>
        public CLASS_TILES(string _fichierTex1, string _fichierTex2, string _fichier2, ContentManager _content, ARKPOINTER _world, byte[] _datasave)
            : this(_fichierTex1, _fichierTex2, _fichier2, _content, _world, _datasave, null)
        {

        }

        /// <summary>
        /// Builds the map from the header of _fichier2 and the tile bytes in _datasave. It then
        /// works out borders and creates the border layer with this map.
        /// </summary>
        public CLASS_TILES(string _fichierTex1, string _fichierTex2, string _fichier2, ContentManager _content, ARKPOINTER _world, byte[] _datasave, StorageContainer _storageContainer)
        {
            m_content = _content;
            m_tilWorld = _world;

            // These static states are replaced on each construction and set on the graphics device
            // of each loaded texture.
            m_SamplerStateWrap = new SamplerState();
            m_SamplerStateWrap.AddressU = TextureAddressMode.Wrap;
            m_SamplerStateWrap.AddressV = TextureAddressMode.Wrap;
            m_BlendStateNPAlpha = new BlendState();
            m_BlendStateNPAlpha.AlphaSourceBlend = Blend.SourceAlpha;
            m_BlendStateNPAlpha.ColorSourceBlend = Blend.SourceAlpha;
            m_BlendStateNPAlpha.AlphaDestinationBlend = Blend.InverseSourceAlpha;
            m_BlendStateNPAlpha.ColorDestinationBlend = Blend.InverseSourceAlpha;

            // Slot 0 gets _fichierTex1 and slot 3 gets _fichierTex2. Slot 3 is the texture bound
            // for filler tiles, whose code 4 maps to it.
            m_texture[0] = m_content.Load<Texture2D>(_fichierTex1);
            m_texture[3] = m_content.Load<Texture2D>(_fichierTex2);
            m_texture[0].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[3].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[0].GraphicsDevice.BlendState = m_BlendStateNPAlpha;
            m_texture[3].GraphicsDevice.BlendState = m_BlendStateNPAlpha;

            // With a null container the file is read from the title's content folder; otherwise
            // the same relative path is opened in the given storage container.
            Stream sfile;
            if (_storageContainer == null)
                sfile = TitleContainer.OpenStream("Content/" + _fichier2);
            else
                sfile = _storageContainer.OpenFile("Content/" + _fichier2, FileMode.Open);

            BinaryReader binaryReader = new BinaryReader(sfile);
            // The five version numbers are read only to move past them. Width and height follow as
            // the sixth and seventh 32-bit values.
            int _iiliceVersion = binaryReader.ReadInt32();
            int _iiterrainVersion = binaryReader.ReadInt32();
            int _iitilesVersion = binaryReader.ReadInt32();
            int _iilabSpriteSheetVersion = binaryReader.ReadInt32();
            int _iilabSnapsVersion = binaryReader.ReadInt32();
            m_mapWidth = binaryReader.ReadInt32();
            m_mapHeight = binaryReader.ReadInt32();

            // The header is 64 bytes and each tile takes 4, so a 20 by 10 map in an 864-byte file
            // gives (864 - 64) / 4 = 200 cells.
            m_MapData = new STRUCT_TILE[(sfile.Length - 64) / 4];
            // Closed here, or a second load of the same file from a storage container fails.
            sfile.Close();
            // Each cell is built by STRUCT_TILE from _datasave and its own index.
            for (int iii = 0; iii < m_MapData.Length; iii++)
            {
                m_MapData[iii] = new STRUCT_TILE(_datasave, iii);
            }

            // Runs before the border layer is constructed with this map, so the codes are in place
            // when that object gets it.
            PrecalcAllBorders();
            m_borders = new CLASS_TILES_BORDERS(this);
        }


        /// <summary>
        /// Same as the next constructor with no storage container, so the level file is opened from
        /// the title container.
        /// </summary>
        public CLASS_TILES(string _fichierTex1, string _fichierTex2, string _fichier2, ContentManager _content, ARKPOINTER _world)
            : this(_fichierTex1, _fichierTex2, _fichier2, _content, _world, (StorageContainer)null)
        {

        }

        /// <summary>
        /// Reads the whole level from _fichier2: a 64-byte header, then 4 bytes per tile for the
        /// rest of the file.
        /// </summary>
        public CLASS_TILES(string _fichierTex1, string _fichierTex2, string _fichier2, ContentManager _content, ARKPOINTER _world, StorageContainer _storageContainer)
        {
            m_content = _content;
            m_tilWorld = _world;

            m_SamplerStateWrap = new SamplerState();
            m_SamplerStateWrap.AddressU = TextureAddressMode.Wrap;
            m_SamplerStateWrap.AddressV = TextureAddressMode.Wrap;
            m_BlendStateNPAlpha = new BlendState();
            m_BlendStateNPAlpha.AlphaSourceBlend = Blend.SourceAlpha;
            m_BlendStateNPAlpha.ColorSourceBlend = Blend.SourceAlpha;
            m_BlendStateNPAlpha.AlphaDestinationBlend = Blend.InverseSourceAlpha;
            m_BlendStateNPAlpha.ColorDestinationBlend = Blend.InverseSourceAlpha;

            m_texture[0] = m_content.Load<Texture2D>(_fichierTex1);
            m_texture[3] = m_content.Load<Texture2D>(_fichierTex2);
            m_texture[0].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[3].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[0].GraphicsDevice.BlendState = m_BlendStateNPAlpha;
            m_texture[3].GraphicsDevice.BlendState = m_BlendStateNPAlpha;

            Stream sfile;
            if (_storageContainer == null)
                sfile = TitleContainer.OpenStream("Content/" + _fichier2);
            else
                sfile = _storageContainer.OpenFile("Content/" + _fichier2, FileMode.Open);

            BinaryReader binaryReader = new BinaryReader(sfile);
            int _iiliceVersion = binaryReader.ReadInt32();
            int _iiterrainVersion = binaryReader.ReadInt32();
            int _iitilesVersion = binaryReader.ReadInt32();
            int _iilabSpriteSheetVersion = binaryReader.ReadInt32();
            int _iilabSnapsVersion = binaryReader.ReadInt32();
            m_mapWidth = binaryReader.ReadInt32();
            m_mapHeight = binaryReader.ReadInt32();
            // Nine more header values follow width and height. With the first seven, that makes
            // sixteen 32-bit values, the 64 bytes left out by the length arithmetic below. None of
            // the nine is kept.
            int iNbGraphSets = binaryReader.ReadInt32();
            int iNbActorSets = binaryReader.ReadInt32();
            int _iishRoomToWatch = binaryReader.ReadInt32();
            int _iishRoomView1 = binaryReader.ReadInt32();
            int _iishRoomView2 = binaryReader.ReadInt32();
            int _iishRoomView3 = binaryReader.ReadInt32();
            int _iishRoomView4 = binaryReader.ReadInt32();
            int _iishCurrentRoom = binaryReader.ReadInt32();
            int _iishRoomToCopy = binaryReader.ReadInt32();
            // Reads everything after the header. For a 20 by 10 map the file is 864 bytes, so this
            // reads 800 bytes, and the loop below builds 200 cells.
            byte[] tileData = binaryReader.ReadBytes((int)sfile.Length - 64);
            sfile.Close();

            m_MapData = new STRUCT_TILE[tileData.Length / 4];
            for (int iii = 0; iii < m_MapData.Length; iii++)
            {
                m_MapData[iii] = new STRUCT_TILE(tileData, iii);
            }

            PrecalcAllBorders();
            m_borders = new CLASS_TILES_BORDERS(this);
        }
        /// <summary>
        /// Releases GPU objects and every tile, then drops references and callbacks. m_MapData must
        /// still be non-null on entry, and afterwards the object can no longer draw or answer cell
        /// queries.
        /// </summary>
        public override void Dispose()
        {
            if (vertexBuffer != null) vertexBuffer.Dispose(); vertexBuffer = null;
            if (m_basicEffect != null) m_basicEffect.Dispose(); m_basicEffect = null;
            m_vertexData = null;
            int xx;
            for (xx = 0; xx < m_MapData.GetLength(0); xx++)
            {
                m_MapData[xx].Dispose();
            }
            m_MapData = null;
            m_TexType = null;
            m_texture = null;
            if (m_tilBoost != null) m_tilBoost.Dispose();
            m_tilBoost = null;
            if (m_borders != null) m_borders.Dispose();
            m_borders = null;
            // The kill and create callbacks are cleared through their setters, and the collision
            // and movement callbacks directly.
            Ark_TileSetCb(null);
            Ark_TileSetCreateTileCb(null);
            m_customCollisionCb = null;
            m_customMovementCb = null;
            base.Dispose();
        }

        #endregion

        /// <summary>
        /// Loads a texture into slot _idx through the ContentManager kept from construction and
        /// sets the shared wrap sampler and blend states on its device. Slots 5 and 9 must be
        /// filled before Ark_TilInit, and slots 1, 2 and 4 before the first Ark_TilDisplay.
        /// </summary>
        public void Ark_TilLoadTexture(string _fichierTex, ContentManager _content, int _idx)
        {
            m_texture[_idx] = m_content.Load<Texture2D>(_fichierTex);
            m_texture[_idx].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[_idx].GraphicsDevice.BlendState = m_BlendStateNPAlpha;
        }

        /// <summary>
        /// Loads m_textureBord with the same shared sampler and blend states.
        /// </summary>
        public void Ark_TilLoadTextureBord(string _fichierTex, ContentManager _content)
        {
            m_textureBord = m_content.Load<Texture2D>(_fichierTex);
            m_textureBord.GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_textureBord.GraphicsDevice.BlendState = m_BlendStateNPAlpha;
        }

        /// <summary>
        /// Recomputes border codes after cell (x, y) has changed. The 3 by 3 block around it is
        /// cleared and rebuilt type by type in the PrecalcAllBorders order, then its frames are
        /// fixed. Cells outside the map are skipped, so a change at (0, 0) only touches the 2 by 2
        /// block that lies inside the map.
        /// </summary>
        public void UpdateTileBorder(int x, int y)
        {
            int pos;

            // Every cell in the block is cleared first because the border passes OR bits into the
            // codes, which would otherwise mix old and new values.
            for (int yy = y - 1; yy <= (y + 1); yy++)
            {
                if (yy >= 0 && yy < m_mapHeight)
                {
                    for (int xx = x - 1; xx <= x + 1; xx++)
                    {
                        if (xx >= 0 && xx < m_mapWidth)
                        {
                            pos = (yy) * m_mapWidth + xx;
                            m_MapData[pos].m_trg_border = 0u;
                            m_MapData[pos].m_trg_border_type = 0u;
                            m_MapData[pos].m_trg_border_ok = false;
                            // Each call returns at once unless the cell's TypeNew equals the type
                            // given, so at most one of the four calls adds bits.
                            UpdateTileBorder(xx, yy, (byte)4);
                            UpdateTileBorder(xx, yy, (byte)3);
                            UpdateTileBorder(xx, yy, (byte)1);
                            UpdateTileBorder(xx, yy, (byte)2);
                        }
                    }
                }
            }
            // This loop starts only after all nine cells have fresh edge bits, because FixBorders
            // picks each frame from the neighbours' codes.
            for (int yy = y - 1; yy <= (y + 1); yy++)
            {
                if (yy >= 0 && yy < m_mapHeight)
                {
                    for (int xx = x - 1; xx <= x + 1; xx++)
                    {
                        if (xx >= 0 && xx < m_mapWidth)
                        {
                            UpdateTileBorder2(xx, yy);
                            UpdateTileBorder2(xx, yy);
                            UpdateTileBorder2(xx, yy);
                            UpdateTileBorder2(xx, yy);
                        }
                    }
                }
            }
        }
        #region Methodes de Precalc de Bordures

        /// <summary>
        /// Adds edge and diagonal border bits for one cell, using the same neighbour rules as the
        /// first sweep of PrecalcBorders. A cell whose TypeNew is not typeToPrecalc is left alone.
        /// </summary>
        internal void UpdateTileBorder(int x, int y, byte typeToPrecalc)
        {
            int tile_position;
            STRUCT_TILE currentTile;
            STRUCT_TILE curTileLeft;
            STRUCT_TILE curTileUpLeft;
            STRUCT_TILE curTileUp;
            STRUCT_TILE curTileUpRight;
            STRUCT_TILE curTileRight;
            STRUCT_TILE curTileDownRight;
            STRUCT_TILE curTileDown;
            STRUCT_TILE curTileDownLeft;

            int frame = 1;
            // Type 4 maps to border type 0, and types 1 to 3 map to themselves. This value is ORed
            // into m_trg_border_type in the same nibble as each border bit.
            byte border_type = TranslateToBorderType(typeToPrecalc);
            tile_position = y * m_mapWidth + x;

            currentTile = m_MapData[tile_position];
            byte curTileType = currentTile.TypeNew;
            if (curTileType != typeToPrecalc) return;

            // Off-map neighbours stay as freshly made tiles, and only neighbours inside the map
            // get m_trg_border_ok set. Every rule below tests that flag first, so a side facing
            // the map edge gets no border.
            curTileLeft = new STRUCT_TILE();
            curTileUpLeft = new STRUCT_TILE();
            curTileUp = new STRUCT_TILE();
            curTileUpRight = new STRUCT_TILE();
            curTileRight = new STRUCT_TILE();
            curTileDownRight = new STRUCT_TILE();
            curTileDown = new STRUCT_TILE();
            curTileDownLeft = new STRUCT_TILE();

            if (x > 0)
            {
                curTileLeft = GetTile(x - 1, y);
                curTileLeft.m_trg_border_ok = true;

                if (y > 0)
                {
                    curTileUpLeft = GetTile(x - 1, y - 1);
                    curTileUpLeft.m_trg_border_ok = true;
                }
                if (y < (m_mapHeight - 1))
                {
                    curTileDownLeft = GetTile(x - 1, y + 1);
                    curTileDownLeft.m_trg_border_ok = true;
                }
            }
            if (x < m_mapWidth - 1)
            {
                curTileRight = GetTile(x + 1, y);
                curTileRight.m_trg_border_ok = true;
                if (y > 0)
                {
                    curTileUpRight = GetTile(x + 1, y - 1);
                    curTileUpRight.m_trg_border_ok = true;
                }
                if (y < (m_mapHeight - 1))
                {
                    curTileDownRight = GetTile(x + 1, y + 1);
                    curTileDownRight.m_trg_border_ok = true;
                }
            }
            if (y > 0)
            {
                curTileUp = GetTile(x, y - 1);
                curTileUp.m_trg_border_ok = true;
            }
            if (y < (m_mapHeight - 1))
            {
                curTileDown = GetTile(x, y + 1);
                curTileDown.m_trg_border_ok = true;
            }

            // For facing 16 the straight sides checked are bottom and left, for 32 top and left,
            // for 48 top and right, and for 64 bottom and right. Each facing also gets one
            // diagonal nibble. Any other value is a full cell with all four edges checked.
            switch (currentTile.TriFacingNew)
            {
                case 16:
                    {
                        // Facing 16 uses diagonal nibble 0xF0000. The neighbours passed as
                        // horizontal and vertical are the left and lower cells, the ones that
                        // share its straight sides.
                        AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF0000, frame, border_type, curTileLeft, curTileDown, curTileDownLeft, curTileUpLeft, curTileDownRight);
                        // Every side uses the same test: a border is added when the neighbour is
                        // another type, or is a triangle whose straight sides in these rules do
                        // not include the shared side.
                        if (curTileDown.m_trg_border_ok)
                        {
                            if ((curTileDown.TypeNew != typeToPrecalc)
                                || (curTileDown.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileDown.TriFacingNew == 64))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF00, frame, border_type, curTileUp);
                        }
                        if (curTileLeft.m_trg_border_ok)
                        {
                            if ((curTileLeft.TypeNew != typeToPrecalc)
                                || (curTileLeft.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileLeft.TriFacingNew == 32))
                            {
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF000, frame, border_type, curTileRight);
                                // Returning here or breaking below ends the same way, since the
                                // work for this cell is complete.
                                return;
                            }
                        }
                        break;
                    }
                case 32:
                    {
                        AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF00000, frame, border_type, curTileLeft, curTileUp, curTileUpLeft, curTileDownLeft, curTileUpRight);
                        if (curTileUp.m_trg_border_ok)
                        {
                            if ((curTileUp.TypeNew != typeToPrecalc)
                                || (curTileUp.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileUp.TriFacingNew == 48))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF, frame, border_type, curTileDown);
                        }
                        if (curTileLeft.m_trg_border_ok)
                        {
                            if ((curTileLeft.TypeNew != typeToPrecalc)
                                || (curTileLeft.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileLeft.TriFacingNew == 16))
                            {
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF000, frame, border_type, curTileRight);
                                return;
                            }
                        }
                        break;
                    }
                case 48:
                    {
                        AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF000000, frame, border_type, curTileRight, curTileUp, curTileUpRight, curTileDownRight, curTileUpLeft);
                        if (curTileUp.m_trg_border_ok)
                        {
                            if ((curTileUp.TypeNew != typeToPrecalc)
                                || (curTileUp.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileUp.TriFacingNew == 32))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF, frame, border_type, curTileDown);
                        }
                        if (curTileRight.m_trg_border_ok)
                        {
                            if ((curTileRight.TypeNew != typeToPrecalc)
                                || (curTileRight.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileRight.TriFacingNew == 64))
                            {
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF0, frame, border_type, curTileLeft);
                                return;
                            }
                        }
                        break;
                    }
                case 64:
                    {
                        AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF0000000, frame, border_type, curTileRight, curTileDown, curTileDownRight, curTileUpRight, curTileDownLeft);
                        if (curTileDown.m_trg_border_ok)
                        {
                            if ((curTileDown.TypeNew != typeToPrecalc)
                                || (curTileDown.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileDown.TriFacingNew == 16))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF00, frame, border_type, curTileUp);
                        }
                        if (curTileRight.m_trg_border_ok)
                        {
                            if ((curTileRight.TypeNew != typeToPrecalc)
                                || (curTileRight.TriFacingNew == currentTile.TriFacingNew)
                                || (curTileRight.TriFacingNew == 48))
                            {
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF0, frame, border_type, curTileLeft);
                                return;
                            }
                        }
                        break;
                    }
                // Full cell: each edge is tested against its neighbour, and the opposite neighbour
                // is passed as the depth tile that can set bit 3.
                default:
                    {
                        if (curTileLeft.m_trg_border_ok)
                        {
                            if ((curTileLeft.TypeNew != typeToPrecalc)
                                || (curTileLeft.TriFacingNew == 16)
                                || (curTileLeft.TriFacingNew == 32))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF000, frame, border_type, curTileRight);
                        }
                        if (curTileRight.m_trg_border_ok)
                        {
                            if ((curTileRight.TypeNew != typeToPrecalc)
                                || (curTileRight.TriFacingNew == 64)
                                || (curTileRight.TriFacingNew == 48))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF0, frame, border_type, curTileLeft);
                        }
                        if (curTileUp.m_trg_border_ok)
                        {
                            if ((curTileUp.TypeNew != typeToPrecalc)
                                || (curTileUp.TriFacingNew == 48)
                                || (curTileUp.TriFacingNew == 32))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF, frame, border_type, curTileDown);
                        }
                        if (curTileDown.m_trg_border_ok)
                        {
                            if ((curTileDown.TypeNew != typeToPrecalc)
                                || (curTileDown.TriFacingNew == 64)
                                || (curTileDown.TriFacingNew == 16))
                                AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF00, frame, border_type, curTileUp);
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Recomputes the frame bits of one cell from its neighbours' current codes through
        /// FixBorders.
        /// </summary>
        internal void UpdateTileBorder2(int x, int y)
        {
            int tile_position;
            STRUCT_TILE currentTile;
            STRUCT_TILE curTileLeft;
            STRUCT_TILE curTileUpLeft;
            STRUCT_TILE curTileUp;
            STRUCT_TILE curTileUpRight;
            STRUCT_TILE curTileRight;
            STRUCT_TILE curTileDownRight;
            STRUCT_TILE curTileDown;
            STRUCT_TILE curTileDownLeft;

            curTileLeft = new STRUCT_TILE();
            curTileUpLeft = new STRUCT_TILE();
            curTileUp = new STRUCT_TILE();
            curTileUpRight = new STRUCT_TILE();
            curTileRight = new STRUCT_TILE();
            curTileDownRight = new STRUCT_TILE();
            curTileDown = new STRUCT_TILE();
            curTileDownLeft = new STRUCT_TILE();

            if (x > 0)
            {
                curTileLeft = GetTile(x - 1, y);
                curTileLeft.m_trg_border_ok = true;

                if (y > 0)
                {
                    curTileUpLeft = GetTile(x - 1, y - 1);
                    curTileUpLeft.m_trg_border_ok = true;
                }
                if (y < (m_mapHeight - 1))
                {
                    curTileDownLeft = GetTile(x - 1, y + 1);
                    curTileDownLeft.m_trg_border_ok = true;
                }
            }
            if (x < m_mapWidth - 1)
            {
                curTileRight = GetTile(x + 1, y);
                curTileRight.m_trg_border_ok = true;
                if (y > 0)
                {
                    curTileUpRight = GetTile(x + 1, y - 1);
                    curTileUpRight.m_trg_border_ok = true;
                }
                if (y < (m_mapHeight - 1))
                {
                    curTileDownRight = GetTile(x + 1, y + 1);
                    curTileDownRight.m_trg_border_ok = true;
                }
            }
            if (y > 0)
            {
                curTileUp = GetTile(x, y - 1);
                curTileUp.m_trg_border_ok = true;
            }
            if (y < (m_mapHeight - 1))
            {
                curTileDown = GetTile(x, y + 1);
                curTileDown.m_trg_border_ok = true;
            }

            tile_position = y * m_mapWidth + x;
            uint currentTileBorders = m_MapData[tile_position].m_trg_border;
            // A cell with no border bits keeps all-zero codes and needs no frame.
            if (currentTileBorders == 0)
                return;
            currentTile = m_MapData[tile_position];

            curTileLeft = new STRUCT_TILE();
            curTileUpLeft = new STRUCT_TILE();
            curTileUp = new STRUCT_TILE();
            curTileUpRight = new STRUCT_TILE();
            curTileRight = new STRUCT_TILE();
            curTileDownRight = new STRUCT_TILE();
            curTileDown = new STRUCT_TILE();
            curTileDownLeft = new STRUCT_TILE();

            if (x > 0)
            {
                curTileLeft = GetTile(x - 1, y);
                curTileLeft.m_trg_border_ok = true;

                if (y > 0)
                {
                    curTileUpLeft = GetTile(x - 1, y - 1);
                    curTileUpLeft.m_trg_border_ok = true;
                }
                if (y < (m_mapHeight - 1))
                {
                    curTileDownLeft = GetTile(x - 1, y + 1);
                    curTileDownLeft.m_trg_border_ok = true;
                }
            }
            if (x < m_mapWidth - 1)
            {
                curTileRight = GetTile(x + 1, y);
                curTileRight.m_trg_border_ok = true;
                if (y > 0)
                {
                    curTileUpRight = GetTile(x + 1, y - 1);
                    curTileUpRight.m_trg_border_ok = true;
                }
                if (y < (m_mapHeight - 1))
                {
                    curTileDownRight = GetTile(x + 1, y + 1);
                    curTileDownRight.m_trg_border_ok = true;
                }
            }
            if (y > 0)
            {
                curTileUp = GetTile(x, y - 1);
                curTileUp.m_trg_border_ok = true;
            }
            if (y < (m_mapHeight - 1))
            {
                curTileDown = GetTile(x, y + 1);
                curTileDown.m_trg_border_ok = true;
            }

            FixBorders(tile_position, currentTile, curTileLeft, curTileUpLeft, curTileUp, curTileUpRight, curTileRight, curTileDownRight, curTileDown, curTileDownLeft);
        }

        /// <summary>
        /// Sets one edge nibble of m_trg_border. From the callers' neighbour tests, 0xF is the top
        /// edge, 0xF0 the right, 0xF00 the bottom and 0xF000 the left. The low three bits hold the
        /// frame and bit 3 the depth flag.
        /// </summary>
        internal void AddEncodedBorderHV(byte typeToPrecalc, int tile_index, uint mask_direction, int frame, int border_type, STRUCT_TILE depthTile)
        {
            if (depthTile.m_trg_border_ok)
            {
                // Bit 3 is set when the cell on the far side also breaks the surface, by being
                // another type or any triangle. A cell with other types above and below gets 1 | 8
                // = 9 in its top nibble, before FixBorderFrame replaces the low three bits.
                if ((depthTile.TypeNew != typeToPrecalc) || (depthTile.TriFacingNew != 0))
                {
                    frame = frame | 8;
                }
            }
            // A mask other than the four edge masks adds nothing. border_type goes into the same
            // nibble of m_trg_border_type, and both fields are ORed, so a rebuild must clear them
            // first.
            switch (mask_direction)
            {
                case 0xF:
                    m_MapData[tile_index].m_trg_border |= (uint)frame;
                    m_MapData[tile_index].m_trg_border_type |= (uint)border_type;
                    break;
                case 0xF0:
                    m_MapData[tile_index].m_trg_border |= (uint)(frame << 4);
                    m_MapData[tile_index].m_trg_border_type |= (uint)(border_type << 4);
                    break;
                case 0xF00:
                    m_MapData[tile_index].m_trg_border |= (uint)(frame << 8);
                    m_MapData[tile_index].m_trg_border_type |= (uint)(border_type << 8);
                    break;
                case 0xF000:
                    m_MapData[tile_index].m_trg_border |= (uint)(frame << 12);
                    m_MapData[tile_index].m_trg_border_type |= (uint)(border_type << 12);
                    break;
            }
        }

        /// <summary>
        /// Sets the diagonal nibble of a triangle cell: 0xF0000, 0xF00000, 0xF000000 or 0xF0000000
        /// for facings 16, 32, 48 and 64. Bit 3 is set when the cell is thinly backed by same-type
        /// neighbours, as scored below.
        /// </summary>
        internal void AddEncodedBorderDiag(byte typeToPrecalc, int tile_index, uint mask_direction, int frame, int border_type, STRUCT_TILE depthTileH, STRUCT_TILE depthTileV, STRUCT_TILE depthTileDiag, STRUCT_TILE depthTileDiag2, STRUCT_TILE depthTileDiag3)
        {
            // Scores the two neighbours on the triangle's straight sides: a same-type full cell
            // counts 2, a same-type triangle counts 1, and anything else counts 0.
            int nbSingleSide = 0;
            if (depthTileH.m_trg_border_ok)
            {
                if (depthTileH.TypeNew == typeToPrecalc)
                {
                    if (depthTileH.TriFacingNew != 0)
                        nbSingleSide++;
                    else nbSingleSide += 2;
                }
            }
            if (depthTileV.m_trg_border_ok)
            {
                if (depthTileV.TypeNew == typeToPrecalc)
                {
                    if (depthTileV.TriFacingNew != 0)
                        nbSingleSide++;
                    else nbSingleSide += 2;
                }
            }
            // With a score of 2 or less, 10 is added (which prevents bit 3) when either of these
            // holds: the corner cell between the straight sides is same-type and full, or one of
            // the other two diagonal cells is same-type and either full or sharing this facing.
            if (nbSingleSide <= 2)
            {
                if ((depthTileDiag.m_trg_border_ok && (depthTileDiag.TypeNew == typeToPrecalc) && (depthTileDiag.TriFacingNew == 0))
                    || (depthTileDiag2.m_trg_border_ok && (depthTileDiag2.TypeNew == typeToPrecalc) && ((depthTileDiag2.TriFacingNew == 0) || ((depthTileDiag2.TriFacingNew == m_MapData[tile_index].TriFacingNew))))
                    || (depthTileDiag3.m_trg_border_ok && (depthTileDiag3.TypeNew == typeToPrecalc) && ((depthTileDiag3.TriFacingNew == 0) || ((depthTileDiag3.TriFacingNew == m_MapData[tile_index].TriFacingNew)))))
                    nbSingleSide += 10;
            }
            // Example: a full same-type cell on the left and a cell of another type below score 2,
            // so with no qualifying diagonal cell the frame becomes 1 | 8 = 9. Two full same-type
            // neighbours score 4 and leave the frame at 1.
            if (nbSingleSide <= 2)
            {
                frame = frame | 8;
            }
            // Masks other than the four diagonal ones add nothing.
            switch (mask_direction)
            {
                case 0xF0000:
                    {
                        m_MapData[tile_index].m_trg_border |= (uint)(frame << 16);
                        m_MapData[tile_index].m_trg_border_type |= (uint)(border_type << 16);
                    }
                    break;
                case 0xF00000:
                    {
                        m_MapData[tile_index].m_trg_border |= (uint)(frame << 20);
                        m_MapData[tile_index].m_trg_border_type |= (uint)(border_type << 20);
                    }
                    break;
                case 0xF000000:
                    {
                        m_MapData[tile_index].m_trg_border |= (uint)(frame << 24);
                        m_MapData[tile_index].m_trg_border_type |= (uint)(border_type << 24);
                    }
                    break;
                case 0xF0000000:
                    {
                        m_MapData[tile_index].m_trg_border |= (uint)(frame << 28);
                        m_MapData[tile_index].m_trg_border_type |= (uint)(border_type << 28);
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks the frame of each border nibble the cell has from whether the two cells along that
        /// border line carry the same nibble. Both give 3, only the first checked gives 4, only the
        /// second gives 2, and neither gives 1. Bit 3 is kept.
        /// </summary>
        internal void FixBorders(int tile_index, STRUCT_TILE tile, STRUCT_TILE tileLeft, STRUCT_TILE tileUpLeft, STRUCT_TILE tileUp, STRUCT_TILE tileUpRight, STRUCT_TILE tileRight, STRUCT_TILE tileDownRight, STRUCT_TILE tileDown, STRUCT_TILE tileDownLeft)
        {
            int adjacentBorders;
            bool side1OK, side2OK;

            // Top edge, left checked first: a top border that continues only to the right gets
            // frame 2, only to the left 4, both ways 3, and an isolated one 1.
            if ((tile.m_trg_border & 0xF) != 0)
            {
                side1OK = tileLeft.m_trg_border_ok && ((tileLeft.m_trg_border & 0xF) != 0);
                side2OK = tileRight.m_trg_border_ok && ((tileRight.m_trg_border & 0xF) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;
                FixBorderFrame(tile_index, 0, adjacentBorders);
            }
            // Bottom edge checks right first, so a bottom border that continues only to the right
            // gets frame 4.
            if ((tile.m_trg_border & 0xF00) != 0)
            {
                side1OK = tileRight.m_trg_border_ok && ((tileRight.m_trg_border & 0xF00) != 0);
                side2OK = tileLeft.m_trg_border_ok && ((tileLeft.m_trg_border & 0xF00) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;

                FixBorderFrame(tile_index, 8, adjacentBorders);
            }
            // Left edge checks the cell below first, then the cell above.
            if ((tile.m_trg_border & 0xF000) != 0)
            {
                side1OK = tileDown.m_trg_border_ok && ((tileDown.m_trg_border & 0xF000) != 0);
                side2OK = tileUp.m_trg_border_ok && ((tileUp.m_trg_border & 0xF000) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;

                FixBorderFrame(tile_index, 12, adjacentBorders);
            }
            // Right edge checks the cell above first, then the cell below.
            if ((tile.m_trg_border & 0xF0) != 0)
            {
                side1OK = tileUp.m_trg_border_ok && ((tileUp.m_trg_border & 0xF0) != 0);
                side2OK = tileDown.m_trg_border_ok && ((tileDown.m_trg_border & 0xF0) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;

                FixBorderFrame(tile_index, 4, adjacentBorders);
            }
            // Diagonal nibbles compare the cells along the slope: facing 16 looks up-left then
            // down-right, 32 (shift 20) up-right then down-left, 48 (shift 24) down-right then
            // up-left, and 64 (shift 28) down-left then up-right.
            if ((tile.m_trg_border & 0xF0000) != 0)
            {
                side1OK = tileUpLeft.m_trg_border_ok && ((tileUpLeft.m_trg_border & 0xF0000) != 0);
                side2OK = tileDownRight.m_trg_border_ok && ((tileDownRight.m_trg_border & 0xF0000) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;

                FixBorderFrame(tile_index, 16, adjacentBorders);
            }
            if ((tile.m_trg_border & 0xF0000000) != 0)
            {
                side1OK = tileDownLeft.m_trg_border_ok && ((tileDownLeft.m_trg_border & 0xF0000000) != 0);
                side2OK = tileUpRight.m_trg_border_ok && ((tileUpRight.m_trg_border & 0xF0000000) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;

                FixBorderFrame(tile_index, 28, adjacentBorders);
            }
            if ((tile.m_trg_border & 0xF00000) != 0)
            {
                side1OK = tileUpRight.m_trg_border_ok && ((tileUpRight.m_trg_border & 0xF00000) != 0);
                side2OK = tileDownLeft.m_trg_border_ok && ((tileDownLeft.m_trg_border & 0xF00000) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;

                FixBorderFrame(tile_index, 20, adjacentBorders);
            }
            if ((tile.m_trg_border & 0xF000000) != 0)
            {
                side1OK = tileDownRight.m_trg_border_ok && ((tileDownRight.m_trg_border & 0xF000000) != 0);
                side2OK = tileUpLeft.m_trg_border_ok && ((tileUpLeft.m_trg_border & 0xF000000) != 0);
                if (side1OK)
                {
                    if (side2OK) adjacentBorders = 3;
                    else adjacentBorders = 4;
                }
                else if (side2OK)
                    adjacentBorders = 2;
                else adjacentBorders = 1;

                FixBorderFrame(tile_index, 24, adjacentBorders);
            }
        }

        /// <summary>
        /// Replaces the three frame bits of the nibble at shift_direction with frame, keeping bit 3
        /// and every other nibble.
        /// </summary>
        internal void FixBorderFrame(int tile_index, int shift_direction, int frame)
        {
            uint clearMask = (uint)(0x7 << shift_direction);

            // x ^= (x & mask) clears only the masked bits. With nibble 9 at shift 4 the code is
            // 0x90: mask 0x70 picks 0x10, the xor leaves 0x80, and frame 3 gives 0x80 | 0x30 =
            // 0xB0.
            m_MapData[tile_index].m_trg_border ^= (m_MapData[tile_index].m_trg_border & clearMask);
            m_MapData[tile_index].m_trg_border |= (uint)(frame << shift_direction);
        }

        /// <summary>
        /// Zeros border codes, border types and m_trg_border_ok on every cell. The border passes OR
        /// into these fields, so this must come before any full rebuild.
        /// </summary>
        public void ClearPrecalcBorders()
        {
            int ii, jj, index;
            for (jj = 0; jj < m_mapHeight; jj++)
            {
                for (ii = 0; ii < m_mapWidth; ii++)
                {
                    index = jj * m_mapWidth + ii;
                    m_MapData[index].m_trg_border = 0;
                    m_MapData[index].m_trg_border_type = 0;
                    m_MapData[index].m_trg_border_ok = false;
                }
            }
        }

        /// <summary>
        /// Full rebuild: clear, then one pass per tile type in the order 4, 3, 1, 2. Each pass ends
        /// with a frame fix over every cell that has border bits, including cells set by earlier
        /// passes, so the last pass leaves every frame based on the final codes.
        /// </summary>
        public void PrecalcAllBorders()
        {
            ClearPrecalcBorders();
            PrecalcBorders(4);
            PrecalcBorders(3);
            PrecalcBorders(1);
            PrecalcBorders(2);
        }

        /// <summary>
        /// Types other than 1, 2 and 3 give 0, the same as type 4.
        /// </summary>
        public byte TranslateToBorderType(int tile_type)
        {
            switch (tile_type)
            {
                case 4:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// One type's pass over the whole map. The first sweep adds bits to every cell of
        /// typeToPrecalc. Frames are fixed in a second sweep, because a frame depends on neighbour
        /// bits that the first sweep may set later in row order.
        /// </summary>
        public void PrecalcBorders(byte typeToPrecalc)
        {
            int ii, jj;
            int tile_position;
            STRUCT_TILE currentTile;
            STRUCT_TILE curTileLeft;
            STRUCT_TILE curTileUpLeft;
            STRUCT_TILE curTileUp;
            STRUCT_TILE curTileUpRight;
            STRUCT_TILE curTileRight;
            STRUCT_TILE curTileDownRight;
            STRUCT_TILE curTileDown;
            STRUCT_TILE curTileDownLeft;
            byte curTileType;

            // Every border starts as frame 1, which FixBorderFrame later replaces with a value
            // from 1 to 4.
            int frame = 1;
            int border_type = TranslateToBorderType(typeToPrecalc);
            for (jj = 0; jj < m_mapHeight; jj++)
            {
                for (ii = 0; ii < m_mapWidth; ii++)
                {
                    tile_position = jj * m_mapWidth + ii;

                    currentTile = m_MapData[tile_position];
                    curTileType = currentTile.TypeNew;
                    // Only cells of typeToPrecalc get bits in this pass.
                    if (curTileType != typeToPrecalc) continue;

                    curTileLeft = new STRUCT_TILE();
                    curTileUpLeft = new STRUCT_TILE();
                    curTileUp = new STRUCT_TILE();
                    curTileUpRight = new STRUCT_TILE();
                    curTileRight = new STRUCT_TILE();
                    curTileDownRight = new STRUCT_TILE();
                    curTileDown = new STRUCT_TILE();
                    curTileDownLeft = new STRUCT_TILE();

                    if (ii > 0)
                    {
                        curTileLeft = GetTile(ii - 1, jj);
                        curTileLeft.m_trg_border_ok = true;

                        if (jj > 0)
                        {
                            curTileUpLeft = GetTile(ii - 1, jj - 1);
                            curTileUpLeft.m_trg_border_ok = true;
                        }
                        if (jj < (m_mapHeight - 1))
                        {
                            curTileDownLeft = GetTile(ii - 1, jj + 1);
                            curTileDownLeft.m_trg_border_ok = true;
                        }
                    }
                    if (ii < m_mapWidth - 1)
                    {
                        curTileRight = GetTile(ii + 1, jj);
                        curTileRight.m_trg_border_ok = true;
                        if (jj > 0)
                        {
                            curTileUpRight = GetTile(ii + 1, jj - 1);
                            curTileUpRight.m_trg_border_ok = true;
                        }
                        if (jj < (m_mapHeight - 1))
                        {
                            curTileDownRight = GetTile(ii + 1, jj + 1);
                            curTileDownRight.m_trg_border_ok = true;
                        }
                    }
                    if (jj > 0)
                    {
                        curTileUp = GetTile(ii, jj - 1);
                        curTileUp.m_trg_border_ok = true;
                    }
                    if (jj < (m_mapHeight - 1))
                    {
                        curTileDown = GetTile(ii, jj + 1);
                        curTileDown.m_trg_border_ok = true;
                    }

                    // These are the same rules that UpdateTileBorder(x, y, type) applies to a
                    // single cell.
                    switch (currentTile.TriFacingNew)
                    {
                        case 16:
                            {
                                AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF0000, frame, border_type, curTileLeft, curTileDown, curTileDownLeft, curTileUpLeft, curTileDownRight);
                                if (curTileDown.m_trg_border_ok)
                                {
                                    if ((curTileDown.TypeNew != typeToPrecalc) || (curTileDown.TriFacingNew == 64) || (curTileDown.TriFacingNew == 16))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF00, frame, border_type, curTileUp);
                                }
                                if (curTileLeft.m_trg_border_ok)
                                {
                                    if ((curTileLeft.TypeNew != typeToPrecalc) || (curTileLeft.TriFacingNew == 16) || (curTileLeft.TriFacingNew == 32))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF000, frame, border_type, curTileRight);
                                }
                                break;
                            }
                        case 32:
                            {
                                AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF00000, frame, border_type, curTileLeft, curTileUp, curTileUpLeft, curTileDownLeft, curTileUpRight);
                                if (curTileUp.m_trg_border_ok)
                                {
                                    if ((curTileUp.TypeNew != typeToPrecalc) || (curTileUp.TriFacingNew == 48) || (curTileUp.TriFacingNew == 32))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF, frame, border_type, curTileDown);
                                }
                                if (curTileLeft.m_trg_border_ok)
                                {
                                    if ((curTileLeft.TypeNew != typeToPrecalc) || (curTileLeft.TriFacingNew == 16) || (curTileLeft.TriFacingNew == 32))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF000, frame, border_type, curTileRight);
                                }
                                break;
                            }
                        case 48:
                            {
                                AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF000000, frame, border_type, curTileRight, curTileUp, curTileUpRight, curTileDownRight, curTileUpLeft);
                                if (curTileUp.m_trg_border_ok)
                                {
                                    if ((curTileUp.TypeNew != typeToPrecalc) || (curTileUp.TriFacingNew == 48) || (curTileUp.TriFacingNew == 32))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF, frame, border_type, curTileDown);
                                }
                                if (curTileRight.m_trg_border_ok)
                                {
                                    if ((curTileRight.TypeNew != typeToPrecalc) || (curTileRight.TriFacingNew == 64) || (curTileRight.TriFacingNew == 48))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF0, frame, border_type, curTileLeft);
                                }
                                break;
                            }
                        case 64:
                            {
                                AddEncodedBorderDiag(typeToPrecalc, tile_position, 0xF0000000, frame, border_type, curTileRight, curTileDown, curTileDownRight, curTileUpRight, curTileDownLeft);
                                if (curTileDown.m_trg_border_ok)
                                {
                                    if ((curTileDown.TypeNew != typeToPrecalc) || (curTileDown.TriFacingNew == 64) || (curTileDown.TriFacingNew == 16))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF00, frame, border_type, curTileUp);
                                }
                                if (curTileRight.m_trg_border_ok)
                                {
                                    if ((curTileRight.TypeNew != typeToPrecalc) || (curTileRight.TriFacingNew == 64) || (curTileRight.TriFacingNew == 48))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF0, frame, border_type, curTileLeft);
                                }
                                break;
                            }
                        default:
                            {
                                if (curTileLeft.m_trg_border_ok)
                                {
                                    if ((curTileLeft.TypeNew != typeToPrecalc) || (curTileLeft.TriFacingNew == 16) || (curTileLeft.TriFacingNew == 32))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF000, frame, border_type, curTileRight);
                                }
                                if (curTileRight.m_trg_border_ok)
                                {
                                    if ((curTileRight.TypeNew != typeToPrecalc) || (curTileRight.TriFacingNew == 64) || (curTileRight.TriFacingNew == 48))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF0, frame, border_type, curTileLeft);
                                }
                                if (curTileUp.m_trg_border_ok)
                                {
                                    if ((curTileUp.TypeNew != typeToPrecalc) || (curTileUp.TriFacingNew == 48) || (curTileUp.TriFacingNew == 32))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF, frame, border_type, curTileDown);
                                }
                                if (curTileDown.m_trg_border_ok)
                                {
                                    if ((curTileDown.TypeNew != typeToPrecalc) || (curTileDown.TriFacingNew == 64) || (curTileDown.TriFacingNew == 16))
                                        AddEncodedBorderHV(typeToPrecalc, tile_position, 0xF00, frame, border_type, curTileUp);
                                }
                                break;
                            }
                    }
                }
            }
            // Cells with no border bits are skipped and keep zero codes.
            for (jj = 0; jj < m_mapHeight; jj++)
            {
                for (ii = 0; ii < m_mapWidth; ii++)
                {
                    tile_position = jj * m_mapWidth + ii;
                    uint currentTileBorders = m_MapData[tile_position].m_trg_border;
                    if (currentTileBorders == 0)
                        continue;
                    currentTile = m_MapData[tile_position];

                    curTileLeft = new STRUCT_TILE();
                    curTileUpLeft = new STRUCT_TILE();
                    curTileUp = new STRUCT_TILE();
                    curTileUpRight = new STRUCT_TILE();
                    curTileRight = new STRUCT_TILE();
                    curTileDownRight = new STRUCT_TILE();
                    curTileDown = new STRUCT_TILE();
                    curTileDownLeft = new STRUCT_TILE();

                    if (ii > 0)
                    {
                        curTileLeft = GetTile(ii - 1, jj);
                        curTileLeft.m_trg_border_ok = true;

                        if (jj > 0)
                        {
                            curTileUpLeft = GetTile(ii - 1, jj - 1);
                            curTileUpLeft.m_trg_border_ok = true;
                        }
                        if (jj < (m_mapHeight - 1))
                        {
                            curTileDownLeft = GetTile(ii - 1, jj + 1);
                            curTileDownLeft.m_trg_border_ok = true;
                        }
                    }
                    if (ii < m_mapWidth - 1)
                    {
                        curTileRight = GetTile(ii + 1, jj);
                        curTileRight.m_trg_border_ok = true;
                        if (jj > 0)
                        {
                            curTileUpRight = GetTile(ii + 1, jj - 1);
                            curTileUpRight.m_trg_border_ok = true;
                        }
                        if (jj < (m_mapHeight - 1))
                        {
                            curTileDownRight = GetTile(ii + 1, jj + 1);
                            curTileDownRight.m_trg_border_ok = true;
                        }
                    }
                    if (jj > 0)
                    {
                        curTileUp = GetTile(ii, jj - 1);
                        curTileUp.m_trg_border_ok = true;
                    }
                    if (jj < (m_mapHeight - 1))
                    {
                        curTileDown = GetTile(ii, jj + 1);
                        curTileDown.m_trg_border_ok = true;
                    }

                    FixBorders(tile_position, currentTile, curTileLeft, curTileUpLeft, curTileUp, curTileUpRight, curTileRight, curTileDownRight, curTileDown, curTileDownLeft);
                }
            }
        }
        /// <summary>
        /// Reloads every cell in place from _datasave, keeping the map size, then rebuilds all
        /// borders because tile types may have changed.
        /// </summary>
        public void ReInitTiles(byte[] _datasave)
        {
            for (int iii = 0; iii < m_MapData.Length; iii++)
            {
                m_MapData[iii].Reload(_datasave, iii);
            }
            PrecalcAllBorders();
        }
        #endregion
        
        #region Methodes Utils

        /// <summary>
        /// Must run before Ark_TilDisplay and Ark_TilSetZ, which use the effect, buffer, camera and
        /// boost layer set up here. Texture slots 5 and 9 must already be loaded.
        /// </summary>
        public void Ark_TilInit(GraphicsDevice _GraphicsDevice, Camera2D _camera, bool _slow)
        {
            m_TilGraphicsDevice = _GraphicsDevice;

            m_basicEffect = new BasicEffect(m_TilGraphicsDevice);
            m_basicEffect.World = m_tilCamera;
            m_basicEffect.View = Matrix.CreateLookAt(camPos3, new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f));
            // This first projection covers three viewports; Ark_TilDisplay sets its own projection
            // before each draw.
            m_basicEffect.Projection = Matrix.CreateOrthographicOffCenter(0, _camera.m_viewportWidth * 3, _camera.m_viewportHeight * 3, 0, 0f, 100f);

            m_basicEffect.TextureEnabled = true;

            // The buffer holds all 10000 vertices and is written only from the CPU, and each
            // display call uploads the whole array again.
            vertexBuffer = new VertexBuffer(m_TilGraphicsDevice, typeof(VertexPositionTexture), m_vertexData.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData<VertexPositionTexture>(m_vertexData);

            //Flat Tiles
            for (long ii = 0; ii < m_vertexData.Length; ii++)
            {
                // Only the array changes here. The buffer receives these Z values at the next
                // SetData in Ark_TilDisplay, and the display code never writes Z, so all tiles
                // stay in one plane.
                m_vertexData[ii].Position.Z = 0;
            }

            // Frame counts come from horizontal strips of square frames: a 512 by 64 texture gives
            // 8 frames and a U step of 0.125. A texture narrower than it is tall gives 0 frames
            // and an infinite step.
            m_NbFrameBoost = (m_texture[5].Width / m_texture[5].Height);
            m_boostU = 1f / m_NbFrameBoost;
            m_CurFrameBoost = 0;
            m_CurFrameTimerBoost = 0;
            m_NbFrameBoostDiag = (m_texture[9].Width / m_texture[9].Height);
            m_boostUDiag = 1f / m_NbFrameBoostDiag;
            m_CurFrameBoostDiag = 0;
            m_CurFrameTimerBoostDiag = 0;
            m_mapScale = 1f / 3f;

            m_TilScrollUV = 0;

            m_camera = _camera;

            // The boost layer is created here rather than in the constructor, so m_tilBoost stays
            // null until this method has run.
            m_tilBoost = new CLASS_TILESBOOST(this, _slow);
            m_tilBoost.Ark_TilBInit(_GraphicsDevice, _camera);

            m_borders.Ark_Init();
        }

        public void Ark_TileSetCb(TYPE_CB_CUSTOM_KILL_TILE _cb)
        {
            m_killTileCb = _cb;
        }
        public void Ark_TileSetCreateTileCb(TYPE_CB_CUSTOM_CREATE_TILE _cb)
        {
            m_createTileCb = _cb;
        }

        /// <summary>
        /// Sets the map Z and the boost layer's Z together, so Ark_TilInit must have run.
        /// </summary>
        public void Ark_TilSetZ(float _z, float _zboost)
        {
            m_tilZ = _z;
            m_tilBoost.m_booZ = _zboost;
        }

        /// <summary>
        /// No bounds check. Callers keep 0 &lt;= x &lt; m_mapWidth and 0 &lt;= y &lt; m_mapHeight;
        /// outside that, x reads across a row wrap or the array access throws. Cell (3, 2) on a
        /// 20-wide map is index 43.
        /// </summary>
        public STRUCT_TILE GetTile(int _x, int _y)
        {
            int pos = (_y) * m_mapWidth + _x;
            return m_MapData[pos];
        }

        /// <summary>
        /// Stores the tile at the same row-major index with no bounds check and no border update;
        /// UpdateTileBorder(x, y) brings the border codes in line.
        /// </summary>
        public void SetTile(STRUCT_TILE _tile, int _x, int _y)
        {
            int pos = (_y) * m_mapWidth + _x;
            m_MapData[pos] = _tile;
        }

        /// <summary>
        /// Collision for one cell. Plain cells reuse the static m_collision, so the caller must
        /// finish with the result before the next call.
        /// </summary>
        public CLASS_COL GetCollision(int _x, int _y)
        {
            STRUCT_TILE curTile = GetTile(_x, _y);
            if (curTile.m_attachedWO == 0)
            {
                // A cell with no attached object gets a 64 by 64 box centred on it, so cell (2, 3)
                // is centred at (160, 224).
                m_collision.SetNewRectCollision(new Vector2((_x + 0.5f) * fWIDTH, (_y + 0.5f) * fHEIGHT), iWIDTH, iHEIGHT);
                // Solid when TypeNew is nonzero and the description's low nibble is under 8. A
                // cell with TriFacingNew 0 is a rectangle; otherwise it is a triangle oriented by
                // TriFacing.
                if (curTile.TypeNew != 0 && (curTile.m_description & 0xF) < 8)
                {
                    if (curTile.TriFacingNew == 0)
                        m_collision.SetCollType(CollisionType.RECTANGLE, TriangleFacing.NONE);
                    else m_collision.SetCollType(CollisionType.TRIANGLE, curTile.TriFacing);
                }
                else
                    m_collision.SetCollType(CollisionType.NONE);
                return m_collision;
            }
            // Cells with an attached object defer to the custom callback, which must be set.
            return m_customCollisionCb(curTile.GetWOType(), curTile.GetWOIdx());
        }

        /// <summary>
        /// Cells without an attached object never move; the others ask m_customMovementCb.
        /// </summary>
        public Vector2 GetMovement(int _x, int _y)
        {
            STRUCT_TILE curTile = GetTile(_x, _y);
            if (curTile.m_attachedWO == 0)
            {
                return Vector2.Zero;
            }
            return m_customMovementCb(curTile.GetWOType(), curTile.GetWOIdx());
        }

        /// <summary>
        /// Fills m_life of every cell in _rect according to _sens, and _rect must lie inside the
        /// map. Each value is clamped to 1..255, so no cell starts dead. Other _sens values change
        /// nothing.
        /// </summary>
        public void Ark_InitTileNpc(Rectangle _rect, int _sens, int _lifeMax)
        {
            int ii, jj;
            int index;
            int lifeTile;
            int baseLife;
            switch (_sens)
            {
                // Mode 0 gives each cell a random life below _lifeMax.
                case 0:
                    {
                        for (jj = 0; jj < _rect.Height; jj++)
                        {
                            for (ii = 0; ii < _rect.Width; ii++)
                            {
                                lifeTile = (int)(_lifeMax * CLASS_TOOLS.m_random.NextDouble());
                                if (lifeTile < 1) lifeTile = 1;
                                else if (lifeTile > 255) lifeTile = 255;
                                index = (jj + _rect.Y) * m_mapWidth + ii + _rect.X;
                                m_MapData[index].m_life = (byte)lifeTile;
                            }
                        }
                        break;
                    }
                // Mode 1 ramps life from left to right up to _lifeMax and needs a rectangle at
                // least 2 wide, since the divisor is width minus 1. Width 5 and _lifeMax 100 give
                // 1 (0 clamped), 25, 50, 75 and 100.
                case 1:
                    {
                        for (jj = 0; jj < _rect.Height; jj++)
                        {
                            for (ii = 0; ii < _rect.Width; ii++)
                            {
                                lifeTile = (ii * _lifeMax) / (_rect.Width - 1);
                                if (lifeTile < 1) lifeTile = 1;
                                else if (lifeTile > 255) lifeTile = 255;
                                index = (jj + _rect.Y) * m_mapWidth + ii + _rect.X;
                                m_MapData[index].m_life = (byte)lifeTile;
                            }
                        }
                        break;
                    }
                // Mode 2 is the same ramp from top to bottom and needs a height of at least 2.
                case 2:
                    {
                        for (jj = 0; jj < _rect.Height; jj++)
                        {
                            for (ii = 0; ii < _rect.Width; ii++)
                            {
                                lifeTile = (jj * _lifeMax) / (_rect.Height - 1);
                                if (lifeTile < 1) lifeTile = 1;
                                else if (lifeTile > 255) lifeTile = 255;
                                index = (jj + _rect.Y) * m_mapWidth + ii + _rect.X;
                                m_MapData[index].m_life = (byte)lifeTile;
                            }
                        }
                        break;
                    }
                // Modes 10 to 12 treat _lifeMax as a base and spread over the rest of the range up
                // to 254. With a base of 100, mode 10 adds a random value below 154, giving 100 to
                // 253.
                case 10:
                    {
                        baseLife = _lifeMax;
                        _lifeMax = 254 - _lifeMax;
                        for (jj = 0; jj < _rect.Height; jj++)
                        {
                            for (ii = 0; ii < _rect.Width; ii++)
                            {
                                lifeTile = baseLife + (byte)(_lifeMax * CLASS_TOOLS.m_random.NextDouble());
                                if (lifeTile < 1) lifeTile = 1;
                                else if (lifeTile > 255) lifeTile = 255;
                                index = (jj + _rect.Y) * m_mapWidth + ii + _rect.X;
                                m_MapData[index].m_life = (byte)lifeTile;
                            }
                        }
                        break;
                    }
                case 11:
                    {
                        baseLife = _lifeMax;
                        _lifeMax = 254 - _lifeMax;
                        for (jj = 0; jj < _rect.Height; jj++)
                        {
                            for (ii = 0; ii < _rect.Width; ii++)
                            {
                                // Mode 11 ramps the added part across the width, and mode 12 down
                                // the height, with the same minimum size of 2. A base of 100 and
                                // width 5 give 100, 138, 177, 215 and 254.
                                lifeTile = baseLife + (byte)((ii * _lifeMax) / (_rect.Width - 1));
                                if (lifeTile < 1) lifeTile = 1;
                                else if (lifeTile > 255) lifeTile = 255;
                                index = (jj + _rect.Y) * m_mapWidth + ii + _rect.X;
                                m_MapData[index].m_life = (byte)lifeTile;
                            }
                        }
                        break;
                    }
                case 12:
                    {
                        baseLife = _lifeMax;
                        _lifeMax = 254 - _lifeMax;
                        for (jj = 0; jj < _rect.Height; jj++)
                        {
                            for (ii = 0; ii < _rect.Width; ii++)
                            {
                                lifeTile = baseLife + (byte)((jj * _lifeMax) / (_rect.Height - 1));
                                if (lifeTile < 1) lifeTile = 1;
                                else if (lifeTile > 255) lifeTile = 255;
                                index = (jj + _rect.Y) * m_mapWidth + ii + _rect.X;
                                m_MapData[index].m_life = (byte)lifeTile;
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Takes one life point from each living cell in _rect. A cell reaching 0 becomes passable
        /// with type AUCUN, fires the kill callback if one is set, and is updated in the world map
        /// with no triangle. Returns 1 when every cell in the rectangle is at 0 after the call, and
        /// -1 while any still has life.
        /// </summary>
        public int Ark_KillTileNpc(Rectangle _rect)
        {
            int ii, jj;
            int index;
            int retval = 1;
            for (jj = 0; jj < _rect.Height; jj++)
            {
                for (ii = 0; ii < _rect.Width; ii++)
                {
                    index = (jj + _rect.Y) * m_mapWidth + ii + _rect.X;
                    if (m_MapData[index].m_life > 0)
                    {
                        m_MapData[index].m_life--;
                        if (m_MapData[index].m_life == 0)
                        {
                            m_MapData[index].Hardness = TileCollision.Passable;
                            m_MapData[index].Type = TileType.AUCUN;
                            if (m_killTileCb != null) m_killTileCb(_rect.X + ii, _rect.Y + jj);
                            // The world update runs after the callback, for the same cell
                            // coordinates.
                            m_tilWorld.UpdateTileMap(_rect.X + ii, _rect.Y + jj, TriangleFacing.NONE);
                        }
                        else
                            retval = -1;
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Counterpart of Ark_KillTileNpc. Each cell below 255 gains one life point, and a cell
        /// reaching 255 becomes type UNBRK with Hardness Passable and TriangleFacing.TOP_LEFT in
        /// the world map. Returns 1 once every cell in _rect is at 255, and -1 otherwise.
        /// </summary>
        public int Ark_CreateTileNpc(Rectangle _rect)
        {
            int ii, jj;
            int retval = 1;
            for (jj = 0; jj < _rect.Height; jj++)
            {
                for (ii = 0; ii < _rect.Width; ii++)
                {
                    if (m_MapData[(jj + _rect.Y) * m_mapWidth + ii + _rect.X].m_life < 255)
                    {
                        m_MapData[(jj + _rect.Y) * m_mapWidth + ii + _rect.X].m_life++;
                        if (m_MapData[(jj + _rect.Y) * m_mapWidth + ii + _rect.X].m_life == 255)
                        {
                            m_MapData[(jj + _rect.Y) * m_mapWidth + ii + _rect.X].Hardness = TileCollision.Passable;
                            m_MapData[(jj + _rect.Y) * m_mapWidth + ii + _rect.X].Type = TileType.UNBRK;
                            if (m_createTileCb != null) m_createTileCb(_rect.X + ii, _rect.Y + jj);
                            m_tilWorld.UpdateTileMap(_rect.X + ii, _rect.Y + jj, TriangleFacing.TOP_LEFT);
                        }
                        else
                            retval = -1;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Static, so the stopwatch and the last measured time are shared by all instances. m_ts
        /// holds the elapsed time of the last Start/Stop pair.
        /// </summary>
        static Stopwatch m_stopWatch = new Stopwatch();
        static TimeSpan m_ts;

        public void Ark_TilStartChrono()
        {
            m_stopWatch.Reset();
            m_stopWatch.Start();
        }

        public void Ark_TilStopChrono()
        {
            m_stopWatch.Stop();
            m_ts = m_stopWatch.Elapsed;
        }

        #endregion

        /// <summary>
        /// Copies the camera position into the scroll values that the next Ark_TilDisplay uses. The
        /// zoom is read there from m_mapCamera instead.
        /// </summary>
        public void Ark_TilUpdateZoom(Camera2D _camera)
        {
            m_scrollY = _camera.Position.Y;
            m_scrollX = _camera.Position.X;
        }

        /// <summary>
        /// Queues the map, the boost layer and the border layer in that order. m_tilBoost exists
        /// only after Ark_TilInit.
        /// </summary>
        public void Ark_TilDisplayToZSort()
        {
            CLASS_ZSORT.Ark_ZSortAdd(this);
            CLASS_ZSORT.Ark_ZSortAdd(m_tilBoost);
            CLASS_ZSORT.Ark_ZSortAdd(m_borders);
        }

        /// <summary>
        /// Draws the map for the current scroll. The offset is split into whole tiles, read from
        /// m_MapData, and a sub-tile remainder that goes into the projection. Screen areas off the
        /// map get filler tiles of code 4. Each tile takes a four-vertex slot and one m_TexType
        /// entry, then one draw call is made per slot, and the texture is rebound only when it
        /// changes.
        /// </summary>
        public void Ark_TilDisplay(GameTime _gameTime)
        {
            // The map camera's M11 is taken as the zoom. At 0.5, a 1280-wide viewport covers 2560
            // map units, which is 40 tile columns.
            float fScreenScale = 1f;
            fScreenScale *= m_mapCamera.M11;
            float fScreenRight = m_camera.m_viewportWidth;
            fScreenRight *= (1f / fScreenScale);
            float fScreenBottom = m_camera.m_viewportHeight;
            fScreenBottom *= (1f / fScreenScale);

            // Two extra columns and rows cover the partial tiles at both ends once the view sits a
            // fraction of a tile off the grid, so 40 visible columns give lastColonne 42.
            int lastColonne = (int)(fScreenRight / fWIDTH);
            lastColonne += 2;
            int lastLigne = (int)(fScreenBottom / fHEIGHT);
            lastLigne += 2;

            int nbTileYZ = 0;
            int nbTileXZ = 0;
            // mapyy is the lowest m_scrollY that still shows lastLigne full map rows. Example: 20
            // map rows and 16 full rows on screen give lastLigne 18 and mapyy -1280 + 1152 =
            // -128. At m_scrollY -320 the view starts at row 5, lastLigne drops by 3 to 15, and
            // nbTileYZ = 16 - 15 + 2 = 3 filler rows go below.
            float mapyy = -((float)m_mapHeight * 64f) + (lastLigne * 64f);
            // A positive scroll (the view above or left of the map) counts as 0 here, so no more
            // than the map's own rows and columns are read.
            if (MathHelper.Min(m_scrollY, 0f) < mapyy)
            {
                // Removes the rows that fall below the map's last row. If no map row is left, the
                // method returns without drawing, which also skips the filler tiles and the scroll
                // animation.
                lastLigne += (int)((MathHelper.Min(m_scrollY, 0f) - mapyy) / 64f);
                nbTileYZ = ((int)(fScreenBottom / fHEIGHT)) - lastLigne + 2;
                if (lastLigne <= 0) return;
            }

            // Same clipping for columns: lastColonne shrinks to the columns left on the map, and
            // nbTileXZ filler columns follow them on the right.
            float mapxx = -((float)m_mapWidth * 64f) + (lastColonne * 64f);
            // This clipping keeps ii + iLeftScroll below m_mapWidth in the cell lookup.
            if (MathHelper.Min(m_scrollX, 0f) < mapxx)
            {
                lastColonne += (int)((MathHelper.Min(m_scrollX, 0f) - mapxx) / 64f);
                nbTileXZ = ((int)(fScreenRight / fWIDTH)) - lastColonne + 2;
                if (lastColonne <= 0) return;
            }


            // The projection starts at swLeftj. With a positive scroll it starts at -m_scrollX, so
            // map column 0 lands m_scrollX units in from the left screen edge.
            float swLeftj = -m_scrollX;
            long iLeftScroll;
            long uii;
            if (m_scrollX > 0)
            {
                iLeftScroll = 0;
                // For a positive scroll the offset is negative and the mask wraps it, so m_scrollX
                // 100 gives -100 & 1023 = 924.
                uii = (long)(-(m_scrollX));
                uii &= 1023;
            }
            else
            {
                // Otherwise the offset splits into whole tiles and a remainder. m_scrollX -200
                // gives 200, which the mask rounds down to 192, so iLeftScroll becomes column 3
                // and swLeftj becomes 8. The mask clears the low six bits for offsets below 2^32.
                iLeftScroll = (long)(-(m_scrollX));
                // 64 = TILE_WIDTH*60pxl en 3000x1650
                iLeftScroll &= 0xFFFFFFC0;
                swLeftj = swLeftj - iLeftScroll;
                iLeftScroll /= 64;
                // The offset modulo 1024, which is 16 tiles, picks the texture cell where the
                // first column starts, so the texture repeats every 16 tiles at fixed map
                // positions.
                uii = (long)(-(m_scrollX));
                uii &= 1023;
            }

            float swTopii = -m_scrollY;
            long iTopScroll;
            long uj;
            if (m_scrollY > 0)
            {
                iTopScroll = 0;
                uj = (long)(-(m_scrollY));
                uj &= 1023;
            }
            else
            {
                // Same split for rows: whole tiles go to iTopScroll, the remainder to swTopii.
                iTopScroll = (long)(-(m_scrollY));
                // 64 = TILE_HEIGHT*60pxl en 3000x1650
                iTopScroll &= 0xFFFFFFC0;
                swTopii = swTopii - iTopScroll;
                iTopScroll /= 64;
                uj = (long)(-(m_scrollY));
                uj &= 1023;
            }
            byte description;

            int iTilDispTot = 0;
            int iTilDispLit = 0;
            int jj = 0;
            int ii;

            // A texture cell is 1/16 of the texture. The integer division gives the whole tiles in
            // uii (0 to 15), and dividing by 16 gives U: uii 200 gives cell 3 with U from 0.1875
            // to 0.25, and 924 gives U 0.875. Each column adds 0.0625, and the wrap sampler
            // repeats past 1.
            float fiicurTileU = (uii / 64);
            fiicurTileU /= 16;
            float fiicurTileUEnd = fiicurTileU + 0.0625f;
            float fjcurTileV = (uj / 64);
            fjcurTileV /= 16;
            float fjcurTileVEnd = fjcurTileV + 0.0625f;
            float fjTileV;
            float fjTileVEnd;

            // BG DEHORS TOP
            if (iTopScroll == 0)
            {
                // With the view above the map, filler rows fill the gap from row -(m_scrollY + 63)
                // / 64, truncated toward zero, up to row -1. m_scrollY 100 gives rows -2 and -1.
                for (jj = (int)(-(m_scrollY + 63) / 64); jj < 0; jj++)
                {
                    float fy = jj * 64f;

                    fiicurTileU = (uii / 64);
                    fiicurTileU /= 16;
                    fiicurTileUEnd = fiicurTileU + 0.0625f;

                    if (iLeftScroll == 0)
                        ii = (int)(-(m_scrollX + 63) / 64);
                    else ii = 0;
                    // Filler rows span the screen width plus 2 columns, and they start left of the
                    // map when the view begins there too.
                    for (; ii < (int)(fScreenRight / fWIDTH) + 2; ii++)
                    {
                        // Each quad is written as top-right, bottom-right, top-left, bottom-left,
                        // which a 4-vertex triangle strip draws as two triangles covering the
                        // square.
                        float fx = ii * 64f;
                        // TRIANGLE 1
                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;
                        // Code 4 binds texture slot 3, the _fichierTex2 texture loaded by the
                        // constructors.
                        m_TexType[iTilDispLit++] = 4;

                        fiicurTileU += 0.0625f;
                        fiicurTileUEnd = fiicurTileU + 0.0625f;
                    }
                    // Each row advances V by one texture cell, so the texture stays aligned with
                    // the map grid.
                    fjcurTileV += 0.0625f;
                    fjcurTileVEnd = fjcurTileV + 0.0625f;
                }
            }
            // Map rows: optional filler columns on the left, then the map cells, then optional
            // filler columns on the right.
            for (jj = 0; jj < lastLigne; jj++)
            {
                float fy = jj * 64f;

                fiicurTileU = (uii / 64);
                fiicurTileU /= 16;
                fiicurTileUEnd = fiicurTileU + 0.0625f;

                if (iLeftScroll == 0)
                {
                    // Left filler columns are drawn only when the view starts left of the map, and
                    // they use the same start column as the filler rows.
                    for (ii = (int)(-(m_scrollX + 63) / 64); ii < 0; ii++)
                    {
                        float fx = ii * 64f;
                        // TRIANGLE 1
                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;
                        m_TexType[iTilDispLit++] = 4;

                        fiicurTileU += 0.0625f;
                        fiicurTileUEnd = fiicurTileU + 0.0625f;
                    }
                }
                // COEUR
                for (ii = 0; ii < lastColonne; ii++)
                {
                    // Reads cell (ii + iLeftScroll, jj + iTopScroll). Of the kept bits, 0 to 2 give
                    // the texture number, bit 3 hides the tile and bits 4 to 6 give the triangle
                    // shape. Bit 3 also removes collision through the < 8 test in GetCollision. A
                    // value of 0 is an empty cell and emits nothing.
                    description = (byte)(m_MapData[(jj * m_mapWidth) + (iTopScroll * m_mapWidth) + ii + iLeftScroll].m_description & 0x7F);
                    // Cells with bit 3 set or a shape value other than the listed ones emit
                    // nothing and add no m_TexType entry, so the slots stay packed and the draw
                    // loop stays in step.
                    if (description > 0)
                    {
                        float fx = ii * 64f;

                        if ((description & 8) == 0)
                        {
                            // Texture number 3 scrolls vertically by m_TilScrollUV; every other
                            // texture uses the grid V.
                            if ((description & 7) == 3)
                            {
                                fjTileV = fjcurTileV + m_TilScrollUV;
                                fjTileVEnd = fjcurTileVEnd + m_TilScrollUV;
                            }
                            else
                            {
                                fjTileV = fjcurTileV;
                                fjTileVEnd = fjcurTileVEnd;
                            }

                            // Full cells fill the whole slot. Triangles write three vertices and
                            // skip the fourth, and the draw loop draws them as a single triangle.
                            switch (description & 0x70)
                            {
                                case 0:
                                    {
                                        // TRIANGLE 1
                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot++;
                                        m_TexType[iTilDispLit++] = description;
                                        break;
                                    }
                                // Shape 48 keeps the upper-right half of the cell: top-right,
                                // bottom-right, top-left.
                                case 48:
                                    {
                                        // TRIANGLE TOP_RIGHT
                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        // Stepping by two keeps the next quad on a multiple of 4.
                                        // The skipped vertex holds earlier data but is not drawn.
                                        iTilDispTot += 2;

                                        m_TexType[iTilDispLit++] = description;
                                        break;
                                    }
                                // Shape 16 keeps the lower-left half: bottom-right, bottom-left,
                                // top-left.
                                case 16:
                                    {
                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        iTilDispTot += 2;
                                        m_TexType[iTilDispLit++] = description;
                                        break;
                                    }
                                // Shape 32 keeps the upper-left half: bottom-left, top-left,
                                // top-right.
                                case 32:
                                    {
                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        iTilDispTot += 2;
                                        m_TexType[iTilDispLit++] = description;
                                        break;
                                    }
                                // Shape 64 keeps the lower-right half: top-right, bottom-right,
                                // bottom-left.
                                case 64:
                                    {
                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileV;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot++;

                                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjTileVEnd;

                                        iTilDispTot += 2;

                                        m_TexType[iTilDispLit++] = description;
                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                    }

                    // U advances for every column, drawn or not, so each cell's texture matches
                    // its map position.
                    fiicurTileU += 0.0625f;
                    fiicurTileUEnd = fiicurTileU + 0.0625f;
                }

                // Right filler columns continue the U sequence, so their texture lines up with the
                // last map column.
                if (nbTileXZ > 0)
                {
                    for (ii = lastColonne; ii < (nbTileXZ + lastColonne); ii++)
                    {
                        float fx = ii * 64f;
                        // TRIANGLE 1
                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;
                        m_TexType[iTilDispLit++] = 4;

                        fiicurTileU += 0.0625f;
                        fiicurTileUEnd = fiicurTileU + 0.0625f;
                    }
                }
                fjcurTileV += 0.0625f;
                fjcurTileVEnd = fjcurTileV + 0.0625f;
            }
            // BG DEHORS BOTTOM
            if (nbTileYZ > 0)
            {
                // Bottom filler rows start at the first row below the clipped map and run for
                // nbTileYZ + 2 rows.
                for (jj = lastLigne; jj < (nbTileYZ + lastLigne + 2); jj++)
                {
                    float fy = jj * 64f;

                    fiicurTileU = (uii / 64);
                    fiicurTileU /= 16;
                    fiicurTileUEnd = fiicurTileU + 0.0625f;

                    if (iLeftScroll == 0)
                        ii = (int)(-(m_scrollX + 63) / 64);
                    else ii = 0;
                    for (; ii < (int)(fScreenRight / fWIDTH) + 2; ii++)
                    {
                        float fx = ii * 64f;
                        // TRIANGLE 1
                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 64f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileUEnd;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 0f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileV;

                        iTilDispTot++;

                        m_vertexData[iTilDispTot].Position.X = 0f + fx;
                        m_vertexData[iTilDispTot].Position.Y = 64f + fy;
                        m_vertexData[iTilDispTot].TextureCoordinate.X = fiicurTileU;
                        m_vertexData[iTilDispTot].TextureCoordinate.Y = fjcurTileVEnd;

                        iTilDispTot++;
                        m_TexType[iTilDispLit++] = 4;

                        fiicurTileU += 0.0625f;
                        fiicurTileUEnd = fiicurTileU + 0.0625f;
                    }
                    fjcurTileV += 0.0625f;
                    fjcurTileVEnd = fjcurTileV + 0.0625f;

                }
            }

            // Number of quad slots, equal to the number of m_TexType entries written.
            int imax = iTilDispTot / 4;
            // Sampler and blend states are set again before drawing, through slots 0 to 4, so all
            // five slots must hold textures here.
            m_texture[0].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[1].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[2].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[3].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[4].GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
            m_texture[0].GraphicsDevice.BlendState = m_BlendStateNPAlpha;
            m_texture[1].GraphicsDevice.BlendState = m_BlendStateNPAlpha;
            m_texture[2].GraphicsDevice.BlendState = m_BlendStateNPAlpha;
            m_texture[3].GraphicsDevice.BlendState = m_BlendStateNPAlpha;
            m_texture[4].GraphicsDevice.BlendState = m_BlendStateNPAlpha;

            // The whole 10000-vertex array is uploaded, not only the slots written in this call.
            vertexBuffer.SetData<VertexPositionTexture>(m_vertexData);
            m_TilGraphicsDevice.SetVertexBuffer(vertexBuffer);

            iTilDispTot = 0;
            // prevBG starts at 0, so a first quad with a nonzero texture number binds its texture
            // and applies the pass.
            byte prevBG = 0;
            byte textureCur = (byte)(m_TexType[0] & 0xF);
            // The projection spans one screen in map units, shifted by the sub-tile remainder.
            // With swLeftj 8 and a 2560-unit screen, x runs from 8 to 2568, so column 0 starts 8
            // units left of the screen edge. Top and bottom are swapped so that Y grows downward.
            m_basicEffect.Projection = Matrix.CreateOrthographicOffCenter(swLeftj, (int)fScreenRight + swLeftj, (int)fScreenBottom + swTopii, swTopii, 0f, 100f);
            for (int i = 0; i < imax; i++)
            {
                // Texture number n binds slot n - 1, and filler code 4 binds slot 3.
                textureCur = (byte)(m_TexType[i] & 0xF);
                if (textureCur != prevBG)
                {
                    m_basicEffect.Texture = m_texture[textureCur - 1];
                    m_basicEffect.CurrentTechnique.Passes[0].Apply();
                }
                prevBG = textureCur;
                // A shape code of 0 draws the full two-triangle strip from the slot; any triangle
                // shape draws one triangle from its three vertices.
                if ((m_TexType[i] & 0x70) == 0)
                    m_TilGraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, iTilDispTot, 2);
                else
                    m_TilGraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, iTilDispTot, 1);
                iTilDispTot += 4;
            }
            CLASS_GPH.m_gphDspFlag |= FLG_GPH.DSP_TILES;
            // The texture-3 scroll advances only when the zoom is above 0.5. It drops by 1/1024
            // per call and wraps back into [0, 1), so one full cycle takes 1024 calls.
            if (fScreenScale > 0.5f)
            {
                m_TilScrollUV -= (1f / 1024f);
                if (m_TilScrollUV < 0)
                    m_TilScrollUV++;
            }
        }
    }
}
