/*
 * Draws the border pieces of a tile map owned by a CLASS_TILES, as a CLASS_GPH object that can be
 * queued in CLASS_ZSORT and whose base properties forward to its own m_til fields. Ark_Init must
 * run first: it builds the vertex array and GPU buffer, sized from the map's own vertex data. On
 * each display, Ark_GphDisplay works out from the map camera and scroll how many 64-unit cells are
 * in view and which cell is top-left, storing this in fields. It then calls Ark_TilDisplayBord
 * once per border style. That method splits each visible cell's 32-bit border word into eight
 * 4-bit fields, and Ark_TilAddBorder appends one textured 128-unit quad for each field whose style
 * matches the pass. All quads share one array and one running vertex count, and are uploaded and
 * drawn together with the border texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace GameLibrary.LowLevel
{
    /// <summary>
    /// Has no texture of its own; the map data, camera, graphics device, effect and border texture
    /// all come from the CLASS_TILES it is built with.
    /// </summary>
    public class CLASS_TILES_BORDERS : CLASS_GPH
    {
        /// <summary>
        /// Source of everything drawn: m_MapData, m_mapWidth/m_mapHeight, the scroll, the camera
        /// viewport, m_vertexData (which sets the buffer size) and the device and effect.
        /// </summary>
        private CLASS_TILES m_tiles;

        // ===========================================================================================================

        public bool m_tilCameraOn;

        // ===========================================================================================================

        public FLG_GPH m_tilFlg;

        // ===========================================================================================================

        public uint m_tilRGBAHexa
        {
            get;
            set;
        }

        public Color m_tilRGBAPreMult;
        private Color m_tilRGBAPriv;
        public Color m_tilRGBA;

        private float m_tilZDisplay;
        private float m_tilRotationDisplay;

        // ===========================================================================================================

        public override bool m_gphCameraOn
        {
            // Each m_gph override in this class reads and writes the matching m_til member, so
            // values set through the CLASS_GPH base are held in this object's own fields.
            get
            {
                return m_tilCameraOn;
            }
            set
            {
                m_tilCameraOn = value;
            }
        }

        public short m_tilFrmNb;
        public short m_tilFrmCur;

        public float m_tilVectX;
        public float m_tilVectY;
        public float m_tilSpeed;

        public float m_tilX
        {
            get;
            set;
        }

        public float m_tilY
        {
            get;
            set;
        }

        public float m_tilZ
        {
            get
            {
                // Z is stored divided by 1000 and scaled back on read, so the constructor's 798 is
                // held as 0.798 and reads back as 798.
                return (m_tilZDisplay * 1000f);
            }
            set
            {
                m_tilZDisplay = value / 1000f;
            }
        }
        public float m_tilScaleX
        {
            get;
            set;
        }

        public float m_tilScaleY
        {
            get;
            set;
        }

        public float m_tilRotation
        {
            get
            {
                // Rotation is held as negated radians: setting 90 stores -π/2, and the getter
                // negates and converts back to give 90.
                return -MathHelper.ToDegrees(m_tilRotationDisplay);
            }
            set
            {
                m_tilRotationDisplay = MathHelper.ToRadians(-value);
            }
        }

        // ===========================================================================================================

        public static SamplerState m_SamplerStateWrap;
        /// <summary>
        /// Both states are static, so all instances share them; each Ark_Init call replaces them
        /// with new objects.
        /// </summary>
        public static BlendState m_BlendStateAlpha;

        /// <summary>
        /// m_borVertexData is the CPU copy: Ark_TilAddBorder fills it from index 0 on each display,
        /// and Ark_GphDisplay uploads all of it into m_borVertexBuffer before drawing.
        /// </summary>
        public VertexBuffer m_borVertexBuffer;
        public VertexPositionTexture[] m_borVertexData = null;

        // ===========================================================================================================

        public SHADER_TYPE m_tilShaderType;

        // ===========================================================================================================

        public override float m_gphX
        {
            get
            {
                return m_tilX;
            }
            set
            {
                m_tilX = value;
            }
        }
        public override float m_gphY
        {
            get
            {
                return m_tilY;
            }
            set
            {
                m_tilY = value;
            }
        }
        public override float m_gphZ
        {
            get
            {
                return m_tilZ;
            }
            set
            {
                m_tilZ = value;
            }
        }
        public override float m_gphScaleX
        {
            get
            {
                return m_tilScaleX;
            }
            set
            {
                m_tilScaleX = value;
            }
        }
        public override float m_gphScaleY
        {
            get
            {
                return m_tilScaleY;
            }
            set
            {
                m_tilScaleY = value;
            }
        }
        public override float m_gphRotation
        {
            get
            {
                return m_tilRotation;
            }
            set
            {
                m_tilRotation = value;
            }
        }
        public override FLG_GPH m_gphFlg
        {
            get
            {
                return m_tilFlg;
            }
            set
            {
                m_tilFlg = value;
            }
        }
        public override Color m_gphRGBA
        {
            get
            {
                return m_tilRGBA;
            }
            set
            {
                m_tilRGBA = value;
            }
        }

        public override uint m_gphRGBAHexa
        {
            get
            {
                return m_tilRGBAHexa;
            }
            set
            {
                m_tilRGBAHexa = value;
            }
        }
        
        public override short m_gphFrmCur
        {
            get
            {
                return m_tilFrmCur;
            }
            set
            {
                m_tilFrmCur = value;
            }
        }
        public override short m_gphFrmNb
        {
            get
            {
                return m_tilFrmNb;
            }
            set
            {
                m_tilFrmNb = value;
            }
        }
        public override float m_gphVectX
        {
            get
            {
                return m_tilVectX;
            }
            set
            {
                m_tilVectX = value;
            }
        }
        public override float m_gphVectY
        {
            get
            {
                return m_tilVectY;
            }
            set
            {
                m_tilVectY = value;
            }
        }
        public override float m_gphSpeed
        {
            get
            {
                return m_tilSpeed;
            }
            set
            {
                m_tilSpeed = value;
            }
        }
        public override SHADER_TYPE m_gphShaderType
        {
            get
            {
                return m_tilShaderType;
            }
            set
            {
                m_tilShaderType = value;
            }
        }
        // ===========================================================================================================

        public override void Dispose()
        {
            // Afterwards both the array and the buffer are gone, so Ark_Init has to run again
            // before this object can draw any border piece.
            if (m_borVertexBuffer != null)
                m_borVertexBuffer.Dispose();
            m_borVertexBuffer = null;
            m_borVertexData = null;
        }

        /// <summary>
        /// Constructor, it's initialiaze the tile object
        /// </summary>
        /// <param name="_tiles"></param>
        public CLASS_TILES_BORDERS(CLASS_TILES _tiles)
        {
            m_tiles = _tiles;
            // Goes through the m_tilZ setter, so it is held internally as 0.798.
            m_tilZ = 798f;
        }
        /// <summary>
        /// The clone draws the same map at the same z, from buffers of its own once the source has
        /// them, so disposing one leaves the other whole.
        /// </summary>
        public CLASS_TILES_BORDERS(CLASS_TILES_BORDERS _tiles_borders)
            : base(_tiles_borders)
        {
            m_tiles = _tiles_borders.m_tiles;
            m_tilZ = _tiles_borders.m_tilZ;
            // Buffers are built only when the source has been initialised. Ark_Init sizes them
            // from the shared CLASS_TILES, and it also replaces the static sampler and blend
            // states that all instances read.
            if (_tiles_borders.m_borVertexData != null)
                Ark_Init();
        }
        // ========================================================
        public void Ark_Init()
        {
            // New objects on every call, so whichever instance was initialised last supplies the
            // states all instances set in Ark_GphDisplay.
            m_SamplerStateWrap = new SamplerState();
            m_BlendStateAlpha = new BlendState();

            // Wrap addressing on both axes for the border texture.
            m_SamplerStateWrap.AddressU = TextureAddressMode.Wrap;
            m_SamplerStateWrap.AddressV = TextureAddressMode.Wrap;

            // Result = source + destination × (1 − source alpha), which is compositing for texels
            // whose colour is already multiplied by their alpha.
            m_BlendStateAlpha.AlphaSourceBlend = Blend.One;
            m_BlendStateAlpha.ColorSourceBlend = Blend.One;
            m_BlendStateAlpha.AlphaDestinationBlend = Blend.InverseSourceAlpha;
            m_BlendStateAlpha.ColorDestinationBlend = Blend.InverseSourceAlpha;

            // A cell carries at most four border pieces (four edges, or a diagonal and two edges),
            // and no more cells are in view than the map's own quads, so there is room for four
            // quads per map quad, shared by all four styles in one frame.
            m_borVertexData = new VertexPositionTexture[4 * m_tiles.m_vertexData.Length];
            // The buffer has as many vertices as the array and is write-only; Ark_GphDisplay
            // re-sends the whole array to it before each draw.
            m_borVertexBuffer = new VertexBuffer(m_tiles.m_TilGraphicsDevice, typeof(VertexPositionTexture), m_borVertexData.Length, BufferUsage.WriteOnly);
            m_borVertexBuffer.SetData(m_borVertexData);

            // Ark_TilAddBorder only writes X, Y and texture coordinates, so the Z set here stays 0
            // for every quad.
            for (int i = 0; i < m_borVertexData.Length; i++)
            {
                m_borVertexData[i].Position.Z = 0;
            }
        }
        /// <summary>
        /// Clone the tile
        /// </summary>
        /// <returns></returns>
        public override CLASS_GPH Ark_GphClone()
        {
            // The copy constructor builds separate buffers when this object already has them.
            return new CLASS_TILES_BORDERS(this);
        }
        public override void Ark_GphSetAdditive(bool _additive)
        {
        }
        /// <summary>
        /// put the tile in teh ZSort to diplay it
        /// </summary>
        public void Ark_TilDisplayToZSort()
        {
            // Only queues the object; drawing happens in Ark_GphDisplay.
            CLASS_ZSORT.Ark_ZSortAdd(this);
        }
        public override void Ark_GphDisplayToZSort()
        {
            Ark_TilDisplayToZSort();
        }
        // ========================================================

        float MapWidthMax;
        float MapHeightMax;
        float MapScale;
        float WidthScreen;
        float HeightScreen;
        int nbTileWidth;
        int nbTileHeight;

        long DeltaScrollX;
        long DeltaScrollY;
        float scrollX2;
        float scrollY2;

        /// <summary>
        /// Displya the tile
        /// </summary>
        /// <param name="_gameTime"></param>
        public override void Ark_GphDisplay(GameTime _gameTime)
        {
            // Running vertex count passed by ref through all four style passes; each piece adds 4,
            // so vert / 4 is the number of quads.
            int vert = 0;

            // The M11 entry of the static map camera is used as a uniform zoom. The viewport is
            // converted to map units, for example a 1280-wide viewport at scale 2 gives 640.
            MapScale = CLASS_TILES.m_mapCamera.M11;

            WidthScreen = m_tiles.m_camera.m_viewportWidth / MapScale;
            HeightScreen = m_tiles.m_camera.m_viewportHeight / MapScale;

            // Ceiling division by the 64-unit cell, then one more cell for the partial cell when
            // the view sits mid-cell. For example, 650 gives (650 + 63) / 64 = 11, then 12.
            nbTileWidth = (int)((WidthScreen + 64 - 1) / 64);
            nbTileHeight = (int)((HeightScreen + 64 - 1) / 64);

            nbTileWidth += 1;
            nbTileHeight += 1;

            int nbadd = 0;
            int nbadd2 = 0;

            // Scroll runs negative into the map. Past this limit the last rows would read beyond
            // the map, so the row count shrinks by the overrun. For example, with mapHeight 30 and
            // 13 rows the limit is -1088, and scrollY -1216 gives -2, so 11 rows.
            // A positive scroll (the view above or left of the map) counts as 0.
            MapHeightMax = -(float)(m_tiles.m_mapHeight * 64 - nbTileHeight * 64);
            if (MathHelper.Min(m_tiles.m_scrollY, 0f) < MapHeightMax)
            {
                nbadd2 = (int)((MathHelper.Min(m_tiles.m_scrollY, 0f) - MapHeightMax) / 64);
                nbTileHeight += nbadd2;

                if (nbTileHeight <= 0)
                    return;
            }

            // Same clamp as for rows: nbadd is the negative count of columns that would fall past
            // the map's right edge, and it is taken off nbTileWidth.
            MapWidthMax = -(float)(m_tiles.m_mapWidth * 64 - nbTileWidth * 64);
            if (MathHelper.Min(m_tiles.m_scrollX, 0f) < MapWidthMax)
            {
                nbadd = (int)((MathHelper.Min(m_tiles.m_scrollX, 0f) - MapWidthMax) / 64);
                nbTileWidth += nbadd;

                if (nbTileWidth <= 0)
                    return;
            }

            // Splits the scroll into whole cells and a remainder. For example, scrollX -200.5
            // gives 200 after the cast, masked down to 192 (a multiple of 64), so scrollX2 is 8.5
            // and DeltaScrollX is 3 columns.
            scrollX2 = -m_tiles.m_scrollX;
            // A positive scroll leaves the view left of the map. The grid then starts at column 0,
            // and the negative scrollX2 shifts it right through the projection.
            if (m_tiles.m_scrollX > 0)
            {
                DeltaScrollX = 0;
            }
            else
            {
                DeltaScrollX = (long)-m_tiles.m_scrollX;

                DeltaScrollX = DeltaScrollX & 0xFFFFFFC0;
                scrollX2 -= DeltaScrollX;

                DeltaScrollX = DeltaScrollX / 64;
            }

            // Rows use the same split: the whole-cell count goes to DeltaScrollY and the in-cell
            // remainder stays in scrollY2.
            scrollY2 = -m_tiles.m_scrollY;
            if (m_tiles.m_scrollY > 0)
            {
                DeltaScrollY = 0;
            }
            else
            {
                DeltaScrollY = (long)-m_tiles.m_scrollY;

                DeltaScrollY = DeltaScrollY & 0xFFFFFFC0;
                scrollY2 -= DeltaScrollY;

                DeltaScrollY = DeltaScrollY / 64;
            }

            // Styles are written in the order 0, 3, 2, 1 into one array and drawn in array order,
            // so style 1 pieces end up over the others where they overlap.
            Ark_TilDisplayBord(_gameTime, 0, ref vert);
            Ark_TilDisplayBord(_gameTime, 3, ref vert);
            Ark_TilDisplayBord(_gameTime, 2, ref vert);
            Ark_TilDisplayBord(_gameTime, 1, ref vert);

            // When no piece matched in any pass, nothing is drawn and DSP_TILES is not set.
            if (vert > 0)
            {
                int nb = vert / 4;

                // The sampler and blend states are set on the border texture's device. The
                // effect's texture and pass are applied below.
                m_tiles.m_textureBord.GraphicsDevice.SamplerStates[0] = m_SamplerStateWrap;
                m_tiles.m_textureBord.GraphicsDevice.BlendState = m_BlendStateAlpha;

                // Uploads the whole array, including entries past vert left from earlier frames;
                // only the first nb quads are drawn.
                m_borVertexBuffer.SetData(m_borVertexData);
                m_tiles.m_TilGraphicsDevice.SetVertexBuffer(m_borVertexBuffer);

                // Vertex positions are relative to the top-left of the first visible cell. The
                // projection starts at the in-cell remainder and spans WidthScreen × HeightScreen
                // with Y growing downward; for example, with scrollX2 8.5 the first cell's left
                // edge sits 8.5 units left of the screen.
                m_tiles.m_basicEffect.Projection = Matrix.CreateOrthographicOffCenter(scrollX2, (int)WidthScreen + scrollX2, (int)HeightScreen + scrollY2, scrollY2, 0, 100);
                m_tiles.m_basicEffect.Texture = m_tiles.m_textureBord;
                m_tiles.m_basicEffect.CurrentTechnique.Passes[0].Apply();

                vert = 0;
                // Each quad is its own two-triangle strip starting at its own four vertices, so
                // pieces never join to neighbouring quads.
                for (int Decalage = 0; Decalage < nb; Decalage++)
                {
                    m_tiles.m_TilGraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, vert, 2);
                    vert += 4;
                }

                // Set only when at least one quad was drawn.
                m_gphDspFlag |= FLG_GPH.DSP_TILES;
            }
        }

        /// <summary>
        /// Ajouter un bord (gauche, haut, droite ou bas) sur chaque sprite du tile
        /// </summary>
        /// <param name="border_to_display"></param>
        /// <param name="dTileX"></param>
        /// <param name="dTileY"></param>
        /// <param name="mask_direction"></param>
        /// <param name="shift_direction"></param>
        /// <param name="border_value"></param>
        /// <param name="border_type"></param>
        /// <param name="vert"></param>
        internal void Ark_TilAddBorder(byte border_to_display, float dTileX, float dTileY,uint mask_direction, int shift_direction, uint border_value,uint border_type, ref int vert)
        {
            // Takes this direction's 4-bit field from the cell's type word and skips the piece
            // unless it belongs to the current pass. For example, a type word of 0x20 with mask
            // 0xF0 and shift 4 gives 2, so the piece is drawn only in the style 2 pass.
            border_type = (border_type & mask_direction) >> shift_direction;
            if (border_type != border_to_display)
                return;

            // The direction's 4-bit field: bits 0–2 pick the atlas column, and bit 3 moves down
            // one row.
            border_value = (border_value & mask_direction) >> shift_direction;

            bool FlipX = false;
            bool FlipY = false;
            int FlipR = 0;

            //FUV = float de début et float de fin de coord de texture X
            float FUV_X = 0.0f;
            float FUVE_X = FUV_X + 0.25f;

            //FUV = float de début et float de fin de coord de texture Y
            float FUV_Y = 0.0f;
            float FUVE_Y = FUV_Y + 0.0625f;

            // The atlas is laid out in quarters across (0.25 per column) and in sixteenths down.
            // Each style takes a 0.25-tall band of four rows: plain, alternate (bit 3), and two
            // diagonal rows.
            int nb = (int)border_value & 0x07;
            // True only for the four upper fields (masks 0x0F0000 to 0xF0000000). 0xF000 itself is
            // not above 0xF000, so it counts as an edge.
            bool diago = mask_direction > 0xF000;

            // Example: field 0x0B of style 1 on mask 0x0F gives V 0.0625 + 0.25 = 0.3125 to 0.375,
            // and column 3 − 1 = 2, so U is 0.5 to 0.75.
            if ((border_value & 0x08) != 0)
            {
                FUV_Y += 0.0625f;
                FUVE_Y += 0.0625f;
            }
            if (border_type > 0)
            {
                FUV_Y += 0.25f * (float)border_type;
                FUVE_Y += 0.25f * (float)border_type;
            }

            if (diago)
            {
                FUV_Y += 0.125f;
                FUVE_Y += 0.125f;
            }

            // Orientation per field. 0x0F and 0x0F0000 keep the art as drawn. 0xF0 and 0xF00000
            // give a quarter turn putting the art's top on the quad's right side. 0x0F00 and
            // 0x0F000000 give a half turn by swapping both ranges. 0xF000 gives a quarter turn
            // putting the top on the left side. 0xF0000000 combines a half turn with FlipR 1.
            switch (mask_direction)
            {
                case 0x0F:
                    break;
                case 0xF000:
                    FlipR = 2;
                    break;
                case 0xF0:
                    FlipR = 1;
                    break;
                case 0x0F00:
                    FlipX = true;
                    FlipY = true;
                    break;
                case 0x0F0000:
                    break;
                case 0xF00000:
                    FlipR = 1;
                    break;
                case 0x0F000000:
                    FlipX = true;
                    FlipY = true;
                    break;
                case 0xF0000000:
                    FlipX = true;
                    FlipY = true;
                    FlipR = 1;
                    break;
            }

            // Variants 0 and 1 both use column 0, and values above 1 use column nb − 1. An edge
            // variant 4 reuses column 1 mirrored across, undoing the existing mirror where FlipX
            // was already set. A diagonal variant 4 uses column 3.
            if (nb > 1)
            {
                if (nb == 4 && diago == false)
                {
                    nb = 2;
                    FlipX = !FlipX;
                }

                nb--;
                FUV_X += 0.25f * nb;
                FUVE_X += 0.25f * nb;
            }

            // Swapping start and end of a range mirrors the art on that axis; swapping both gives
            // a half turn.
            if (FlipX)
            {
                float tp = FUV_X;

                FUV_X = FUVE_X;
                FUVE_X = tp;
            }
            if (FlipY)
            {
                float tp = FUV_Y;

                FUV_Y = FUVE_Y;
                FUVE_Y = tp;
            }
            // The quad is 128 × 128, twice a cell, placed at the given offset. The texture slots
            // stay fixed below, so rotation comes only from which corner each vertex takes: case 1
            // carries the art's top edge to the right side, and case 2 carries it to the left
            // side.
            switch (FlipR)
            {
                case 0:

                    m_borVertexData[vert + 0].Position.X = 128f + dTileX;
                    m_borVertexData[vert + 0].Position.Y = 0f + dTileY;

                    m_borVertexData[vert + 1].Position.X = 128f + dTileX;
                    m_borVertexData[vert + 1].Position.Y = 128f + dTileY;

                    m_borVertexData[vert + 2].Position.X = 0f + dTileX;
                    m_borVertexData[vert + 2].Position.Y = 0f + dTileY;

                    m_borVertexData[vert + 3].Position.X = 0f + dTileX;
                    m_borVertexData[vert + 3].Position.Y = 128f + dTileY;

                    break;
                case 1:

                    m_borVertexData[vert + 0].Position.X = 128f + dTileX;
                    m_borVertexData[vert + 0].Position.Y = 128f + dTileY;

                    m_borVertexData[vert + 1].Position.X = 0f + dTileX;
                    m_borVertexData[vert + 1].Position.Y = 128f + dTileY;

                    m_borVertexData[vert + 2].Position.X = 128f + dTileX;
                    m_borVertexData[vert + 2].Position.Y = 0f + dTileY;

                    m_borVertexData[vert + 3].Position.X = 0f + dTileX;
                    m_borVertexData[vert + 3].Position.Y = 0f + dTileY;

                    break;
                case 2:

                    m_borVertexData[vert + 0].Position.X = 0 + dTileX;
                    m_borVertexData[vert + 0].Position.Y = 0 + dTileY;

                    m_borVertexData[vert + 1].Position.X = 128f + dTileX;
                    m_borVertexData[vert + 1].Position.Y = 0f + dTileY;

                    m_borVertexData[vert + 2].Position.X = 0f + dTileX;
                    m_borVertexData[vert + 2].Position.Y = 128f + dTileY;

                    m_borVertexData[vert + 3].Position.X = 128f + dTileX;
                    m_borVertexData[vert + 3].Position.Y = 128f + dTileY;

                    break;
            }
            // Slot order matches case 0: vertex 0 is the art's top right, 1 bottom right, 2 top
            // left, 3 bottom left, which forms a two-triangle strip.
            m_borVertexData[vert + 0].TextureCoordinate.X = FUVE_X;
            m_borVertexData[vert + 0].TextureCoordinate.Y = FUV_Y;

            m_borVertexData[vert + 1].TextureCoordinate.X = FUVE_X;
            m_borVertexData[vert + 1].TextureCoordinate.Y = FUVE_Y;

            m_borVertexData[vert + 2].TextureCoordinate.X = FUV_X;
            m_borVertexData[vert + 2].TextureCoordinate.Y = FUV_Y;

            m_borVertexData[vert + 3].TextureCoordinate.X = FUV_X;
            m_borVertexData[vert + 3].TextureCoordinate.Y = FUVE_Y;

            // Moves to the next free quad; the caller draws vert / 4 quads.
            vert += 4;
        }
        /// <summary>
        /// Displya the tile
        /// </summary>
        public void Ark_TilDisplayBord(GameTime _gameTime,byte border_type, ref int vert)
        {
            int i;
            int j;

            uint border;
            uint mask_direction;
            uint border_type_mask;
            float dTilesX, dTilesY;

            // Walks the visible cells row by row, using the counts and whole-cell scroll set by
            // Ark_GphDisplay, so it depends on those fields being computed first in the same
            // display.
            for (j = 0; j < nbTileHeight; j++)
            {
                int mapViewArrayPos;

                // The -32 offset centres the 128-unit quad on its 64-unit cell. For example, i = 2
                // covers 96 to 224 around the cell 128 to 192, so a piece spills half a cell onto
                // each neighbour.
                dTilesY = (float)j * 64 - (64 / 2);
                // Row-major index of the first visible cell in this row. For example, mapWidth 100
                // with DeltaScrollY 5, DeltaScrollX 3 and j = 0 gives 503.
                mapViewArrayPos = (int)(j * m_tiles.m_mapWidth + DeltaScrollY * m_tiles.m_mapWidth + DeltaScrollX);
                
                for (i = 0; i < nbTileWidth; i++)
                {
                    dTilesX = (float)i * 64 - (64 / 2);

                    // Two words per cell: m_trg_border holds the eight 4-bit piece fields, and
                    // m_trg_border_type holds the matching style per field.
                    border = m_tiles.m_MapData[mapViewArrayPos].m_trg_border;
                    border_type_mask = m_tiles.m_MapData[mapViewArrayPos].m_trg_border_type;

                    // Within a cell, the lower fields are added in the order 0x0F, 0x0F00, 0xF000,
                    // 0xF0. Later pieces are drawn over earlier ones within the same style.
                    if (border > 0)
                    {
                        if ((border & 0x0F) > 0)
                        {
                            mask_direction = 0x0F;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 0, border, border_type_mask, ref vert);
                        }

                        if ((border & 0x0F00) > 0)
                        {
                            mask_direction = 0x0F00;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 8, border, border_type_mask, ref vert);
                        }

                        if ((border & 0xF000) > 0)
                        {
                            mask_direction = 0xF000;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 12, border, border_type_mask, ref vert);
                        }

                        if ((border & 0x0F0) > 0)
                        {
                            mask_direction = 0x0F0;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 4, border, border_type_mask, ref vert);
                        }
                    }

                    // The upper four fields are the diagonal pieces and are added in rising order
                    // after the edges of the same cell.
                    if (border > 0)
                    {
                        if ((border & 0x0F0000) > 0)
                        {
                            mask_direction = 0x0F0000;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 16, border, border_type_mask, ref vert);
                        }

                        if ((border & 0x0F00000) > 0)
                        {
                            mask_direction = 0x0F00000;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 20, border, border_type_mask, ref vert);
                        }

                        if ((border & 0x0F000000) > 0)
                        {
                            mask_direction = 0x0F000000;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 24, border, border_type_mask, ref vert);
                        }

                        if ((border & 0xF0000000) > 0)
                        {
                            mask_direction = 0xF0000000;
                            Ark_TilAddBorder(border_type, dTilesX, dTilesY, mask_direction, 28, border, border_type_mask, ref vert);
                        }
                    }

                    // Next cell in the row; each new row recomputes its start index from j.
                    mapViewArrayPos += 1;
                }
            }
        }
    }
}
