/*
 * Simulates one particle of a particle generator. Ark_BoulCreate seeds a private sprite copy and
 * per-particle state from a CLASS_GEN. Ark_BoulProcess then advances the particle once per frame
 * through movement, speed, scale, alpha, animation, homing, rotation and wobble, and afterwards
 * tests death, tile collisions and screen collisions. A particle is free once m_boulLife is zero
 * or below, and the generator callback can hold back a creation, an end or a hit by returning -1.
 * The collision helpers sweep the segment between the old and new positions against 64-pixel
 * tiles, rectangles, triangles and corner circles, and return the struck surface's outward angle
 * in degrees, or -1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GameLibrary.LowLevel
{
    public class CLASS_BOUL : IDisposable
    {
        /// <summary>
        /// Remaining life in generator time units. Ark_BoulProcess subtracts m_genGlobSpeed each
        /// call unless NOT_LOSE_LIFE is set. At zero or below the slot counts as free, and both
        /// processing and display skip it.
        /// </summary>
        public float m_boulLife;
        /// <summary>
        /// Scale added per call while growing: m_genScaleIn times m_genGlobSpeed, as set in
        /// Ark_BoulCreate.
        /// </summary>
        private float m_boulScaleIn;
        private float m_boulScaleOut;
        /// <summary>
        /// Life thresholds below which X and Y scale start shrinking, equal to (ScaleMax -
        /// ScaleMin) / m_genScaleOut. For max 2, min 1 and ScaleOut 0.05, shrinking starts once
        /// life drops under 20. Both stay 0 when ScaleOut is not positive, so shrinking then never
        /// starts.
        /// </summary>
        private float m_boulScaleOutXTest;
        private float m_boulScaleOutYTest;
        /// <summary>
        /// Current opacity from 0 to 1, copied as a byte into the low eight bits of m_gphRGBAHexa
        /// whenever it changes.
        /// </summary>
        private float m_boulAlpha;
        /// <summary>
        /// Alpha gained (fade in) or lost (fade out) per unit of global speed. The fade-out rate
        /// also decides when fading starts; see the alpha tests in Ark_BoulProcess.
        /// </summary>
        private float m_boulFadeIn;
        private float m_boulFadeOut;
        /// <summary>
        /// Spin in degrees per unit of global speed, used only while the ORIENT flag is clear. A
        /// tile rebound multiplies it by the rebound factor.
        /// </summary>
        private float m_boulRotate;
        /// <summary>
        /// Animation frame range. Frames advance from the current frame and wrap to m_boulFrmLoop
        /// on reaching m_boulFrmStop, or on reaching the sprite's frame count when m_boulFrmStop is
        /// negative or past it.
        /// </summary>
        private short m_boulFrmStart;
        private short m_boulFrmStop;
        private short m_boulFrmLoop;
        private short m_boulFrmCur;
        /// <summary>
        /// Animation delay and its running counter. A frame step happens when the counter exceeds
        /// m_boulAnmSpeed, and an m_boulAnmSpeed of -1 freezes the frame.
        /// </summary>
        private float m_boulAnmSpeed;
        private float m_boulAnmSpeedCur;
        /// <summary>
        /// Behaviour bits copied from the generator's m_genFlg and m_genFlg2. The first holds the
        /// homing, ORIENT, GENMASK, REBOUND and NOT_LOSE_LIFE bits tested here; the second holds
        /// the tile-collision kind and the screen-bound bits.
        /// </summary>
        public UInt32 m_boulFlg;
        public UInt32 m_boulFlg2;
        /// <summary>
        /// Countdown in calls, and remaining count, for intermediate recursive spawns. A negative
        /// count is never decremented, so spawning then repeats for the whole life.
        /// </summary>
        private short m_boulRecInterTimerCur;
        private short m_boulRecInterNbCur;
        /// <summary>
        /// Re-roll cycle: period, countdown, remaining cycles and mask. Each time the countdown
        /// runs out, bit 0x1 of the mask re-rolls speed and bit 0x2 re-rolls direction. A negative
        /// cycle count repeats without end.
        /// </summary>
        private short m_boulCycFreq;
        private float m_boulCycFreqCur;
        private short m_boulCycNb;
        private ushort m_boulCycMask;
        /// <summary>
        /// Current wobble amplitude. It starts at 0 and grows by m_genGlobVariAmpProg per unit of
        /// global speed while below the generator's vertical or horizontal amplitude.
        /// </summary>
        private float m_boulTrjAmpCur;
        /// <summary>
        /// Wobble phase counters in time units, wrapped at the generator's vertical and horizontal
        /// periods.
        /// </summary>
        private float m_boulTrjFreqHCur;
        private float m_boulTrjFreqVCur;
        // coords off the boul
        private Vector2 m_boulOldCoordXY;
        /// <summary>
        /// Percentage of the old vector kept by HOM__BETA homing. It starts at 100 and drops by 0.8
        /// per homing call down to 0, so after 125 such calls the vector follows only the target
        /// direction.
        /// </summary>
        private float m_boulHomFact;
        private int m_boulUserInt;
        private int m_boulUserEd;
        public int m_boulVar32;
        public int m_boulVar32Rec;
        /// <summary>
        /// Sound emitter. Every Ark_BoulCreate replaces it with a new SFX, and each processing call
        /// spatializes it while its cue plays.
        /// </summary>
        public SFX m_boulSound;

        /// <summary>
        /// Private sprite owned by this particle. Position, vector, speed, scale, colour, frame and
        /// rotation all live here, and Dispose releases it.
        /// </summary>
        public CLASS_GPH m_boulGph;
        /// <summary>
        /// True after the graphic was overwritten from the generator's m_genGphToCopy. A later
        /// creation without a graphic change copies the reference generator's graphic back and
        /// clears this flag.
        /// </summary>
        public bool m_boulGphChanged;

        /// <summary>
        /// Generator that last created this particle. Ark_BoulProcess, Ark_BoulEnd and the
        /// collision callbacks all read it, so they need an earlier Ark_BoulCreate.
        /// </summary>
        public CLASS_GEN m_boulGen;
        /// <summary>
        /// Slot index inside the generator, -1 until created. It is passed to every callback, and
        /// Ark_BoulEnd uses it to lower the reference generator's m_genBoulCurMin.
        /// </summary>
        public short m_boulIdx;
        /// <summary>
        /// Random values shared by all particles, used instead of a fresh draw when the matching
        /// bit is set in the generator's m_genRndMaskOnce. The cycle code in Ark_BoulProcess also
        /// writes the speed and angle values.
        /// </summary>
        public static short m_boulRndBoulLifeCur;
        public static float m_boulRndCoordXCur;
        public static float m_boulRndCoordYCur;
        public static float m_boulRndAlphaCur;
        public static float m_boulRndScaleCur;
        public static short m_boulRndFrameCur;
        public static float m_boulRndAngleCur;
        public static float m_boulRndSpeedCur;
        public static float m_boulRndRotateCur;

        /// <summary>
        /// Builds a new CLASS_SPR from the name and content of _graph; the cast throws unless
        /// _graph is a CLASS_SPR. Frames, animation timing, scale and alpha are seeded from
        /// _generator. m_boulGen stays null until Ark_BoulCreate.
        /// </summary>
        public CLASS_BOUL(CLASS_GEN _generator, CLASS_GPH _graph, int _callback)
        {
            m_boulIdx = -1;
            m_boulLife = (float)0.0;
            m_boulScaleIn = (float)0.0;
            m_boulScaleOut = (float)0.0;
            m_boulScaleOutXTest = (float)0.0;
            m_boulScaleOutYTest = (float)0.0;
            m_boulFadeIn = (float)0.0;
            m_boulFadeOut = (float)0.0;
            m_boulAlpha = (float)1.0;
            m_boulRotate = (float)0.0;
            m_boulFrmStart = 0;
            m_boulFrmStop = 0;
            m_boulFrmLoop = 0;
            m_boulFrmCur = 0;
            m_boulAnmSpeed = (float)0.0;
            m_boulAnmSpeedCur = (float)0.0;
            m_boulFlg = 0;
            m_boulFlg2 = 0;
            m_boulRecInterTimerCur = 0;
            m_boulRecInterNbCur = 0;
            m_boulCycFreq = 0;
            m_boulCycFreqCur = (float)0.0;
            m_boulCycNb = 0;
            m_boulCycMask = 0;
            m_boulTrjAmpCur = (float)0.0;
            m_boulTrjFreqHCur = (float)0.0;
            m_boulTrjFreqVCur = (float)0.0;
            m_boulUserEd = 0;
            m_boulUserInt = 0;

            m_boulGph = null;
            {
                // copy of the graph
                CLASS_SPR srcSpr = (CLASS_SPR)_graph;
                // A fresh sprite object for each particle, so changing this particle's position,
                // frame or colour leaves the source graph untouched. It draws through the shared
                // static sprite batch.
                m_boulGph = new CLASS_SPR(srcSpr.m_sprName, null, srcSpr.m_content, CLASS_GPH.m_gphSpriteBatch);
                m_boulGphChanged = false;
                m_boulGph.m_gphX = (float)0.0;
                m_boulGph.m_gphY = (float)0.0;
                m_boulGph.m_gphScaleX = (float)1.0;
                m_boulGph.m_gphScaleY = (float)1.0;
                m_boulGph.m_gphRGBAHexa = 0xFFFFFFFF;
                m_boulGph.m_gphFrmCur = 0;
                m_boulGph.m_gphVectX = (float)0.0;
                m_boulGph.m_gphVectY = (float)0.0;
                m_boulGph.m_gphSpeed = (float)0.0;
                m_boulLife = (float)0.0;
            }

            // set values initial
            m_boulFrmStart = _generator.m_genFrmStart;
            m_boulFrmStop = _generator.m_genFrmStop;
            m_boulFrmLoop = _generator.m_genFrmLoop;
            m_boulFrmCur = _generator.m_genFrmCur;
            // The short casts drop fractions, so an animation speed of 2.7 is stored as 2.
            m_boulAnmSpeed = (short)_generator.m_genAnmSpeed;
            m_boulAnmSpeedCur = (short)_generator.m_genAnmSpeedCur;
            m_boulScaleIn = (float)0.0;
            m_boulFadeIn = (float)0.0;
            m_boulAlpha = 1;
            m_boulGph.m_gphSpeed = (float)0.0;
            m_boulGph.m_gphScaleX = _generator.m_genScaleXMin;
            m_boulGph.m_gphScaleY = _generator.m_genScaleYMin;
            m_boulGph.m_gphRGBAHexa = (uint)((float)0xFFFFFFFF + _generator.m_genAlphaMin);
            m_boulGph.m_gphFrmCur = _generator.m_genFrmCur;
            m_boulGph.m_gphVectX = (float)0.0;
            m_boulGph.m_gphVectY = (float)0.0;
            m_boulGph.m_gphX = (float)0.0;
            m_boulGph.m_gphY = (float)0.0;
            // Clears AUTOPLAY by subtraction. This is only correct because the test confirms the
            // bit is set; subtracting an unset bit would change other bits.
            if (0 != (m_boulGph.m_gphFlg & FLG_GPH.AUTOPLAY))
                m_boulGph.m_gphFlg -= (uint)FLG_GPH.AUTOPLAY;
            m_boulSound = new SFX();
        }

        /// <summary>
        /// Releases the sound and the private sprite, then drops the sprite and generator
        /// references.
        /// </summary>
        public void Dispose()
        {
            m_boulSound.Dispose();

            if (m_boulGph != null)
                m_boulGph.Dispose();
            m_boulGph = null;  // RAZ du champ
            m_boulGen = null;  // RAZ du champ
        }

        /// <summary>
        /// Revives this slot as a new particle of _generateur at (_coordX, _coordY), heading _angle
        /// degrees. It may swap the graphic and asks the callback first, then rolls life, frames,
        /// speed, alpha, scale, position jitter and direction, and sets cycles, wobble phase,
        /// rotation, depth and blending. Returns -1 when the callback refuses, before any state
        /// other than the graphic is written, and 0 otherwise. _numBoulCreate is this particle's
        /// rank in the current burst.
        /// </summary>
        public Int16 Ark_BoulCreate(CLASS_GEN _generateur, float _coordX, float _coordY, float _angle, Int16 _idx, Int16 _numBoulCreate)
        {
            float ang = _angle;
            Int16 idx;
            float angrnd, angstep;
            // Length of the generator's frame range. A negative length, such as with a stop frame
            // of -1, falls back below to the sprite's full frame count.
            Int16 boulFrmNb = (Int16)(_generateur.m_genFrmStop - _generateur.m_genFrmStart);
            float rnd, val;
            Int16 retCB;

            retCB = 0;
            // The graphic swap comes first, so the frame counts read from m_boulGph afterwards
            // belong to the graphic this particle will show.
            if (_generateur.m_genGphChange)
            {
                m_boulGph.Ark_GphCopyFrom(_generateur.m_genGphToCopy);
                m_boulGphChanged = true;
            }
            else
            {
                // Restores the reference generator's graphic only when an earlier creation
                // replaced it.
                if (m_boulGphChanged)
                {
                    m_boulGph.Ark_GphCopyFrom(_generateur.m_genRef.m_genGphToCopy);
                    m_boulGphChanged = false;
                }
            }
            if (boulFrmNb < 0)
                boulFrmNb = m_boulGph.m_gphFrmNb;
            // The GENCREATE_BOUL callback runs before m_boulGen and m_boulIdx are assigned; a
            // reply of -1 abandons the creation.
            if (_generateur.m_genCallback != null)
                retCB = _generateur.m_genCallback(_generateur, this, -1, _idx, EVENT_CB_GEN.GENCREATE_BOUL, 0);
            if (-1 == retCB)
                return -1;
            m_boulGen = _generateur;
            m_boulIdx = _idx;
            // Life is the base life plus either the shared random value or a fresh integer in [0,
            // m_genRndBoulLife). For a base of 100 and a random range of 20, a draw of 0.73 gives
            // 100 + 14 = 114.
            if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_LIFE))
                this.m_boulLife = (float)(m_boulGen.m_genBoulLife + m_boulRndBoulLifeCur);
            else
                this.m_boulLife = (float)(m_boulGen.m_genBoulLife + (int)(_generateur.m_genRndBoulLife * CLASS_TOOLS.m_random.NextDouble()));
            // Scale steps are premultiplied by the global speed, so Ark_BoulProcess can add them
            // directly.
            m_boulScaleIn = m_boulGen.m_genScaleIn * m_boulGen.m_genGlobSpeed;
            m_boulScaleOut = m_boulGen.m_genScaleOut * m_boulGen.m_genGlobSpeed;
            // Guards the division below. Without a scale-out the thresholds stay 0 and the
            // particle never shrinks.
            if (m_boulGen.m_genScaleOut > (float)0.0)
            {
                m_boulScaleOutXTest = (m_boulGen.m_genScaleXMax - m_boulGen.m_genScaleXMin) / m_boulGen.m_genScaleOut;
                m_boulScaleOutYTest = (m_boulGen.m_genScaleYMax - m_boulGen.m_genScaleYMin) / m_boulGen.m_genScaleOut;
            }
            else
            {
                m_boulScaleOutXTest = (float)0.0;
                m_boulScaleOutYTest = (float)0.0;
            }
            m_boulFadeIn = m_boulGen.m_genFadeIn;
            m_boulFadeOut = m_boulGen.m_genFadeOut;
            // set framming
            if (0 < _generateur.m_genRndFrame)
            {
                // calc random
                if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_FRAME))
                    rnd = m_boulRndFrameCur;
                else
                {
                    // Random frame offset in [0, m_genRndFrame] inclusive, because (n + 1) times a
                    // value in [0, 1) is truncated.
                    rnd = (int)((_generateur.m_genRndFrame + 1) * CLASS_TOOLS.m_random.NextDouble());
                    // control random
                    if (_generateur.m_genAnmSpeed > (float)-1.0 && boulFrmNb < m_boulGph.m_gphFrmNb)
                    {
                        rnd *= boulFrmNb;
                        if (rnd > m_boulGph.m_gphFrmNb - boulFrmNb)
                            rnd = m_boulGph.m_gphFrmNb - boulFrmNb;
                    }
                    else
                    {
                        if (rnd > m_boulGph.m_gphFrmNb)
                            rnd = m_boulGph.m_gphFrmNb;
                    }
                }
                // A non-negative animation speed shifts the whole start, stop and loop range by
                // the offset and starts at the shifted start. A negative speed only moves the
                // static current frame.
                if (_generateur.m_genAnmSpeed >= (float)0.0)
                {
                    if (boulFrmNb < m_boulGph.m_gphFrmNb)
                    {
                        m_boulFrmStart = (short)(_generateur.m_genFrmStart + rnd);
                        m_boulFrmStop = (short)(_generateur.m_genFrmStop + rnd);
                        m_boulFrmLoop = (short)(_generateur.m_genFrmLoop + rnd);
                    }
                    m_boulFrmCur = (short)(_generateur.m_genFrmStart + rnd);
                }
                else
                {
                    m_boulFrmCur = (short)(_generateur.m_genFrmCur + rnd);
                }
            }
            else
            {
                m_boulFrmStart = m_boulGen.m_genFrmStart;
                m_boulFrmStop = m_boulGen.m_genFrmStop;
                m_boulFrmLoop = m_boulGen.m_genFrmLoop;
                if (_generateur.m_genAnmSpeed >= (float)0.0)
                    m_boulFrmCur = _generateur.m_genFrmStart;
                else
                    m_boulFrmCur = _generateur.m_genFrmCur;
            }
            // controle avant de valider
            if (m_boulFrmCur < 0) m_boulFrmCur = 0;
            // Clamps the current and loop frames into the sprite's frames. Start and stop keep
            // their computed values; an out-of-range stop is handled by the wrap test in
            // Ark_BoulProcess.
            if (m_boulFrmCur >= m_boulGph.m_gphFrmNb) m_boulFrmCur = (short)(m_boulGph.m_gphFrmNb - 1);
            if (m_boulFrmLoop >= m_boulGph.m_gphFrmNb) m_boulFrmLoop = (short)(m_boulGph.m_gphFrmNb - 1);
            // valide
            m_boulGph.m_gphFrmCur = m_boulFrmCur;
            m_boulAnmSpeed = (short)m_boulGen.m_genAnmSpeed;
            m_boulAnmSpeedCur = (short)m_boulGen.m_genAnmSpeedCur;
            m_boulFlg = (uint)_generateur.m_genFlg;
            m_boulFlg2 = (uint)_generateur.m_genFlg2;
            // Starting the intermediate-spawn timer at 1 means the first Ark_BoulProcess call
            // decrements it to 0 and fires the first spawn.
            m_boulRecInterTimerCur = 1;
            // HOM__BETA homing starts with full weight on the particle's own vector.
            m_boulHomFact = (float)100.0;
            this.m_boulVar32 = _generateur.m_genVar32;
            this.m_boulVar32Rec = _generateur.m_genVar32Rec;
            // calc random and BoulSpeed
            if (_generateur.m_genSpeedInc >= 0)
            {
                // Accelerating generators (m_genSpeedInc >= 0) start from m_genSpeedMin and
                // decelerating ones from m_genSpeedMax, plus a random amount in [0, m_genRndSpeed)
                // or the shared value. Ark_BoulProcess later clamps speed at the opposite bound.
                if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_SPEED))
                    m_boulGph.m_gphSpeed = _generateur.m_genSpeedMin + m_boulRndSpeedCur;
                else
                    m_boulGph.m_gphSpeed = (float)(_generateur.m_genSpeedMin + _generateur.m_genRndSpeed * CLASS_TOOLS.m_random.NextDouble());
            }
            else
            {
                if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_SPEED))
                    m_boulGph.m_gphSpeed = _generateur.m_genSpeedMax + m_boulRndSpeedCur;
                else
                    m_boulGph.m_gphSpeed = (float)(_generateur.m_genSpeedMax + _generateur.m_genRndSpeed * CLASS_TOOLS.m_random.NextDouble());
            }
            // calc random Alpha
            m_boulGph.m_gphRGBAHexa &= 0xFFFFFF00;
            m_boulAlpha = _generateur.m_genAlphaMin + m_boulFadeIn;
            if (m_boulAlpha > _generateur.m_genAlphaMax)
                m_boulAlpha = _generateur.m_genAlphaMax;
            if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_ALPHA))
            {
                m_boulAlpha += m_boulRndAlphaCur;
                if (m_boulAlpha > 1)
                    m_boulAlpha = 1;
                m_boulGph.m_gphRGBAHexa |= ((uint)(m_boulAlpha * 255) & 0xFF);
            }
            else
            {
                m_boulAlpha += (float)(_generateur.m_genRndAlpha * CLASS_TOOLS.m_random.NextDouble());
                if (m_boulAlpha > 1)
                    m_boulAlpha = 1;
                m_boulGph.m_gphRGBAHexa |= ((uint)(m_boulAlpha * 255) & 0xFF);
            }
            // calc random Scale
            if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_SCALE))
                rnd = m_boulRndScaleCur;
            else
                rnd = (float)(_generateur.m_genRndScale * CLASS_TOOLS.m_random.NextDouble());
            // calc scale X
            val = _generateur.m_genScaleXMin + _generateur.m_genScaleIn;
            // Each axis starts one scale-in step above its minimum, capped at its maximum. The
            // same random amount is then added on both axes and the result is multiplied by the
            // generator's global scale. Minimum 1, step 0.1, random 0.3 and global scale 2 give
            // (1.1 + 0.3) * 2 = 2.8, which is not clamped to the maximum.
            if (val > _generateur.m_genScaleXMax)
                val = _generateur.m_genScaleXMax;
            m_boulGph.m_gphScaleX = (val + rnd) * _generateur.m_genGlobScaleX;
            // calc scale Y
            val = _generateur.m_genScaleYMin + _generateur.m_genScaleIn;
            if (val > _generateur.m_genScaleYMax)
                val = _generateur.m_genScaleYMax;
            m_boulGph.m_gphScaleY = (val + rnd) * _generateur.m_genGlobScaleY;
            // calc X
            if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_COORDX))
                val = m_boulRndCoordXCur;
            else
                val = CLASS_TOOLS.m_random.Next(-128, 128) * _generateur.m_genRndCoordX / 256f;
            // Jitter is an integer in [-128, 127] times m_genRndCoordX / 256, about plus or minus
            // half the random range. A range of 40 gives -20 to 19.84.
            m_boulGph.m_gphX = _coordX + val;
            // calc Y
            if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_COORDY))
                val = m_boulRndCoordYCur;
            else
                val = CLASS_TOOLS.m_random.Next(-128, 128) * _generateur.m_genRndCoordY / 256f;
            m_boulGph.m_gphY = _coordY + val;
            // calc random angle
            if (0 != (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_ANGLE))
            {
                angrnd = m_boulRndAngleCur;
            }
            else
            {
                // Random spread in [0, m_genRndAngle) degrees.
                angrnd = (float)(_generateur.m_genRndAngle * CLASS_TOOLS.m_random.NextDouble());
            }
            // With the NOANGLEVECT bit clear, the vector is a unit direction with 0 degrees
            // pointing right and 90 pointing up. With the bit set, VectX holds a distance and
            // VectY an angle in degrees, the polar form read by the GENMASK branch of
            // Ark_BoulProcess.
            if (0 == (this.m_boulFlg & CLASS_GEN.genFlg2_NOANGLEVECT))
            {
                // HOMI_T homing aims at the target. The Y difference is negated because screen Y
                // grows downward, matching the -sin used for VectY.
                if ((null != _generateur.m_genGphTarget) && (FLG_GEN.HOMI_T == (_generateur.m_genFlg & FLG_GEN.HOMING)))
                {
                    // calc vectors angle (calcul tangente)
                    ang = (float)(System.Math.Atan2((double)-(_generateur.m_genGphTarget.m_gphY - m_boulGph.m_gphY), (double)(_generateur.m_genGphTarget.m_gphX - m_boulGph.m_gphX)));
                    // Centres the random spread on the target line, so a spread of 30 tilts the
                    // direction between -15 and +15 degrees.
                    angstep = ang - MathHelper.ToRadians(((angrnd - (_generateur.m_genRndAngle / 2f)) % 360));
                    m_boulGph.m_gphVectX = (float)(System.Math.Cos(angstep));
                    m_boulGph.m_gphVectY = (float)(-System.Math.Sin(angstep));
                    // ang is converted to degrees here, so the rotation and recursive spawn below
                    // receive degrees in both branches.
                    ang = MathHelper.ToDegrees(ang);
                }
                else
                {
                    // The non-homing direction is the requested angle plus the spread; 90 degrees
                    // gives the vector (0, -1), upward on screen.
                    angstep = MathHelper.ToRadians(((ang + angrnd) % 360f));
                    m_boulGph.m_gphVectX = (float)(System.Math.Cos(angstep));
                    m_boulGph.m_gphVectY = (float)(-System.Math.Sin(angstep));
                }
            }
            else
            {
                // VectX is the distance from the generator after m_genIterStart steps, and VectY
                // the starting orbit angle in degrees.
                m_boulGph.m_gphVectX = m_boulGen.m_genIterStart * m_boulGph.m_gphSpeed;
                m_boulGph.m_gphVectY = ang + angrnd;
            }
            // Cycles need a positive mask, a positive period and a non-zero count. Otherwise every
            // cycle field is reset, so a reused slot keeps nothing from its previous life.
            if ((_generateur.m_genCycMask > 0) && (_generateur.m_genCycFreq > 0) && (_generateur.m_genCycNb != 0))
            {
                m_boulCycFreq = _generateur.m_genCycFreq;
                m_boulCycFreqCur = (float)_generateur.m_genCycFreq;
                m_boulCycNb = _generateur.m_genCycNb;
                m_boulCycMask = _generateur.m_genCycMask;
            }
            else
            {
                m_boulCycFreq = 0;
                m_boulCycFreqCur = 0;
                m_boulCycNb = 0;
                m_boulCycMask = 0;
            }
            // init courbe amplitude
            m_boulTrjAmpCur = (float)0.0;
            // init curves
            if (0 == (this.m_boulFlg & 0x04000000u))
            {
                // When this flag bit is clear, each boul's wobble starts at a random phase
                // counter within one period.
                m_boulTrjFreqHCur = (float)(_generateur.m_genGlobVariFreqH * CLASS_TOOLS.m_random.NextDouble());
                m_boulTrjFreqVCur = (float)(_generateur.m_genGlobVariFreqV * CLASS_TOOLS.m_random.NextDouble());
            }
            else
            {
                m_boulTrjFreqHCur = (float)0.0;
                m_boulTrjFreqVCur = (float)0.0;
            }
            // ORIENTSTART turns the sprite along its start direction plus m_genAngDelta; otherwise
            // it starts at m_genAngDelta alone.
            if (0 != (_generateur.m_genFlg & FLG_GEN.ORIENTSTART))
                m_boulGph.m_gphRotation = (ang + angrnd + _generateur.m_genAngDelta) % 360f;
            else
                m_boulGph.m_gphRotation = _generateur.m_genAngDelta;
            // Spin is a random (or shared) amount plus the generator's fixed spin.
            if (0 == (_generateur.m_genRndMaskOnce & CLASS_GEN.genRndMask_ROTATE))
            {
                angstep = (float)(_generateur.m_genRndRotate * CLASS_TOOLS.m_random.NextDouble());
            }
            else
            {
                angstep = m_boulRndRotateCur;
            }
            m_boulRotate = angstep + _generateur.m_genBoulRotate;
            // Every creation resets the reference generator's current depth to its far depth, and
            // the sprite takes that depth.
            _generateur.m_genRef.m_genCoordZ = _generateur.m_genRef.m_genZFar;
            m_boulGph.m_gphZ = _generateur.m_genRef.m_genCoordZ;
            if (0 != (_generateur.m_genFlg & FLG_GEN.ADDITIVE))
                m_boulGph.Ark_GphSetAdditive(true);
            else
                m_boulGph.Ark_GphSetAdditive(false);
            m_boulGph.m_gphCameraOn = _generateur.m_genCameraOn;
            m_boulGph.m_gphShaderType = _generateur.m_genShaderType;
            // Text is applied only when the generator carries some. The explicit cast throws
            // InvalidCastException unless m_boulGph is a CLASS_FNT.
            if (_generateur.m_genText != null)
                ((CLASS_FNT)m_boulGph).Ark_FntSetText(_generateur.m_genText);
            // Unless the particle orbits (GENMASK), it is pre-advanced as if it had already moved
            // m_genIterStart steps: 3 steps at speed 2 along (1, 0) add 6 to X.
            if (0 == (this.m_boulFlg & FLG_BOUL.GENMASK))
            {
                m_boulGph.m_gphX += m_boulGen.m_genIterStart * m_boulGph.m_gphSpeed * m_boulGph.m_gphVectX;
                m_boulGph.m_gphY += m_boulGen.m_genIterStart * m_boulGph.m_gphSpeed * m_boulGph.m_gphVectY;
            }
            // compute RecStart if necessary
            if (0 != (_generateur.m_genFlg & FLG_GEN.RECONCE))
            {
                // With RECONCE, only the first particle of a burst (_numBoulCreate 0) starts the
                // recursive start generator; without it, every particle does. In both cases this
                // needs m_genRecStartIdx to be 0 or more.
                if ((_generateur.m_genRecStartIdx >= 0)
                    && (0 == _numBoulCreate))
                {
                    m_boulGen.m_genPartParent.Ark_PartStartRecursif(_generateur, _generateur.m_genRecStart, this, _generateur.m_genRecStartMask, ang);
                }
            }
            else
            {
                if (_generateur.m_genRecStartIdx >= 0)
                {
                    m_boulGen.m_genPartParent.Ark_PartStartRecursif(_generateur, _generateur.m_genRecStart, this, _generateur.m_genRecStartMask, ang);
                }
            }

            // Both stored previous positions are set to the spawn point, so the first processing
            // step and the first tile sweep start from here.
            m_boulOldCoordXY.X = m_boulGph.m_gphX;
            m_boulOldCoordXY.Y = m_boulGph.m_gphY;

            m_boulGph.m_gphOldX = m_boulGph.m_gphX;
            m_boulGph.m_gphOldY = m_boulGph.m_gphY;

            // The intermediate-spawn count is loaded only when the generator has an intermediate
            // generator; otherwise the field keeps its value.
            if (_generateur.m_genRecInterIdx >= 0)
                m_boulRecInterNbCur = _generateur.m_genRecInterNb;
            ang += _generateur.m_genAngEcart;

            // A fresh SFX replaces the previous one, so no sound carries over from the slot's last
            // life.
            m_boulSound.Dispose();
            m_boulSound = new SFX();
            return 0;
        }

        /// <summary>
        /// Marks the particle to end soon rather than at once. With life 1 and NOT_LOSE_LIFE
        /// cleared, the next Ark_BoulProcess at a global speed of 1 brings life to 0 and runs its
        /// death path with the DEAD_TIME callback and end spawn. Ark_BoulColPointToCircle needs
        /// life above 1, so it ignores a killed particle.
        /// </summary>
        public void Ark_BoulKill()
        {
            m_boulLife = 1f; // force fade to hard
            m_boulFlg &= ~FLG_BOUL.NOT_LOSE_LIFE;
        }
        /// <summary>
        /// Ends the particle at once. It is parked at (-100, 0), its life is set to 0, and the
        /// reference generator's m_genBoulCurMin is lowered to this index if it was higher.
        /// </summary>
        public void Ark_BoulEnd()
        {
            // reset la position pour etre sur que l'ennemi est hors ecran
            m_boulGph.m_gphX = (float)-100.0;
            m_boulGph.m_gphY = (float)0.0;
            // boul is dead, we drop life
            this.m_boulLife = (float)0.0;
            if (m_boulGen.m_genRef.m_genBoulCurMin > m_boulIdx)
            {
                m_boulGen.m_genRef.m_genBoulCurMin = m_boulIdx;
            }
        }

        /// <summary>
        /// Restarts life at _BoulTimer and replaces the fade-out rate. Fading starts once alpha /
        /// rate reaches the remaining life, so alpha 1, rate 0.1 and timer 10 start fading on the
        /// next processing call.
        /// </summary>
        public void Ark_BoulFadeOut(float _BoulTimer, float _BoulFade)
        {
            this.m_boulLife = _BoulTimer;
            this.m_boulFadeOut = _BoulFade;
        }

        /// <summary>
        /// Free means life at or below zero, the state left by Ark_BoulEnd or a finished fade.
        /// </summary>
        public bool Ark_BoulIsFree()
        {
            if (this.m_boulLife <= (float)0.0)
                return true; // is free
            return false;
        }

        /// <summary>
        /// Always reports displayable; Ark_BoulDisplay does its own life test.
        /// </summary>
        public bool Ark_BoulIsDisplayable()
        {
            return true;
        }

        /// <summary>
        /// One simulation step, run only while life is positive. The position is first reset to the
        /// stored unwobbled point. Then cycle, life, gravity, movement, speed, scale, alpha,
        /// animation and homing are updated, and rotation follows the new vector. The unwobbled
        /// point is saved before wobble is added. Only then do the death, tile and screen checks
        /// run, and any of them may end the particle and return early.
        /// </summary>
        public void Ark_BoulProcess()
        {
            if (this.m_boulLife > (float)0.0)
            {
                // Interpolation des coordonnees du boulet pour combler l'espace calcule
                m_boulGph.m_gphX = m_boulOldCoordXY.X;
                m_boulGph.m_gphY = m_boulOldCoordXY.Y;
                // compute boul cycle
                if (m_boulCycFreq > 0)
                {
                    // The cycle countdown runs in global-speed units. When it reaches 0, the count
                    // drops (negative counts never drop) and the period reloads; once the count
                    // hits 0, cycling stops for good.
                    m_boulCycFreqCur -= m_boulGen.m_genGlobSpeed;
                    if (m_boulCycFreqCur <= (float)0.0)
                    {
                        if (m_boulCycNb > 0)
                            m_boulCycNb--;
                        if (m_boulCycNb != 0)
                            m_boulCycFreqCur = m_boulCycFreq;
                        else
                            m_boulCycFreq = 0;
                        // Bit 0x1 re-rolls speed from the generator's starting bound. Unless the
                        // once-mask keeps it, the roll is written to the shared static value, so
                        // other particles read the latest roll.
                        if (0 != (m_boulCycMask & 0x1))
                        {// calc random and boul speed
                            if (0 == (m_boulGen.m_genRndMaskOnce & CLASS_GEN.genRndMask_SPEED))
                            {
                                m_boulRndSpeedCur = (float)(m_boulGen.m_genRndSpeed * CLASS_TOOLS.m_random.NextDouble());
                            }
                            if (m_boulGen.m_genSpeedInc >= 0)
                                m_boulGph.m_gphSpeed = m_boulGen.m_genSpeedMin + m_boulRndSpeedCur;
                            else
                                m_boulGph.m_gphSpeed = m_boulGen.m_genSpeedMax + m_boulRndSpeedCur;
                        }
                        // Bit 0x2 re-rolls direction when the NOANGLEVECT bit is clear. Homing
                        // particles re-aim at the target, offset by half m_genRndAngle. Other
                        // particles take the generator's current angle m_genAngCur plus the new
                        // random angle.
                        if (0 != (m_boulCycMask & 0x2))
                        {// calc random and boul angle
                            if (0 == (m_boulGen.m_genRndMaskOnce & CLASS_GEN.genRndMask_ANGLE))
                            {
                                m_boulRndAngleCur = (float)(m_boulGen.m_genRndAngle * CLASS_TOOLS.m_random.NextDouble());
                            }
                            if (0 == (this.m_boulFlg & CLASS_GEN.genFlg2_NOANGLEVECT))
                            {
                                if ((m_boulGen.m_genGphTarget != null) && (0 != (m_boulGen.m_genFlg & FLG_GEN.HOMI_T)))
                                {// calc vectors angle
                                    float ang = (float)(System.Math.Atan2((double)-(m_boulGen.m_genGphTarget.m_gphY - m_boulGph.m_gphY), (double)(m_boulGen.m_genGphTarget.m_gphX - m_boulGph.m_gphX)));
                                    ang -= MathHelper.ToRadians(m_boulGen.m_genRndAngle / 2f);
                                    m_boulGph.m_gphVectX = (float)(System.Math.Cos(ang));
                                    m_boulGph.m_gphVectY = (float)(-System.Math.Sin(ang));
                                }
                                else
                                {
                                    float ang = MathHelper.ToRadians(((m_boulGen.m_genAngCur + m_boulRndAngleCur) % 360));
                                    m_boulGph.m_gphVectX = (float)(System.Math.Cos(ang));
                                    m_boulGph.m_gphVectY = (float)(-System.Math.Sin(ang));
                                }
                            }
                        }
                    }
                }

                //si le boulet n'est pas immortel
                if (0 == (m_boulFlg & FLG_BOUL.NOT_LOSE_LIFE))
                    m_boulLife -= m_boulGen.m_genGlobSpeed;

                // apply Gravity
                if (0 != m_boulGen.m_genGravForce)
                {
                    // A positive gravity force bends the direction vector, which is then scaled by
                    // speed. A negative force shifts the position directly by the gravity vector
                    // on each call.
                    if (m_boulGen.m_genGravForce > 0)
                    {
                        m_boulGph.m_gphVectX += m_boulGen.m_genGravVect.X;
                        m_boulGph.m_gphVectY += m_boulGen.m_genGravVect.Y;
                    }
                    else
                    {
                        m_boulGph.m_gphX += m_boulGen.m_genGravVect.X;
                        m_boulGph.m_gphY += m_boulGen.m_genGravVect.Y;
                    }
                }

                // move boul
                if (0 == (this.m_boulFlg & FLG_BOUL.GENMASK))
                {
                    // Straight motion: the position moves by vector times speed times global
                    // speed.
                    m_boulGph.m_gphX += m_boulGph.m_gphVectX * m_boulGph.m_gphSpeed * m_boulGen.m_genGlobSpeed;
                    m_boulGph.m_gphY += m_boulGph.m_gphVectY * m_boulGph.m_gphSpeed * m_boulGen.m_genGlobSpeed;
                }
                else
                {
                    // Orbit motion around the generator's current position. VectX is a radius that
                    // grows by speed on each call, and VectY is an angle in degrees that is used
                    // first and then advanced by m_genRotAxe. A radius of 10 at 90 degrees puts
                    // the particle 10 pixels above the generator.
                    m_boulGph.m_gphVectX += m_boulGph.m_gphSpeed;
                    m_boulGph.m_gphVectY %= 360F;
                    float ang = MathHelper.ToRadians(m_boulGph.m_gphVectY);
                    m_boulGph.m_gphVectY += m_boulGen.m_genRotAxe;
                    m_boulGph.m_gphX = m_boulGen.m_genCoordX + (float)System.Math.Cos(ang) * m_boulGph.m_gphVectX;
                    m_boulGph.m_gphY = m_boulGen.m_genCoordY - (float)System.Math.Sin(ang) * m_boulGph.m_gphVectX;
                }

                // speed management
                if (m_boulGen.m_genSpeedInc != (float)0.0)
                {
                    // Speed moves by m_genSpeedInc on each call, without global-speed scaling. It
                    // is clamped at m_genSpeedMax when rising and at m_genSpeedMin when falling.
                    if (m_boulGen.m_genSpeedInc > 0)
                    {
                        m_boulGph.m_gphSpeed += m_boulGen.m_genSpeedInc;
                        if (m_boulGph.m_gphSpeed > m_boulGen.m_genSpeedMax)
                            m_boulGph.m_gphSpeed = m_boulGen.m_genSpeedMax;
                    }
                    else
                    {
                        m_boulGph.m_gphSpeed += m_boulGen.m_genSpeedInc;
                        if (m_boulGph.m_gphSpeed < m_boulGen.m_genSpeedMin)
                            m_boulGph.m_gphSpeed = m_boulGen.m_genSpeedMin;
                    }
                }

                // scale management in X
                if (m_boulScaleOutXTest > m_boulLife)
                {   // scaling drop
                    // Once life drops under the shrink threshold, the axis shrinks by the
                    // scale-out step down to its minimum. Before that it grows by the scale-in
                    // step, only while below its maximum, and is capped at that maximum.
                    m_boulGph.m_gphScaleX -= m_boulScaleOut;
                    if (m_boulGph.m_gphScaleX < m_boulGen.m_genScaleXMin)
                        m_boulGph.m_gphScaleX = m_boulGen.m_genScaleXMin;
                }
                else
                {   // scaling rise
                    if (m_boulGph.m_gphScaleX < m_boulGen.m_genScaleXMax)
                    {
                        m_boulGph.m_gphScaleX += m_boulScaleIn;
                        if (m_boulGph.m_gphScaleX > m_boulGen.m_genScaleXMax)
                            m_boulGph.m_gphScaleX = m_boulGen.m_genScaleXMax;
                    }
                }
                // scale management in Y
                if (m_boulScaleOutYTest > m_boulLife)
                {   // scaling drop
                    m_boulGph.m_gphScaleY -= m_boulScaleOut;
                    if (m_boulGph.m_gphScaleY < m_boulGen.m_genScaleYMin)
                        m_boulGph.m_gphScaleY = m_boulGen.m_genScaleYMin;
                }
                else
                {   // scaling rise
                    if (m_boulGph.m_gphScaleY < m_boulGen.m_genScaleYMax)
                    {
                        m_boulGph.m_gphScaleY += m_boulScaleIn;
                        if (m_boulGph.m_gphScaleY > m_boulGen.m_genScaleYMax)
                            m_boulGph.m_gphScaleY = m_boulGen.m_genScaleYMax;
                    }
                }

                // Equal alpha bounds mean there is no fade-in. The particle then only fades out,
                // and only when it can lose life.
                if (m_boulGen.m_genAlphaMax == m_boulGen.m_genAlphaMin)
                {// fixed alpha
                    // Fading starts when the steps needed to reach zero, alpha / rate, are at
                    // least the remaining life; alpha 1 with rate 0.05 starts fading at life 20.
                    // Reaching zero alpha also zeroes life, so the death check below ends the
                    // particle in this same call.
                    if ((m_boulFadeOut > (float)0.0) && (m_boulAlpha / m_boulFadeOut >= m_boulLife)
                        && (0 == (m_boulFlg & FLG_BOUL.NOT_LOSE_LIFE)))
                    {   // fade out
                        m_boulAlpha -= m_boulFadeOut * m_boulGen.m_genGlobSpeed;
                        if (m_boulAlpha < (float)0.0)
                        {
                            m_boulAlpha = (float)0.0;
                            m_boulLife = (float)0.0;
                        }
                        // Replaces only the low byte of the colour with the new alpha.
                        m_boulGph.m_gphRGBAHexa = (m_boulGph.m_gphRGBAHexa & 0xFFFFFF00) + (uint)(m_boulAlpha * 255f);
                    }
                }
                else
                {// alpha varying
                    // With varying alpha the same fade-out test applies, and while it is false the
                    // particle fades in toward m_genAlphaMax. An immortal particle inside its
                    // fade-out window keeps its alpha unchanged.
                    if ((m_boulFadeOut > (float)0.0) && (m_boulAlpha / m_boulFadeOut >= m_boulLife))
                    {   // fade out
                        if (0 == (m_boulFlg & FLG_BOUL.NOT_LOSE_LIFE))
                        {
                            m_boulAlpha -= m_boulFadeOut * m_boulGen.m_genGlobSpeed;
                            if (m_boulAlpha < 0)
                            {
                                m_boulAlpha = 0;
                                m_boulLife = 0;
                            }
                            m_boulGph.m_gphRGBAHexa = (m_boulGph.m_gphRGBAHexa & 0xFFFFFF00) + (uint)(m_boulAlpha * 255f);
                        }
                    }
                    else
                    {// fade in
                        if (m_boulAlpha < m_boulGen.m_genAlphaMax)
                        {
                            m_boulAlpha += m_boulFadeIn * m_boulGen.m_genGlobSpeed;
                            if (m_boulAlpha > m_boulGen.m_genAlphaMax)
                                m_boulAlpha = m_boulGen.m_genAlphaMax;
                            m_boulGph.m_gphRGBAHexa = (m_boulGph.m_gphRGBAHexa & 0xFFFFFF00) + (uint)(m_boulAlpha * 255);
                        }
                    }
                }

                // update animation
                if (m_boulAnmSpeed != -1)
                {
                    // The counter grows by global speed, and a frame steps when it exceeds the
                    // delay, dropping any remainder. A delay of 2 at global speed 1 steps every
                    // third call.
                    m_boulAnmSpeedCur += m_boulGen.m_genGlobSpeed;
                    if (m_boulAnmSpeedCur > m_boulAnmSpeed)
                    {
                        m_boulAnmSpeedCur = (float)0.0;
                        m_boulFrmCur++;
                        // The stop frame is exclusive: with start 0, stop 4 and loop 1, the frames
                        // run 0, 1, 2, 3, 1, 2, 3. A negative or too-large stop wraps at the
                        // sprite's frame count instead.
                        if ((m_boulFrmStop < 0) || (m_boulFrmStop >= m_boulGph.m_gphFrmNb))
                        {
                            if (m_boulFrmCur >= m_boulGph.m_gphFrmNb)
                                m_boulFrmCur = m_boulFrmLoop;
                        }
                        else
                        {
                            if (m_boulFrmCur >= m_boulFrmStop)
                                m_boulFrmCur = m_boulFrmLoop;
                        }
                        m_boulGph.m_gphFrmCur = m_boulFrmCur;
                    }
                }

                // follower
                if (m_boulGen.m_genGphTarget != null)
                {
                    // homing management
                    switch (this.m_boulFlg & FLG_BOUL.HOMIN_MASK)
                    {
                        // Strict homing pins the particle to the target on every call.
                        case FLG_BOUL.HOM_STRICT:
                            m_boulGph.m_gphX = m_boulGen.m_genGphTarget.m_gphX;
                            m_boulGph.m_gphY = m_boulGen.m_genGphTarget.m_gphY;
                            break;
                        case FLG_BOUL.HOM_SOFT:
                            float coorX, coorY;
                            float atan;
                            float vx, vy;

                            // Soft homing blends 80 percent of the current vector with 20 percent
                            // of a target-pointing vector of length speed / 20, then lengthens the
                            // result by a fifth. From (1, 0) toward a target straight above at
                            // speed 10, this gives (0.8, -0.1), then (0.96, -0.12).
                            coorX = m_boulGen.m_genGphTarget.m_gphX - m_boulGph.m_gphX;
                            coorY = m_boulGen.m_genGphTarget.m_gphY - m_boulGph.m_gphY;
                            atan = (float)(System.Math.Atan2((double)-coorY, (double)coorX));
                            vx = (float)System.Math.Cos(atan) * m_boulGph.m_gphSpeed / (2 * 10);
                            vy = -(float)System.Math.Sin(atan) * m_boulGph.m_gphSpeed / (2 * 10);
                            m_boulGph.m_gphVectX = (m_boulGph.m_gphVectX * (2 * 40) + (vx * 2 * 10)) / (2 * 50);
                            m_boulGph.m_gphVectY = (m_boulGph.m_gphVectY * (2 * 40) + (vy * 2 * 10)) / (2 * 50);
                            m_boulGph.m_gphVectX = m_boulGph.m_gphVectX + m_boulGph.m_gphVectX / 5;
                            m_boulGph.m_gphVectY = m_boulGph.m_gphVectY + m_boulGph.m_gphVectY / 5;
                            break;
                        case FLG_BOUL.HOM__BETA:
                            float coorX2, coorY2;
                            float atan2;
                            float vx2, vy2;

                            // Beta homing blends using the decaying m_boulHomFact, toward a target
                            // vector of length speed / 8, then lengthens the result by a seventh.
                            // Early on the vector barely turns; once the weight hits 0 it becomes
                            // the target vector times 8/7.
                            coorX2 = m_boulGen.m_genGphTarget.m_gphX - m_boulGph.m_gphX;
                            coorY2 = m_boulGen.m_genGphTarget.m_gphY - m_boulGph.m_gphY;
                            atan2 = (float)(System.Math.Atan2((double)-coorY2, (double)coorX2));
                            vx2 = (float)System.Math.Cos(atan2) * m_boulGph.m_gphSpeed / (8);
                            vy2 = -(float)System.Math.Sin(atan2) * m_boulGph.m_gphSpeed / (8);
                            m_boulHomFact -= 0.8f;
                            m_boulHomFact = (m_boulHomFact < 0) ? 0 : m_boulHomFact;
                            m_boulGph.m_gphVectX = (m_boulGph.m_gphVectX * (m_boulHomFact) + (vx2 * (100 - m_boulHomFact))) / (100);
                            m_boulGph.m_gphVectY = (m_boulGph.m_gphVectY * (m_boulHomFact) + (vy2 * (100 - m_boulHomFact))) / (100);
                            m_boulGph.m_gphVectX = m_boulGph.m_gphVectX + m_boulGph.m_gphVectX / 7;
                            m_boulGph.m_gphVectY = m_boulGph.m_gphVectY + m_boulGph.m_gphVectY / 7;
                            break;
                    }

                    // IMPACTFOLLOWER ends the particle once it is within m_genRadius of the
                    // target, compared as squared distances, unless the BOULCOL_TARGET callback
                    // returns -1. The end spawn, when one is set, receives the travel direction in
                    // degrees.
                    if (0 != (FLG_BOUL.IMPACTFOLLOWER & m_boulFlg))
                    {
                        float coorX, coorY, dist;
                        coorX = m_boulGen.m_genGphTarget.m_gphX - m_boulGph.m_gphX;
                        coorY = m_boulGen.m_genGphTarget.m_gphY - m_boulGph.m_gphY;
                        dist = coorX * coorX + coorY * coorY;
                        if (dist < m_boulGen.m_genRadius * m_boulGen.m_genRadius)
                        {
                            Int16 retCB;

                            retCB = 0;
                            if (m_boulGen.m_genCallback != null)
                                retCB = m_boulGen.m_genCallback(m_boulGen, this, -1, this.m_boulIdx, EVENT_CB_GEN.BOULCOL_TARGET, 0);
                            if (-1 != retCB)
                            {
                                // compute RecEnd if necessary
                                if (m_boulGen.m_genRef.m_genRecEndIdx >= 0)
                                {
                                    m_boulGen.m_genPartParent.Ark_PartStartRecursif(m_boulGen, m_boulGen.m_genRef.m_genRecEnd, this,
                                        m_boulGen.m_genRef.m_genRecEndMask, MathHelper.ToDegrees((float)(System.Math.Atan2((double)-m_boulGph.m_gphVectY, (double)m_boulGph.m_gphVectX))));
                                }
                                Ark_BoulEnd();
                                return;
                            }
                        }
                    }
                }

                // rotation
                if (0 != (m_boulFlg & FLG_BOUL.ORIENT))
                {
                    // Orbiting particles face their orbit angle and others their travel direction,
                    // both plus m_genAngDelta. Without ORIENT, the sprite spins by m_boulRotate
                    // per unit of global speed.
                    if (0 != (this.m_boulFlg & FLG_BOUL.GENMASK))
                        m_boulGph.m_gphRotation = m_boulGph.m_gphVectY + m_boulGen.m_genAngDelta;
                    else
                        m_boulGph.m_gphRotation = MathHelper.ToDegrees((float)(System.Math.Atan2((double)-m_boulGph.m_gphVectY, (double)m_boulGph.m_gphVectX))) + m_boulGen.m_genAngDelta;
                }
                else
                {
                    m_boulGph.m_gphRotation += m_boulRotate * m_boulGen.m_genGlobSpeed;
                }

                // The point is saved before wobble is added, so the next call starts from it and
                // wobble offsets never build up over calls.
                m_boulOldCoordXY.X = m_boulGph.m_gphX;
                m_boulOldCoordXY.Y = m_boulGph.m_gphY;
                // Wobble runs only with a positive amplitude growth. The amplitude grows while
                // below either axis maximum, and each axis then uses the smaller of that amplitude
                // and its own maximum.
                if (m_boulGen.m_genGlobVariAmpProg > (float)0.0)
                {   // init courbes
                    if ((m_boulTrjAmpCur < m_boulGen.m_genGlobVariAmpV)
                        || (m_boulTrjAmpCur < m_boulGen.m_genGlobVariAmpH))
                        m_boulTrjAmpCur += m_boulGen.m_genGlobVariAmpProg * m_boulGen.m_genGlobSpeed;
                    // vertical
                    if ((m_boulGen.m_genGlobVariFreqV > 0) && (m_boulGen.m_genGlobVariAmpV > (float)0.0))
                    {
                        // The phase counter advances by global speed, wraps at the period and maps
                        // to an angle. Period 60 and counter 15 give 90 degrees, so sin adds the
                        // full amplitude on Y; the horizontal axis uses cos instead.
                        m_boulTrjFreqVCur += m_boulGen.m_genGlobSpeed;
                        // angle init
                        if (m_boulTrjFreqVCur > m_boulGen.m_genGlobVariFreqV)
                            m_boulTrjFreqVCur -= m_boulGen.m_genGlobVariFreqV;
                        float ang = MathHelper.ToRadians(m_boulTrjFreqVCur * 360f / m_boulGen.m_genGlobVariFreqV);
                        if (m_boulTrjAmpCur < m_boulGen.m_genGlobVariAmpV)
                            m_boulGph.m_gphY += ((float)System.Math.Sin(ang) * m_boulTrjAmpCur);
                        else
                            m_boulGph.m_gphY += ((float)System.Math.Sin(ang) * m_boulGen.m_genGlobVariAmpV);
                    }
                    // horizontal
                    if ((m_boulGen.m_genGlobVariFreqH > 0) && (m_boulGen.m_genGlobVariAmpH > (float)0.0))
                    {
                        m_boulTrjFreqHCur += m_boulGen.m_genGlobSpeed;
                        // angle init
                        if (m_boulTrjFreqHCur > m_boulGen.m_genGlobVariFreqH)
                            m_boulTrjFreqHCur -= m_boulGen.m_genGlobVariFreqH;
                        float ang = MathHelper.ToRadians(m_boulTrjFreqHCur * 360f / m_boulGen.m_genGlobVariFreqH);
                        if (m_boulTrjAmpCur < m_boulGen.m_genGlobVariAmpH)
                            m_boulGph.m_gphX += (float)System.Math.Cos(ang) * m_boulTrjAmpCur;
                        else
                            m_boulGph.m_gphX += (float)System.Math.Cos(ang) * m_boulGen.m_genGlobVariAmpH;
                    }
                }

                // check dead boul
                if (m_boulLife <= (float)0.0)
                {
                    // Time death. The DEAD_TIME callback runs, and the end generator, when set,
                    // starts whatever the callback returns. Only a -1 reply skips Ark_BoulEnd; the
                    // particle is then left with life at or below zero, which Ark_BoulIsFree still
                    // reports as free.
                    Int16 retCB = 0;

                    if (m_boulGen.m_genCallback != null)
                        retCB = m_boulGen.m_genCallback(m_boulGen, this, -1, this.m_boulIdx, EVENT_CB_GEN.DEAD_TIME, 0);
                    // compute RecEnd if necessary
                    if (m_boulGen.m_genRef.m_genRecEndIdx >= 0)
                    {
                        m_boulGen.m_genPartParent.Ark_PartStartRecursif(m_boulGen, m_boulGen.m_genRef.m_genRecEnd, this,
                            m_boulGen.m_genRef.m_genRecEndMask, MathHelper.ToDegrees((float)(System.Math.Atan2((double)-m_boulGph.m_gphVectY, (double)m_boulGph.m_gphVectX))));
                    }
                    if (-1 != retCB)
                    {
                        Ark_BoulEnd();
                        return;
                    }
                }
                else
                {
                    // Treatment Tiles
                    if (0 != (this.m_boulFlg2 & FLG_BOUL.COLBBOX_MASK))
                    {
                        float colX, colY;
                        float atan;

                        colX = m_boulGph.m_gphX;
                        colY = m_boulGph.m_gphY;
                        // Travel direction in degrees from 0 to 360, with Y negated for screen
                        // coordinates. It chooses which tiles Ark_BoulColTile2 scans and feeds the
                        // reflection.
                        atan = (float)(System.Math.Atan2((double)-m_boulGph.m_gphVectY, (double)m_boulGph.m_gphVectX));
                        atan = MathHelper.ToDegrees(atan);
                        if (atan < 0)
                            atan += 360;
                        // Sweeps from the sprite's stored previous position to the current one,
                        // using the generator radius. On a hit, colX and colY become the contact
                        // point and dist the struck surface's outward angle.
                        float dist = Ark_BoulColTile2(ref colX, ref colY, m_boulGen.m_genRadius, atan);
                        if (dist > -1)
                        {
                            // Collision kind 1 rebounds; the block below runs whatever the
                            // TILEREBOUND callback returns.
                            if (1 == (this.m_boulFlg2 & FLG_BOUL.COLBBOX_MASK))
                            {
                                Int16 retCB = 0;

                                if (m_boulGen.m_genCallback != null)
                                    retCB = m_boulGen.m_genCallback(m_boulGen, this, -1, this.m_boulIdx, EVENT_CB_GEN.TILEREBOUND, 0);
                                {
                                    float cos;
                                    float sin;
                                    float vect;
                                    float factReb;
                                    float math;

                                    // Bounce. The vector keeps its length, the travel angle is
                                    // reflected about the surface normal, and a random spread of
                                    // plus or minus half m_genRndRebondVector degrees is added.
                                    // The result is multiplied by a factor between
                                    // m_genRebondFactor and that value plus m_genRndRebondFactor.
                                    cos = (float)(System.Math.Cos(MathHelper.ToRadians(atan)));
                                    sin = -(float)(System.Math.Sin(MathHelper.ToRadians(atan)));
                                    vect = m_boulGph.m_gphVectX * m_boulGph.m_gphVectX + m_boulGph.m_gphVectY * m_boulGph.m_gphVectY;
                                    vect = (float)System.Math.Sqrt(vect);
                                    atan = Ak_MthReflexionAng(atan, dist);
                                    factReb = m_boulGen.m_genRndRebondFactor * (float)CLASS_TOOLS.m_random.NextDouble() + m_boulGen.m_genRebondFactor;
                                    math = m_boulGen.m_genRndRebondVector * (float)CLASS_TOOLS.m_random.NextDouble() - m_boulGen.m_genRndRebondVector / (float)2.0;
                                    atan += math;
                                    m_boulGph.m_gphVectX = (float)(System.Math.Cos(MathHelper.ToRadians(atan)) * vect * factReb);
                                    m_boulGph.m_gphVectY = -(float)(System.Math.Sin(MathHelper.ToRadians(atan)) * vect * factReb);
                                    // With positive gravity, the gravity vector times global speed
                                    // is subtracted from the new vector.
                                    if (m_boulGen.m_genGravForce > 0)
                                    {
                                        m_boulGph.m_gphVectX -= m_boulGen.m_genGravVect.X * m_boulGen.m_genGlobSpeed;
                                        m_boulGph.m_gphVectY -= m_boulGen.m_genGravVect.Y * m_boulGen.m_genGlobSpeed;
                                    }
                                    // Places the particle 0.1 pixel back from the contact, against
                                    // the incoming direction. Both previous positions are reset
                                    // there, so the next sweep starts clear of the surface.
                                    m_boulGph.m_gphX = colX - cos * 0.1f;
                                    m_boulGph.m_gphY = colY - sin * 0.1f;
                                    m_boulOldCoordXY.X = m_boulGph.m_gphX;
                                    m_boulOldCoordXY.Y = m_boulGph.m_gphY;

                                    m_boulGph.m_gphOldX = m_boulGph.m_gphX;
                                    m_boulGph.m_gphOldY = m_boulGph.m_gphY;

                                    // Spin is scaled by the same factor as the speed.
                                    m_boulRotate *= factReb;
                                }
                            }
                            else if (2 == (this.m_boulFlg2 & FLG_BOUL.COLBBOX_MASK))
                            {
                                // Collision kind 2 ends the particle on a tile, with the TILEDEAD
                                // callback and end spawn, unless the callback returns -1.
                                Int16 retCB = 0;

                                if (m_boulGen.m_genCallback != null)
                                    retCB = m_boulGen.m_genCallback(m_boulGen, this, -1, this.m_boulIdx, EVENT_CB_GEN.TILEDEAD, 0);
                                if (m_boulGen.m_genRef.m_genRecEndIdx >= 0)
                                {
                                    m_boulGen.m_genPartParent.Ark_PartStartRecursif(m_boulGen, m_boulGen.m_genRef.m_genRecEnd, this,
                                        m_boulGen.m_genRef.m_genRecEndMask, MathHelper.ToDegrees((float)(System.Math.Atan2((double)-m_boulGph.m_gphVectY, (double)m_boulGph.m_gphVectX))));
                                }
                                if (-1 != retCB)
                                {
                                    Ark_BoulEnd();
                                    return;
                                }
                            }
                        } // fin si tile touchee
                    } // fin de si il y a un type de col
                }

                // Have boulets bound inside screen bounds
                if (0 != (m_boulFlg2 & FLG_BOUL.SCREENCOL))
                {
                    float LimitDown;
                    float LimitUp;
                    float LimitLeft;
                    float LimitRight;

                    // With TILECOORD, the limits are multiplied by the particle system's X and Y
                    // scale; with SCREENCOL_RELOSC, they are shifted by its scroll offsets.
                    if (0 != (m_boulFlg2 & FLG_BOUL.TILECOORD))
                    {
                        LimitDown = m_boulGen.m_genScrLimitDown * CLASS_PARTICULE.m_partScaleY;
                        LimitUp = m_boulGen.m_genScrLimitUp * CLASS_PARTICULE.m_partScaleY;
                        LimitLeft = m_boulGen.m_genScrLimitLeft * CLASS_PARTICULE.m_partScaleX;
                        LimitRight = m_boulGen.m_genScrLimitRight * CLASS_PARTICULE.m_partScaleX;
                    }
                    else
                    {
                        LimitDown = m_boulGen.m_genScrLimitDown;
                        LimitUp = m_boulGen.m_genScrLimitUp;
                        LimitLeft = m_boulGen.m_genScrLimitLeft;
                        LimitRight = m_boulGen.m_genScrLimitRight;
                    }
                    if (0 != (m_boulFlg2 & FLG_BOUL.SCREENCOL_RELOSC))
                    {
                        LimitDown += CLASS_PARTICULE.m_partScrollY;
                        LimitUp += CLASS_PARTICULE.m_partScrollY;
                        LimitLeft += CLASS_PARTICULE.m_partScrollX;
                        LimitRight += CLASS_PARTICULE.m_partScrollX;
                    }
                    if (m_boulGph.m_gphY > LimitDown || m_boulGph.m_gphY < LimitUp
                        || m_boulGph.m_gphX < LimitLeft || m_boulGph.m_gphX > LimitRight)
                    {// out of screen
                        // Without REBOUND, leaving the bounds ends the particle with the DEAD_ZONE
                        // callback and end spawn, unless the callback returns -1.
                        if (0 == (m_boulFlg & FLG_BOUL.REBOUND))
                        {
                            Int16 retCB = 0;

                            if (m_boulGen.m_genCallback != null)
                                retCB = m_boulGen.m_genCallback(m_boulGen, this, -1, this.m_boulIdx, EVENT_CB_GEN.DEAD_ZONE, 0);
                            // compute RecEnd if necessary
                            if (m_boulGen.m_genRef.m_genRecEndIdx >= 0)
                            {
                                m_boulGen.m_genPartParent.Ark_PartStartRecursif(m_boulGen, m_boulGen.m_genRef.m_genRecEnd, this,
                                    m_boulGen.m_genRef.m_genRecEndMask, MathHelper.ToDegrees((float)(System.Math.Atan2((double)-m_boulGph.m_gphVectY, (double)m_boulGph.m_gphVectX))));
                            }
                            if (-1 != retCB)
                            {
                                Ark_BoulEnd();
                                return;
                            }
                        }
                        else
                        {
                            // rebond selon Y
                            Int16 retCB = 0;

                            if (m_boulGen.m_genCallback != null)
                                retCB = m_boulGen.m_genCallback(m_boulGen, this, -1, this.m_boulIdx, EVENT_CB_GEN.REBOUND, 0);
                            // A rebound flips the velocity component of the crossed side, steps
                            // once with the new sign, stores the new coordinate as the saved point
                            // and damps that component by m_genRebondFactor. Y and X are handled
                            // separately, so a corner flips both.
                            if (m_boulGph.m_gphY < LimitUp)
                            {
                                m_boulGph.m_gphVectY = -m_boulGph.m_gphVectY;
                                m_boulGph.m_gphY = m_boulGph.m_gphY + m_boulGph.m_gphVectY * (m_boulGph.m_gphSpeed * m_boulGen.m_genGlobSpeed);
                                m_boulOldCoordXY.Y = m_boulGph.m_gphY;
                                m_boulGph.m_gphVectY *= m_boulGen.m_genRebondFactor;
                            }
                            else if (m_boulGph.m_gphY >= LimitDown)
                            {
                                m_boulGph.m_gphVectY = -m_boulGph.m_gphVectY;
                                m_boulGph.m_gphY = m_boulGph.m_gphY + m_boulGph.m_gphVectY * (m_boulGph.m_gphSpeed * m_boulGen.m_genGlobSpeed);
                                m_boulOldCoordXY.Y = m_boulGph.m_gphY;
                                m_boulGph.m_gphVectY *= m_boulGen.m_genRebondFactor;
                            }
                            // rebond selon X
                            if (m_boulGph.m_gphX <= LimitLeft)
                            {
                                // On the X sides, the flipped component is added once more before
                                // the speed step.
                                m_boulGph.m_gphVectX = -m_boulGph.m_gphVectX;
                                m_boulGph.m_gphX += m_boulGph.m_gphVectX;
                                m_boulGph.m_gphX = m_boulGph.m_gphX + m_boulGph.m_gphVectX * (m_boulGph.m_gphSpeed * m_boulGen.m_genGlobSpeed);
                                m_boulOldCoordXY.X = m_boulGph.m_gphX;
                                m_boulGph.m_gphVectX *= m_boulGen.m_genRebondFactor;
                            }
                            else if (m_boulGph.m_gphX >= LimitRight)
                            {
                                m_boulGph.m_gphVectX = -m_boulGph.m_gphVectX;
                                m_boulGph.m_gphX += m_boulGph.m_gphVectX;
                                m_boulGph.m_gphX = m_boulGph.m_gphX + m_boulGph.m_gphVectX * (m_boulGph.m_gphSpeed * m_boulGen.m_genGlobSpeed);
                                m_boulOldCoordXY.X = m_boulGph.m_gphX;
                                m_boulGph.m_gphVectX *= m_boulGen.m_genRebondFactor;
                            }
                        }
                    }
                }

                // compute Rec inter if necessary
                if ((m_boulRecInterNbCur != 0) && (m_boulGen.m_genRef.m_genRecInterIdx >= 0))
                {
                    // The intermediate timer counts calls, not global speed. At 0 it reloads with
                    // m_genRecInterFreq and starts the intermediate generator in the travel
                    // direction; a positive count then drops by one.
                    m_boulRecInterTimerCur--;
                    if (m_boulRecInterTimerCur == 0)
                    {
                        m_boulRecInterTimerCur = m_boulGen.m_genRecInterFreq;
                        m_boulGen.m_genPartParent.Ark_PartStartRecursif(m_boulGen, m_boulGen.m_genRef.m_genRecInter, this,
                            m_boulGen.m_genRef.m_genRecInterMask, MathHelper.ToDegrees((float)(System.Math.Atan2((double)-m_boulGph.m_gphVectY, (double)m_boulGph.m_gphVectX))));
                        if (m_boulRecInterNbCur > 0)
                            m_boulRecInterNbCur--;
                    }
                }

                // progress sound
                if ((null != m_boulSound.Cue) && (m_boulSound.Cue.IsPlaying))
                {
                    // Spatializes the sound through its sound bank only while a cue exists and is
                    // playing.
                    m_boulSound.SoundBank.Ark_SndSpatialize(m_boulSound);
                }

                // for debug count boulets number
                this.m_boulGen.m_genBoulCount++;
                // Every call that reaches this point adds one to both its generator's count and
                // the reference generator's count.
                this.m_boulGen.m_genRef.m_genBoulCount++;
            }
        }

        /// <summary>
        /// Hands the sprite to Ark_GphDisplayToZSort only while the particle is alive.
        /// </summary>
        public void Ark_BoulDisplay()
        {
            if (this.m_boulLife > 0)
            {
                m_boulGph.Ark_GphDisplayToZSort();
            }
        }

        /// <summary>
        /// Tests whether the particle's position lies strictly within _r of (_x, _y). On a hit it
        /// returns the COLLIDE callback's result and kills the particle unless that result is -1;
        /// otherwise it returns -1. It needs life above 1, so a particle already killed, whose life
        /// is 1, cannot be hit again.
        /// </summary>
        public int Ark_BoulColPointToCircle(CLASS_GEN.TYPE_GEN_CALLBACK _CB, float _x, float _y, float _r, int _param)
        {
            if (this.m_boulLife > 1)
            {
                float res;

                res = (m_boulGph.m_gphX - _x) * (m_boulGph.m_gphX - _x) + (m_boulGph.m_gphY - _y) * (m_boulGph.m_gphY - _y);
                if (res < _r * _r)
                {
                    Int16 retCB = _CB(m_boulGen, this, -1, m_boulIdx, EVENT_CB_GEN.COLLIDE, _param);
                    if (-1 != retCB)
                    {
                        Ark_BoulKill();
                    }
                    return retCB;
                }
            }
            return -1;
        }

        /// <summary>
        /// Tests the given point (_x, _y), not the particle position, against the inclusive
        /// rectangle. A hit calls the callback with COLLIDE and kills the particle unless it
        /// returns -1. Unlike the circle test it only needs positive life, so a killed particle
        /// still reports hits.
        /// </summary>
        public int Ark_BoulColPointToRect(CLASS_GEN.TYPE_GEN_CALLBACK _CB, float _x, float _y, float _RectX1, float _RectY1, float _RectX2, float _RectY2, int _param)
        {
            if (this.m_boulLife > 0)
            {
                if (_x < _RectX1 || _x > _RectX2)
                    return -1;
                if (_y < _RectY1 || _y > _RectY2)
                    return -1;
                Int16 retCB = _CB(m_boulGen, this, -1, m_boulIdx, EVENT_CB_GEN.COLLIDE, _param);
                if (-1 != retCB)
                {
                    Ark_BoulKill();
                }
                return retCB;
            }
            return -1;
        }

        //
        // Collision cercle / rectangle
        // retour: 1 si col, -1 si pas de col
        //
        private int Ark_ColCircleToRect(float _x, float _y, float _Rad, float _RectX1, float _RectY1, float _RectX2, float _RectY2)
        {
            // A centre outside the rectangle grown by the radius fails at once. In the four corner
            // regions, the centre must also lie within the radius of the nearest corner. For
            // rectangle (0,0)-(10,10), centre (13,13) and radius 4 passes the first test, but 18 >
            // 16 at the corner, so the result is -1.
            float dist, dx, dy;

            // hors du rectangle elargi du rayon
            if (_x < _RectX1 - _Rad || _x > _RectX2 + _Rad)
                return -1;
            if (_y < _RectY1 - _Rad || _y > _RectY2 + _Rad)
                return -1;
            // controle des coins
            if (_x < _RectX1)
            {
                if (_y < _RectY1)
                {
                    dx = _x - _RectX1;
                    dy = _y - _RectY1;
                    dist = dx * dx + dy * dy;
                    if (dist > _Rad * _Rad)
                        return -1;
                }
                else if (_y > _RectY2)
                {
                    dx = _x - _RectX1;
                    dy = _y - _RectY2;
                    dist = dx * dx + dy * dy;
                    if (dist > _Rad * _Rad)
                        return -1;
                }
            }
            else if (_x > _RectX2)
            {
                if (_y < _RectY1)
                {
                    dx = _x - _RectX2;
                    dy = _y - _RectY1;
                    dist = dx * dx + dy * dy;
                    if (dist > _Rad * _Rad)
                        return -1;
                }
                else if (_y > _RectY2)
                {
                    dx = _x - _RectX2;
                    dy = _y - _RectY2;
                    dist = dx * dx + dy * dy;
                    if (dist > _Rad * _Rad)
                        return -1;
                }
            }
            return 1;
        }

        /// <summary>
        /// Circle test at (_x, _y) with radius _r against the rectangle with corners (_rx, _ry) and
        /// (_rlarg, _rhaut), as Ark_ColCircleToRect reads them; the particle's own position is not
        /// used. Returns -1 without a hit, otherwise the COLLIDE callback's result, killing the
        /// particle unless that result is -1.
        /// </summary>
        public int Ark_BoulColRadToRect(CLASS_GEN.TYPE_GEN_CALLBACK _CB, float _x, float _y, float _r, float _rx, float _ry, float _rlarg, float _rhaut, int _param)
        {
            if (this.m_boulLife > 0)
            {
                int retCol = Ark_ColCircleToRect(_x, _y, _r, _rx, _ry, _rlarg, _rhaut);
                if (retCol > 0)
                {
                    retCol = _CB(m_boulGen, this, -1, m_boulIdx, EVENT_CB_GEN.COLLIDE, _param);
                    if (-1 != retCol)
                    {
                        Ark_BoulKill();
                    }
                }
                return retCol;
            }
            return -1;
        }

        /// <summary>
        /// Same test, callback and kill as Ark_BoulColRadToRect.
        /// </summary>
        public int Ark_BoulColRadToRectBoulKill(CLASS_GEN.TYPE_GEN_CALLBACK _CB, float _x, float _y, float _r, float _rx, float _ry, float _rlarg, float _rhaut, int _param)
        {
            if (this.m_boulLife > 0)
            {
                int retCol = Ark_ColCircleToRect(_x, _y, _r, _rx, _ry, _rlarg, _rhaut);
                if (retCol > 0)
                {
                    retCol = _CB(m_boulGen, this, -1, m_boulIdx, EVENT_CB_GEN.COLLIDE, _param);
                    if (-1 != retCol)
                    {
                        Ark_BoulKill();
                    }
                }
                return retCol;
            }
            return -1;
        }

        /// <summary>
        /// Breaks destructible tiles within _offset times the particle's X scale, measured to each
        /// tile's centre. Returns 1 when any hard tile lies in the scanned box, destroyed or not.
        /// Returns -1 when no hard tile does, when life is not positive, or when _offset is under
        /// 1.
        /// </summary>
        public int Ark_BoulColTileKill(float _offset, ARKPOINTER _world)
        {
            int ret = -1;

            // Test y a t'il des tiles a casser aux alentours
            if (this.m_boulLife > 0)
                if (_offset >= 1)
                {
                    _offset *= (m_boulGph.m_gphScaleX);
                    // recherche des 4 tiles limites autour de mon objet
                    int x1 = (int)(m_boulGph.m_gphX - _offset);
                    int y;
                    int x2 = (int)(m_boulGph.m_gphX + _offset);
                    int y1 = (int)(m_boulGph.m_gphY - _offset);
                    int y2 = (int)(m_boulGph.m_gphY + _offset);
                    // Pixel bounds become 64-pixel tile indices, and the upper bounds are widened
                    // by one tile. x = 100 with radius 40 scans columns 60/64 = 0 to 140/64 + 1 =
                    // 3.
                    x1 /= 64;
                    y1 /= 64;
                    x2 /= 64;
                    y2 /= 64;
                    x2++;
                    y2++;
                    // controle des limites de map
                    if (x1 < 0) x1 = 0;
                    if (y1 < 0) y1 = 0;
                    // Clamped to the map, so GetTile is never asked outside it.
                    if (x2 >= CLASS_PARTICULE.m_partTiles.m_mapWidth) x2 = CLASS_PARTICULE.m_partTiles.m_mapWidth - 1;
                    if (y2 >= CLASS_PARTICULE.m_partTiles.m_mapHeight) y2 = CLASS_PARTICULE.m_partTiles.m_mapHeight - 1;
                    int xStart = x1;
                    for (y = y1; y <= y2; y++)
                        for (x1 = xStart; x1 <= x2; x1++)
                        {
                            STRUCT_TILE tile = CLASS_PARTICULE.m_partTiles.GetTile(x1, y);
                            if (0 != tile.GetHardness())
                            {
                                // A hard tile is destructible when either of the two low
                                // description bits is set.
                                if ((0 != (tile.m_description & 1))
                                    || (0 != (tile.m_description & 2))
                                    || (0 != (tile.m_description & 3)))
                                {// la tile est une tile a détruire
                                    float dx;
                                    {// verifie si la tile est bien a portee
                                        // Distance from the particle to the tile centre, which
                                        // lies half a tile in from the tile's corner.
                                        dx = x1 * 64 + 32;
                                        dx -= m_boulGph.m_gphX;
                                        float dy = y * 64 + 32;
                                        dy -= m_boulGph.m_gphY;
                                        float squareRadF = dx * dx + dy * dy;
                                        if (squareRadF < _offset * _offset)
                                        {
                                            // The tile is made passable with no type and its
                                            // collision is cleared. Generator 46 of group 0 is
                                            // started at the tile centre, the tile is stored back
                                            // and the world tile map is refreshed.
                                            tile.Hardness = TileCollision.Passable;
                                            tile.Type = TileType.AUCUN;
                                            CLASS_PARTICULE.m_partTiles.GetCollision(x1, y).SetCollType(CollisionType.NONE);
                                            CLASS_GEN gen = CLASS_PARTICULE.m_partGroups[0].Ark_PartStartGenerator(46);
                                            if (gen != null)
                                                gen.Ark_GenSetCoordXY((x1 + 0.5f) * 64, (y + 0.5f) * 64);

                                            CLASS_PARTICULE.m_partTiles.SetTile(tile, x1, y);
                                            _world.UpdateTileMap(x1, y, TriangleFacing.NONE);
                                        }
                                    }
                                } // fin de si c'est une tile destructible
                                // Set for any hard tile in the box, even one that is out of range
                                // or not destructible.
                                ret = 1;
                            }
                        } // parcourt des tiles
                } // fin de si il touche au moins une tile
            return ret;
        }

        /// <summary>
        /// Same scan as Ark_BoulColTileKill, but only hard tiles whose Prerequisite is at most _req
        /// count, both for breaking and for the returned 1.
        /// </summary>
        public int Ark_BoulColTileKillReq(float _offset, ARKPOINTER _world, TileDrillPrerequisite _req)
        {
            int ret = -1;

            // Test y a t'il des tiles a casser aux alentours
            if (this.m_boulLife > 0)
                if (_offset >= 1)
                {
                    _offset *= (m_boulGph.m_gphScaleX);
                    // recherche des 4 tiles limites autour de mon objet
                    int x1 = (int)(m_boulGph.m_gphX - _offset);
                    int y;
                    int x2 = (int)(m_boulGph.m_gphX + _offset);
                    int y1 = (int)(m_boulGph.m_gphY - _offset);
                    int y2 = (int)(m_boulGph.m_gphY + _offset);
                    x1 /= 64;
                    y1 /= 64;
                    x2 /= 64;
                    y2 /= 64;
                    x2++;
                    y2++;
                    // controle des limites de map
                    if (x1 < 0) x1 = 0;
                    if (y1 < 0) y1 = 0;
                    if (x2 >= CLASS_PARTICULE.m_partTiles.m_mapWidth) x2 = CLASS_PARTICULE.m_partTiles.m_mapWidth - 1;
                    if (y2 >= CLASS_PARTICULE.m_partTiles.m_mapHeight) y2 = CLASS_PARTICULE.m_partTiles.m_mapHeight - 1;
                    int xStart = x1;
                    for (y = y1; y <= y2; y++)
                        for (x1 = xStart; x1 <= x2; x1++)
                        {
                            STRUCT_TILE tile = CLASS_PARTICULE.m_partTiles.GetTile(x1, y);
                            if (0 != tile.GetHardness())
                                if (_req >= tile.Prerequisite)
                                {
                                    if ((0 != (tile.m_description & 1))
                                        || (0 != (tile.m_description & 2))
                                        || (0 != (tile.m_description & 3)))
                                    {// la tile est une tile a détruire
                                        float dx;
                                        {// verifie si la tile est bien a portee
                                            dx = x1 * 64 + 32;
                                            dx -= m_boulGph.m_gphX;
                                            float dy = y * 64 + 32;
                                            dy -= m_boulGph.m_gphY;
                                            float squareRadF = dx * dx + dy * dy;
                                            if (squareRadF < _offset * _offset)
                                            {
                                                tile.Hardness = TileCollision.Passable;
                                                tile.Type = TileType.AUCUN;
                                                CLASS_PARTICULE.m_partTiles.GetCollision(x1, y).SetCollType(CollisionType.NONE);
                                                CLASS_GEN gen = CLASS_PARTICULE.m_partGroups[0].Ark_PartStartGenerator(46);
                                                if (gen != null)
                                                    gen.Ark_GenSetCoordXY((x1 + 0.5f) * 64, (y + 0.5f) * 64);

                                                CLASS_PARTICULE.m_partTiles.SetTile(tile, x1, y);
                                                _world.UpdateTileMap(x1, y, TriangleFacing.NONE);
                                            }
                                        }
                                    } // fin de si c'est une tile destructible
                                    ret = 1;
                                } // fin de si on a avec quoi destruire la tile
                        } // parcourt des tiles
                } // fin de si il touche au moins une tile
            return ret;
        }

        // _x = le nouveau x du boulet apres collision si il y as col
        // _y = le nouveau y du boulet apres collision si il y as col
        // retour float colang si col, _dist si pas de col
        public float Ak_TileColVector2(STRUCT_TILE _Data, ref float _x, ref float _y, float _oldx, float _oldy, int _idxX, int _idxY, float _vlOffset, float _dist)
        {
            // Tests one tile against the segment between (_oldx, _oldy) and the new position (_x,
            // _y), with radius _vlOffset. A hit moves (_x, _y) to the contact and returns the
            // outward angle. A miss returns _dist unchanged, so an earlier hit in the scan is
            // kept.
            float colDist;

            colDist = -1;
            CLASS_COL col = CLASS_PARTICULE.m_partTiles.GetCollision(_idxX, _idxY);
            if (col.GetCollType() == CollisionType.TRIANGLE)
            {
                // Triangle tiles use the matching diagonal test on the tile square grown by the
                // radius on each side; tile (2, 1) with radius 8 spans 120..200 by 56..136.
                switch (col.GetTriFacing())
                {
                    case TriangleFacing.DOWN_LEFT:
                        colDist = Ak_ColLineToTriDLAndCircle(ref _x, ref _y, _oldx, _oldy, _idxX * 64 - _vlOffset, _idxY * 64 - _vlOffset,
                            _idxX * 64 - _vlOffset + 64 + _vlOffset * 2, _idxY * 64 - _vlOffset + 64 + _vlOffset * 2, _vlOffset, 0);
                        if (colDist > -1)
                        {
                            return colDist;
                        }
                        break;
                    case TriangleFacing.UP_LEFT:
                        colDist = Ak_ColLineToTriULAndCircle(ref _x, ref _y, _oldx, _oldy, _idxX * 64 - _vlOffset, _idxY * 64 - _vlOffset,
                            _idxX * 64 - _vlOffset + 64 + _vlOffset * 2, _idxY * 64 - _vlOffset + 64 + _vlOffset * 2, _vlOffset, 0);
                        if (colDist > -1)
                        {
                            return colDist;
                        }
                        break;
                    case TriangleFacing.DOWN_RIGHT:
                        colDist = Ak_ColLineToTriDRAndCircle(ref _x, ref _y, _oldx, _oldy, _idxX * 64 - _vlOffset, _idxY * 64 - _vlOffset,
                            _idxX * 64 - _vlOffset + 64 + _vlOffset * 2, _idxY * 64 - _vlOffset + 64 + _vlOffset * 2, _vlOffset, 0);
                        if (colDist > -1)
                        {
                            return colDist;
                        }
                        break;
                    case TriangleFacing.UP_RIGHT:
                        colDist = Ak_ColLineToTriURAndCircle(ref _x, ref _y, _oldx, _oldy, _idxX * 64 - _vlOffset, _idxY * 64 - _vlOffset,
                            _idxX * 64 - _vlOffset + 64 + _vlOffset * 2, _idxY * 64 - _vlOffset + 64 + _vlOffset * 2, _vlOffset, 0);
                        if (colDist > -1)
                        {
                            return colDist;
                        }
                        break;
                }
            }
            else
            {
                // A tile with an attached world object uses that object's bounding rectangle
                // instead of the tile square.
                if (0 != (_Data.m_attachedWO))
                {
                    Rectangle box = col.GetBoundingRectangle();
                    // just take the old x and y
                    if (Ark_ColCircleToRect(_oldx, _oldy, _vlOffset, box.X, box.Y, box.Right, box.Bottom) > 0)
                    {
                        // If the circle already overlapped the object at the old position, the
                        // particle is put back there and angle 0 is returned.
                        _x = _oldx;
                        _y = _oldy;
                        return 0;
                    }
                    else
                        colDist = Ak_ColLineToRectAndCircle(ref _x, ref _y, _oldx, _oldy, box.X - _vlOffset, box.Y - _vlOffset,
                            box.Right + _vlOffset, box.Bottom + _vlOffset, _vlOffset, 0);
                }
                else
                    colDist = Ak_ColLineToRectAndCircle(ref _x, ref _y, _oldx, _oldy, _idxX * 64 - _vlOffset, _idxY * 64 - _vlOffset,
                        _idxX * 64 - _vlOffset + 64 + _vlOffset * 2, _idxY * 64 - _vlOffset + 64 + _vlOffset * 2, _vlOffset, 0);
                if (colDist > -1)
                {
                    return colDist;
                }
            }
            return _dist;
        }

        /// <summary>
        /// Tile sweep for Ark_BoulProcess, from the sprite's stored old position to (_colX, _colY)
        /// with radius _offset; _ang is the travel direction in degrees. Returns -1 at once when
        /// the particle has not moved; otherwise returns the last hit's outward angle, or -1. The
        /// contact is written to _colX and _colY only on a hit.
        /// </summary>
        public float Ark_BoulColTile2(ref float _colX, ref float _colY, float _offset, float _ang)
        {
            int x1, y1, x2, y2;
            float colX, colY;
            float distRet = -1;
            int i, j;
            STRUCT_TILE pTile;
            
            float oldX = m_boulGph.m_gphOldX;
            float oldY = m_boulGph.m_gphOldY;
            if ((_colX == oldX) && (_colY == oldY))
                return -1;

            colX = _colX;
            colY = _colY;


            // remplacement (fonctionne mieux que la méthode précédente)
            if (_ang < 180)
            {	// partant vers le haut
                // The scan box reaches from the old position to the new one, plus the radius on
                // the sides ahead of the motion. Each 45-degree sector chooses which old-position
                // bounds also get the radius.
                y1 = (int)(_colY - _offset);
                if (_ang < 90)
                {	// partant vers la droite
                    x2 = (int)(_colX + _offset);
                    if (_ang < 45)
                    {	// entre 0 et 44 inclus
                        x1 = (int)oldX;
                        y2 = (int)(oldY + _offset);
                    }
                    else
                    {	// entre 45 et 89 inclus
                        x1 = (int)(oldX - _offset);
                        y2 = (int)oldY;
                    }
                }
                else
                {	// partant vers la gauche
                    x1 = (int)(_colX - _offset);
                    if (_ang < 135)
                    {	// entre 90 et 134 inclus
                        x2 = (int)(oldX + _offset);
                        y2 = (int)oldY;
                    }
                    else
                    {	// entre 135 et 179 inclus
                        x2 = (int)(oldX);
                        y2 = (int)(oldY + _offset);
                    }
                }
            }
            else
            {	// partant vers le bas
                y2 = (int)(_colY + _offset);
                if (_ang < 270)
                {	// partant vers la gauche
                    x1 = (int)(_colX - _offset);
                    if (_ang < 225)
                    {	// entre 180 et 224 inclus
                        x2 = (int)(oldX);
                        y1 = (int)(oldY - _offset);
                    }
                    else
                    {	// entre 225 et 269
                        x2 = (int)(oldX + _offset);
                        y1 = (int)oldY;
                    }
                }
                else
                {	// partant vers la droite
                    x2 = (int)(_colX + _offset);
                    if (_ang < 315)
                    {	// entre 270 et 314 inclus
                        x1 = (int)(oldX - _offset);
                        y1 = (int)oldY;
                    }
                    else {	// entre 315 et 359 inclus
                        x1 = (int)(oldX);
                        y1 = (int)(oldY - _offset);
                    }
                }
            }
            x1 /= 64;
            y1 /= 64;
            x2 /= 64;
            y2 /= 64;
            // One extra tile on every side after converting to 64-pixel indices.
            x1--; y1--; x2++; y2++;
            // end modif

            // controle des limites de map
            if (x1 < 0) x1 = 0;
            if (y1 < 0) y1 = 0;
            if (x2 >= CLASS_PARTICULE.m_partTiles.m_mapWidth) x2 = CLASS_PARTICULE.m_partTiles.m_mapWidth - 1;
            if (y2 >= CLASS_PARTICULE.m_partTiles.m_mapHeight) y2 = CLASS_PARTICULE.m_partTiles.m_mapHeight - 1;

            for (j = y1; j <= y2; j++)
            {
                for (i = x1; i <= x2; i++)
                {
                    // récupère adresse de la data case a controler
                    pTile = CLASS_PARTICULE.m_partTiles.GetTile(i, j);
                    if (0 != pTile.GetHardness())
                    {// if tile can be eated
                        // colX and colY carry over between tiles, so each later tile is tested
                        // against the segment as already shortened by earlier hits, and the last
                        // hit found decides the result.
                        distRet = Ak_TileColVector2(pTile, ref colX, ref colY,
                            oldX, oldY, i, j, _offset, distRet);
                    } // fin si la tile est touchable
                } // fin de parcourt des x
            } // fin de parcourt des y
            // assign new position if collided
            if (distRet > -1)
            {
                _colX = colX;
                _colY = colY;
            }

            return distRet;
        }

        //
        // calcul de l'angle de reflexion
        // _ang1 = l'angle arrivant pour rebondir
        // _ang2 = l'angle d'incidence contre lequel il y a rebond
        // retour = l'angle de reflection
        //
        private float Ak_MthReflexionAng(float _ang1, float _ang2)
        {
            // Mirrors the travel angle _ang1 about the surface normal _ang2, in degrees, giving 2
            // * _ang2 - _ang1 - 180. Moving down at 270 onto a top face (90) returns 90; moving at
            // 300 onto the same face returns 60.
            float reflAng;

            _ang1 += 180;

            reflAng = _ang1 - _ang2;
            reflAng = _ang2 - reflAng;

            // Wraps by one turn in either direction.
            if (reflAng > 360f) reflAng -= 360f;
            if (reflAng < 0f) reflAng += 360f;

            return reflAng;
        }

        //
        // Collision ligne / carre
        // _x1,_y1 = varient après col si col, donc faut les reset a chaque coup avec x2,y2 lol.
        // _rx,_ry de 64 en 64 pour coller a la map (vont car valeur absolue)
        // retour: -1 si pas de col, l'angle si col (les x et y changent de valeur si col)
        //
        private float Ak_ColLineToRectAndCircle(ref float _x1, ref float _y1, float _x2, float _y2,
            float _rx, float _ry, float _rlarg, float _rhaut, float _Rad, long _flg)
        {
            // Sweeps against a rectangle already grown by the radius, with rounded corners. A
            // crossing in the middle of a face returns that face's outward angle (90 top, 270
            // bottom, 180 left, 0 right) and moves (_x1, _y1) to the crossing. A crossing within
            // _Rad of a face end is tested against a circle of radius _Rad inset from that corner.
            // Top and bottom are tried before left and right.
            float calx, caly;
            float resetX, resetY;
            float x2, y2;
            float dx, dy;
            float res;
            res = -1;

            resetX = _x1;
            resetY = _y1;
            x2 = _x2;
            y2 = _y2;

            // dx and dy point from the new position (_x1, _y1) back to the old one, so dy < 0
            // means the particle moved down and can hit the top face.
            dx = x2 - resetX;
            dy = y2 - resetY;

            if (dy < 0)
            {
                // col sur limite sup 

                // calcul de la pente inverse en x : =dx/-dy * dy
                calx = dx / (-dy);

                // calcul du point d'intersection recherche
                x2 = resetX + ((calx) * ((resetY) - (_ry)));

                // controle d'intersection
                if ((x2 > _rx) && (x2 < _rlarg))
                {
                    // Near a face end, the inset corner circle decides, and a hit there ends the
                    // search.
                    if (x2 < _rx + _Rad)
                    {
                        // col sur le cercle supérieur gauche
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rx + _Rad, _ry + _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else if (x2 > _rlarg - _Rad)
                    {
                        // col sur le cercle supérieur droit
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rlarg - _Rad, _ry + _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else
                    {
                        // The face counts only when the old position is on or above it and the new
                        // one on or below it. Old (150, 40) to new (150, 70), on a box 120..200
                        // wide and 56..136 high, gives contact (150, 56) and 90.
                        if ((_y2 <= _ry) && (resetY >= _ry))
                        {
                            _x1 = x2;
                            _y1 = _ry;
                            return 90;
                        }
                    }
                }
            }
            else if (dy > 0)
            {
                // col sur limite inf

                // calcul de la pente inverse en x
                calx = dx / (dy);
                // calcul du point d'intersection recherche
                x2 = resetX + ((calx) * (_rhaut - resetY));

                // controle d'intersection
                if ((x2 > _rx) && (x2 < _rlarg))
                {
                    if (x2 < _rx + _Rad)
                    {
                        // col sur le cercle inférieur gauche
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rx + _Rad, _rhaut - _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else if (x2 > _rlarg - _Rad)
                    {
                        // col sur le cercle inférieur droit
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rlarg - _Rad, _rhaut - _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else
                    {
                        if ((_y2 >= _rhaut) && (resetY <= _rhaut))
                        {
                            _x1 = x2;
                            _y1 = _rhaut;
                            return 270;
                        }
                    }
                }
            }

            // The vertical tests overwrote x2, so it is set back to the old X before the
            // horizontal tests.
            x2 = _x2;
            if (dx < 0)
            {
                // collision sur limite gauche

                // calcul de la pente inverse en y
                caly = (dy) / (-dx);
                // calcul du point d'intersection recherche
                y2 = resetY + ((caly) * (resetX - _rx));

                // controle d'intersection
                if ((y2 > _ry) && (y2 < _rhaut))
                {
                    if (y2 < _ry + _Rad)
                    {
                        // col sur le cercle gauche supérieur
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rx + _Rad, _ry + _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else if (y2 > _rhaut - _Rad)
                    {
                        // col sur le cercle gauche inférieur
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rx + _Rad, _rhaut - _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else
                    {
                        if ((x2 <= _rx) && (resetX >= _rx))
                        {
                            _x1 = _rx;
                            _y1 = y2;
                            return 180;
                        }
                    }
                }

            }
            else if (dx > 0)
            {
                // collision sur limite droite

                // calcul de la pente inverse en y
                caly = (dy) / dx;
                // calcul du point d'intersection recherche
                y2 = resetY + ((caly) * (_rlarg - resetX));

                // controle d'intersection
                if ((y2 > _ry) && (y2 < _rhaut))
                {
                    if (y2 < _ry + _Rad)
                    {
                        // col sur le cercle droit supérieur
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rlarg - _Rad, _ry + _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else if (y2 > _rhaut - _Rad)
                    {
                        // col sur le cercle droit inférieur
                        res = Ak_ColVectToCircle(_x2, _y2,
                            ref _x1, ref _y1, _rlarg - _Rad, _rhaut - _Rad, _Rad);
                        if (res > -1)
                        {
                            return res;
                        }
                    }
                    else
                    {
                        if ((x2 >= _rlarg) && (resetX <= _rlarg))
                        {
                            _x1 = _rlarg;
                            _y1 = y2;
                            return 0;
                        }
                    }
                }
            }
            // pas de collision
            return res;
        }

        /// <summary>
        /// Sweep against a tile whose solid half has a bottom face, a right face and a diagonal
        /// facing up and left. The bottom face returns 270, the right face 0 and the diagonal 135,
        /// and the three solid corners are tested as circles of radius _Rad.
        /// </summary>
        private float Ak_ColLineToTriULAndCircle(ref float _x1, ref float _y1, float _x2, float _y2,
            float _rx, float _ry, float _rlarg, float _rhaut, float _Rad, long _flg)
        {
            float calx, caly;
            float resetX, resetY;
            float x2, y2;
            float dx, dy;
            float res;
            res = -1;

            resetX = _x1;
            resetY = _y1;
            x2 = _x2;
            y2 = _y2;

            dx = x2 - resetX;
            dy = y2 - resetY;

            // A face hit needs the segment to cross the face line and to land at least _Rad from
            // both ends of the face.
            if ((dy > 0) && (y2 >= _rhaut) && (resetY <= _rhaut))
            {
                // col sur limite inf

                // calcul de la pente inverse en x
                calx = dx / dy;
                // calcul du point d'intersection recherche
                x2 = resetX + ((calx) * (_rhaut - resetY));

                // controle d'intersection
                if ((x2 >= _rx + _Rad) && (x2 <= _rlarg - _Rad))
                {
                    _x1 = x2;
                    _y1 = _rhaut;
                    return 270;
                }
            }

            x2 = _x2;
            if ((dx > 0) && (x2 >= _rlarg) && (resetX <= _rlarg))
            {
                // collision sur limite droite

                // calcul de la pente inverse en y
                caly = dy / dx;
                // calcul du point d'intersection recherche
                y2 = resetY + ((caly) * (_rlarg - resetX));

                // controle d'intersection
                if ((resetY >= _ry + _Rad) && (resetY <= _rhaut - _Rad))
                {
                    _x1 = _rlarg;
                    _y1 = y2;
                    return 0;
                }
            }

            // The diagonal runs between the inset bottom-left and top-right corner centres,
            // shifted by _Rad along its up-left normal. 0.70710678 is cos 45 degrees and
            // 0.29289321 is 1 minus it.
            float diagX1 = _rx + (float)((_Rad) * 0.29289321);
            float diagY1 = (_rhaut - ((float)((_Rad) * 0.70710678) + _Rad));

            float diagX2 = (_rlarg - ((float)((_Rad) * 0.70710678) + _Rad));
            float diagY2 = (_ry + (float)((_Rad) * 0.29289321));

            float Ux, Uy;
            float Vx, Vy;
            float resI, resJ;

            Ux = _x2 - _x1;
            Uy = _y2 - _y1;
            Vx = (diagX2 - diagX1);
            Vy = (diagY2 - diagY1);
            // Solves both segments parametrically: resI is the position along the diagonal, and
            // resJ the position along the sweep from (_x1, _y1) toward (_x2, _y2). Both in [0, 1]
            // means they cross, and the contact is placed resJ of the way along the sweep.
            resI = (-Uy * (_x1 - diagX1) + Ux * (_y1 - diagY1)) / (-Vx * Uy + Ux * Vy);
            if (resI >= 0 && resI <= 1)
            {
                resJ = (Vx * (_y1 - diagY1) - Vy * (_x1 - diagX1)) / (-Vx * Uy + Ux * Vy);
                if (resJ >= 0 && resJ <= 1)
                {
                    _x1 = _x1 + resJ * Ux;
                    _y1 = _y1 + resJ * Uy;
                    return 135;
                }
            }

            // mais il se peut que le sujet soit un cercle, et dans ce cas, il peut p'tre collide
            float resCircle;

            // All three corner circles are tried in turn on the possibly already moved end point,
            // and the last hit wins.
            res = -1;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, _rlarg - _Rad, _ry + _Rad, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, _rlarg - _Rad, _rhaut - _Rad, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, _rx + _Rad, _rhaut - _Rad, _Rad);
            if (resCircle > -1)
                res = resCircle;
            return res;
        }

        /// <summary>
        /// Up-right variant. The solid half has a bottom face, a left face and a diagonal facing up
        /// and right, returning 270, 180 and 45, with corner circles at the top-left, bottom-right
        /// and bottom-left.
        /// </summary>
        private float Ak_ColLineToTriURAndCircle(ref float _x1, ref float _y1, float _x2, float _y2,
            float _rx, float _ry, float _rlarg, float _rhaut, float _Rad, long _flg)
        {
            float calx, caly;
            float resetX, resetY;
            float x2, y2;
            float dx, dy;
            float res;

            res = -1;

            resetX = _x1;
            resetY = _y1;
            x2 = _x2;
            y2 = _y2;

            dx = x2 - resetX;
            dy = y2 - resetY;

            if ((dy > 0) && (y2 >= _rhaut) && (resetY <= _rhaut))
            {
                // col sur limite inf

                // calcul de la pente inverse en x
                calx = dx / dy;
                // calcul du point d'intersection recherche
                x2 = resetX + ((calx) * (_rhaut - resetY));

                // controle d'intersection
                if ((x2 >= _rx + _Rad) && (x2 <= _rlarg - _Rad))
                {
                    _x1 = x2;
                    _y1 = _rhaut;
                    return 270;
                }
            }

            x2 = _x2;
            if ((dx < 0) && (x2 <= _rx) && (resetX >= _rx))
            {
                // collision sur limite gauche

                // calcul de la pente inverse en y
                caly = dy / -dx;
                // calcul du point d'intersection recherche
                y2 = resetY + ((caly) * (resetX - _rx));

                // controle d'intersection
                if ((y2 >= _ry + _Rad) && (y2 <= _rhaut - _Rad))
                {
                    _x1 = _rx;
                    _y1 = y2;
                    return 180;
                }
            }


            // Shrinks the box by the radius, so its corners become the circle centres and the
            // diagonal can be shifted outward from them by _Rad times cos 45.
            _rx += _Rad;
            _rhaut -= _Rad;
            _rlarg -= _Rad;
            _ry += _Rad;


            float diagX1 = _rx + (float)((_Rad) * 0.70710678);
            float diagY1 = (_ry - (float)((_Rad) * 0.70710678));

            float diagX2 = (_rlarg + (float)((_Rad) * 0.70710678));
            float diagY2 = (_rhaut - (float)((_Rad) * 0.70710678));

            float Ux, Uy;
            float Vx, Vy;
            float resI, resJ;

            Ux = _x2 - _x1;
            Uy = _y2 - _y1;
            Vx = (diagX2 - diagX1);
            Vy = (diagY2 - diagY1);
            resI = (-Uy * (_x1 - diagX1) + Ux * (_y1 - diagY1)) / (-Vx * Uy + Ux * Vy);
            if (resI >= 0 && resI <= 1)
            {
                resJ = (Vx * (_y1 - diagY1) - Vy * (_x1 - diagX1)) / (-Vx * Uy + Ux * Vy);
                if (resJ >= 0 && resJ <= 1)
                {
                    _x1 = _x1 + resJ * Ux;
                    _y1 = _y1 + resJ * Uy;
                    return 45;
                }
            }

            // mais il se peut que le sujet soit un cercle, et dans ce cas, il peut p'tre collide
            float tempRX;
            float tempRlarg;
            float tempRY;
            float tempRhaut;
            float resCircle;

            tempRX = _rx;
            tempRY = _ry;
            tempRlarg = _rlarg;
            tempRhaut = _rhaut;

            res = -1;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRX, tempRY, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRlarg, tempRhaut, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRX, tempRhaut, _Rad);
            if (resCircle > -1)
                res = resCircle;
            return res;
        }

        /// <summary>
        /// Down-left variant. The solid half has a top face, a right face and a diagonal facing
        /// down and left, returning 90, 0 and 225, with corner circles at the top-left, top-right
        /// and bottom-right.
        /// </summary>
        private float Ak_ColLineToTriDLAndCircle(ref float _x1, ref float _y1, float _x2, float _y2,
            float _rx, float _ry, float _rlarg, float _rhaut, float _Rad, long _flg)
        {
            float calx, caly;
            float resetX, resetY;
            float x2, y2;
            float dx, dy;
            float res;
            res = -1;

            resetX = _x1;
            resetY = _y1;
            x2 = _x2;
            y2 = _y2;

            dx = x2 - resetX;
            dy = y2 - resetY;

            if ((dy < 0) && (y2 <= _ry) && (resetY >= _ry))
            {
                // col sur limite sup 

                // calcul de la pente inverse en x : =dx/-dy * dy
                calx = dx / -dy;
                // calcul du point d'intersection recherche
                x2 = resetX + ((calx) * (resetY - _ry));

                // controle d'intersection
                if ((x2 >= _rx + _Rad) && (x2 <= _rlarg - _Rad))
                {
                    _x1 = x2;
                    _y1 = _ry;
                    return 90;
                }
            }

            x2 = _x2;
            if ((dx > 0) && (x2 >= _rlarg) && (resetX <= _rlarg))
            {
                // collision sur limite droite

                // calcul de la pente inverse en y
                caly = dy / dx;
                // calcul du point d'intersection recherche
                y2 = resetY + ((caly) * (_rlarg - resetX));

                // controle d'intersection
                if ((resetY >= _ry + _Rad) && (resetY <= _rhaut - _Rad))
                {
                    _x1 = _rlarg;
                    _y1 = y2;
                    return 0;
                }
            }

            _rx += _Rad;
            _rhaut -= _Rad;
            _rlarg -= _Rad;
            _ry += _Rad;


            float diagX1 = _rx - ((float)((_Rad) * 0.70710678));
            float diagY1 = _ry + ((float)((_Rad) * 0.70710678));

            float diagX2 = _rlarg - ((float)((_Rad) * 0.70710678));
            float diagY2 = _rhaut + ((float)((_Rad) * 0.70710678));

            float Ux, Uy;
            float Vx, Vy;
            float resI, resJ;

            Ux = _x2 - _x1;
            Uy = _y2 - _y1;
            Vx = (diagX2 - diagX1);
            Vy = (diagY2 - diagY1);
            resI = (-Uy * (_x1 - diagX1) + Ux * (_y1 - diagY1)) / (-Vx * Uy + Ux * Vy);
            if (resI >= 0 && resI <= 1)
            {
                resJ = (Vx * (_y1 - diagY1) - Vy * (_x1 - diagX1)) / (-Vx * Uy + Ux * Vy);
                if (resJ >= 0 && resJ <= 1)
                {
                    _x1 = _x1 + resJ * Ux;
                    _y1 = _y1 + resJ * Uy;
                    return 225;
                }
            }

            // mais il se peut que le sujet soit un cercle, et dans ce cas, il peut p'tre collide
            float tempRX;
            float tempRlarg;
            float tempRY;
            float tempRhaut;
            float resCircle;

            tempRX = _rx;
            tempRY = _ry;
            tempRlarg = _rlarg;
            tempRhaut = _rhaut;

            res = -1;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRX, tempRY, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRlarg, tempRY, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRlarg, tempRhaut, _Rad);
            if (resCircle > -1)
                res = resCircle;
            return res;
        }

        /// <summary>
        /// Down-right variant. The solid half has a top face, a left face and a diagonal facing
        /// down and right, returning 90, 180 and 315, with corner circles at the top-left,
        /// top-right and bottom-left.
        /// </summary>
        private float Ak_ColLineToTriDRAndCircle(ref float _x1, ref float _y1, float _x2, float _y2,
            float _rx, float _ry, float _rlarg, float _rhaut, float _Rad, long _flg)
        {
            float calx, caly;
            float resetX, resetY;
            float x2, y2;
            float dx, dy;
            float res;
            res = -1;

            resetX = _x1;
            resetY = _y1;
            x2 = _x2;
            y2 = _y2;

            dx = x2 - resetX;
            dy = y2 - resetY;

            if ((dy < 0) && (y2 <= _ry) && (resetY >= _ry))
            {
                // col sur limite sup 

                // calcul de la pente inverse en x : =dx/-dy * dy
                calx = dx / -dy;
                // calcul du point d'intersection recherche
                x2 = resetX + ((calx) * (resetY - _ry));

                // controle d'intersection
                if ((x2 >= _rx + _Rad) && (x2 <= _rlarg - _Rad))
                {
                    _x1 = x2;
                    _y1 = _ry;
                    return 90;
                }
            }

            x2 = _x2;
            if ((dx < 0) && (x2 <= _rx) && (resetX >= _rx))
            {
                // collision sur limite gauche

                // calcul de la pente inverse en y
                caly = dy / -dx;
                // calcul du point d'intersection recherche
                y2 = resetY + ((caly) * (resetX - _rx));

                // controle d'intersection
                if ((y2 >= _ry + _Rad) && (y2 <= _rhaut - _Rad))
                {
                    _x1 = _rx;
                    _y1 = y2;
                    return 180;
                }
            }


            _rx += _Rad;
            _rhaut -= _Rad;
            _rlarg -= _Rad;
            _ry += _Rad;


            float diagX1 = _rx + (float)((_Rad) * 0.70710678);
            float diagY1 = _rhaut + (float)((_Rad) * 0.70710678);

            float diagX2 = _rlarg + (float)((_Rad) * 0.70710678);
            float diagY2 = _ry + (float)((_Rad) * 0.70710678);

            float Ux, Uy;
            float Vx, Vy;
            float resI, resJ;

            Ux = _x2 - _x1;
            Uy = _y2 - _y1;
            Vx = diagX2 - diagX1;
            Vy = diagY2 - diagY1;
            resI = (-Uy * (_x1 - diagX1) + Ux * (_y1 - diagY1)) / (-Vx * Uy + Ux * Vy);
            if (resI >= 0 && resI <= 1)
            {
                resJ = (Vx * (_y1 - diagY1) - Vy * (_x1 - diagX1)) / (-Vx * Uy + Ux * Vy);
                if (resJ >= 0 && resJ <= 1)
                {
                    _x1 = _x1 + resJ * Ux;
                    _y1 = _y1 + resJ * Uy;
                    return 315;
                }
            }

            // mais il se peut que le sujet soit un cercle, et dans ce cas, il peut p'tre collide
            float tempRX;
            float tempRlarg;
            float tempRY;
            float tempRhaut;
            float resCircle;

            tempRX = _rx;
            tempRY = _ry;
            tempRlarg = _rlarg;
            tempRhaut = _rhaut;

            res = -1;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRX, tempRY, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRlarg, tempRY, _Rad);
            if (resCircle > -1)
                res = resCircle;
            resCircle = Ak_ColVectToCircle(_x2, _y2,
                ref _x1, ref _y1, tempRX, tempRhaut, _Rad);
            if (resCircle > -1)
                res = resCircle;
            return res;
        }

        /// <summary>
        /// Crosses segment (_x0,_y0)-(_x1,_y1) with segment (_x2,_y2)-(_x3,_y3). Returns 1 when
        /// both parameters lie in [0, 1], otherwise -1. It always overwrites (_x3, _y3) with the
        /// point where the first segment's line meets the second's, even on a miss.
        /// </summary>
        private long Ak_ColLineToLine2(float _x0, float _y0, float _x1, float _y1, float _x2, float _y2, ref float _x3, ref float _y3)
        {
            float ux, uy, vx, vy;
            float resI, resJ;

            ux = _x1 - _x0;
            uy = _y1 - _y0;
            vx = _x3 - _x2;
            vy = _y3 - _y2;
            resI = (vx * (_y0 - _y2) - vy * (_x0 - _x2)) / (-vx * uy + ux * vy);
            _x3 = _x0 + resI * ux;
            _y3 = _y0 + resI * uy;

            if (resI >= 0 && resI <= 1)
            {
                resJ = (-uy * (_x0 - _x2) + ux * (_y0 - _y2)) / (-vx * uy + ux * vy);
                if (resJ >= 0 && resJ <= 1)
                {
                    return 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds where a point travelling from (_x0, _y0) to (_x1, _y1) enters a circle of radius
        /// _Rad. It moves (_x1, _y1) to that entry point and returns the outward angle there in
        /// degrees from 0 to 360, or returns -1 on a miss.
        /// </summary>
        private float Ak_ColVectToCircle(float _x0, float _y0, ref float _x1, ref float _y1,
            float _xCircle, float _yCircle, float _Rad)
        {
            float a, b;
            float ux, uy;
            float sqrDist;

            ux = _x1 - _x0;
            uy = _y1 - _y0;
            sqrDist = ux * ux + uy * uy;
            sqrDist = (float)System.Math.Sqrt(sqrDist);
            float unitx, unity;
            float subx, suby;

            // The unit travel direction, scaled to the radius and turned a quarter, gives the two
            // ends of a circle diameter perpendicular to the path.
            unitx = ux / sqrDist;
            unity = uy / sqrDist;
            subx = _Rad * unitx;
            suby = _Rad * unity;
            float __x1, __y1;
            float __x2, __y2;

            __x1 = _xCircle - suby;
            __y1 = _yCircle + subx;
            __x2 = _xCircle + suby;
            __y2 = _yCircle - subx;

            long res;
            float sqrRad;

            // The path must cross that diameter or end inside the circle; otherwise it misses.
            res = Ak_ColLineToLine2(_x0, _y0, _x1, _y1, __x1, __y1, ref __x2, ref __y2);
            sqrRad = _Rad * _Rad;
            if (res == -1)
            {
                ux = _x1 - _xCircle;
                uy = _y1 - _yCircle;
                sqrDist = ux * ux + uy * uy;
                if (sqrDist > sqrRad)
                {
                    return -1;
                }
            }
            // a is the squared distance from the centre to where the path crosses the diameter, so
            // backing up by sqrt(R^2 - a) along the path lands on the circle. For centre (0, 0),
            // radius 5 and a path from (-10, 3) to (10, 3): the crossing is (0, 3), a = 9, backing
            // up 4 gives (-4, 3), and the angle returned is about 216.87.
            a = (__x2 - _xCircle) * (__x2 - _xCircle) + (__y2 - _yCircle) * (__y2 - _yCircle);
            b = sqrRad - a;
            b = (float)System.Math.Sqrt(b);
            _x1 = __x2 - (b * unitx);
            _y1 = __y2 - (b * unity);

            // we have the new coordonates, calc angle to return this
            ux = _x1 - _xCircle;
            uy = _y1 - _yCircle;
            float ang = (float)System.Math.Atan2((double)-uy, (double)ux);
            ang = MathHelper.ToDegrees(ang);
            if (ang < 0)
                ang += 360;
            return ang;
        }
    }
}
