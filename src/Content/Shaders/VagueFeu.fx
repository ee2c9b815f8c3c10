// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Fire heat haze inside the region minX..maxX, minY..maxY (0 to 1 screen coordinates),
// moved by fTimer. Outside the region the image is untouched.

sampler TextureSampler : register(s0);

float minX;
float minY;
float maxX;
float maxY;
float fTimer;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float inside = step(minX, texCoord.x) * step(texCoord.x, maxX)
				 * step(minY, texCoord.y) * step(texCoord.y, maxY);

	float2 uv = texCoord;
	uv.x += sin(uv.y * 60 + fTimer * 6) * 0.003 * inside;

	return tex2D(TextureSampler, uv);
}

technique VagueFeu
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
