/*
 * Reads a subtitle set from a byte array: a font name, a character spacing, a position and a
 * scale, then a counted list of entries, each with a text identifier, a relative placement and
 * start and stop timings. Both constructors advance the caller's index past what they read, so the
 * fields must be read in exactly this order.
 */
using System;
using System.Collections.Generic;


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
  public struct STRUCT_SUBTITLES_LOAD : System.IDisposable
  {
    public string m_font;
    public float m_charSpace;
    public float m_posX, m_posY, m_posZ, m_scaleX, m_scaleY;
    public List<STRUCT_SUBTITLE_LOAD> m_subtitles;

    /// <summary>
    /// The font name is length-prefixed: a 32-bit length, then that many bytes passed to
    /// Ark_ToolsBytesToString. A count of 0 gives an empty list, while a negative count makes the
    /// List constructor throw.
    /// </summary>
    public STRUCT_SUBTITLES_LOAD(byte[] _raw, ref int _idx)
    {
      int nbSub;
      int len = CLASS_TOOLS.Ark_ToolsBytesToInt32(_raw, ref _idx);
      m_font = CLASS_TOOLS.Ark_ToolsBytesToString(_raw, ref _idx, len);
      m_charSpace = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_posX = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_posY = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_posZ = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_scaleX = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_scaleY = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      nbSub = CLASS_TOOLS.Ark_ToolsBytesToInt32(_raw, ref _idx);
      m_subtitles = new List<STRUCT_SUBTITLE_LOAD>(nbSub);
      for( int i = 0; i < nbSub; i++ )
        m_subtitles.Add(new STRUCT_SUBTITLE_LOAD(_raw, ref _idx));
    }
    
    /// <summary>
    /// This is a struct, so Dispose on a copy nulls only that copy's field, even though the list it
    /// clears is shared with the other copies.
    /// </summary>
    public void Dispose()
    {
      if( m_subtitles != null )
      {
        m_subtitles.Clear();
        m_subtitles = null;
      }
    }
  }
  public struct STRUCT_SUBTITLE_LOAD
  {
    public SUBTITLES_TEXTS_ENUM m_text;
    public float m_relX, m_relY, m_relScaleX, m_relScaleY, m_timingStart, m_timingStop;
    /// <summary>
    /// Reads a 16-bit text identifier, then six floats in field order.
    /// </summary>
    public STRUCT_SUBTITLE_LOAD(byte[] _raw, ref int _idx)
    {
      m_text = (SUBTITLES_TEXTS_ENUM)CLASS_TOOLS.Ark_ToolsBytesToInt16(_raw, ref _idx);
      m_relX = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_relY = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_relScaleX = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_relScaleY = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_timingStart = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
      m_timingStop = CLASS_TOOLS.Ark_ToolsBytesToFloat(_raw, ref _idx);
    }
  }
}
