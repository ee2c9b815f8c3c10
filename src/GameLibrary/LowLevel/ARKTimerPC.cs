using System;
using Microsoft.Xna.Framework;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Frame timer read by CLASS_GAMEPAD.UpdateControlsPC. Whoever drives the input calls
	/// Ark_TimerUpdate once per frame, before UpdateControlsPC.
	/// </summary>
	public static class ARKTimerPC
	{
		/// <summary>
		/// Frames of 1/60 s elapsed since the last frame (the double-click window is 15 of them).
		/// </summary>
		public static long m_deltaTime = 1;
		/// <summary>
		/// Ticks (100 ns) elapsed since the last frame.
		/// </summary>
		public static long m_lastTicks = 0;

		public static void Ark_TimerUpdate(GameTime gameTime)
		{
			m_lastTicks = gameTime.ElapsedGameTime.Ticks;
			m_deltaTime = (m_lastTicks * 60 + TimeSpan.TicksPerSecond / 2) / TimeSpan.TicksPerSecond;
		}
	}
}
