// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Tints the image red; fTimer is the 0 to 1 strength.

sampler TextureSampler : register(s0);

float fTimer;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float4 c = tex2D(TextureSampler, texCoord);

	float grey = dot(c.rgb, float3(0.3, 0.59, 0.11));
	float3 red = float3(grey * 1.5, grey * 0.3, grey * 0.3);
	c.rgb = lerp(c.rgb, saturate(red), saturate(fTimer));

	return c;
}

technique RedFilter
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
