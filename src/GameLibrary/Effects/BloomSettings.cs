using System;

namespace GameLibrary.Effects
{
	/// <summary>
	/// Index of the presets in BloomSettings.PresetSettings.
	/// </summary>
	public enum SETTINGS
	{
		MINI,
		LUCIFER,
		MORT,
		MORT2,
		MORT3,
	}

	/// <summary>
	/// Bloom values, stepped in place by PostProcessing during a transition.
	/// </summary>
	public class BloomSettings
	{
		// Luminance above which a pixel feeds the bloom (0 to 1).
		public float BloomThreshold;
		// Spread of the gaussian blur; must stay above zero.
		public float BlurAmount;
		// Weights and saturations of the bloom and of the base image in the combine.
		public float BloomIntensity;
		public float BaseIntensity;
		public float BloomSaturation;
		public float BaseSaturation;

		public BloomSettings()
		{
		}

		/// <summary>
		/// In SETTINGS order. [0] (MINI) is the resting look that Reinit goes back to.
		/// </summary>
		public static BloomSettings[] PresetSettings =
		{
			// MINI : light glow
			new BloomSettings { BloomThreshold = 0.25f, BlurAmount = 4f, BloomIntensity = 1.25f, BaseIntensity = 1f, BloomSaturation = 1f, BaseSaturation = 1f },
			// LUCIFER : strong bright flash
			new BloomSettings { BloomThreshold = 0f, BlurAmount = 6f, BloomIntensity = 3f, BaseIntensity = 1f, BloomSaturation = 2f, BaseSaturation = 1f },
			// MORT : grey and blurred
			new BloomSettings { BloomThreshold = 0.75f, BlurAmount = 8f, BloomIntensity = 2f, BaseIntensity = 1f, BloomSaturation = 0f, BaseSaturation = 0f },
			// MORT2 : washed out (with the red filter)
			new BloomSettings { BloomThreshold = 0.5f, BlurAmount = 4f, BloomIntensity = 1.5f, BaseIntensity = 1f, BloomSaturation = 0.5f, BaseSaturation = 0.5f },
			// MORT3 : dark and half grey
			new BloomSettings { BloomThreshold = 0.75f, BlurAmount = 2f, BloomIntensity = 1f, BaseIntensity = 0.5f, BloomSaturation = 0f, BaseSaturation = 0.5f },
		};
	}
}
