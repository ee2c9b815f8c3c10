using System;

namespace GameLibrary.Effects
{
	/// <summary>
	/// ON fades to EndSettings and keeps the look; OFF fades back to StartSettings; BOUNCE goes to
	/// EndSettings and back in the same time. OFF and BOUNCE end on GAUSSIAN.
	/// </summary>
	public enum TransitionType
	{
		BOUNCE,
		ON,
		OFF,
	}

	/// <summary>
	/// One timed transition of the bloom settings. A struct: PostProcessing sets the fields of the
	/// copy it holds.
	/// </summary>
	public struct PostProcessTransition
	{
		// Frames (Update calls) of the transition; PostProcessing counts up from 0 in its copy.
		public int TransitionTimer;
		public TransitionType TypeTransition;
		public BloomSettings StartSettings;
		public BloomSettings EndSettings;
		// The look drawn during the transition.
		public POST_PROCESS Blur;
		// Returned by PostProcessing.GetIdxTransition.
		public int Idx;

		public PostProcessTransition(int _timer, TransitionType _type, BloomSettings _start, BloomSettings _end, POST_PROCESS _blur, int _idx)
		{
			TransitionTimer = _timer;
			TypeTransition = _type;
			StartSettings = _start;
			EndSettings = _end;
			Blur = _blur;
			Idx = _idx;
		}
	}
}
