/*
 * A value type bundling a cue with the bank it comes from, its name, an optional emitter and a
 * table of effects keyed by effect type. Play methods fetch a fresh cue from the bank whenever
 * none is held or the held one is not prepared. They then either hand the struct to
 * CLASS_SOUND_PLAYER_MANAGER or, for songs, play it directly against the music listener. Because
 * it is a struct, copies share the cue, emitter and effects dictionary objects but not later
 * reassignments of those fields. Effects advance through UpdateSfx, which turns elapsed time into
 * a frame count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace GameLibrary.LowLevel
{
    //--------------------------------------------
    //----- STRUCTURE FOR SOUND MANAGEMENT -----
    //--------------------------------------------
    public struct SFX:IDisposable
    {
        #region DEFINES
        
        const string CUE_VAR_FADE = "FadeCue"; 
        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// A null bank marks an empty SFX: the play, pause, resume and stop methods all return
        /// early on it.
        /// </summary>
        private CLASS_SOUND m_sndBank;
        private string m_name;
        private Cue m_cue;
        private bool m_cueSpacialized;
        private AudioEmitter m_emitter;
        private bool m_forcePlay;
        /// <summary>
        /// Null until AddEffect runs; it holds at most one effect per type.
        /// </summary>
        private Dictionary<int, CLASS_SOUND_EFFECT> m_sfxEffectsList;      
        
        #endregion

        #region GETTERS_SETTERS

        public CLASS_SOUND SoundBank
        {
            get
            {
                return m_sndBank;
            }
            set
            {
                m_sndBank = value;
            }
        }
        
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }
        
        public Cue Cue
        {
            get
            {
                return m_cue;
            }
            set
            {
                m_cue = value;
            }
        }
        
        public bool Spacialized
        {
            get
            {
                return m_cueSpacialized;
            }
        }
        
        public AudioEmitter Emitter
        {
            get
            {
                return m_emitter;
            }
            set
            {
                m_emitter = value;
            }
        }

        public bool ForcePlay
        {
            get
            {
                return m_forcePlay;
            }
        }

        public Dictionary<int, CLASS_SOUND_EFFECT> SFXDictionary
        {
            get
            {
                return m_sfxEffectsList;
            }
            set
            {
                m_sfxEffectsList = value;
            }
        }

        #endregion
        #region CONSTRUCTORS
        
        public SFX(Cue _cue, bool _isSpacialized, string _name, CLASS_SOUND _sndBank, AudioEmitter _emitter)
        {
            m_cue = _cue;
            m_cueSpacialized = _isSpacialized;
            m_name = _name;
            m_sndBank = _sndBank;
            m_sfxEffectsList = null;
            m_emitter = _emitter;
            m_forcePlay = false;
        }
        #endregion
        #region PUBLIC_METHODES_VIRTUAL
        
        /// <summary>
        /// Drops every reference without disposing the cue or the effects, unlike Dispose, which
        /// disposes both.
        /// </summary>
        public void Clear()
        {
            CLASS_SOUND_PLAYER_MANAGER.clearSFX(this);
            m_sndBank = null;
            m_name = null;
            m_cue = null;
            m_emitter = null;
            m_sfxEffectsList = null;
        }
        
        public void Dispose()
        {
            CLASS_SOUND_PLAYER_MANAGER.clearSFX(this);
            m_sndBank = null;
            m_name = null;
            
            if (m_cue != null)
            {
                m_cue.Dispose();
                m_cue = null;
            }
            m_emitter = null;
            if (m_sfxEffectsList != null)
            {
                foreach (KeyValuePair<int, CLASS_SOUND_EFFECT> effect in m_sfxEffectsList)
                {
                    effect.Value.Dispose();
                }
                m_sfxEffectsList.Clear();
                m_sfxEffectsList = null;
            }
        }

        #endregion
        #region PUBLIC_METHODS

        public void SetEmitter(AudioEmitter _emitter)
        {
            m_emitter = _emitter;
        }

        public void SetForcePlay(bool _forcePlay)
        {
            m_forcePlay = _forcePlay;
        }

        /// <summary>
        /// Requires an emitter. The 2D position goes on the z = 0 plane from which m_listener
        /// distances are measured.
        /// </summary>
        public void SetEmitterPos(Vector2 _pos)
        {
            m_emitter.Position = new Vector3(_pos, 0.0f);
        }

        public void SetEmitterPos(Vector3 _pos)
        {
            m_emitter.Position = _pos;
        }

        public void SetSoundBank(CLASS_SOUND _sndBank)
        {
            m_sndBank = _sndBank;
        }

        public void SetSpat(SFX _sfx)
        {
            // Copies only the flag and, when spatialized, the emitter; the cue, name and bank are
            // kept.
            m_cueSpacialized = _sfx.Spacialized;
            if (m_cueSpacialized == true)
            {
                m_emitter = _sfx.Emitter;
            }
        }
        #endregion
        #region PUBLIC_METHODS_NON-VIRTUAL

        public void PlayCue()
        {
            PlayCue(m_name);
        }
        
        /// <summary>
        /// The name is recorded even when there is no bank, so a later call through the no-argument
        /// overload replays it once a bank is set.
        /// </summary>
        public void PlayCue(string _name)
        {
            m_name = _name;

            if (m_sndBank == null)
            {
                return;
            }
            // A fresh cue is fetched when none is held or the held one is no longer in the
            // prepared state.
            if (m_cue == null)
            {
                m_cue = m_sndBank.Ark_SndGetSound(_name);
            }
            else if (m_cue.IsPrepared == false)
            {
                m_cue = m_sndBank.Ark_SndGetSound(_name);            
            }
            CLASS_SOUND_PLAYER_MANAGER.play(this);
        }
        
        /// <summary>
        /// Unlike PlayCue, this skips the player manager: the cue is positioned against the music
        /// listener and started directly through the bank.
        /// </summary>
        public void PlaySong(string _name)
        {
            m_name = _name;

            if (m_sndBank == null)
            {
                return;
            }
            if (m_cue == null)
            {
                m_cue = m_sndBank.Ark_SndGetSound(_name);
            }
            else if (m_cue.IsPrepared == false)
            {
                m_cue = m_sndBank.Ark_SndGetSound(_name);
            }
            m_sndBank.Ark_SndSpatializeSong(this);
            m_sndBank.Ark_SndPlaySound(m_cue);
        }
        
        public void PlayCue(string _name, Vector2 _pos)
        {
            // A different name always fetches a new cue, even when the current one is prepared;
            // the same name reuses the cue under the checks below.
            if (_name != m_name && m_sndBank != null)
            {
                m_cue = m_sndBank.Ark_SndGetSound(_name);
            }
            m_name = _name;

            if (m_sndBank == null)
            {
                return;
            }
            if (m_cue == null)
            {
                m_cue = m_sndBank.Ark_SndGetSound(_name);
            }
            else if (m_cue.IsPrepared == false)
            {
                m_cue = m_sndBank.Ark_SndGetSound(_name);
            }
            // Positioning needs a non-null emitter; a non-spatialized SFX ignores _pos.
            if (m_cueSpacialized == true)
            {                      
                m_sndBank.Ark_SndSpatialize(this, _pos);
            }
            CLASS_SOUND_PLAYER_MANAGER.play(this);
        }

        public void PauseCue()
        {
            if (m_sndBank == null)
            {
                return;
            }
            // Only the bank is checked, so a cue must already be held.
            m_cue.Pause();
        }

        public void ResumeCue()
        {
            if (m_sndBank == null)
            {
                return;
            }
            m_cue.Resume();
        }
        
        public void StopCue(AudioStopOptions _option)
        {
            if (m_sndBank == null)
            {
                return;
            }

            // Only a playing cue is stopped; a missing or idle cue is left alone.
            if (m_cue != null && m_cue.IsPlaying == true)
            {
                m_cue.Stop(_option);
            }
        }

        public void AddEffect(CLASS_SOUND_EFFECT _effect)
        {
            if (m_sfxEffectsList == null)
            {
                m_sfxEffectsList = new Dictionary<int, CLASS_SOUND_EFFECT>();
            }
            // The effect receives a copy of the struct as it is now. Dictionary.Add throws if an
            // effect of the same type was added before.
            _effect.Sound = this;
            m_sfxEffectsList.Add((int)_effect.Type, _effect);
        }

        public CLASS_SOUND_EFFECT GetEffect(SFX_EFT_TYPE _effect)
        {
            // Throws if no effect of this type was added; callers cast the result to the concrete
            // effect class.
            return m_sfxEffectsList[(int)_effect];
        }

        public void StartEffect(SFX_EFT_TYPE _effect)
        {
            m_sfxEffectsList[(int)_effect].Start();
        }

        public void StopEffect(SFX_EFT_TYPE _effect)
        {
            m_sfxEffectsList[(int)_effect].Stop();
        }

        public void ProcessEffect(float _nbFrames)
        {
            if (m_sfxEffectsList != null)
            {
                foreach (KeyValuePair<int, CLASS_SOUND_EFFECT> effect in m_sfxEffectsList)
                {
                    effect.Value.Process(_nbFrames);
                }
            }
        }

        public void UpdateSfx(GameTime _gameTime)
        {
            // Elapsed milliseconds become frames at 60 per second, rounded half to even. Example:
            // 16.7 ms gives 1, 33.3 ms gives 2, 25 ms (exactly 1.5) gives 2, and 5 ms gives 0, so
            // very short frames pass 0 to the effects.
            float elapsedFrames = (float)System.Math.Round((_gameTime.ElapsedGameTime.TotalMilliseconds * 60) / 1000);
            ProcessEffect(elapsedFrames);
        }
        #endregion
    }
}
