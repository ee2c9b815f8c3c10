/*
 * Keeps one AudioEngine per engine path, shared by every CLASS_SOUND bank loaded from that path.
 * Engines are reference-counted, so one is disposed when its last bank is disposed. A single
 * instance is created by Initialize and reached through static methods, so Initialize must run
 * before LoadBank or DisposeBank. LoadBank either reuses a registered engine or creates one from
 * the path's HY_Sounds.xgs file, and Update steps every live engine.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.LowLevel
{
    //------------------------------------
    //----- CLASS OF SOUND MANAGER -----
    //------------------------------------


    public class CLASS_SOUND_MANAGER : GameComponent, IDisposable
    {
        //##############################
        //########## VARIABLES ##########
        //##############################

        private static CLASS_SOUND_MANAGER m_soundManager;
        /// <summary>
        /// The three collections track the same engines: by path, as a list for Update, and with
        /// the number of banks using each path.
        /// </summary>
        private Dictionary<string, AudioEngine> m_audioEngines;
        private List<AudioEngine> m_audioEnginesUpdate;
        private Dictionary<string, int> m_audioEnginesCounter;
        #region GETTERS_SETTERS
        public static CLASS_SOUND_MANAGER SoundManager
        {
            get
            {
                return m_soundManager;
            }
        }
        #endregion
        //#################################
        //########## CONSTRUCTORS ##########
        //#################################
        private CLASS_SOUND_MANAGER(Game game)
            : base(game)
        {
            m_audioEngines = new Dictionary<string, AudioEngine>();
            m_audioEnginesUpdate = new List<AudioEngine>();
            m_audioEnginesCounter = new Dictionary<string, int>();
        }

        #region PUBLIC_METHODES_STATIC

        public static void Initialize(Game _game)
        {
            m_soundManager = new CLASS_SOUND_MANAGER(_game);
        }
        
        public static CLASS_SOUND LoadBank(string _audioEnginePath, string _bankName, ContentManager _content, bool _streaming)
        {
            return LoadBank(_audioEnginePath, _bankName, _content, _streaming, null);
        }

        public static CLASS_SOUND LoadBank(string _audioEnginePath, string _bankName, ContentManager _content, bool _streaming, string _storage)
        {
            AudioEngine audioEngine;
            // Example: two banks loaded from "Audio/" leave the counter at 2. Disposing one drops
            // it to 1 and the engine stays; disposing the second removes and disposes the engine.
            if (m_soundManager.m_audioEngines.ContainsKey(_audioEnginePath) == true)
            {
                audioEngine = m_soundManager.m_audioEngines[_audioEnginePath];
                m_soundManager.m_audioEnginesCounter[_audioEnginePath]++;
            }
            else
            {
                // If creating the engine throws, such as when its file is missing, nothing is
                // registered and the bank gets a null engine and stays silent. A later LoadBank
                // for the same path tries again.
                try
                {
                    if (_storage != null)
                    {
                        audioEngine = new AudioEngine(_storage + ":/Content/" + _audioEnginePath + "HY_Sounds.xgs");
                    }
                    else
                    {
                        audioEngine = new AudioEngine("Content/" + _audioEnginePath + "HY_Sounds.xgs");
                    }

                    m_soundManager.m_audioEngines.Add(_audioEnginePath, audioEngine);
                    m_soundManager.m_audioEnginesUpdate.Add(audioEngine);
                    m_soundManager.m_audioEnginesCounter.Add(_audioEnginePath, 1);
                }
                catch (Exception)
                {
                    audioEngine = null;
                }
            }
            // A new bank object is returned on every call, even for a bank name that is already
            // loaded.
            return new CLASS_SOUND(audioEngine, _audioEnginePath, _bankName, _content, _streaming, _storage);

        }

        public static void DisposeBank(string _audioEnginePath)
        {
            // With no engine registered for this path (its engine file was missing), nothing happens.
            if (m_soundManager.m_audioEnginesCounter.ContainsKey(_audioEnginePath))
            {
                m_soundManager.m_audioEnginesCounter[_audioEnginePath]--;
                // All three registrations are removed before Dispose, so Update never steps a
                // disposed engine.
                if (m_soundManager.m_audioEnginesCounter[_audioEnginePath] <= 0)
                {
                    AudioEngine audioEngine = m_soundManager.m_audioEngines[_audioEnginePath];
                    m_soundManager.m_audioEngines.Remove(_audioEnginePath);
                    m_soundManager.m_audioEnginesUpdate.Remove(audioEngine);
                    m_soundManager.m_audioEnginesCounter.Remove(_audioEnginePath);
                    audioEngine.Dispose();
                }
            }
        }
        #endregion

        //########################################
        //########## UPDATE AND RENDERING ##########
        //########################################
        #region PUBLIC_METHODES_VIRTUAL

        public override void Update(GameTime gameTime)
        {
            // Steps engines in the order they were added to the list, skipping null entries.
            for (int i = 0; i < m_audioEnginesUpdate.Count; i++)
            {
                if (m_audioEnginesUpdate[i] != null)
                {
                    m_audioEnginesUpdate[i].Update();
                }
            }
        }
        #endregion
    }
}
