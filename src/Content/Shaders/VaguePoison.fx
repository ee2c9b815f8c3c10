// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Poison haze: the whole image waves, moved by fTimer, with a green tint.

sampler TextureSampler : register(s0);

float fTimer;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float2 uv = texCoord;
	uv.x += sin(uv.y * 20 + fTimer * 3) * 0.006;
	uv.y += cos(uv.x * 15 + fTimer * 2) * 0.006;

	float4 c = tex2D(TextureSampler, uv);
	c.rgb *= float3(0.85, 1.0, 0.85);

	return c;
}

technique VaguePoison
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
