// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Circular ripples around centerCoord (0 to 1 screen coordinates); wave is the phase,
// distortion the strength.

sampler TextureSampler : register(s0);

float wave;
float distortion;
float2 centerCoord;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float2 dir = texCoord - centerCoord;
	float dist = length(dir);

	float2 uv = texCoord + normalize(dir + 0.0001) * sin(dist * 40 - wave) * 0.005 * distortion;

	return tex2D(TextureSampler, uv);
}

technique Ripple
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
