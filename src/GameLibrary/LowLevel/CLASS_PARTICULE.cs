/*
 * Loads groups of particle generators from a binary description and runs them each frame. Each
 * CLASS_PARTICULE keeps an array of template generators built by Ark_PartLoadStream. One static
 * pool of clone generators, sized by Ark_PartInit, holds the running emitters of every group.
 * Ark_PartStartGenerator copies a template into a free pool slot and arms it, and
 * Ark_PartStartRecursif does the same when a particle triggers another generator. The static
 * AllGroups methods process the pool, update particles over each registered group's templates,
 * draw every group and run collision tests against circles, rectangles and tiles. Ark_PartInit
 * must run before any generator is started or ClearAll is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace GameLibrary.LowLevel
{
    /// <summary>
    /// Groups register themselves in the static m_partGroups list when constructed and leave it in
    /// Dispose, so every AllGroups method reaches exactly the groups that are alive.
    /// </summary>
    public class CLASS_PARTICULE : IDisposable
    {
        #region Constantes
        /// <summary>
        /// Upper bound for a template's m_genBoulNbMax; a file value of 500 is cut to 200 while
        /// loading.
        /// </summary>
        const int NbPartRessource = 200;
        #endregion

        #region Variables
        #region Statics
        /// <summary>
        /// Every constructed group, in construction order, walked by the AllGroups methods for
        /// processing, display and collisions.
        /// </summary>
        public static List<CLASS_PARTICULE> m_partGroups = new List<CLASS_PARTICULE>(3); // 2 modes de player + menu
        /// <summary>
        /// Shared result list for Ark_PartGetGenListByType, emptied at the start of each call, so a
        /// caller holding an earlier result sees it overwritten.
        /// </summary>
        public static List<CLASS_GEN> m_partListIdx = new List<CLASS_GEN>(50);
        private static Stopwatch m_stopWatch = new Stopwatch();

        public static int m_MaxBoulette = 0;
        /// <summary>
        /// Grows by each loaded group's generator count and is never lowered here, not even in
        /// Dispose.
        /// </summary>
        public static int m_MaxGenerator = 0;
        public static int m_partGeneratorCount;
        public static int m_partTotalBoulCount = 0;
        
        /// <summary>
        /// Flipped between 0 and 1 by each ArkPartDisplayAllGroups call.
        /// </summary>
        public static int m_switchFrame = 0;

        #endregion

        #region Ressource
        /// <summary>
        /// Templates read from the file, indexed by generator number; running emitters are clones
        /// of these, never these objects themselves.
        /// </summary>
        public CLASS_GEN[] m_partGenerator;
        private int m_partGeneratorSize;
        public int m_partGeneratorNb;
        #endregion

        #region Clone
        /// <summary>
        /// Pool shared by all groups; m_partGeneratorCloneSize is its length and
        /// m_partGeneratorCloneNb the count of leading slots that are scanned and processed.
        /// </summary>
        private static CLASS_GEN[] m_partGeneratorClone;
        private static int m_partGeneratorCloneSize;
        /// <summary>
        /// High-water mark of used slots: raised by Ark_PartStartGenerator, trimmed after each
        /// process pass to one past the last active slot, and zeroed by ClearAll and
        /// Ark_PartKillAllGeneratorAllGoups.
        /// </summary>
        public static int m_partGeneratorCloneNb;
        #endregion

        /// <summary>
        /// Sprites exist only while the file loads; Ark_PartLoadStream disposes them and sets the
        /// array to null before it returns.
        /// </summary>
        private CLASS_SPR[] m_partSprRessource;
        private int m_partSprRessourceNb;

        public CLASS_SOUND m_partSoundBank;

        /// <summary>
        /// Static tile map and camera values shared by all groups; Ark_PartInit sets scroll to 0
        /// and scale to 1, and ClearAll drops the tiles.
        /// </summary>
        public static CLASS_TILES m_partTiles;
        public static int m_partTilesWidth;
        public static int m_partTilesHeight;

        public static float m_partScrollX;
        public static float m_partScrollY;
        public static float m_partScaleX;
        public static float m_partScaleY;

        /// <summary>
        /// Chooses between Ark_GenDisplayShaderGlobal and Ark_GenDisplay for every template in
        /// ArkPartDisplay.
        /// </summary>
        public bool m_partDisplayShaderGlobal;

        public bool[] m_partHoldGen = new bool[6];
        public bool[] m_partHoldBoul = new bool[6];

        private static TimeSpan m_ts;
        #endregion
     
        #region Constructeurs
        public CLASS_PARTICULE(string _path, string _fichier, ContentManager _content, SpriteBatch _spriteBatch, CLASS_SOUND _soundGroup)
            : this(_path, _fichier, _content, _spriteBatch, _soundGroup, null)
        {
        }

        /// <summary>
        /// _storageContainer selects the source: null reads through TitleContainer, otherwise
        /// through the container. Both open "Content/" + _path + _fichier.
        /// </summary>
        public CLASS_PARTICULE(string _path, string _fichier, ContentManager _content, SpriteBatch _spriteBatch, CLASS_SOUND _soundGroup, StorageContainer _storageContainer)
        {
            // The group is registered before loading, so it is already in m_partGroups while
            // Ark_PartLoad runs.
            m_partGroups.Add(this);
            m_partSoundBank = _soundGroup;

            m_partGeneratorNb = 0;
            m_partSprRessourceNb = 0;

            Ark_PartLoad(_path, _fichier, _content, _spriteBatch, _storageContainer);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Called with true from Dispose. m_partGenerator is set to null, so a second Dispose would
        /// fail in the loop over m_partGenerator.Length.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_partGroups.Remove(this);
                // Its running emitters leave the shared pool, as in ClearAll, or the next frame
                // would process them against the templates disposed below.
                for (int i = 0; i < m_partGeneratorCloneNb; i++)
                    if (m_partGeneratorClone[i].m_genPartParent == this)
                        m_partGeneratorClone[i].Clear();
                m_partGeneratorNb = 0;
                for (int i = 0; i < m_partGenerator.Length; i++)
                        m_partGenerator[i].Dispose();
                m_partGenerator = null;
                m_partHoldGen = null;
                m_partHoldBoul = null;
                m_partSoundBank = null;
            }
        }
        #endregion
        #region Methodes
        /// <summary>
        /// Removes every particle reference and resets each template, but keeps the template array
        /// so generators can still be started afterwards.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_partGenerator.Length; i++)
            {
                m_partGenerator[i].Ark_GenKillAllBouletteRef();
                m_partGenerator[i].Clear();
            }
        }

        /// <summary>
        /// Resets the shared pool for all groups: the count goes to 0 and every slot of the array
        /// is cleared, not only the counted ones. This needs the pool from Ark_PartInit.
        /// </summary>
        public static void ClearAll()
        {
            m_partGeneratorCloneNb = 0;

            for (int i = 0; i < m_partGeneratorClone.Length; i++)
            {
                m_partGeneratorClone[i].Clear();
            }

            // Tiles are shared state, so dropping them here affects every group until they are set
            // again.
            m_partTiles = null;
        }
        #endregion

        #region ClasseInit

        /// <summary>Fonction qui initialise le tableau des clones et la caméra</summary>
        /// <param name="_tableGenCloneSize">Taille du tableau des clones</param>
        public static void Ark_PartInit(int _tableGenCloneSize)
        {
            // Calling this again replaces the pool, so clones already handed out no longer belong
            // to it.
            m_partGeneratorCloneNb = 0;
            m_partGeneratorCloneSize = _tableGenCloneSize;
            m_partGeneratorClone = new CLASS_GEN[m_partGeneratorCloneSize];
            
            for (uint i = 0; i < m_partGeneratorCloneSize; i++)
            {
                // Each slot starts as a placeholder with no parent group; Ark_GenClone fills it
                // when a template is started into it.
                m_partGeneratorClone[i] = new CLASS_GEN(null, null, -1); 
            }
            m_partScrollY = 0;
            m_partScrollX = 0;
            m_partScaleX = 1;
            m_partScaleY = 1;
        }
        #endregion

        #region ChargementGroupe
        /// <summary>
        /// The stream is closed by the using block once Ark_PartLoadStream returns or throws.
        /// </summary>
        private void Ark_PartLoad(string _path, string _fichier, ContentManager _content, SpriteBatch _spriteBatch, StorageContainer _storageContainer)
        {
            if (_storageContainer == null)
            {
                using (Stream stream = TitleContainer.OpenStream("Content/" + _path + _fichier))
                {
                    Ark_PartLoadStream(_path, _content, _spriteBatch, stream);
                }
            }
            else
            {
                using (Stream stream = _storageContainer.OpenFile("Content/" + _path + _fichier, FileMode.Open))
                {
                    Ark_PartLoadStream(_path, _content, _spriteBatch, stream);
                }
            }
        }
        #endregion

        #region Particules Editor

        /// <summary>
        /// Parses the file strictly in order: a header, sprite names, then one fixed record per
        /// generator. Every skipped read must stay, because removing one shifts every later field.
        /// Counts and kept fields go through the ConvertEndian readers, while skipped fields use
        /// plain reads since their values are discarded.
        /// </summary>
        void Ark_PartLoadStream(string _path, ContentManager _content, SpriteBatch _spriteBatch, Stream _stream)
        {
            string namePath = null;
            byte[] nameBytes = new byte[64];
            StringBuilder nameString = new StringBuilder(64);
            int sprPartNb, genPartNb;
            CLASS_FNT temp= new CLASS_FNT(null, _content, _spriteBatch);

            using (BinaryReader part_file = new BinaryReader(_stream))
            {
                // Two header words not used here.
                part_file.ReadInt32();
                part_file.ReadInt32();

                // The generator count sizes m_partGenerator; the loop below fills index i with
                // generator i.
                genPartNb = part_file.ReadInt32ConvertEndian();

                m_partGeneratorSize = genPartNb;
                m_partGenerator = new CLASS_GEN[genPartNb];

                part_file.ReadInt32();

                // The sprite count sizes m_partSprRessource; generator records refer to these
                // sprites by a 1-based number.
                sprPartNb = part_file.ReadInt32ConvertEndian();
                m_partSprRessource = new CLASS_SPR[sprPartNb];

                part_file.ReadInt32();
                part_file.ReadInt32();
                part_file.ReadInt32();

                // Each sprite name takes a fixed 64-byte slot holding UTF-8 text padded with NUL.
                for (int SprPartCompt = 0; SprPartCompt < sprPartNb; SprPartCompt++)
                {
                    nameBytes.Initialize();
                    nameBytes = part_file.ReadBytes(64);
                    namePath = Encoding.UTF8.GetString(nameBytes, 0, 64);

                    int stringLength = namePath.Length;
                    // The name is cut at its first NUL. The slot must contain one, because a -1
                    // from IndexOf makes Remove throw.
                    int idxToremove = namePath.IndexOf('\0');
                    stringLength = stringLength - idxToremove;
                    namePath = namePath.Remove(namePath.IndexOf('\0'), stringLength);

                    // Editor extensions are removed before the path reaches the content loader:
                    // "ship.wiispr" becomes "ship" (7 characters dropped) and "ship.sprinfo"
                    // becomes "ship" (8 dropped).
                    if (namePath.EndsWith(".wiispr"))
                        namePath = namePath.Remove(namePath.Length - 7, 7);
                    if (namePath.EndsWith(".sprinfo"))
                        namePath = namePath.Remove(namePath.Length - 8, 8);

                    // The name is resolved under the group's own _path, so sprites sit beside the
                    // description file.
                    m_partSprRessource[SprPartCompt] = new CLASS_SPR(_path + namePath.ToString(), _content, _spriteBatch);
                }
                m_partSprRessourceNb = sprPartNb;
                int i;
                for (i = 0; i < genPartNb; i++)
                {
                    int j;
                    // Each template gets this group as its parent; the sound setup below reaches
                    // the sound bank through that parent.
                    CLASS_GEN temporyGen = new CLASS_GEN(this, null, -1);

                    // m_genHandler holds the generator's index in the file, which the kill and
                    // exception methods later match against.
                    temporyGen.m_genHandler = i;
                    part_file.ReadInt32();
                    // Sprite numbers are 1-based: 1 selects m_partSprRessource[0] in
                    // Ark_GenInitBoul below.
                    temporyGen.m_genSprHandler = part_file.ReadInt32ConvertEndian();
                    part_file.ReadInt32();
                    part_file.ReadInt32();

                    temporyGen.m_genCoordX = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genCoordY = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genCoordZ = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAngStart = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAngStop = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAngInc = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAngCur = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAngEcart = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genBoulItNb = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genFreq = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genFreqCur = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genTimeActif = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genTimePause = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genTimeCur = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genIterStart = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genBoulCount = part_file.ReadInt16ConvertEndian();
                    part_file.ReadInt16();
                    temporyGen.m_genBoulNbMax = part_file.ReadInt16ConvertEndian();
                    // Caps the particle count at NbPartRessource, so 500 in the file becomes 200.
                    if (temporyGen.m_genBoulNbMax > NbPartRessource) temporyGen.m_genBoulNbMax = NbPartRessource;
                    part_file.ReadInt16();
                    part_file.ReadInt16();
                    temporyGen.m_genZFar = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genZNear = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRadius = part_file.ReadSingleConvertEndian();
                    // Both flag words keep only their low 27 bits; the top five bits of the file
                    // value are dropped before the cast.
                    temporyGen.m_genFlg = (FLG_GEN)(part_file.ReadUInt32ConvertEndian() & 0x07FFFFFFu);
                    temporyGen.m_genFlg2 = (FLG_GEN2)(part_file.ReadUInt32ConvertEndian() & 0x07FFFFFFu);
                    // Camera use is cached as a bool so it need not be tested on the flag word
                    // again.
                    temporyGen.m_genCameraOn = (temporyGen.m_genFlg2 & FLG_GEN2.FLG2PART_CAMERA) != 0;
                    temporyGen.m_genShaderType = SHADER_TYPE.NONE;

                    // Only the shader bits are compared. A global shader gives POSTPROCESS,
                    // distortion gives DISTORTION, and any other combination leaves NONE.
                    switch (temporyGen.m_genFlg2 & FLG_GEN2.MSK2PART_SHADER)
                    {
                        case FLG_GEN2.FLG2PART_SHADERGLOBAL:
                            {
                                temporyGen.m_genShaderType = SHADER_TYPE.POSTPROCESS;
                            }
                            break;
                        case FLG_GEN2.FLG2PART_SHADERDISTO:
                            {
                                temporyGen.m_genShaderType = SHADER_TYPE.DISTORTION;

                                // For distortion, if any of near, far or the generator's depth is
                                // above 128, all three are set to 64 together. For example near
                                // 200, far 10 and depth 50 become 64, 64 and 64.
                                if (temporyGen.m_genZNear > 128 || temporyGen.m_genZFar > 128 || temporyGen.m_genCoordZ > 128)
                                {
                                    temporyGen.m_genZNear = 64;
                                    temporyGen.m_genZFar = 64;
                                    temporyGen.m_genCoordZ = 64;
                                }
                            }
                            break;
                    }

                    part_file.ReadInt32();
                    part_file.ReadInt32();
                    temporyGen.m_genGlobalFlag = part_file.ReadUInt32ConvertEndian();
                    temporyGen.m_genGlobSpeed = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genGlobVariFreqV = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genGlobVariFreqH = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genGlobVariAmpV = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genGlobVariAmpH = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genGlobVariAmpProg = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScrLimitLeft = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScrLimitRight = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScrLimitUp = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScrLimitDown = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genGravVect.X = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genGravVect.Y = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genGravAngle = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genGravForce = part_file.ReadSingleConvertEndian();
                    part_file.ReadUInt32();
                    part_file.ReadInt16();
                    temporyGen.m_genBoulLife = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genBoulRotate = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRotAxe = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genVectAxe = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genSpeedMin = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genSpeedMax = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genSpeedInc = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScaleXMin = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScaleYMin = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScaleXMax = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScaleYMax = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScaleIn = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genScaleOut = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAlphaMin = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAlphaMax = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genFadeIn = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genFadeOut = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genFrmStart = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genFrmStop = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genFrmLoop = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genFrmCur = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genAnmSpeed = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAnmSpeedCur = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genCycFreq = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genCycNb = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genCycMask = part_file.ReadUInt16ConvertEndian();
                    temporyGen.m_genForce = part_file.ReadInt16ConvertEndian();
                    part_file.ReadInt32();
                    part_file.ReadSingle();
                    part_file.ReadSingle();
                    part_file.ReadSingle();
                    part_file.ReadSingle();
                    part_file.ReadSingle();
                    part_file.ReadSingle();
                    temporyGen.m_genRndDelay = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndFreq = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRndBoulLife = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRndCoordX = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndCoordY = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndAlpha = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndScale = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndAngle = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndSpeed = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndRotate = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndRebondVector = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndRebondFactor = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genRndFrame = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRndCountPart = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRndMaskOnce = part_file.ReadUInt16ConvertEndian();
                    temporyGen.m_genRecInterFreq = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRecInterNb = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRecInterNbCur = part_file.ReadInt16ConvertEndian();
                    part_file.ReadInt32();
                    part_file.ReadInt32();
                    part_file.ReadInt32();
                    temporyGen.m_genRecMaskBoulOrGen = part_file.ReadUInt32ConvertEndian();
                    temporyGen.m_genRecStartMask = part_file.ReadUInt16ConvertEndian();
                    temporyGen.m_genRecEndMask = part_file.ReadUInt16ConvertEndian();
                    temporyGen.m_genRecInterMask = part_file.ReadUInt16ConvertEndian();
                    temporyGen.m_genRecStartIdx = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRecEndIdx = part_file.ReadInt16ConvertEndian();
                    temporyGen.m_genRecInterIdx = part_file.ReadInt16ConvertEndian();
                    part_file.ReadInt32();
                    part_file.ReadInt32();
                    part_file.ReadInt32();
                    temporyGen.m_genRebondFactor = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genAngDelta = part_file.ReadSingleConvertEndian();
                    temporyGen.m_genType = part_file.ReadUInt32ConvertEndian();
                    // A type value missing from PARTICULE_TYPE falls back to GFX, so the switch
                    // below and later type tests always see a known type.
                    if (!Enum.IsDefined(typeof(PARTICULE_TYPE), (PARTICULE_TYPE)temporyGen.m_genType) )
                        temporyGen.m_genType = (uint)PARTICULE_TYPE.GFX;
                    part_file.ReadInt32();

                    // FONT templates skip particle setup. Every other type, including the
                    // attractor, repulsor and wind cases, builds its particles from the 1-based
                    // sprite.
                    switch ((PARTICULE_TYPE)temporyGen.m_genType)
                    {
                        case PARTICULE_TYPE.FONT:
                            break;
                        case PARTICULE_TYPE.ATTRAC:
                        case PARTICULE_TYPE.REPUL:
                        case PARTICULE_TYPE.WIND:
                            temporyGen.Ark_GenInitBoul(m_partSprRessource[temporyGen.m_genSprHandler - 1]);
                            break;
                        default:
                            temporyGen.Ark_GenInitBoul(m_partSprRessource[temporyGen.m_genSprHandler - 1]);
                            break;
                    }

                    // The running maximum starts at 0 for each template, whatever the file held.
                    temporyGen.m_genBoulCountMax = 0;

                    // Sound setup happens only when the group was given a sound bank; without one,
                    // no emitters are made and no sound fields are set.
                    if (this.m_partSoundBank != null)
                    {
                        // Five AudioEmitter objects are created for each template.
                        for (j = 0; j < 5; j++)
                        {
                            temporyGen.m_genEmitters[j] = new AudioEmitter();
                        }

                        // Sound cues are found by name built from the generator index and an event
                        // suffix, such as "SFX_Particules_3_Loop" for generator 3. Each of the six
                        // lookups below follows the same pattern.
                        namePath = "SFX_Particules_" + i + "_Create";
                        temporyGen.m_genSoundIdxCreate = m_partSoundBank.Ark_SndSoundExists(namePath);
                        if (temporyGen.m_genSoundIdxCreate != -1)
                        {
                            temporyGen.m_genSoundNameCreate = namePath;
                            // Any found cue installs GenActiveCb as the template's callback.
                            // Assigning it again for later cues changes nothing because the same
                            // method is used each time.
                            temporyGen.m_genCallback = new CLASS_GEN.TYPE_GEN_CALLBACK(CLASS_GEN.GenActiveCb);
                            temporyGen.m_genSoundCreate = temporyGen.m_genPartParent.m_partSoundBank.Ark_SndGetSFX(temporyGen.m_genSoundNameCreate, temporyGen.m_genSoundIdxCreate, null);
                        }

                        namePath = "SFX_Particules_" + i + "_Start";
                        temporyGen.m_genSoundIdxActive = m_partSoundBank.Ark_SndSoundExists(namePath);
                        if (temporyGen.m_genSoundIdxActive != -1)
                        {
                            temporyGen.m_genSoundNameActive = namePath;
                            temporyGen.m_genCallback = new CLASS_GEN.TYPE_GEN_CALLBACK(CLASS_GEN.GenActiveCb);
                            temporyGen.m_genSoundActive = temporyGen.m_genPartParent.m_partSoundBank.Ark_SndGetSFX(temporyGen.m_genSoundNameActive, temporyGen.m_genSoundIdxActive, null);
                        }

                        namePath = "SFX_Particules_" + i + "_StartDeadTime";
                        temporyGen.m_genSoundIdxActiveDeadTime = m_partSoundBank.Ark_SndSoundExists(namePath);
                        if (temporyGen.m_genSoundIdxActiveDeadTime != -1)
                        {
                            temporyGen.m_genSoundNameActiveDeadTime = namePath;
                            temporyGen.m_genCallback = new CLASS_GEN.TYPE_GEN_CALLBACK(CLASS_GEN.GenActiveCb);
                            temporyGen.m_genSoundActiveDeadTime = temporyGen.m_genPartParent.m_partSoundBank.Ark_SndGetSFX(temporyGen.m_genSoundNameActiveDeadTime, temporyGen.m_genSoundIdxActiveDeadTime, null);
                        }

                        namePath = "SFX_Particules_" + i + "_Loop";
                        temporyGen.m_genSoundIdxLoop = m_partSoundBank.Ark_SndSoundExists(namePath);
                        if (temporyGen.m_genSoundIdxLoop != -1)
                        {
                            temporyGen.m_genSoundNameLoop = namePath;
                            temporyGen.m_genCallback = new CLASS_GEN.TYPE_GEN_CALLBACK(CLASS_GEN.GenActiveCb);
                            temporyGen.m_genSoundLoop = temporyGen.m_genPartParent.m_partSoundBank.Ark_SndGetSFX(temporyGen.m_genSoundNameLoop, temporyGen.m_genSoundIdxLoop, null);
                        }

                        namePath = "SFX_Particules_" + i + "_Rebound";
                        temporyGen.m_genSoundIdxRebound = m_partSoundBank.Ark_SndSoundExists(namePath);
                        if (temporyGen.m_genSoundIdxRebound != -1)
                        {
                            temporyGen.m_genSoundNameRebound = namePath;
                            temporyGen.m_genCallback = new CLASS_GEN.TYPE_GEN_CALLBACK(CLASS_GEN.GenActiveCb);
                            temporyGen.m_genSoundRebound = temporyGen.m_genPartParent.m_partSoundBank.Ark_SndGetSFX(temporyGen.m_genSoundNameRebound, temporyGen.m_genSoundIdxRebound, null);
                        }

                        namePath = "SFX_Particules_" + i + "_CreateBoul";
                        temporyGen.m_genSoundIdxCreateBoul = m_partSoundBank.Ark_SndSoundExists(namePath);
                        if (temporyGen.m_genSoundIdxCreateBoul != -1)
                        {
                            temporyGen.m_genSoundNameCreateBoul = namePath;
                            temporyGen.m_genCallback = new CLASS_GEN.TYPE_GEN_CALLBACK(CLASS_GEN.GenActiveCb);
                            temporyGen.m_genSoundCreateBoul = temporyGen.m_genPartParent.m_partSoundBank.Ark_SndGetSFX(temporyGen.m_genSoundNameCreateBoul, temporyGen.m_genSoundIdxCreateBoul, null);
                        }
                    }
                    // The template is stored only after it is fully built, so a read that throws
                    // leaves slot i empty.
                    m_partGenerator[i] = temporyGen;
                }
                m_partGeneratorNb = genPartNb;
                // The static total is increased before the recursion links are set up.
                m_MaxGenerator += genPartNb;

                // Recursion setup runs only after every template is stored, so each template can
                // be given the complete array.
                for (i = 0; i < genPartNb; i++)
                {
                    m_partGenerator[i].Ark_GenInitRecursif(m_partGenerator);
                }

                // The sprites were needed only to build the templates' particles; they are
                // disposed and released here, so nothing later can reach m_partSprRessource.
                for (i = 0; i < m_partSprRessource.Length; i++)
                {
                    m_partSprRessource[i].Dispose();
                    m_partSprRessource[i] = null;
                }
                m_partSprRessource = null;
            }
        }
        #endregion

        #region Particules Lancement des generateurs
        /// <summary>Fonction qui démarre un generateur du goupe particules</summary>
        /// <param name="_idx">Index du générateur dans le tableau des générateurs de particules</param>
        public CLASS_GEN Ark_PartStartGenerator(int _idx)
        {
            // An index outside the loaded templates gives null instead of throwing.
            if (_idx < 0 || _idx >= m_partGeneratorNb)
            {
                return null;
            }

            return Ark_PartStartGenerator(m_partGenerator[_idx]);
        }

        public CLASS_GEN Ark_PartStartGenerator(int _idx, float _x, float _y)
        {
            if (_idx < 0 || _idx >= m_partGeneratorNb)
            {
                return null;
            }

            // A full clone pool or a template with no particle array gives null, handed back as is.
            CLASS_GEN gen = Ark_PartStartGenerator(m_partGenerator[_idx]);
            if (gen != null)
            {
                gen.m_genCoordX = _x;
                gen.m_genCoordY = _y;
            }
            return gen;
        }

        /// <summary>
        /// Arms a clone of _genRef in the shared pool and returns it, or returns null when the
        /// template has no particle array or the pool is full.
        /// </summary>
        public CLASS_GEN Ark_PartStartGenerator(CLASS_GEN _genRef)
        {
            if (_genRef.m_genBoul == null)
                return null;

            int newGenIdx = -1;

            // Reuses the first counted slot that is neither active nor waiting to be killed, so
            // slots still running a kill are not taken over.
            for (int i = 0; i < m_partGeneratorCloneNb; i++)
            {
                if (((m_partGeneratorClone[i].m_genFlg & FLG_GEN.ACTIVE) == 0) && ((m_partGeneratorClone[i].m_genFlg & FLG_GEN.TOKILL) == 0))
                {
                    newGenIdx = i;
                    break;
                }
            }

            // When a free slot is found, the count stays the same; otherwise the clone goes into
            // the next slot after the counted range.
            if (newGenIdx != -1)
            {
                m_partGeneratorClone[newGenIdx].Ark_GenClone(_genRef,newGenIdx);
            }
            else
            {
                newGenIdx = m_partGeneratorCloneNb;
                m_partGeneratorCloneNb++;

                // A full pool rolls the count back. With a pool of 3 and all 3 busy, the count
                // goes to 4, is reset to 3, and null is returned.
                if (m_partGeneratorCloneNb > m_partGeneratorCloneSize)
                {
                    m_partGeneratorCloneNb = m_partGeneratorCloneSize;

                    return null;
                }
                m_partGeneratorClone[newGenIdx].Ark_GenClone(_genRef,newGenIdx);
            }

            // Gravity and speed increment are multiplied by the global speed after cloning, so a
            // global speed of 2 doubles both for this clone.
            m_partGeneratorClone[newGenIdx].m_genGravVect *= m_partGeneratorClone[newGenIdx].m_genGlobSpeed;
            m_partGeneratorClone[newGenIdx].m_genSpeedInc *= m_partGeneratorClone[newGenIdx].m_genGlobSpeed;

            m_partGeneratorClone[newGenIdx].m_genFlg |= FLG_GEN.ACTIVE;
            m_partGeneratorClone[newGenIdx].m_genFlg |= FLG_GEN.SEQSENS;
            // GENREF is taken off by subtraction, which clears the bit only because the test above
            // ensures it is set.
            if ((m_partGeneratorClone[newGenIdx].m_genFlg & FLG_GEN.GENREF) != 0)
            {
                m_partGeneratorClone[newGenIdx].m_genFlg -= FLG_GEN.GENREF;
            }
            m_partGeneratorClone[newGenIdx].m_genAngCur = m_partGeneratorClone[newGenIdx].m_genAngStart;
            // -1 puts the clone's timer into its starting state for processing.
            m_partGeneratorClone[newGenIdx].m_genTimeCur = -1;
            // A random share of m_genRndDelay is added to the frequency counter, so clones of one
            // template start at different moments. With a delay of 10 and a draw of 0.3, the
            // counter grows by 3.
            m_partGeneratorClone[newGenIdx].m_genFreqCur += m_partGeneratorClone[newGenIdx].m_genRndDelay * (float)CLASS_TOOLS.m_random.NextDouble();

            // FIRSTUSE is set last, after all other start fields.
            m_partGeneratorClone[newGenIdx].m_genFlg |= FLG_GEN.FIRSTUSE;

            return m_partGeneratorClone[newGenIdx];
        }

        /// <summary>
        /// Starts or updates _generateurDst on behalf of a particle of _generateurSrc. Bits of
        /// _mask pick which values are taken from the particle or the source, and 0x07 starts a
        /// clone at the particle with an angle offset.
        /// </summary>
        public CLASS_GEN Ark_PartStartRecursif(CLASS_GEN _generateurSrc, CLASS_GEN _generateurDst, CLASS_BOUL _boulette, ushort _mask, float _angle)
        {
            // A source whose reference is the destination itself gives null. A null destination
            // also gives null, through genCloned below.
            if ( _generateurSrc.m_genRef == _generateurDst )
            {
                return null;
            }

            // Without bit 1, the destination itself is changed instead of a clone of it.
            CLASS_GEN genCloned = _generateurDst;

            if (_generateurDst != null)
            {
                // The target is set on the destination before any cloning, so it is already in
                // place when Ark_PartStartGenerator copies the destination.
                _generateurDst.m_genGphTarget = _generateurSrc.m_genGphTarget;

                // Bit 1 starts a fresh clone from the destination; a full pool stops everything
                // and gives null.
                if ((_mask & 1) != 0)
                {
                    genCloned = Ark_PartStartGenerator(_generateurDst);
                    if (genCloned == null)
                    {
                        return null;
                    }
                }

                // Bit 2 places the generator at the particle's current drawn position.
                if ((_mask & 2) != 0)
                {
                    genCloned.m_genCoordX = _boulette.m_boulGph.m_gphX;
                    genCloned.m_genCoordY = _boulette.m_boulGph.m_gphY;
                }

                // Bit 4 adds the particle's angle to the destination's start angle, so 30 plus a
                // start angle of 90 gives 120. Without it, the start angle is used alone.
                if ((_mask & 4) != 0)
                {
                    genCloned.m_genAngCur = _angle + _generateurDst.m_genAngStart;
                }
                else
                {
                    genCloned.m_genAngCur = _generateurDst.m_genAngStart;
                }

                // Bit 0x40 copies speeds from the source, 0x08 copies scale and its in and out
                // values, and 0x10 copies alpha and fades.
                if ((_mask & 0x40) != 0)
                {
                    genCloned.m_genSpeedMin = _generateurSrc.m_genSpeedMin;
                    genCloned.m_genSpeedMax = _generateurSrc.m_genSpeedMax;
                    genCloned.m_genSpeedInc = _generateurSrc.m_genSpeedInc;
                }

                if ((_mask & 0x08) != 0)
                {
                    genCloned.m_genScaleXMin = _generateurSrc.m_genScaleXMin;
                    genCloned.m_genScaleXMax = _generateurSrc.m_genScaleXMax;
                    genCloned.m_genScaleYMin = _generateurSrc.m_genScaleYMin;
                    genCloned.m_genScaleYMax = _generateurSrc.m_genScaleYMax;
                    genCloned.m_genScaleIn = _generateurSrc.m_genScaleIn;
                    genCloned.m_genScaleOut = _generateurSrc.m_genScaleOut;
                }

                if ((_mask & 0x10) != 0)
                {
                    genCloned.m_genAlphaMin = _generateurSrc.m_genAlphaMin;
                    genCloned.m_genAlphaMax = _generateurSrc.m_genAlphaMax;
                    genCloned.m_genFadeIn = _generateurSrc.m_genFadeIn;
                    genCloned.m_genFadeOut = _generateurSrc.m_genFadeOut;
                }

                // Bit 0x20 replaces the whole flag word with the source's, including flags
                // Ark_PartStartGenerator has just set on a clone.
                if ((_mask & 0x20) != 0)
                {
                    genCloned.m_genFlg = _generateurSrc.m_genFlg;
                }

                if ((_mask & 0x80) != 0)
                {
                    genCloned.m_genFrmCur = _generateurSrc.m_genFrmCur;
                }

                // The particle's 32-bit recursion value is always passed on, whatever the mask.
                genCloned.m_genVar32Rec = _boulette.m_boulVar32Rec;

                // Without a clone, the destination is driven at once: the source reference's
                // callback, if any, receives a RECURSIF event, then m_genBoulItNb particles are
                // created.
                if ((_mask & 1) == 0)
                {
                    if (_generateurSrc.m_genRef.m_genCallback != null)
                    {
                        _generateurSrc.m_genRef.m_genCallback(genCloned, _boulette, -1, -1, EVENT_CB_GEN.RECURSIF, 0);
                    }

                    genCloned.Ark_GenCreateBoul(genCloned.m_genBoulItNb);
                }
            }
            return genCloned;
        }

        #endregion

        #region generateur KILL
        /// <summary>
        /// Tue les générateurs de _startRange à la fin
        /// </summary>
        /// <param name="_startRange"></param>
        public void Ark_PartKillRangeGenerator(int _startRange)
        {
            // -1 makes the range run to the last generator.
            Ark_PartKillRangeGenerator(_startRange, -1);
        }

        /// <summary>
        /// Tue les générateurs de _startRange à _stopRange
        /// </summary>
        /// <param name="_startRange">Index de début</param>
        /// <param name="_stopRange">Index de fin</param>
        public void Ark_PartKillRangeGenerator(int _startRange, int _stopRange)
        {
            if ( _startRange < 0 )
            {
                _startRange = 0;
            }

            // _stopRange is inclusive and clamped to the last generator index; -1 means up to the
            // last one. Each counted clone of this group is matched by its m_genHandler; the pool
            // is shared, so clones of other groups are left alone.
            if ( _stopRange >= m_partGeneratorNb || _stopRange == -1 )
            {
                _stopRange = m_partGeneratorNb - 1;
            }

            for (int i = 0; i < m_partGeneratorCloneNb; i++ )
            {
                if ( ( m_partGeneratorClone[i].m_genPartParent == this ) && ( m_partGeneratorClone[i].m_genHandler >= _startRange ) && ( m_partGeneratorClone[i].m_genHandler <= _stopRange ) )
                {
                    m_partGeneratorClone[i].Ark_GenKill();
                }
            }
        }
        #endregion

        #region boulette KILL
        public void Ark_PartKillRangeBoulettes(int _startRange)
        {
            Ark_PartKillRangeBoulettes(_startRange, -1);
        }

        public void Ark_PartKillRangeBoulettes(int _startRange, int _stopRange)
        {
            if (_startRange < 0)
            {
                _startRange = 0;
            }

            // Here _stopRange is exclusive; -1 or a value above the generator count means the
            // generator count.
            if (_stopRange > m_partGeneratorNb || _stopRange == -1)
            {
                _stopRange = m_partGeneratorNb;
            }

            // Works on the templates, not on clones in the pool; indices from _startRange up to,
            // but not including, _stopRange are cleared.
            for (int i = _startRange; i < _stopRange; i++)
            {
                m_partGenerator[i].Ark_GenKillBoulette();
            }
        }
        #endregion

        #region Particules KILL ALL
        /// <summary>
        /// Kills every counted clone of all groups, then sets the count to 0, so later starts scan
        /// from slot 0 again.
        /// </summary>
        public static void Ark_PartKillAllGeneratorAllGoups()
        {
            for (int i = 0; i < m_partGeneratorCloneNb; i++)
            {
                m_partGeneratorClone[i].Ark_GenKill();
            }

            m_partGeneratorCloneNb = 0;
        }
        #endregion

        #region Boulette KILL ALL
        public void Ark_PartKillAllBoulette()
        {
            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                m_partGenerator[i].Ark_GenKillBoulette();
            }
        }

        /// <summary>
        /// Clears the particles of each registered group's templates in turn.
        /// </summary>
        public static void Ark_PartKillAllBouletteAllGroups()
        {
            for (int i = 0; i < m_partGroups.Count; i++)
            {
                m_partGroups[i].Ark_PartKillAllBoulette();
            }
        }

        /// <summary>
        /// Kills every counted clone made from _genRef, whichever group started it.
        /// </summary>
        public void Ark_PartKillAllGenClone(CLASS_GEN _genRef)
        {
            for (int i = 0; i < m_partGeneratorCloneNb; i++)
            {
                if (m_partGeneratorClone[i].m_genRef == _genRef)
                {
                    m_partGeneratorClone[i].Ark_GenKill();
                }
            }
        }
        #endregion

        #region ProcessBoulletes
        /// <summary>
        /// Processes every counted clone once, then trims the count to one past the last active
        /// slot. With clone 0 active, 1 inactive, 2 active and 3 and 4 inactive, the count becomes
        /// 3.
        /// </summary>
        public static void Ark_PartProcessGeneratorAllGroups()
        {
            m_partGeneratorCount = 0;
            int newCloneNb = 0;

            for (int i = 0; i < m_partGeneratorCloneNb; i++ )
            {
                m_partGeneratorClone[i].Ark_GenProcessGenerator();
                m_partGeneratorClone[i].m_genBoulCount = 0;
                // The test comes after processing, so a clone that ends in this pass no longer
                // holds the count up.
                if ((m_partGeneratorClone[i].m_genFlg & FLG_GEN.ACTIVE) != 0)
                {
                    newCloneNb = i+1;
                }
                    
            }

            m_partGeneratorCloneNb = newCloneNb;
        }

        /// <summary>
        /// Runs only the sound step of each counted clone, without the full processing or trimming
        /// of the count.
        /// </summary>
        public static void Ark_PartProcessGeneratorAllGroupsLight()
        {
            for (int i = 0; i < m_partGeneratorCloneNb; i++)
            {
                m_partGeneratorClone[i].Ark_GenProcessGeneratorSFX();
            }
        }

        /// <summary>
        /// Updates particles for templates that allow at least one particle; each counter is reset
        /// just before its update.
        /// </summary>
        public void Ark_PartProcessBoulette()
        {
            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if (m_partGenerator[i].m_genBoulNbMax > 0)
                {
                    m_partGenerator[i].m_genBoulCount = 0;
                    m_partGenerator[i].Ark_GenProcessBoulette();
                }
            }
        }

        /// <summary>
        /// Times the particle update of all groups with the stopwatch; the elapsed time is stored
        /// in m_ts.
        /// </summary>
        public static void Ark_PartProcessBouletteAllGroups()
        {
            m_stopWatch.Reset();
            m_stopWatch.Start();
            m_partTotalBoulCount = 0;

            for (int i = 0; i < m_partGroups.Count; i++)
            {
                m_partGroups[i].Ark_PartProcessBoulette();
            }
            m_stopWatch.Stop();
            m_ts = m_stopWatch.Elapsed;
        }
        #endregion

        public void Ark_PartShowMaxBoulette()
        {
        }

        /// <summary>
        /// Draws every template of this group, either through the global shader path or the normal
        /// path chosen by m_partDisplayShaderGlobal.
        /// </summary>
        public void ArkPartDisplay()
        {
            if (m_partDisplayShaderGlobal)
            {
                for (int i = 0; i < m_partGeneratorNb; i++)
                {
                    m_partGenerator[i].Ark_GenDisplayShaderGlobal();
                }
            }
            else
            {
                for (int i = 0; i < m_partGeneratorNb; i++)
                {
                    m_partGenerator[i].Ark_GenDisplay();
                }
            }
        }

        public static void ArkPartDisplayAllGroups()
        {
            {
                for (int i = 0; i < m_partGroups.Count; i++)
                {
                    m_partGroups[i].ArkPartDisplay();
                }

                // Toggles between 0 and 1 after all groups have drawn, so it changes once per
                // display call.
                m_switchFrame = 1 - m_switchFrame;
            }            
        }

        /// <summary>
        /// Collects templates whose type shares any bit with _Type. The returned list is the shared
        /// static one and is replaced by the next call.
        /// </summary>
        public List<CLASS_GEN> Ark_PartGetGenListByType(int _Type)
        {
            m_partListIdx.Clear();

            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if ( ( m_partGenerator[i].m_genType & _Type ) != 0)
                {
                    m_partListIdx.Add(m_partGenerator[i]);
                }
            }
            return m_partListIdx;
        }

        /// <summary>
        /// For each matching template with particles, every particle j becomes a circle of radius
        /// m_genRadius times its X scale; radius 8 at scale 1.5 gives 12.
        /// </summary>
        public void Ark_PartColGenPointToGenCircle(CLASS_GEN.TYPE_GEN_CALLBACK _CB, CLASS_GEN _gen, uint _Type, int _param)
        {
            if (_gen == null)
            {
                return;
            }

            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                // Each particle of _gen is tested as a point against that circle through _CB, and
                // a hit kills particle j of the template.
                if ((m_partGenerator[i].m_genType & _Type) != 0 && m_partGenerator[i].m_genRef.m_genBoulNbMax > 0)
                {
                    for (int j = 0; j < m_partGenerator[i].m_genRef.m_genBoulCurMax; j++)
                    {
                        if (_gen.m_genRef.m_genBoulNbMax > 0)
                        {
                            for (int k = 0; k < _gen.m_genRef.m_genBoulCurMax; k++)
                            {
                                if (_gen.m_genRef.m_genBoul[k].Ark_BoulColPointToCircle(_CB, m_partGenerator[i].m_genRef.m_genBoul[j].m_boulGph.m_gphX, m_partGenerator[i].m_genRef.m_genBoul[j].m_boulGph.m_gphY, m_partGenerator[i].m_genRadius * m_partGenerator[i].m_genRef.m_genBoul[j].m_boulGph.m_gphScaleX, _param) != -1)
                                {
                                    m_partGenerator[i].m_genRef.m_genBoul[j].Ark_BoulKill();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The reverse test: particles of _gen are the circles and template particles are the
        /// points. The results are not used, so nothing is killed here; any effect comes from _CB.
        /// </summary>
        public void Ark_PartColGenCircleToGenPoint(CLASS_GEN.TYPE_GEN_CALLBACK _CB, CLASS_GEN _gen, uint _Type, int _param)
        {
            if (_gen == null)
            {
                return;
            }

            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if ((m_partGenerator[i].m_genType & _Type) != 0 && m_partGenerator[i].m_genRef.m_genBoulNbMax > 0 && _gen.m_genRef.m_genBoulNbMax > 0)
                {
                    for (int j = 0; j < m_partGenerator[i].m_genRef.m_genBoulCurMax; j++)
                    {
                        for (int k = 0; k < _gen.m_genRef.m_genBoulCurMax; k++)
                        {
                            m_partGenerator[i].m_genRef.m_genBoul[j].Ark_BoulColPointToCircle(_CB, _gen.m_genRef.m_genBoul[k].m_boulGph.m_gphX, _gen.m_genRef.m_genBoul[k].m_boulGph.m_gphY, _gen.m_genRadius * _gen.m_genRef.m_genBoul[k].m_boulGph.m_gphScaleX, _param);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the circle test to each template whose type matches _Type.
        /// </summary>
        public void Ark_PartColGenPointToCircle(CLASS_GEN.TYPE_GEN_CALLBACK _CB, Circle _circle, uint _Type, int _param)
        {
            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if ((m_partGenerator[i].m_genType & _Type) != 0)
                {
                    m_partGenerator[i].Ark_GenColBoulToCircle(_CB, _circle, _Type, _param);
                }
            }
        }

        /// <summary>
        /// Runs the point-to-circle test over each registered group.
        /// </summary>
        public static void Ark_PartColGenPointToCircleAllGroups(CLASS_GEN.TYPE_GEN_CALLBACK _CB, Circle _circle, uint _Type, int _param)
        {
            for (int i = 0; i < m_partGroups.Count; i++)
            {
                m_partGroups[i].Ark_PartColGenPointToCircle(_CB, _circle, _Type, _param);
            }
        }

        public void Ark_PartColGenRadToCircle(CLASS_GEN.TYPE_GEN_CALLBACK _CB, Circle _circle, uint _Type, int _param)
        {
            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if ((m_partGenerator[i].m_genType & _Type) != 0)
                {
                    m_partGenerator[i].Ark_GenColBoulRadToCircle(_CB, _circle, _Type, _param);
                }
            }
        }

        public void Ark_PartColGenPointToRect(CLASS_GEN.TYPE_GEN_CALLBACK _CB, Rectangle _rect, uint _Type, int _param)
        {
            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if ((m_partGenerator[i].m_genType & _Type) != 0)
                {
                    m_partGenerator[i].Ark_GenColBoulToRect(_CB, _rect, _Type, _param);
                }
            }
        }

        /// <summary>
        /// Returns the result of the last matching template that reported a hit, or -1 when none
        /// did.
        /// </summary>
        public int Ark_PartColGenRadToRect(CLASS_GEN.TYPE_GEN_CALLBACK _CB, Rectangle _rect, uint _Type, int _param)
        {
            int i;
            int touche = -1;
            int	retour= -1;

            for (i = 0; i < m_partGeneratorNb; i++)
            {
                if ((m_partGenerator[i].m_genType & _Type) != 0)
                {
                    touche = m_partGenerator[i].Ark_GenColBoulRadToRect(_CB, _rect, _Type, _param);
                    if (touche != -1)
                    {
                        retour = touche;
                    }
                }
            }
            return retour;
        }

        /// <summary>
        /// Keeps the last non -1 result across groups, so a later group's hit replaces an earlier
        /// one.
        /// </summary>
        public static int Ark_PartColGenRadToRectAllGroups(CLASS_GEN.TYPE_GEN_CALLBACK _CB, Rectangle _rect, uint _Type, int _param)
        {
            int touche = -1;
            int retour = -1;

            for (int i = 0; i < m_partGroups.Count; i++)
            {
                touche = m_partGroups[i].Ark_PartColGenRadToRect(_CB, _rect, _Type, _param);
                if (touche != -1)
                {
                    retour = touche;
                }
            }
            return retour;
        }

        /// <summary>
        /// Runs the tile test for each matching template. The result stays -1 in every case, so
        /// callers get no hit information from it.
        /// </summary>
        public int Ark_PartColGenTileKill(uint _Type, ARKPOINTER _world)
        {
            int touche = -1;

            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if ((m_partGenerator[i].m_genType & _Type) != 0)
                {
                    m_partGenerator[i].Ark_GenColBoulTileKill(_world);
                }
            }
            return touche;
        }

        /// <summary>
        /// A template whose reference handler equals one of the three exception values takes the
        /// exception path with that value and _req. The values are checked in order _excep1,
        /// _excep2, _excep3, and the first match wins.
        /// </summary>
        public int Ark_PartColGenTileKillWithExceptions(uint _Type, ARKPOINTER _world, int _excep1, int _excep2, int _excep3, TileDrillPrerequisite _req)
        {
            int touche = -1;

            for (int i = 0; i < m_partGeneratorNb; i++)
            {
                if ((m_partGenerator[i].m_genType & _Type) != 0)
                {
                    if (m_partGenerator[i].m_genRef.m_genHandler == _excep1)
                    {
                        m_partGenerator[i].Ark_GenColBoulTileKillWithExceptions(_world, _excep1, _req);
                    }
                    else if (m_partGenerator[i].m_genRef.m_genHandler == _excep2)
                    {
                        m_partGenerator[i].Ark_GenColBoulTileKillWithExceptions(_world, _excep2, _req);
                    }
                    else if (m_partGenerator[i].m_genRef.m_genHandler == _excep3)
                    {
                        m_partGenerator[i].Ark_GenColBoulTileKillWithExceptions(_world, _excep3, _req);
                    }
                    else
                        m_partGenerator[i].Ark_GenColBoulTileKill(_world);
                }
            }
            return touche;
        }

        /// <summary>
        /// Applies the plain tile test to each registered group.
        /// </summary>
        public static void Ark_PartColGenTileKillAllGroups(uint _Type, ARKPOINTER _world)
        {
            for (int i = 0; i < m_partGroups.Count; i++)
            {
                m_partGroups[i].Ark_PartColGenTileKill(_Type, _world);
            }
        }

        /// <summary>
        /// Applies the tile test with exceptions to each registered group, with the same three
        /// values and _req for all of them.
        /// </summary>
        public static void Ark_PartColGenTileKillAllGroupsWithExceptions(uint _Type, ARKPOINTER _world, int _excep1, int _excep2, int _excep3, TileDrillPrerequisite _req)
        {
            for (int i = 0; i < m_partGroups.Count; i++)
            {
                m_partGroups[i].Ark_PartColGenTileKillWithExceptions(_Type, _world, _excep1, _excep2, _excep3, _req);
            }
        }
    }
}
