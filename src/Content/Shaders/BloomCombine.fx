// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Adds the blurred bloom (slot 0) onto the base image (slot 1, GraphicsDevice.Textures[1]).

sampler BloomSampler : register(s0);
sampler BaseSampler : register(s1);

float BloomIntensity;
float BaseIntensity;

float BloomSaturation;
float BaseSaturation;

float4 AdjustSaturation(float4 color, float saturation)
{
	float grey = dot(color.rgb, float3(0.3, 0.59, 0.11));

	return lerp(grey, color, saturation);
}

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float4 bloom = tex2D(BloomSampler, texCoord);
	float4 base = tex2D(BaseSampler, texCoord);

	bloom = AdjustSaturation(bloom, BloomSaturation) * BloomIntensity;
	base = AdjustSaturation(base, BaseSaturation) * BaseIntensity;

	// Darken the base where the bloom is bright, so it does not burn out.
	base *= (1 - saturate(bloom));

	return base + bloom;
}

technique BloomCombine
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
