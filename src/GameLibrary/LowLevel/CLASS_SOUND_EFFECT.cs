using System;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Types of the per-SFX effects; the value is the key of SFX's effect dictionary.
	/// </summary>
	public enum SFX_EFT_TYPE
	{
		FADE = 0,
	}

	/// <summary>
	/// Base for per-SFX effects, the sound twin of CLASS_EFFECT. The effect holds a copy of the SFX
	/// struct, so the cue it acts on is the one the copy held when it was given (see Sound).
	/// </summary>
	public abstract class CLASS_SOUND_EFFECT : IDisposable
	{
		protected SFX_EFT_TYPE m_type;
		protected SFX m_sound;
		protected bool m_effectOn;

		public SFX_EFT_TYPE Type { get { return m_type; } }
		public SFX Sound
		{
			get { return m_sound; }
			set { m_sound = value; }
		}
		public bool EffectOn { get { return m_effectOn; } }

		public CLASS_SOUND_EFFECT(SFX _sound)
		{
			m_sound = _sound;
			m_effectOn = false;
		}

		/// <summary>
		/// Drops the copy of the SFX; its cue is disposed by the SFX itself.
		/// </summary>
		public virtual void Dispose()
		{
			m_sound = new SFX();
		}

		public virtual void Start()
		{
			m_effectOn = true;
		}

		public virtual void Stop()
		{
			m_effectOn = false;
		}

		public abstract void Process(float _nbFrames);
	}
}
