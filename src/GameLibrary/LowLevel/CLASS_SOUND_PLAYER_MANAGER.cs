namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Plays the cues of SFX (songs go straight to their bank, see SFX.PlaySong).
	/// </summary>
	public static class CLASS_SOUND_PLAYER_MANAGER
	{
		/// <summary>
		/// Plays the SFX's cue through its bank; an SFX without cue or bank plays nothing.
		/// </summary>
		public static void play(SFX _sfx)
		{
			if (_sfx.Cue == null || _sfx.SoundBank == null)
			{
				return;
			}
			_sfx.SoundBank.Ark_SndPlaySound(_sfx.Cue);
		}

		/// <summary>
		/// Called when an SFX is cleared or disposed. Nothing is kept here, so nothing is released;
		/// an empty SFX is accepted.
		/// </summary>
		public static void clearSFX(SFX _sfx)
		{
		}
	}
}
