using System;

namespace GameLibrary.Effects
{
	/// <summary>
	/// The look that PostProcessing.Draw gives to the frame.
	/// </summary>
	public enum POST_PROCESS
	{
		GAUSSIAN,
		RADIAL,
		RIPPLE,
		SOBEL,
		VAGUE,
		DEATH,
		COLOR,
		REDFILTER,
		EXPLOSION,
		MOTION,
		GRID,
	}

	/// <summary>
	/// Stages of the bloom chain, in order. A pass runs its shader only when ShowBuffer is at or
	/// after its stage; earlier ones draw a plain copy.
	/// </summary>
	public enum IntermediateBuffer
	{
		PreBloom,
		BlurredHorizontally,
		BlurredBothWays,
		FinalResult,
	}
}
