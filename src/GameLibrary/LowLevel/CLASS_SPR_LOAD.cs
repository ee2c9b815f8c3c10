/*
 * Parses a sprite's binary description into animation settings, collision shapes and per-frame
 * bounding boxes, and in the data constructor also decodes each frame's run-length encoded 32-bit
 * pixels into its own texture. The data constructor and ReadInfos walk the same layout: a 196-byte
 * fixed header read mostly as big-endian shorts, then one 88-byte header per frame, each
 * range-checked against the buffer end before reading. Only the constructor continues to the frame
 * blocks, decoding each into the shared CLASS_SPR.imageData buffer and uploading it with SetData
 * before the next frame reuses that buffer. Both finish by deriving animation state (stop frame,
 * on/off, looping) from the parsed values. ReadInfos additionally reads X, Y and Z and leaves
 * m_textures alone, and Dispose releases the textures.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameLibrary.LowLevel;

namespace GameLibrary.LowLevel
{
    /// <summary>
    /// Unsafe because both parsers walk the byte array with raw pointers inside fixed blocks.
    /// </summary>
    public unsafe class CLASS_SPR_LOAD : IDisposable
    {
        /// <summary>
        /// One texture per frame, indexed like m_framesInfos; the data constructor fills each slot,
        /// the other constructors leave the slots null.
        /// </summary>
        public Texture2D[] m_textures;
        /// <summary>
        /// Per-frame bounding box (X, Y, W, H) from each 88-byte frame header; its W and H also
        /// size that frame's texture.
        /// </summary>
        public STRUCT_SPRFRAME[] m_framesInfos;
        public STRUCT_SPR_INFO m_infos;
        /// <summary>
        /// True after the count and data constructors and after ReadInfos, false after the
        /// parameterless constructor.
        /// </summary>
        public bool m_sprBigFile;

        /// <summary>
        /// Leaves one empty texture slot and no frame infos.
        /// </summary>
        public CLASS_SPR_LOAD()
        {
            m_textures = new Texture2D[1];
            m_sprBigFile = false;
        }

        /// <summary>
        /// Sizes the texture array only; m_framesInfos stays null and every texture slot stays
        /// null.
        /// </summary>
        public CLASS_SPR_LOAD(int _nbFrames)
        {
            m_textures = new Texture2D[_nbFrames];
            m_sprBigFile = true;
        }

        public CLASS_SPR_LOAD(byte[] _data, GraphicsDevice _graphicsDevice)
        {
            m_sprBigFile = true;
            // Exactly two boxes and two circles are read from the header, so both arrays must
            // exist before parsing starts.
            m_infos.m_sprColBox = new STRUCT_COL_BOX[2];
            m_infos.m_sprColCircle = new STRUCT_COL_CIRCLE[2];

            fixed (byte* pData = &_data[0])
            {
                uint* pData32 = null;
                uint* pImage32 = null;
                byte* pData8 = pData;
                byte* pEnd = pData + _data.Length;

                // 196 is the whole fixed header: the skipped bytes, flags, speed, frame counts,
                // two boxes, two circles and frame size end exactly at offset 196, so every read
                // up to the frame headers stays in range.
                if (_data.Length < 196)
                {
                    throw new InvalidDataException("Sprite data is truncated.");
                }

                pData8 += 72;

                // Flags are big-endian at offset 72; bit 1024 maps to ANM_PONG and bit 16384 to
                // DXT, other bits are ignored.
                uint uiFlg = (uint)(((*pData8++) << 24) + ((*pData8++) << 16) + ((*pData8++) << 8) + (*pData8++));

                if ((uiFlg & 1024u) != 0)
                {
                    m_infos.m_sprFlg |= FLG_GPH.ANM_PONG;
                }

                if ((uiFlg & 16384u) != 0)
                {
                    m_infos.m_sprFlg |= FLG_GPH.DXT;
                }

                // Speed is the one little-endian field in the header and is stored scaled by
                // 100000, so a raw 50000 becomes 0.5; a raw zero becomes 1.
                m_infos.m_sprAnmSpeed = (float)(((*pData8++) + ((*pData8++) << 8)) + ((*pData8++) << 16) + ((*pData8++) << 24));
                m_infos.m_sprAnmSpeed /= 100000.0f;

                if (m_infos.m_sprAnmSpeed == 0.0f)
                {
                    m_infos.m_sprAnmSpeed = 1.0f;
                }

                pData8 += 4;

                // Frame count is at offset 84, then after two skipped bytes the start, stop and
                // loop frames sit at 88, 90 and 92.
                m_infos.m_sprFrmNb = (short)(((*pData8++) << 8) + (*pData8++));
                pData8 += 2;
                m_infos.m_sprFrmStart = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprFrmStop = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprFrmLoop = (short)(((*pData8++) << 8) + (*pData8++));

                pData8 += 14;
                // Boxes start at offset 108 as four big-endian shorts each; the circles follow at
                // 124 as X, Y and radius.
                m_infos.m_sprColBox[0].m_colBBoxX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[0].m_colBBoxY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[0].m_colBBoxW = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[0].m_colBBoxH = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxW = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxH = (short)(((*pData8++) << 8) + (*pData8++));

                m_infos.m_sprColCircle[0].m_colBCircleX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[0].m_colBCircleY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[0].m_colBCircleR = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[1].m_colBCircleX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[1].m_colBCircleY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[1].m_colBCircleR = (short)(((*pData8++) << 8) + (*pData8++));

                pData8 += 44;//we need to pass the saveRect struct, saveRect = short(x,y,z,w)

                // Frame width and height sit at offset 180; the 12 bytes skipped after them bring
                // the pointer to 196, the first frame header.
                m_infos.m_sprFrmWidth = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprFrmHeight = (short)(((*pData8++) << 8) + (*pData8++));

                pData8 += 12; // 12 bytes with int(x,y,w)

                m_framesInfos = new STRUCT_SPRFRAME[m_infos.m_sprFrmNb];
                m_textures = new Texture2D[m_infos.m_sprFrmNb];

                // Each frame header is 88 bytes (36 skipped, four shorts, 44 skipped), so all of
                // them must fit here because the loop below reads without further checks.
                if ((long)m_infos.m_sprFrmNb * 88 > pEnd - pData8)
                {
                    throw new InvalidDataException("Sprite frame headers are truncated.");
                }

                //start of GBix Headers for read bounding box 
                //we use all Headers because there can be an offset between Initial Headers set

                for (int i = 0; i < m_infos.m_sprFrmNb; i++)
                {
                    // The bounding box sits 36 bytes into its frame header.
                    pData8 += 36;//we need to pass the gfxHeader

                    m_framesInfos[i].m_frmGBBoxX = (short)(((*pData8++) << 8) + (*pData8++));
                    m_framesInfos[i].m_frmGBBoxY = (short)(((*pData8++) << 8) + (*pData8++));
                    m_framesInfos[i].m_frmGBBoxW = (short)(((*pData8++) << 8) + (*pData8++));
                    m_framesInfos[i].m_frmGBBoxH = (short)(((*pData8++) << 8) + (*pData8++));

                    pData8 += 44;//we need to pass the saveRect
                }

                //end of GBix Headers read
                //We juste move a pointer to the beging of your datas array

                byte* pDataSave8 = pData8;

                //We read picture datas array and put it in an array of uint.

                fixed (uint* image_buffer = &CLASS_SPR.imageData[0])
                {
                    // Every frame decodes into the shared CLASS_SPR.imageData buffer, restarting
                    // at its start; pImageEnd bounds every write.
                    uint* pImageEnd = image_buffer + CLASS_SPR.imageData.Length;

                    // pDataSave8 marks the start of the current frame block; each block opens with
                    // a 164-byte header before its RLE stream.
                    for (int i = 0; i < m_infos.m_sprFrmNb; i++)
                    {
                        pImage32 = image_buffer;

                        if (pEnd - pDataSave8 < 164)
                        {
                            throw new InvalidDataException("Sprite frame data is truncated.");
                        }

                        pData8 = pDataSave8;
                        // Block layout: LZO size at +12, minimum-run byte at +24 and RLE size at
                        // +28, both sizes little-endian, with the control bytes starting at +164.
                        pData8 += 12;

                        // A size whose top byte has its high bit set comes out negative here and
                        // is caught by the range check before the block is advanced.
                        long LZOFramesize = ((*pData8++) + ((*pData8++) << 8) + ((*pData8++) << 16) + ((*pData8++) << 24));
                        pData8 += 8;

                        byte RLEminimumPixels = (*pData8);
                        pData8 += 4;

                        long RLEFramesize = ((*pData8++) + ((*pData8++) << 8) + ((*pData8++) << 16) + ((*pData8++) << 24));
                        pData8 += 132;

                        // RLEFramesize counts control bytes only; the packed pixels start right
                        // after them, which is where pData32 is placed while pData8 steps back to
                        // read the controls.
                        if (RLEFramesize < 0 || RLEFramesize > pEnd - pData8)
                        {
                            throw new InvalidDataException("Sprite frame data is truncated.");
                        }

                        pData8 += RLEFramesize;
                        pData32 = (uint*)pData8;
                        pData8 -= RLEFramesize;
                        uint Pixel;
                        byte RLECount;

                        int j;
                        uint l;

                        for (j = 0; j < RLEFramesize; j++)
                        {

                            RLECount = (*pData8++);

                            // A control above the minimum is a run: one pixel written control
                            // minus minimum plus one times, so minimum 2 and control 5 give 4
                            // copies.
                            if (RLECount > RLEminimumPixels)//we enter in RLE mode
                            {
                                // Both the source pixel and the whole run must fit before anything
                                // is written.
                                if (pEnd - (byte*)pData32 < 4 || RLECount - RLEminimumPixels + 1 > pImageEnd - pImage32)
                                {
                                    throw new InvalidDataException("Sprite pixel data is malformed.");
                                }

                                Pixel = *pData32++;
                                // Swaps the lowest and third bytes while keeping alpha and green,
                                // so 0xAABBCCDD becomes 0xAADDCCBB.
                                Pixel = (Pixel & 0xFF000000) + ((Pixel >> 16) & 0x000000FF) + (Pixel & 0x0000FF00) + ((Pixel << 16) & 0x00FF0000);

                                *pImage32++ = Pixel;

                                for (l = 0; l < (RLECount - RLEminimumPixels); l++)
                                {
                                    *pImage32++ = Pixel;
                                }
                            }
                            else //we dont enter in RLE mode
                            {
                                // Otherwise control plus one literal pixels follow, so a control
                                // of 0 still copies one pixel.
                                if (RLECount + 1 > pImageEnd - pImage32)
                                {
                                    throw new InvalidDataException("Sprite pixel data is malformed.");
                                }

                                for (l = 0; l <= RLECount; l++)
                                {
                                    if (pEnd - (byte*)pData32 < 4)
                                    {
                                        throw new InvalidDataException("Sprite pixel data is truncated.");
                                    }

                                    Pixel = *pData32++;
                                    Pixel = (Pixel & 0xFF000000) + ((Pixel >> 16) & 0x000000FF) + (Pixel & 0x0000FF00) + ((Pixel << 16) & 0x00FF0000);
                                    *pImage32++ = Pixel;
                                }
                            }
                        }


                        //We create one texture per sprite frame
                        m_textures[i] = new Texture2D(_graphicsDevice, m_framesInfos[i].m_frmGBBoxW, m_framesInfos[i].m_frmGBBoxH);
                        // Uploads the first W*H pixels from the start of the shared buffer, so
                        // this must happen before the next frame overwrites it.
                        m_textures[i].SetData(CLASS_SPR.imageData, 0, m_framesInfos[i].m_frmGBBoxW * m_framesInfos[i].m_frmGBBoxH);

                        //We increment datas array
                        if (LZOFramesize < 0 || LZOFramesize > pEnd - pDataSave8)
                        {
                            // An out-of-range LZO size parks the cursor at the end, so any
                            // remaining frame then fails the 164-byte check and throws.
                            pDataSave8 = pEnd;
                        }
                        else
                        {
                            // LZOFramesize is the stride from one frame block to the next,
                            // measured from the block start.
                            pDataSave8 += LZOFramesize;
                        }
                    }
                }
            }

            //here we need to set the other variable in struct speed, box etc

            m_infos.m_sprInfo = true;

            // A negative stop frame means the last frame, so 10 frames give stop 9.
            if (m_infos.m_sprFrmStop < 0)
            {
                m_infos.m_sprFrmStop = (short)(m_infos.m_sprFrmNb - 1);
            }

            m_infos.m_sprAnmOn = true;
            m_infos.m_sprAnmLoopOn = true;
            m_infos.m_sprAnmReverseOn = false;
            // Only a raw speed of -100000 yields -1 and turns animation off.
            if (m_infos.m_sprAnmSpeed == -1.0f)
            {
                m_infos.m_sprAnmOn = false;
            }
            else if (m_infos.m_sprAnmSpeed == 0.0f)
            {
                m_infos.m_sprAnmSpeed = 1.0f;
            }

            // When the stop frame equals the loop frame, looping is switched off.
            if (m_infos.m_sprFrmStop == m_infos.m_sprFrmLoop)
            {
                m_infos.m_sprAnmLoopOn = false;
            }
        }

        /// <summary>
        /// Disposes each texture slot, then drops both arrays.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < m_textures.Length; i++)
            {
                m_textures[i].Dispose();
            }

            m_textures = null;
            m_framesInfos = null;
        }

        /// <summary>
        /// Parses the same header and frame bounding boxes as the data constructor, without
        /// decoding pixels or touching m_textures.
        /// </summary>
        public void ReadInfos(byte[] _data, GraphicsDevice _graphicsDevice)
        {
            m_sprBigFile = true;
            m_infos.m_sprColBox = new STRUCT_COL_BOX[2];
            m_infos.m_sprColCircle = new STRUCT_COL_CIRCLE[2];

            fixed (byte* pData = &_data[0])
            {
                byte* pData8 = pData;
                byte* pEnd = pData + _data.Length;

                if (_data.Length < 196)
                {
                    throw new InvalidDataException("Sprite data is truncated.");
                }

                // Position X, Y and Z are big-endian ints at offsets 12, 16 and 20; the 48 bytes
                // skipped after them land on the flags at 72, so every later offset matches the
                // constructor.
                pData8 += 12;
                m_infos.m_sprX = ((*pData8++) << 24) + ((*pData8++) << 16) + ((*pData8++) << 8) + (*pData8++);
                m_infos.m_sprY = ((*pData8++) << 24) + ((*pData8++) << 16) + ((*pData8++) << 8) + (*pData8++);
                m_infos.m_sprZ = ((*pData8++) << 24) + ((*pData8++) << 16) + ((*pData8++) << 8) + (*pData8++);

                pData8 += 48;
                uint uiFlg = (uint)(((*pData8++) << 24) + ((*pData8++) << 16) + ((*pData8++) << 8) + (*pData8++));

                if ((uiFlg & 1024u) != 0)
                {
                    m_infos.m_sprFlg |= FLG_GPH.ANM_PONG;
                }

                if ((uiFlg & 16384u) != 0)
                {
                    m_infos.m_sprFlg |= FLG_GPH.DXT;
                }

                m_infos.m_sprAnmSpeed = (float)(((*pData8++) + ((*pData8++) << 8)) + ((*pData8++) << 16) + ((*pData8++) << 24));
                m_infos.m_sprAnmSpeed /= 100000.0f;

                if (m_infos.m_sprAnmSpeed == 0.0f)
                {
                    m_infos.m_sprAnmSpeed = 1.0f;
                }

                pData8 += 4;

                m_infos.m_sprFrmNb = (short)(((*pData8++) << 8) + (*pData8++));
                pData8 += 2;
                m_infos.m_sprFrmStart = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprFrmStop = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprFrmLoop = (short)(((*pData8++) << 8) + (*pData8++));

                pData8 += 14;
                m_infos.m_sprColBox[0].m_colBBoxX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[0].m_colBBoxY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[0].m_colBBoxW = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[0].m_colBBoxH = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxW = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColBox[1].m_colBBoxH = (short)(((*pData8++) << 8) + (*pData8++));

                m_infos.m_sprColCircle[0].m_colBCircleX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[0].m_colBCircleY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[0].m_colBCircleR = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[1].m_colBCircleX = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[1].m_colBCircleY = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprColCircle[1].m_colBCircleR = (short)(((*pData8++) << 8) + (*pData8++));

                pData8 += 44;//we need to pass the saveRect struct, saveRect = short(x,y,z,w)

                m_infos.m_sprFrmWidth = (short)(((*pData8++) << 8) + (*pData8++));
                m_infos.m_sprFrmHeight = (short)(((*pData8++) << 8) + (*pData8++));

                pData8 += 12; // 12 bytes with int(x,y,w)

                // Only frame infos are allocated here; the texture array keeps whatever it already
                // held.
                m_framesInfos = new STRUCT_SPRFRAME[m_infos.m_sprFrmNb];

                if ((long)m_infos.m_sprFrmNb * 88 > pEnd - pData8)
                {
                    throw new InvalidDataException("Sprite frame headers are truncated.");
                }

                //start of GBix Headers for read bounding box 
                //we use all Headers because there can be an offset between Initial Headers set

                for (int i = 0; i < m_infos.m_sprFrmNb; i++)
                {
                    pData8 += 36;//we need to pass the gfxHeader

                    m_framesInfos[i].m_frmGBBoxX = (short)(((*pData8++) << 8) + (*pData8++));
                    m_framesInfos[i].m_frmGBBoxY = (short)(((*pData8++) << 8) + (*pData8++));
                    m_framesInfos[i].m_frmGBBoxW = (short)(((*pData8++) << 8) + (*pData8++));
                    m_framesInfos[i].m_frmGBBoxH = (short)(((*pData8++) << 8) + (*pData8++));

                    pData8 += 44;//we need to pass the saveRect
                }
                //end of GBix Headers read
            }

            //here we need to set the other variable in struct speed, box etc

            m_infos.m_sprInfo = true;

            // Same derivation of stop frame, animation and looping as in the data constructor.
            if (m_infos.m_sprFrmStop < 0)
            {
                m_infos.m_sprFrmStop = (short)(m_infos.m_sprFrmNb - 1);
            }

            m_infos.m_sprAnmOn = true;
            m_infos.m_sprAnmLoopOn = true;
            m_infos.m_sprAnmReverseOn = false;
            if (m_infos.m_sprAnmSpeed == -1.0f)
            {
                m_infos.m_sprAnmOn = false;
            }
            else if (m_infos.m_sprAnmSpeed == 0.0f)
            {
                m_infos.m_sprAnmSpeed = 1.0f;
            }

            if (m_infos.m_sprFrmStop == m_infos.m_sprFrmLoop)
            {
                m_infos.m_sprAnmLoopOn = false;
            }
        }
    }
}
