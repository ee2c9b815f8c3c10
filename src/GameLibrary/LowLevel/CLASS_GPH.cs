/*
 * Defines a base for displayable objects and a tile-map layer that draws animated tiles straight
 * through a vertex buffer. The base keeps per-object effects keyed by effect type, plus a set of
 * static display flags shared by every object. Effects are added, started, advanced each frame by
 * Ark_GphProcessEffect and disposed with their object, and the blink helpers wrap that cycle for
 * one effect type. The tile layer is queued with CLASS_ZSORT.Ark_ZSortAdd and later drawn by
 * Ark_TilBDisplay, which needs Ark_TilBInit to have created its vertex buffer and device first.
 * Drawing reads and advances animation counters stored on the shared CLASS_TILES map, and it sets
 * DSP_TILES in the static flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;



using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;


using GameLibrary;
using GameLibrary.LowLevel;

namespace GameLibrary.LowLevel
{
  /// <summary>
  /// Subclasses supply the storage for position, scale, color and flags through the abstract
  /// properties; this base keeps only the effect dictionary, the hold category, the blink state and
  /// the Dec values.
  /// </summary>
  public abstract class CLASS_GPH : System.IDisposable
  {
    // Static
    //
    // Dsp dans zsort
    //
    public static FLG_GPH m_gphDspFlag;
    public static bool m_gphDspMaskOn = false;
    public static Effect m_gphDspLastShader = null;
    /// <summary>
    /// Each of these static properties reads or writes a single bit of m_gphDspFlag and leaves the
    /// other bits untouched; because the flag is static, the state is shared by every graph.
    /// </summary>
    public static bool m_gphDspFirst { get { return ((m_gphDspFlag & FLG_GPH.DSP_FIRST) == 0 ? false : true); } set { if (value) m_gphDspFlag |= FLG_GPH.DSP_FIRST; else m_gphDspFlag &= ~FLG_GPH.DSP_FIRST; } }
    public static bool m_gphDspLastAdditive { get { return ((m_gphDspFlag & FLG_GPH.ADDITIVE) == 0 ? false : true); } set { if (value) m_gphDspFlag |= FLG_GPH.ADDITIVE; else m_gphDspFlag &= ~FLG_GPH.ADDITIVE; } }
    public static bool m_gphDspLastNpAlpha { get { return ((m_gphDspFlag & FLG_GPH.NP_ALPHA) == 0 ? false : true); } set { if (value) m_gphDspFlag |= FLG_GPH.NP_ALPHA; else m_gphDspFlag &= ~FLG_GPH.NP_ALPHA; } }
    public static bool m_gphDspLastWrap { get { return ((m_gphDspFlag & FLG_GPH.TEX_REPEAT) == 0 ? false : true); } set { if (value) m_gphDspFlag |= FLG_GPH.TEX_REPEAT; else m_gphDspFlag &= ~FLG_GPH.TEX_REPEAT; } }
    public static bool m_gphDspLastMirror { get { return ((m_gphDspFlag & FLG_GPH.TEX_MIRROR) == 0 ? false : true); } set { if (value) m_gphDspFlag |= FLG_GPH.TEX_MIRROR; else m_gphDspFlag &= ~FLG_GPH.TEX_MIRROR; } }
    public static bool m_gphDspLastClamp { get { return (0 == 0 ? false : true); }
      set {
        if (value) m_gphDspFlag |= 0; else m_gphDspFlag &= ~(FLG_GPH)0;
      }
    }
    /// <summary>
    /// There is one autoplay switch per hold category, indexed by the category's byte value; the
    /// arrays are CATNB long, so CATNB itself is out of range.
    /// </summary>
    public static bool[] m_gphHoldAnmAutoplayCategory = new bool[(byte)HOLD_CATEGORY.CATNB];
    public static bool[] m_gphHoldEftAutoplayCategory = new bool[(byte)HOLD_CATEGORY.CATNB];

    // Common
    //
    // Flags
    public HOLD_CATEGORY m_gphHoldCategory;
    // Static
    //
    // Display memory
    public static SpriteBatch m_gphSpriteBatch;
    // Instance 
    //
    //
    public float m_gphOldX;
    public float m_gphOldY;
    /// <summary>
    /// Effects are keyed by (int)EFFECT_TYPE, so a graph holds at most one effect per type; the
    /// field stays null until the first AddEffect or a copy from a source that has effects.
    /// </summary>
    protected Dictionary<int, CLASS_EFFECT> m_gphEffectsList;

    /// <summary>
    /// The default constructor zeroes these values and the copy constructor carries them over;
    /// Ark_GphCopyFrom does not touch them.
    /// </summary>
    public float m_gphDecX;
    public float m_gphDecY;
    public float m_gphDecScaleX;
    public float m_gphDecScaleY;
    public float m_gphDecRotation;
    /// <summary>
    /// Set to true by the default constructor; Ark_GphCopyFrom leaves it unchanged.
    /// </summary>
    public bool m_gphEftGphOn;
    /// <summary>
    /// Set by Ark_GphSetEffectBlink and cleared by Ark_GphResetEffectBlink.
    /// </summary>
    public bool m_gphEftBlinkOn;
    //

    // Utilisé dans zsort
    public abstract bool m_gphCameraOn { get; set; }
    public abstract SHADER_TYPE m_gphShaderType { get; set; }
    public abstract float m_gphX { get; set; }
    public abstract float m_gphY { get; set; }
    public abstract float m_gphZ { get; set; }
    public abstract float m_gphScaleX { get; set; }
    public abstract float m_gphScaleY { get; set; }
    public abstract float m_gphRotation { get; set; }
    public abstract FLG_GPH m_gphFlg { get; set; }
    public abstract Color m_gphRGBA { get; set; }
    public abstract uint m_gphRGBAHexa { get; set; }
    public abstract float m_gphVectX { get; set; }
    public abstract float m_gphVectY { get; set; }
    public abstract float m_gphSpeed { get; set; }
    /// <summary>
    /// These members are virtual with auto-backed storage, so a subclass may keep the default or
    /// redirect them, as CLASS_TILESBOOST does for the frame counters.
    /// </summary>
    public virtual short m_gphFrmCur { get; set; }
    public virtual short m_gphFrmNb { get; set; }
    public virtual Rectangle m_gphRect { get; set; }
    public virtual Rectangle m_gphRectWithTexRepeat { get; set; }
    //
    public CLASS_GPH()
    {
      m_gphHoldCategory = HOLD_CATEGORY.CAT0;
      m_gphDecX = m_gphDecY = m_gphDecScaleX = m_gphDecScaleY = m_gphDecRotation = 0.0f;
      m_gphEftGphOn = true;
      m_gphEftBlinkOn = false;
    }
    /// <summary>
    /// Each effect is cloned with GetClone(this), so the copies are bound to the new graph and not
    /// to the source. On a null source the constructor returns at once and leaves every field at
    /// its type default, not at the values the default constructor sets.
    /// </summary>
    public CLASS_GPH(CLASS_GPH _graph)
    {
      if( _graph == null ) return;

      if( _graph.m_gphEffectsList != null )
      {
        m_gphEffectsList = new Dictionary<int,CLASS_EFFECT>(_graph.m_gphEffectsList.Count);
        foreach( KeyValuePair<int,CLASS_EFFECT> KVP in _graph.m_gphEffectsList )
          m_gphEffectsList.Add(KVP.Key, KVP.Value.GetClone(this));
      }

      m_gphDecX         = _graph.m_gphDecX;   
      m_gphDecY         = _graph.m_gphDecY;   
      m_gphDecScaleX    = _graph.m_gphDecScaleX; 
      m_gphDecScaleY    = _graph.m_gphDecScaleY; 
      m_gphDecRotation  = _graph.m_gphDecRotation;   
      m_gphEftGphOn     = _graph.m_gphEftGphOn;
      m_gphHoldCategory = _graph.m_gphHoldCategory;
      m_gphEftBlinkOn   = _graph.m_gphEftBlinkOn;
    }
    /// <summary>
    /// Disposes every effect and then drops the dictionary; a later AddEffect starts a fresh one,
    /// so the object can still take effects afterwards.
    /// </summary>
    public virtual void Dispose()
    {
      if( m_gphEffectsList != null )
      {
        foreach( KeyValuePair<int, CLASS_EFFECT> KVP in m_gphEffectsList )
          KVP.Value.Dispose();
        m_gphEffectsList.Clear();
      }
      m_gphEffectsList = null;
    }
    /// <summary>
    /// Copies only the hold category, the effects and the blink state. When the source has effects,
    /// this calls the virtual Dispose, so any subclass override runs too; the current effects are
    /// disposed and each source effect is cloned onto this graph. When the source has no effects,
    /// the current ones are kept.
    /// </summary>
    public virtual void Ark_GphCopyFrom(CLASS_GPH _graphSrc)
    {
      m_gphHoldCategory = _graphSrc.m_gphHoldCategory;

      if( _graphSrc.m_gphEffectsList != null )
      {
        if( m_gphEffectsList != null ) Dispose();
        m_gphEffectsList = new Dictionary<int, CLASS_EFFECT>(_graphSrc.m_gphEffectsList.Count);
        foreach( KeyValuePair<int, CLASS_EFFECT> KVP in _graphSrc.m_gphEffectsList )
          m_gphEffectsList.Add(KVP.Key, KVP.Value.GetClone(this));
      }

      m_gphEftBlinkOn = _graphSrc.m_gphEftBlinkOn;
    }
    public abstract CLASS_GPH Ark_GphClone();
    /// <summary>
    /// Binds the effect to this graph and stores it under its type; Dictionary.Add throws if an
    /// effect of that type is already present, so remove the old one first.
    /// </summary>
    public void AddEffect(CLASS_EFFECT _effect)
    {
      if( m_gphEffectsList == null ) m_gphEffectsList = new Dictionary<int, CLASS_EFFECT>();
      _effect.Graph = this;
      m_gphEffectsList.Add((int)(_effect.Type), _effect);
    }
    /// <summary>
    /// Does nothing when there is no list or no effect of that type, and it does not dispose the
    /// effect it removes.
    /// </summary>
    public void RemoveEffect(EFFECT_TYPE _type) { if( m_gphEffectsList != null ) m_gphEffectsList.Remove((int)_type); }

    /// <summary>
    /// These three index the dictionary directly, so they throw if the list is null or the type was
    /// never added; use GetEffect to check first.
    /// </summary>
    public void StartEffect(EFFECT_TYPE _effect) { m_gphEffectsList[(int)_effect].Start(); }
    public void ResetEffect(EFFECT_TYPE _effect) { m_gphEffectsList[(int)_effect].Reset(); }
    public void StopEffect(EFFECT_TYPE _effect) { m_gphEffectsList[(int)_effect].Stop(); }
    public void StopAllEffect() 
    { 
      if( m_gphEffectsList != null )
        foreach( KeyValuePair<int,CLASS_EFFECT> KVP in m_gphEffectsList )
          KVP.Value.Stop();
    }
    /// <summary>
    /// Returns null, instead of throwing, when the list is missing or lacks the type.
    /// </summary>
    public CLASS_EFFECT GetEffect(EFFECT_TYPE _effect) 
    {
      if( m_gphEffectsList == null ) return null;
      int key = (int)_effect;
      if( m_gphEffectsList.ContainsKey(key) )
        return m_gphEffectsList[key] ;
      else
        return null;
    }

    /// <summary>
    /// Uses the same period for the on and off phases.
    /// </summary>
    public void Ark_GphSetEffectBlink(int _timerBlink, int _duree)
    {
      Ark_GphSetEffectBlink(_timerBlink, _timerBlink, _duree);
    }
    /// <summary>
    /// Resetting first removes any earlier BLINK, which keeps AddEffect from throwing on the
    /// duplicate key; the new effect is then started at once.
    /// </summary>
    public void Ark_GphSetEffectBlink(int _timerOn, int _timerOff, int _duree)
    {
      Ark_GphResetEffectBlink();
      AddEffect(new CLASS_EFT_BLINK(this, _timerOn, _timerOff, _duree));
      StartEffect(EFFECT_TYPE.BLINK);
      m_gphEftBlinkOn = true;
    }
    /// <summary>
    /// Takes the BLINK effect away and leaves the graph visible.
    /// </summary>
    public void Ark_GphResetEffectBlink()
    {
      CLASS_EFFECT blink = GetEffect(EFFECT_TYPE.BLINK);
      if( blink != null )
      {
        blink.Reset();
        RemoveEffect(EFFECT_TYPE.BLINK);
        blink.Dispose();
      }
      m_gphEftBlinkOn = false;
    }
    /// <summary>
    /// Advances every effect by the same frame count; call it once per update with the elapsed
    /// frames.
    /// </summary>
    public void Ark_GphProcessEffect(float _nbFrames)
    {
      if( m_gphEffectsList != null )
        foreach( KeyValuePair<int,CLASS_EFFECT> KVP in m_gphEffectsList )
          KVP.Value.Process(_nbFrames);
    }
    public abstract void Ark_GphSetAdditive(bool _additive);
    public abstract void Ark_GphDisplayToZSort();
    public abstract void Ark_GphDisplay(GameTime _gameTime);
  }


  /// <summary>
  /// Draws the map's animated tiles, those whose description carries MAPPING_ON, as textured quads,
  /// and routes the abstract graph properties to its own boo fields.
  /// </summary>
  public class CLASS_TILESBOOST : CLASS_GPH
  {
    CLASS_TILES m_booMap;
    public GraphicsDevice m_booGraphicsDevice;
    public VertexBuffer m_booVertexBuffer;
    /// <summary>
    /// Holds a fixed 10000 vertices at four per tile, so at most 2500 tiles can be emitted per
    /// draw; a larger visible area would index past the end of the array.
    /// </summary>
    public VertexPositionTexture[] m_booVertexData = new VertexPositionTexture[100 * 100];
    public FLG_GPH m_booFlg;
    public Color m_booRGBAPreMult;
    Color m_booRGBAPriv;
    /// <summary>
    /// Setting the color also stores a copy with every channel multiplied by alpha/255; for
    /// example, A=128 scales R, G, B and A by about 0.502.
    /// </summary>
    public Color m_booRGBA { get { return m_booRGBAPriv; } set { m_booRGBAPriv = value; m_booRGBAPreMult = m_booRGBAPriv * ( m_booRGBAPriv.A / 255.0f ); } }
    public float m_booX { get; set; }
    public float m_booY { get; set; }
    /// <summary>
    /// The value is stored divided by 1000: setting 500 keeps 0.5, and reading returns 500 again.
    /// </summary>
    public float m_booZ { get { return m_booZDisplay * 1000f; } set { m_booZDisplay = value / 1000f; } }
    float m_booZDisplay;
    public float m_booScaleX { get; set; }
    public float m_booScaleY { get; set; }
    /// <summary>
    /// The property works in degrees, and the stored radians have the opposite sign: setting 90
    /// stores -π/2.
    /// </summary>
    public float m_booRotation { get { return -MathHelper.ToDegrees(m_booRotationDisplay); } set { m_booRotationDisplay = MathHelper.ToRadians(-value); } }
    float m_booRotationDisplay;
    public uint m_booRGBAHexa { get; set; }
    public short m_booFrmCur;
    public short m_booFrmNb;
    public float m_booVectX;
    public float m_booVectY;
    public float m_booSpeed;
    public bool m_booCameraOn;
    public SHADER_TYPE m_booShaderType;
    /// <summary>
    /// Write-only: true selects POSTPROCESS and false selects NONE.
    /// </summary>
    public bool m_booShaderGlobalOn { set { m_booShaderType = value ? SHADER_TYPE.POSTPROCESS : SHADER_TYPE.NONE; } }
    /// <summary>
    /// Selects the slower animation steps in Ark_TilBDisplay and is passed on by Ark_GphClone.
    /// </summary>
    private bool m_slow;

    public CLASS_TILESBOOST(CLASS_TILES _booMap, bool _slow)
    {
      m_booMap = _booMap;
      m_slow = _slow;
    }
    public override void Dispose()
    {
      m_booMap = null;
      if( m_booVertexBuffer != null ) m_booVertexBuffer.Dispose();
      m_booVertexBuffer = null;
      m_booVertexData = null;
      base.Dispose();
    }
    /// <summary>
    /// Creates a write-only vertex buffer sized to the whole vertex array and uploads the array
    /// once; this must run before Ark_TilBDisplay, which reuses this buffer and this device.
    /// </summary>
    public void Ark_TilBInit(GraphicsDevice _GraphicsDevice, GameLibrary.Camera.Camera2D _camera)
    {
      m_booGraphicsDevice = _GraphicsDevice;

      m_booVertexBuffer = new VertexBuffer(m_booGraphicsDevice, typeof(VertexPositionTexture), m_booVertexData.Length, BufferUsage.WriteOnly);
      m_booVertexBuffer.SetData(m_booVertexData);

      for( long i = 0; i < 100 * 100; i++ )
      {
        m_booVertexData[ i ].Position.Z = 0.0f;
      }
    }
    /// <summary>
    /// Queues this layer in the z-sort list; the drawing itself happens later through
    /// Ark_GphDisplay.
    /// </summary>
    public void Ark_TilBDisplayToZSort()
    {
      CLASS_ZSORT.Ark_ZSortAdd(this);
    }
    /// <summary>
    /// Rebuilds one quad per visible animated tile, uploads the quads and draws them with the map's
    /// basic effect, switching texture only when it changes between consecutive quads.
    /// </summary>
    public void Ark_TilBDisplay(GameTime _gameTime)
    {
      int i, rowStart, j, idxVert, idxTex=0, textureNb;
      float x, y, tileX, scrollX, scrollY, tileY, v0, v1;
      byte textureCur=0, textureOld=0, description;

      // The zoom comes from the M11 entry of the map camera matrix; at or below 0.5 the two
      // animation timers below stop advancing.
      float scale = 1.0f;
      // Effet de la caméra
      scale *= CLASS_TILES.m_mapCamera.M11;

      // This is the u window of the current straight-tile frame: frame 2 with m_boostU 0.25 gives
      // u from 0.5 to 0.75.
      float u0 = 0.0f+(m_booMap.m_CurFrameBoost*m_booMap.m_boostU);
      float u1 = m_booMap.m_boostU+(m_booMap.m_CurFrameBoost*m_booMap.m_boostU);
      // The timer lives on the map and moves on every call while zoomed in; with a step of 0.2 the
      // frame changes every 5 calls, and with 0.06 about every 17, wrapping to 0 at
      // m_NbFrameBoost.
      if( scale > 0.5f )
      {
        if( m_slow)
          m_booMap.m_CurFrameTimerBoost += 0.06f;
        else
          m_booMap.m_CurFrameTimerBoost += 0.2f;
        if( m_booMap.m_CurFrameTimerBoost >= 1.0f )
        {
          m_booMap.m_CurFrameTimerBoost--;
          m_booMap.m_CurFrameBoost++;
          if( m_booMap.m_CurFrameBoost >= m_booMap.m_NbFrameBoost ) m_booMap.m_CurFrameBoost = 0;
        }
      }

      // Alternate tiles sample v only from 0.25 to 0.75 and are inset in u by
      // 1/(4·m_NbFrameBoostDiag) on each side; with 4 diagonal frames that inset is 1/16.
      float u0Diag, u1Diag;
      v0 = 0.25f;
      v1 = 0.75f;
      u0Diag = 0.0f + (m_booMap.m_CurFrameBoostDiag * m_booMap.m_boostUDiag) + 1.0f/((float)(m_booMap.m_NbFrameBoostDiag*4));
      u1Diag = m_booMap.m_boostUDiag + (m_booMap.m_CurFrameBoostDiag * m_booMap.m_boostUDiag) - 1.0f/((float)(m_booMap.m_NbFrameBoostDiag*4));
      // Uses the same timer scheme for the alternate frames, with steps of 0.3 or 0.15, so a frame
      // changes about every 3.3 or 6.7 calls on average.
      if( scale > 0.5f )
      {
        if( m_slow )
          m_booMap.m_CurFrameTimerBoostDiag += 0.15f;
        else
          m_booMap.m_CurFrameTimerBoostDiag += 0.3f;
        if( m_booMap.m_CurFrameTimerBoostDiag >= 1.0f )
        {
          m_booMap.m_CurFrameTimerBoostDiag--;
          m_booMap.m_CurFrameBoostDiag++;
          if( m_booMap.m_CurFrameBoostDiag >= m_booMap.m_NbFrameBoostDiag ) m_booMap.m_CurFrameBoostDiag = 0;
        }
      }

      // Converts the visible area to world pixels, then to 64-pixel tiles plus two for the partial
      // tiles at the edges; an 800-pixel viewport at zoom 1 gives 800/64 = 12, so 14 columns.
      float fvIdxJ = ((float)m_booMap.m_camera.m_viewportWidth)*(1.0f/scale);
      float fvIdxI = ((float)m_booMap.m_camera.m_viewportHeight)*(1.0f/scale);
      int vp_idxJ = (int)(fvIdxJ / 64.0f);
      vp_idxJ += 2;
      int vp_idxI = (int)(fvIdxI / 64.0f);
      vp_idxI += 2;
      // Near the bottom or right end of the map, the tile count shrinks by the overshoot in whole
      // tiles. If nothing is left, the method returns before touching the device.
      // A positive scroll (the view above or left of the map) counts as 0.
      scrollY = -(m_booMap.m_mapHeight * 64 - vp_idxI * 64);
      // For example, with a map 20 rows high and 10 visible rows the limit is -640. A scroll of
      // -800 adds (int)(-160/64) = -2 and leaves 8 rows, while -700 truncates to 0 and keeps 10.
      if( MathHelper.Min(m_booMap.m_scrollY, 0f) < scrollY )
      {
        vp_idxI += (int)((MathHelper.Min(m_booMap.m_scrollY, 0f) - scrollY) / 64.0f);
        if( vp_idxI <= 0 )
          return;
      }
      scrollX = -(m_booMap.m_mapWidth * 64 - vp_idxJ * 64);
      if( MathHelper.Min(m_booMap.m_scrollX, 0f) < scrollX )
      {
        vp_idxJ += (int)((MathHelper.Min(m_booMap.m_scrollX, 0f) - scrollX) / 64.0f);
        if( vp_idxJ <= 0 )
          return;
      }

      long scrollPosX;
      // Splits the scroll into whole tiles and a pixel remainder. A scroll of -130 masks 130 down
      // to 128, leaves x = 2 for the projection and shifts to a start column of 2. A positive
      // scroll starts at column 0, with x set to its negation.
      x = -m_booMap.m_scrollX;

      if( m_booMap.m_scrollX > 0f ) 
      {
        scrollPosX = (long)m_booMap.m_scrollX;
        scrollPosX = 0;
      }
      else
      {
        scrollPosX = (long)(-m_booMap.m_scrollX);
        scrollPosX &= 0xFFFFFFC0;
        x -= scrollPosX;
        scrollPosX >>= 6;
      }
      long scrollPosY;
      // Rows are split the same way as columns.
      y = -m_booMap.m_scrollY;
      if( m_booMap.m_scrollY > 0f )
      {
        scrollPosY = (long)m_booMap.m_scrollY;
        scrollPosY = 0;
      }
      else
      {
        scrollPosY = (long)(-m_booMap.m_scrollY);
        scrollPosY &= 0xFFFFFFC0;
        y -= scrollPosY;
        scrollPosY >>= 6;
      }
      // Walks the visible rows and columns from the start tile. The map is row-major, so the index
      // is (row + start row) * m_mapWidth + column + start column; only the low 7 description bits
      // count.
      idxVert = 0;
      idxTex = 0;
      for( i = 0; i < vp_idxI; i++ )
      {
        tileY = (float)(i * 64);
        rowStart = i * m_booMap.m_mapWidth;
        for( j = 0; j < vp_idxJ; j++ )
        {
          description = (byte)( m_booMap.m_MapData[rowStart + scrollPosY * m_booMap.m_mapWidth + j + scrollPosX].m_description & 0x7F );
          if( description > 0 )
          {
            tileX = (float)(j * 64);
            if( ( description & (uint)CST_TMAPING.MAPPING_ON ) != 0 )
            {
              // Alternate tiles use the diagonal frame window. Both branches emit the corners
              // top-right, bottom-right, top-left, bottom-left, so the four vertices form a
              // two-triangle strip.
              if( ( description & (uint)CST_TMAPING.MAPPING_ALTERNATE ) != 0 )
              {
                m_booVertexData[ idxVert ].Position.X = tileX + 64.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u1Diag;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = v0;
                idxVert++;
                m_booVertexData[ idxVert ].Position.X = tileX + 64.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY + 64.0f;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u1Diag;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = v1;
                idxVert++;
                m_booVertexData[ idxVert ].Position.X = tileX + 0.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u0Diag;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = v0;
                idxVert++;
                m_booVertexData[ idxVert ].Position.X = tileX + 0.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY + 64.0f;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u0Diag;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = v1;
              }
              else
              {
                m_booVertexData[ idxVert ].Position.X = tileX + 64.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY + 0.0f;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u1;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = 0.0f;
                idxVert++;
                m_booVertexData[ idxVert ].Position.X = tileX + 64.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY + 64.0f;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u1;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = 1.0f;
                idxVert++;
                m_booVertexData[ idxVert ].Position.X = tileX + 0.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u0;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = 0.0f;
                idxVert++;
                m_booVertexData[ idxVert ].Position.X = tileX + 0.0f;
                m_booVertexData[ idxVert ].Position.Y = tileY + 64.0f;
                m_booVertexData[ idxVert ].TextureCoordinate.X = u0;
                m_booVertexData[ idxVert ].TextureCoordinate.Y = 1.0f;
              }
              // Both branches share the increment after the last corner; one texture slot,
              // description - 2, is stored per quad, in step with idxVert/4.
              idxVert++;
              m_booMap.m_TexType[ idxTex++ ] = (byte)( description - 2 );
            }
          }
        }
      }

      // Four vertices make one quad, so this is the quad count; with no quads there is nothing to
      // upload or draw.
      textureNb = idxVert / 4;
      if( textureNb == 0 ) return;

      // Before drawing, wrap sampling on sampler 0 and the map's NP-alpha blend state are set
      // through the devices of texture slots 5 to 12.
      m_booMap.m_texture[ 5 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;
      m_booMap.m_texture[ 6 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;
      m_booMap.m_texture[ 7 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;
      m_booMap.m_texture[ 8 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;
      m_booMap.m_texture[ 9 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;
      m_booMap.m_texture[ 10 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;
      m_booMap.m_texture[ 11 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;
      m_booMap.m_texture[ 12 ].GraphicsDevice.SamplerStates[0] = CLASS_TILES.m_SamplerStateWrap;

      m_booMap.m_texture[ 5 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;
      m_booMap.m_texture[ 6 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;
      m_booMap.m_texture[ 7 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;
      m_booMap.m_texture[ 8 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;
      m_booMap.m_texture[ 9 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;
      m_booMap.m_texture[ 10 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;
      m_booMap.m_texture[ 11 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;
      m_booMap.m_texture[ 12 ].GraphicsDevice.BlendState = CLASS_TILES.m_BlendStateNPAlpha;

      // Uploads the full array, but only the first textureNb*4 vertices are drawn.
      m_booVertexBuffer.SetData(m_booVertexData);
      m_booGraphicsDevice.SetVertexBuffer(m_booVertexBuffer);

      idxVert = 0;
      textureOld = 0;
      textureCur = (byte)(m_booMap.m_TexType[ 0 ] & 15);
      // The view starts at the pixel remainder (x, y), with y growing downward: left x, right x
      // plus the visible width, bottom y plus the visible height, top y, depth 0 to 100.
      m_booMap.m_basicEffect.Projection = Matrix.CreateOrthographicOffCenter(x, (int)fvIdxJ + x, (int)fvIdxI + y, y, 0, 100);

      // The texture index is the low 4 bits of the stored slot and selects m_texture[index-1], so
      // a slot of 3 binds m_texture[2]. Because textureOld starts at 0, the first nonzero index
      // binds its texture, and later quads reapply the pass only when the index changes.
      for( int k = 0; k < textureNb; k++ )
      {
        textureCur = (byte)(m_booMap.m_TexType[ k ] & 15);
        if( textureCur != textureOld )
        {
          m_booMap.m_basicEffect.Texture = m_booMap.m_texture[ textureCur - 1 ];
          m_booMap.m_basicEffect.CurrentTechnique.Passes[ 0 ].Apply();
        }
        textureOld = textureCur;
        // Each quad is drawn as its own two-triangle strip starting at its first vertex.
        m_booGraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, idxVert, 2);
        idxVert += 4;
      }
      // Records in the shared static display flags that tiles have been drawn.
      CLASS_GPH.m_gphDspFlag |= FLG_GPH.DSP_TILES;
    }
    /// <summary>
    /// The abstract graph properties map one-to-one onto the boo fields, so z and rotation keep the
    /// unit conversions of m_booZ and m_booRotation.
    /// </summary>
    public override bool m_gphCameraOn { get { return m_booCameraOn; } set { m_booCameraOn = value; } }
    public override SHADER_TYPE m_gphShaderType { get { return m_booShaderType; } set { m_booShaderType = value; } }
    public override float m_gphX { get { return m_booX; } set { m_booX = value; } }
    public override float m_gphY { get { return m_booY; } set { m_booY = value; } }
    public override float m_gphZ { get { return m_booZ; } set { m_booZ = value; } }
    public override float m_gphScaleX { get { return m_booScaleX; } set { m_booScaleX = value; } }
    public override float m_gphScaleY { get { return m_booScaleY; } set { m_booScaleY = value; } }
    public override float m_gphRotation { get { return m_booRotation; } set { m_booRotation = value; } }
    public override FLG_GPH m_gphFlg { get { return m_booFlg; } set { m_booFlg = value; } }
    public override Color m_gphRGBA { get { return m_booRGBA; } set { m_booRGBA = value; } }
    public override uint m_gphRGBAHexa { get { return m_booRGBAHexa; } set { m_booRGBAHexa = value; } }
    public override short m_gphFrmCur { get { return m_booFrmCur; } set { m_booFrmCur = value; } }
    public override short m_gphFrmNb { get { return m_booFrmNb; } set { m_booFrmNb = value; } }
    public override float m_gphVectX { get { return m_booVectX; } set { m_booVectX = value; } }
    public override float m_gphVectY { get { return m_booVectY; } set { m_booVectY = value; } }
    public override float m_gphSpeed { get { return m_booSpeed; } set { m_booSpeed = value; } }

    /// <summary>
    /// Returns a new layer on the same map with the same speed setting; the vertex buffer, device,
    /// colors and effects are not copied, so Ark_TilBInit must run on the clone before it is drawn.
    /// </summary>
    public override CLASS_GPH Ark_GphClone()
    {
      return new CLASS_TILESBOOST(m_booMap, m_slow);
    }
    public override void Ark_GphCopyFrom(CLASS_GPH _graphSrc)
    {
    }
    public override void Ark_GphSetAdditive(bool _additive)
    {
    }
    public override void Ark_GphDisplayToZSort() { Ark_TilBDisplayToZSort(); }
    public override void Ark_GphDisplay(GameTime _gameTime) { Ark_TilBDisplay(_gameTime); }
  }
}
