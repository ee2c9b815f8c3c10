/*
 * Wraps one sound bank (a wave bank, an optional streaming bank and a sound bank) loaded through
 * an AudioEngine shared by CLASS_SOUND_MANAGER, and also holds static state for a two-slot music
 * player that cross-fades songs. Instance methods fetch or play cues, apply 3D positioning and
 * drive categories and global variables. Each one returns early or yields an empty value when the
 * engine is null, so a bank whose engine failed to load stays silent. The music side needs
 * Ark_SndInit once before any song call, Ark_SndPlaySong to switch tracks, and Ark_SndUpdateSongs
 * on every frame to run the fades and finish a switch.
 */
using GameLibrary;
using System;  
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.LowLevel
{
    //-----------------------------------
    //----- CLASS OF SOUND BANK -----
    //-----------------------------------
    public class CLASS_SOUND : IDisposable
    {
        //#############################
        //########## DEFINES ##########
        //#############################
        private const string MUSIC_ELEVATOR = "Music_Elevator";
        private string CUE_VAR_FADE = "FadeCue";
        /// <summary>
        /// Passed as the first argument to every song fade, and also used as the z distance of song
        /// emitters in Ark_SndSpatializeSong.
        /// </summary>
        public const int VALUE_FADE_SONGS = 60;

        //##############################
        //########## VARIABLES ##########
        //##############################
        public static AudioListener m_listener;        
        /// <summary>
        /// Ark_SndInit fixes this at the origin. Songs are positioned against it instead of
        /// m_listener, so moving m_listener with the player has no effect on music.
        /// </summary>
        public static AudioListener m_musicListener;
        public static int m_nbCuePlayedPerFrame;
        /// <summary>
        /// Read by Ark_SetListenerPosition and Ark_StopAllSounds to place m_listener, so it must be
        /// set before either call.
        /// </summary>
        public static Vector2 m_playerPosition;

        private AudioEngine m_audioEngine;
        private WaveBank m_waveBank;
        private WaveBank m_streamBank;
        private SoundBank m_soundBank;
        private string m_path;
        public string Path;
        private ContentManager m_content;
        /// <summary>
        /// Both lists come from the same SOUNDS_LOAD object loaded in Initialize, or both are empty
        /// when no ContentManager is given; they stay null when the engine is null.
        /// </summary>
        private List<string> m_strings;
        private List<bool> m_soundsSpacialized;

        /// <summary>
        /// Two song slots that alternate: Ark_SndPlaySong starts the new track in one slot while
        /// fading the other out, and m_isSong1Active says which slot holds the current song.
        /// </summary>
        private static SFX m_song1;
        private static SFX m_song2;
        private static bool m_isSong1Active;
        /// <summary>
        /// True from the start of a cross-fade until Ark_SndUpdateSongs pauses the outgoing slot.
        /// While it is true, Ark_SndPlaySong only stores the requested name in m_storedSongName.
        /// </summary>
        private static bool m_isFading;
        /// <summary>
        /// The name last started in each slot. A later request for the same name in that slot
        /// resumes the paused cue instead of restarting it.
        /// </summary>
        private static string m_cueName1;
        private static string m_cueName2;
        private static string m_storedSongName;
        private static string m_songActiveName;
        /// <summary>
        /// Fallback for ending a cross-fade: set to 80 and decremented once per Ark_SndUpdateSongs
        /// call while a fade runs.
        /// </summary>
        private static int m_timerFadeSong;
        #region GETTERS_SETTERS
        /// <summary>
        /// The name last accepted by Ark_SndPlaySong. A name stored during a fade does not appear
        /// here until it is replayed.
        /// </summary>
        public static string CurrentSong
        {
            get
            {
                return m_songActiveName;
            }
        }
        #endregion
        //#################################
        //########## CONSTRUCTORS ##########
        //#################################
        public CLASS_SOUND(AudioEngine _audioEngine, string _path, string _bankName, ContentManager _content, bool _streaming, string _storage)
        {
            m_audioEngine = _audioEngine;
            m_waveBank = null;
            m_streamBank = null;
            m_soundBank = null;
            m_path = _path;
            m_content = _content;
            m_strings = null;
            m_soundsSpacialized = null;
            // Initialize reads m_audioEngine, so the engine is assigned first. With a null engine
            // Initialize returns at once, and every bank and list field stays null.
            Initialize(_path, _bankName, _content, _streaming, _storage);
        }
       
        //################################
        //########## DESTRUCTORS ##########
        //################################
        public void Dispose()
        {
            if (m_soundBank != null)
            {
                m_soundBank.Dispose();
            }

            if (m_streamBank != null)
            {
                // MonoGame DesktopGL keeps no sound in a streaming bank, so its Dispose throws.
                try { m_streamBank.Dispose(); } catch (NullReferenceException) { }
            }

            if (m_waveBank != null)
            {
                m_waveBank.Dispose();
            }

            // Releases this bank's one reference on the shared engine; the engine itself is
            // disposed only when the last bank loaded from this path is disposed.
            CLASS_SOUND_MANAGER.DisposeBank(m_path);   
        }
        #region PUBLIC_METHODS_STATIC
        /// <summary>
        /// Must run once before any static song or listener method, since those dereference
        /// m_song1, m_song2 and m_listener. Both slots start with no cue or name but with the given
        /// bank, their own emitter and a fade effect. PlaySong later fetches cues from that bank.
        /// </summary>
        public static void Ark_SndInit(Game _game, CLASS_SOUND _soundBank)
        {
            m_listener = new AudioListener();
            m_musicListener = new AudioListener();
            m_musicListener.Position = Vector3.Zero;
            m_song1 = new SFX(null, false, null, _soundBank, new AudioEmitter());
            m_song2 = new SFX(null, false, null, _soundBank, new AudioEmitter());
            m_song1.AddEffect(new CLASS_SFX_EFT_FADE(m_song1));
            m_song2.AddEffect(new CLASS_SFX_EFT_FADE(m_song2));
        }
        #endregion
        #region PRIVATE_METHODS_VIRTUAL
        private void Initialize(string _path, string _bankName, ContentManager _content, bool _streaming, string _storage)
        {
            SOUNDS_LOAD soundStructure;
            if (m_audioEngine == null)
            {
                return;
            }
            if (_storage == null)
            {
                // With _path "Audio/" and _bankName "Level1", this opens
                // Content/Audio/Level1_WaveBank.xwb. The storage branch builds the same path with
                // the storage name and ":/" in front. _path must end with a separator, because
                // nothing is inserted between it and the bank name.
                m_waveBank = new WaveBank(m_audioEngine, "Content/" + _path + _bankName + "_WaveBank.xwb");
                if (_streaming)
                {
                    // Built with offset 0 and packet size 64 through the streaming wave bank
                    // constructor. It exists only when _streaming is true, which is why Dispose
                    // checks it for null.
                    m_streamBank = new WaveBank(m_audioEngine, "Content/" + _path + _bankName + "_StreamBank.xwb", 0, 64);
                }
                m_soundBank = new SoundBank(m_audioEngine, "Content/" + _path + _bankName + "_SoundBank.xsb");
            }
            else
            {
                m_waveBank = new WaveBank(m_audioEngine, _storage + ":/Content/" + _path + _bankName + "_WaveBank.xwb");
                if (_streaming)
                {
                    m_streamBank = new WaveBank(m_audioEngine, _storage + ":/Content/" + _path + _bankName + "_StreamBank.xwb", 0, 64);
                }
                m_soundBank = new SoundBank(m_audioEngine, _storage + ":/Content/" + _path + _bankName + "_SoundBank.xsb");
            }
            m_audioEngine.Update();

            if (_content != null)
            {
                // The HY_Sounds asset sits in the same folder as the engine file. Its name list
                // feeds Ark_SndSoundExists, and its flags feed the spatialization choice in
                // Ark_SndGetSFX.
                soundStructure = _content.Load<SOUNDS_LOAD>(_path + "HY_Sounds");
                m_strings = soundStructure.m_strings;
                m_soundsSpacialized = soundStructure.m_soundsSpacialized;
            }
            else
            {
                // Without a ContentManager the lists are empty, so Ark_SndSoundExists returns -1
                // for every name.
                m_strings = new List<string>();
                m_soundsSpacialized = new List<bool>();
            }
        }       
        #endregion

        #region PUBLIC_METHODS_VIRTUAL
        /// <summary>
        /// The emitter goes on the z = 0 plane, while Ark_SetListenerPosition puts m_listener at z
        /// = 100, so the distance is never below 100. Example: an object at (30, 40) with the
        /// player at (0, 0) is sqrt(900 + 1600 + 10000), about 111.8, away. The SFX must carry a
        /// non-null emitter and cue.
        /// </summary>
        public void Ark_SndSpatialize(SFX _sfx, Vector2 _objectPos)
        {
            if (m_audioEngine == null)
            {
                return;
            }
                _sfx.SetEmitterPos(_objectPos);
                _sfx.Cue.Apply3D(m_listener, _sfx.Emitter);
        }
        
        /// <summary>
        /// Reapplies 3D settings from the emitter's current position, for a cue whose emitter has
        /// already been placed.
        /// </summary>
        public void Ark_SndSpatialize(SFX _sfx)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            _sfx.Cue.Apply3D(m_listener, _sfx.Emitter);
        }
        /// <summary>
        /// Every song sits at (0, 0, 60) against m_musicListener at the origin, so songs are always
        /// heard from the same fixed distance, whatever the player does.
        /// </summary>
        public void Ark_SndSpatializeSong(SFX _sfx)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            _sfx.SetEmitterPos(new Vector3(Vector2.Zero,VALUE_FADE_SONGS));
            _sfx.Cue.Apply3D(m_musicListener, _sfx.Emitter);
        }  

        /// <summary>
        /// Returns the name's index in the loaded sound list, or -1 when the name is absent or the
        /// engine is null.
        /// </summary>
        public int Ark_SndSoundExists(string _name)
        {
            if (m_audioEngine == null)
            {
                return -1;
            }
            return m_strings.IndexOf(_name);
        }

        public Cue Ark_SndGetSound(string _name)
        {
            if (m_audioEngine == null)
            {
                return null;
            }
            return m_soundBank.GetCue(_name);
        }

        /// <summary>
        /// _idxLstSound picks the flag from m_soundsSpacialized, so it must be a valid index into
        /// that list; -1 throws. With no engine, the result is a default SFX whose null bank makes
        /// its play, pause, resume and stop calls return early.
        /// </summary>
        public SFX Ark_SndGetSFX(string _name, int _idxLstSound, AudioEmitter _emitter)
        {
            if (m_audioEngine == null)
            {
                return new SFX();
            }

            return new SFX(m_soundBank.GetCue(_name), m_soundsSpacialized[_idxLstSound], _name, this, _emitter);
        }

        /// <summary>
        /// Never spatialized and carrying no emitter, so the result must get an emitter before it
        /// is passed to Ark_SndSpatialize.
        /// </summary>
        public SFX Ark_SndGetSFX(string _name)
        {
            if (m_audioEngine == null)
            {
                return new SFX();
            }
            
            return new SFX(m_soundBank.GetCue(_name), false, _name, this, null);
        }

        /// <summary>
        /// Fire and forget: the bank plays a cue by name and no handle is kept, so the sound cannot
        /// be stopped or positioned afterwards.
        /// </summary>
        public void Ark_SndPlaySound(string _name)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            m_soundBank.PlayCue(_name);
        }

        /// <summary>
        /// Acts only on the slot holding the current song, and only while it is playing.
        /// _volumeFade is multiplied by 10 before it is passed on, so 3 becomes 30. Unlike a
        /// cross-fade, this neither sets m_isFading nor pauses the slot afterwards.
        /// </summary>
        public static void Ark_SndFadeOutSong(int _volumeFade)
        {
            if (m_isSong1Active == false)
            {
                if (m_song2.Cue != null && m_song2.Cue.IsPlaying != false)
                {
                    ((CLASS_SFX_EFT_FADE)m_song2.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeOut(VALUE_FADE_SONGS, 0.0f,_volumeFade*10);
                    m_song2.StartEffect(SFX_EFT_TYPE.FADE);
                }
            }
            else
            {
                if (m_song1.Cue != null && m_song1.Cue.IsPlaying != false)
                {
                    ((CLASS_SFX_EFT_FADE)m_song1.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeOut(VALUE_FADE_SONGS, 0.0f,_volumeFade*10);
                    m_song1.StartEffect(SFX_EFT_TYPE.FADE);
                }
            }
        }

        /// <summary>
        /// Counterpart of Ark_SndFadeOutSong for the current slot, with no third argument to the
        /// fade.
        /// </summary>
        public static void Ark_SndFadeInSong()
        {
            if (m_isSong1Active == false)
            {
                if (m_song2.Cue != null && m_song2.Cue.IsPlaying != false)
                {
                    ((CLASS_SFX_EFT_FADE)m_song2.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeIn(VALUE_FADE_SONGS, 0.0f);
                    m_song2.StartEffect(SFX_EFT_TYPE.FADE);
                }
            }
            else
            {
                if (m_song1.Cue != null && m_song1.Cue.IsPlaying != false)
                {
                    ((CLASS_SFX_EFT_FADE)m_song1.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeIn(VALUE_FADE_SONGS, 0.0f);
                    m_song1.StartEffect(SFX_EFT_TYPE.FADE);
                }
            }
        }

        /// <summary>
        /// Switches music by cross-fading between the two slots, and a name equal to the current
        /// song does nothing. Otherwise the other slot becomes active. The outgoing slot, if
        /// playing, starts fading out and sets m_isFading with the 80-frame fallback. The incoming
        /// slot either resumes its paused cue or is stopped and restarted with the new song, then
        /// fades in. During a running fade the request is only stored, and Ark_SndUpdateSongs
        /// replays it once the fade ends.
        /// </summary>
        public static void Ark_SndPlaySong(string _name)
        {
            if (m_isFading == false)
            {
                if (m_songActiveName != _name)
                {
                    m_songActiveName = _name;
                    if (m_isSong1Active == false)
                    {
                        CLASS_SFX_EFT_FADE fade;
                        m_isSong1Active = true;
                        if (m_song2.Cue != null && m_song2.Cue.IsPlaying != false)
                        {
                            ((CLASS_SFX_EFT_FADE)m_song2.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeOut(VALUE_FADE_SONGS, 0.0f);
                            m_song2.StartEffect(SFX_EFT_TYPE.FADE);
                            m_isFading = true;
                            m_timerFadeSong = 80;
                        }
                        // Lets a track continue where it paused. After A plays in slot 1 and then
                        // B in slot 2, asking for A again resumes slot 1 instead of restarting it.
                        if (m_song1.Cue != null && m_song1.Cue.IsPaused != false && m_cueName1 == _name)
                        {
                            m_song1.ResumeCue();
                            ((CLASS_SFX_EFT_FADE)m_song1.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeIn(VALUE_FADE_SONGS, 0.0f);
                            m_song1.StartEffect(SFX_EFT_TYPE.FADE);
                        }
                        else
                        {
                            m_cueName1 = _name;
                            m_song1.StopCue(AudioStopOptions.Immediate);
                            m_song1.PlaySong(_name);
                            fade = (CLASS_SFX_EFT_FADE)m_song1.GetEffect(SFX_EFT_TYPE.FADE);
                            // AddEffect gave the fade effect a copy of this struct. It is
                            // refreshed here so the effect sees the cue PlaySong just fetched;
                            // otherwise it would still hold the copy taken before that cue
                            // existed.
                            fade.Sound = m_song1;
                            fade.SetFadeIn(VALUE_FADE_SONGS, 0.0f);
                            m_song1.StartEffect(SFX_EFT_TYPE.FADE);
                        }
                    }
                    else
                    {
                        CLASS_SFX_EFT_FADE fade;
                        m_isSong1Active = false;
                        if (m_song1.Cue != null && m_song1.Cue.IsPlaying != false)
                        {
                            ((CLASS_SFX_EFT_FADE)m_song1.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeOut(VALUE_FADE_SONGS, 0.0f);
                            m_song1.StartEffect(SFX_EFT_TYPE.FADE);
                            m_isFading = true;
                            m_timerFadeSong = 80;
                        }
                        if (m_song2.Cue != null && m_song2.Cue.IsPaused != false && m_cueName2 == _name)
                        {
                            m_song2.ResumeCue();
                            ((CLASS_SFX_EFT_FADE)m_song2.GetEffect(SFX_EFT_TYPE.FADE)).SetFadeIn(VALUE_FADE_SONGS, 0.0f);
                            m_song2.StartEffect(SFX_EFT_TYPE.FADE);
                        }
                        else
                        {
                            m_cueName2 = _name;
                            m_song2.StopCue(AudioStopOptions.Immediate);
                            m_song2.PlaySong(_name);
                            fade = (CLASS_SFX_EFT_FADE)m_song2.GetEffect(SFX_EFT_TYPE.FADE);
                            fade.Sound = m_song2;
                            fade.SetFadeIn(VALUE_FADE_SONGS, 0.0f);
                            m_song2.StartEffect(SFX_EFT_TYPE.FADE);
                        }
                    }
                }
            }
            else
            {
                // A request that arrives mid-fade replaces any earlier stored one, so only the
                // latest survives; Music_Elevator requests are never stored.
                if (_name != MUSIC_ELEVATOR)
                {
                    m_storedSongName = _name;
                }
            }
        }

        /// <summary>
        /// Must be called every frame. It advances effects on each playing slot, then ends a
        /// cross-fade by pausing the outgoing slot once its fade effect is off or the timer drops
        /// below zero; starting from 80, the fallback fires on the 82nd call at the latest. Pausing
        /// rather than stopping keeps the cue for a later resume. When no fade runs, a stored
        /// request is replayed, which can start the next cross-fade.
        /// </summary>
        public static void Ark_SndUpdateSongs(GameTime _gameTime)
        {
            if (m_song1.Cue != null && m_song1.Cue.IsPlaying != false)
            {
                m_song1.UpdateSfx(_gameTime);
            }
            if (m_song2.Cue != null && m_song2.Cue.IsPlaying != false)
            {
                m_song2.UpdateSfx(_gameTime);
            }
            if (m_isFading != false)
            {
                // The inactive slot is the one fading out: slot 1 when slot 2 is active, and slot
                // 2 otherwise.
                if (m_isSong1Active == false)
                {
                    if (((CLASS_SFX_EFT_FADE)m_song1.GetEffect(SFX_EFT_TYPE.FADE)).EffectOn == false || m_timerFadeSong  < 0)
                    {
                        m_song1.PauseCue();
                        m_isFading = false;
                    }
                }
                else
                {
                    if (((CLASS_SFX_EFT_FADE)m_song2.GetEffect(SFX_EFT_TYPE.FADE)).EffectOn == false || m_timerFadeSong  < 0)
                    {
                        m_song2.PauseCue();
                        m_isFading = false;
                    }
                }
                m_timerFadeSong--;
            }
            else
            {
                if (m_storedSongName != null)
                {
                    // m_isFading is false here, so Ark_SndPlaySong acts on the stored name at once
                    // instead of storing it again; it is then cleared.
                    Ark_SndPlaySong(m_storedSongName);
                    m_storedSongName = null;
                }
            }
        }
        public void Ark_SndPlaySound(Cue _sound)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            _sound.Play();
        }

        public void Ark_SndSetVariableSound(Cue _sound, string _name, float _value)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            _sound.SetVariable(_name, _value);
        }

        /// <summary>
        /// Categories are looked up by name on the shared engine, so a change here affects every
        /// bank loaded from the same engine path.
        /// </summary>
        public void Ark_SndSetVolumeCategory(string _name, float _volume)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            m_audioEngine.GetCategory(_name).SetVolume(_volume);
        }
        
        public void Ark_SndPauseCategory(string _name)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            m_audioEngine.GetCategory(_name).Pause();
        }

        public void Ark_SndResumeCategory(string _name)
        {
            if (m_audioEngine == null)
            {
                return;
            }
           m_audioEngine.GetCategory(_name).Resume();
        }

        public void Ark_SndStopCategory(string _name)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            m_audioEngine.GetCategory(_name).Stop(AudioStopOptions.Immediate);
        }

        /// <summary>
        /// Also engine-wide, so the value applies to every bank sharing this engine.
        /// </summary>
        public void Ark_SndSetGlobalVariable(string _name, float _value)
        {
            if (m_audioEngine == null)
            {
                return;
            }
            m_audioEngine.SetGlobalVariable(_name, _value);
        }

        /// <summary>
        /// Places m_listener at the player position lifted to z = 100, the height from which
        /// emitters on the z = 0 plane are measured.
        /// </summary>
        public static void Ark_SetListenerPosition()
        {
            m_listener.Position = new Vector3(m_playerPosition,100f);    
        }

        /// <summary>
        /// Stops no cue itself. It lifts m_listener to z = 10000, so every spatialized cue ends up
        /// about that far away; songs use m_musicListener and are unaffected.
        /// Ark_SetListenerPosition brings the listener back.
        /// </summary>
        public static void Ark_StopAllSounds()
        {
            m_listener.Position = new Vector3(m_playerPosition,10000f);    
        }
        #endregion
    }
}
