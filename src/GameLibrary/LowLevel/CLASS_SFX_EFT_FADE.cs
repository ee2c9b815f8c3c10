namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Twin of CLASS_EFT_FADE acting on volume: moves the cue variable "FadeCue" (0 silent .. 100
	/// full) linearly, after an optional delay in frames, and switches itself off at the target.
	/// The sound bank's engine maps that variable to the cue's volume.
	/// </summary>
	public class CLASS_SFX_EFT_FADE : CLASS_SOUND_EFFECT
	{
		const string CUE_VAR_FADE = "FadeCue";
		const float VOLUME_MAX = 100f;

		private float m_fadeInc;
		private float m_volumeCur;
		private float m_volumeMax;
		private float m_volumeMin;
		private float m_timerStart;

		public CLASS_SFX_EFT_FADE(SFX _sound) : base(_sound)
		{
			m_type = SFX_EFT_TYPE.FADE;
			m_fadeInc = 0;
			m_volumeCur = 0;
			m_volumeMax = 0;
			m_volumeMin = 0;
			m_timerStart = 0;
		}

		/// <summary>
		/// The fade starts from the cue's current volume (0 without a cue) up to full volume.
		/// </summary>
		public void SetFadeIn(int _duree, float _startTimer)
		{
			if (_duree > 0)
			{
				m_fadeInc = VOLUME_MAX / _duree;
			}
			else
			{
				m_fadeInc = VOLUME_MAX;
			}
			m_volumeMax = VOLUME_MAX;
			m_volumeCur = GetVolume();
			m_timerStart = _startTimer;
		}

		/// <summary>
		/// Fades down to silence.
		/// </summary>
		public void SetFadeOut(int _duree, float _startTimer)
		{
			SetFadeOut(_duree, _startTimer, 0);
		}

		/// <summary>
		/// Fades down to _volume (0..100) and stops there; the rate is (100 - _volume) / _duree.
		/// </summary>
		public void SetFadeOut(int _duree, float _startTimer, int _volume)
		{
			if (_duree > 0)
			{
				m_fadeInc = -(VOLUME_MAX - _volume) / _duree;
			}
			else
			{
				m_fadeInc = -(VOLUME_MAX - _volume);
			}
			m_volumeMin = _volume;
			m_volumeCur = GetVolume();
			m_timerStart = _startTimer;
		}

		public override void Process(float _nbFrames)
		{
			if (m_effectOn == true)
			{
				if (m_timerStart <= 0)
				{
					m_volumeCur += m_fadeInc * _nbFrames;
					if (m_fadeInc > 0 && m_volumeCur >= m_volumeMax)
					{
						m_volumeCur = m_volumeMax;
						m_fadeInc = 0;
						m_effectOn = false;
					}
					else if (m_fadeInc < 0 && m_volumeCur <= m_volumeMin)
					{
						m_volumeCur = m_volumeMin;
						m_fadeInc = 0;
						m_effectOn = false;
					}
				}
				else
				{
					m_timerStart -= _nbFrames;
				}

				if (m_sound.Cue != null && m_sound.SoundBank != null)
				{
					m_sound.SoundBank.Ark_SndSetVariableSound(m_sound.Cue, CUE_VAR_FADE, m_volumeCur);
				}
			}
		}

		private float GetVolume()
		{
			if (m_sound.Cue == null)
			{
				return 0;
			}
			return m_sound.Cue.GetVariable(CUE_VAR_FADE);
		}
	}
}
