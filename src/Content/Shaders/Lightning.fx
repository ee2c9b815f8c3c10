// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Black screen lit by the map in slot 1 (GraphicsDevice.Textures[1]): the image shows only
// where the map's alpha is set (the map is cleared to alpha 0: all black).

sampler TextureSampler : register(s0);
sampler LightSampler : register(s1);

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float4 c = tex2D(TextureSampler, texCoord);
	float light = tex2D(LightSampler, texCoord).a;

	return float4(c.rgb * light, 1);
}

technique Lightning
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
