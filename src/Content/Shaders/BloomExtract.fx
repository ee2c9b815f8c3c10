// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Keeps only the parts of the image brighter than BloomThreshold.

sampler TextureSampler : register(s0);

float BloomThreshold;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float4 c = tex2D(TextureSampler, texCoord);

	return saturate((c - BloomThreshold) / (1 - BloomThreshold));
}

technique BloomExtract
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
